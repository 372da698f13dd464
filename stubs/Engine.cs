// Stand-in for the Access database engine behind ADO and ADOX: reads the facts that they hand on
// from a SQLite file, through Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace ADODB
{
    internal static class Engine
    {
        // ADO's error for a name that a collection does not hold (adErrItemNotFound).
        internal static Exception NotFound(string name)
        {
            return new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal: " + name, unchecked((int)0x800A0CC1));
        }

        // Runs SQL with its values as the parameters $p0, $p1, ... and reads every row.
        internal static List<object[]> Query(SqliteConnection connection, string sql, params object[] values)
        {
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("$p" + i, values[i] ?? DBNull.Value);
            }
            using SqliteDataReader reader = command.ExecuteReader();
            return ReadAll(reader);
        }

        // Every row of the reader, with SQL NULL as null.
        internal static List<object[]> ReadAll(SqliteDataReader reader)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
                rows.Add(row);
            }
            return rows;
        }

        // The names of a table's primary-key columns, in key order.
        internal static List<string> PrimaryKey(SqliteConnection connection, string table)
        {
            return Query(connection, "SELECT name FROM pragma_table_info($p0) WHERE pk > 0 ORDER BY pk", table).ConvertAll(row => (string)row[0]);
        }

        // A table column's declared type, collation, NOT NULL and AUTOINCREMENT as SQLite keeps
        // them. False for a view's column, of which SQLite keeps none of these.
        internal static bool Describe(SqliteConnection connection, string table, string column, out string type, out string collation, out bool notNull, out bool autoIncrement)
        {
            int rc = raw.sqlite3_table_column_metadata(connection.Handle, "main", table, column, out type, out collation, out int notNullFlag, out _, out int autoIncrementFlag);
            notNull = rc == raw.SQLITE_OK && notNullFlag != 0;
            autoIncrement = rc == raw.SQLITE_OK && autoIncrementFlag != 0;
            return rc == raw.SQLITE_OK;
        }
    }

    // What a column's declared type, such as VARCHAR(40) or DECIMAL(10,2), tells ADO.
    internal class DeclaredType
    {
        // ADO's DataTypeEnum value and width in bytes of each type; width 0 is a variable width.
        private static readonly Dictionary<string, (int Type, int Width)> types = new Dictionary<string, (int Type, int Width)>(StringComparer.OrdinalIgnoreCase)
        {
            ["INTEGER"] = (3, 4), ["SMALLINT"] = (2, 2), ["BYTE"] = (17, 1), ["BIGINT"] = (20, 8),
            ["TEXT"] = (202, 0), ["VARCHAR"] = (202, 0), ["CHAR"] = (130, 0), ["MEMO"] = (203, 0),
            ["DOUBLE"] = (5, 8), ["REAL"] = (5, 8), ["SINGLE"] = (4, 4), ["CURRENCY"] = (6, 8),
            ["DATETIME"] = (7, 8), ["DATE"] = (7, 8), ["DECIMAL"] = (131, 16), ["NUMERIC"] = (139, 19),
            ["BIT"] = (11, 2), ["BOOLEAN"] = (11, 2), ["GUID"] = (72, 16),
            ["BINARY"] = (204, 0), ["BLOB"] = (205, 0), ["LONGBINARY"] = (205, 0),
        };

        internal int Type;
        internal int Size;
        internal int Scale;
        internal bool Fixed;

        internal DeclaredType(string declared)
        {
            Match match = Regex.Match(declared ?? "", @"^\s*(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?");
            types.TryGetValue(match.Groups[1].Value, out (int Type, int Width) known);
            Type = known.Type;
            Fixed = known.Width > 0;
            Size = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : known.Width;
            Scale = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0;
        }

        internal bool Text => Type == 202 || Type == 130 || Type == 203;

        internal bool Long => Type == 203 || Type == 205;
    }
}
