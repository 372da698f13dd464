// Stand-in for ADO (the COM library ADODB on Windows): only the members that AccessExec calls,
// doing the work on a SQLite file through Microsoft.Data.Sqlite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace ADODB
{
    public enum SchemaEnum
    {
        adSchemaColumns = 4,
        adSchemaIndexes = 12,
        adSchemaViews = 23,
    }

    public class Connection
    {
        internal SqliteConnection Sqlite;

        // Opens the file that "Data Source=" names, read-write and never creating it. SQLite has
        // no users, so user and password are not used.
        public void Open(string connectionString, string userId, string password, int options)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder { DataSource = (string)builder["Data Source"], Mode = SqliteOpenMode.ReadWrite };
            Sqlite = new SqliteConnection(sqlite.ToString());
            try
            {
                Sqlite.Open();
            }
            catch (SqliteException ex)
            {
                // The provider's unspecified error (E_FAIL), as for a file it cannot open.
                throw new COMException(ex.Message, unchecked((int)0x80004005));
            }
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public Recordset OpenSchema(SchemaEnum schema, object[] restrictions = null)
        {
            if (schema == SchemaEnum.adSchemaColumns)
            {
                // A row per column of every table and view, grouped by table. Restriction 3
                // (index 2) keeps one table.
                return new Recordset(new[] { "TABLE_NAME", "COLUMN_NAME", "COLUMN_DEFAULT", "ORDINAL_POSITION" }, Engine.Query(Sqlite,
                    "SELECT m.name, p.name, p.dflt_value, p.cid + 1 FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view') AND ($p0 IS NULL OR m.name = $p0)",
                    restrictions?[2]));
            }
            if (schema == SchemaEnum.adSchemaIndexes)
            {
                // Taken from the catalog, which also lists a rowid table's INTEGER PRIMARY KEY.
                List<object[]> indexes = new List<object[]>();
                foreach (ADOX.Table table in new ADOX.Catalog { ActiveConnection = this }.Tables)
                {
                    indexes.AddRange(table.Indexes.Select(index => new object[] { table.Name, index.Name }));
                }
                return new Recordset(new[] { "TABLE_NAME", "INDEX_NAME" }, indexes);
            }
            if (schema == SchemaEnum.adSchemaViews)
            {
                // SQLite keeps a view's CREATE VIEW statement: VIEW_DEFINITION is its SELECT.
                List<object[]> views = Engine.Query(Sqlite, "SELECT name, NULL, NULL, sql FROM sqlite_master WHERE type = 'view'");
                foreach (object[] view in views)
                {
                    view[3] = Regex.Match((string)view[3], @"^\s*CREATE\s+(?:TEMP\w*\s+)?VIEW\s+(?:IF\s+NOT\s+EXISTS\s+)?(?:""(?:[^""]|"""")*""|\[[^\]]*\]|`(?:[^`]|``)*`|[\w.]+)\s*(?:\([^)]*\)\s*)?AS\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                }
                return new Recordset(new[] { "TABLE_NAME", "DATE_CREATED", "DATE_MODIFIED", "VIEW_DEFINITION" }, views);
            }
            throw new ArgumentOutOfRangeException(nameof(schema));
        }
    }

    public class Recordset
    {
        private List<object[]> rows = new List<object[]>();
        private int position;

        public Fields Fields { get; private set; }

        public Recordset()
        {
        }

        // A schema's rows, with the names of their fields.
        internal Recordset(string[] names, List<object[]> rows)
        {
            this.rows = rows;
            Fields = new Fields(() => names.Select((name, ordinal) => new Field(this, ordinal, name)));
        }

        public bool EOF => position >= rows.Count;

        public void MoveNext()
        {
            position++;
        }

        internal object Value(int ordinal)
        {
            return rows[position][ordinal];
        }

        // Runs Access SQL, with SELECT [ALL|DISTINCT] TOP n turned into SQLite's LIMIT n.
        public void Open(string source, Connection activeConnection)
        {
            Match top = Regex.Match(source, @"^(\s*SELECT(?:\s+(?:ALL|DISTINCT))?)\s+TOP\s+(\d+)\s(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (top.Success)
            {
                source = top.Groups[1].Value + " " + top.Groups[3].Value + " LIMIT " + top.Groups[2].Value;
            }
            using SqliteCommand command = activeConnection.Sqlite.CreateCommand();
            command.CommandText = source;
            using SqliteDataReader reader = command.ExecuteReader();
            DataTable schema = reader.GetSchemaTable();
            List<Field> fields = new List<Field>();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                fields.Add(new Field(this, i, reader.GetName(i), activeConnection.Sqlite, schema.Rows[i]["BaseTableName"] as string, schema.Rows[i]["BaseColumnName"] as string));
            }
            rows = Engine.ReadAll(reader);
            position = 0;
            Fields = new Fields(() => fields);
        }
    }

    public class Fields : NamedCollection<Field>
    {
        internal Fields(Func<IEnumerable<Field>> load) : base(load, field => field.Name)
        {
        }
    }

    public class Field
    {
        private readonly Recordset recordset;
        private readonly int ordinal;

        public string Name { get; }

        // The value in the current row, typed dynamic as COM interop hands a variant to C#.
        public dynamic Value => recordset.Value(ordinal);

        public int DefinedSize { get; }

        public int NumericScale { get; }

        // ADO's FieldAttributeEnum flags.
        public int Attributes { get; }

        public Properties Properties { get; }

        internal Field(Recordset recordset, int ordinal, string name)
        {
            this.recordset = recordset;
            this.ordinal = ordinal;
            Name = name;
        }

        // A field of a query's result, described by the table column it comes from, if any.
        internal Field(Recordset recordset, int ordinal, string name, SqliteConnection connection, string table, string column) : this(recordset, ordinal, name)
        {
            string declared = null;
            string collation = null;
            bool notNull = false;
            bool updatable = !string.IsNullOrEmpty(table) && Engine.Describe(connection, table, column, out declared, out collation, out notNull, out _);
            DeclaredType type = new DeclaredType(declared);
            DefinedSize = type.Size;
            NumericScale = type.Scale;
            // 0x4 updatable, 0x10 fixed width, 0x20 and 0x40 nulls allowed, 0x80 memo or long binary.
            Attributes = (updatable ? 0x4 : 0) | (type.Fixed ? 0x10 : 0) | (notNull ? 0 : 0x60) | (type.Long ? 0x80 : 0);
            Properties = new Properties(("COLLATINGSEQUENCE", collation));
        }
    }

    // ADO's collections: walked in order, indexed by name (case-insensitive), throwing for a name
    // they do not hold. They are filled when first used.
    public class NamedCollection<T> : IEnumerable<T> where T : class
    {
        private readonly Func<IEnumerable<T>> load;
        private readonly Func<T, string> nameOf;
        private List<T> items;

        internal NamedCollection(Func<IEnumerable<T>> load, Func<T, string> nameOf)
        {
            this.load = load;
            this.nameOf = nameOf;
        }

        private List<T> Items => items ??= load().ToList();

        public int Count => Items.Count;

        public T this[string name] => Items.FirstOrDefault(item => string.Equals(nameOf(item), name, StringComparison.OrdinalIgnoreCase)) ?? throw Engine.NotFound(name);

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Properties
    {
        private readonly Dictionary<string, Property> items = new Dictionary<string, Property>();

        internal Properties(params (string Name, object Value)[] values)
        {
            foreach ((string name, object value) in values)
            {
                items[name] = new Property { Value = value };
            }
        }

        public Property this[string name] => items.TryGetValue(name, out Property property) ? property : throw Engine.NotFound(name);
    }

    public class Property
    {
        public object Value { get; internal set; }
    }
}
