// Stand-in for ADOX (the COM library for ADO's catalog on Windows): only the members that
// AccessExec calls, reading the catalog of a SQLite file through Microsoft.Data.Sqlite.
using System.Collections.Generic;
using System.Linq;
using ADODB;
using Microsoft.Data.Sqlite;

namespace ADOX
{
    public class Catalog
    {
        public Connection ActiveConnection { get; set; }

        public Tables Tables { get; }

        public Views Views { get; }

        public Catalog()
        {
            // Read from the connection when first walked or indexed, so that ActiveConnection may
            // be set after Tables is read.
            Tables = new Tables(() => Engine.Query(ActiveConnection.Sqlite, "SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view')").Select(row => new Table(ActiveConnection.Sqlite, (string)row[0], (string)row[1])));
            Views = new Views(() => Tables.Where(table => table.Type == "VIEW"));
        }
    }

    public class Tables : NamedCollection<Table>
    {
        internal Tables(System.Func<IEnumerable<Table>> load) : base(load, table => table.Name)
        {
        }
    }

    // The file's views.
    public class Views : NamedCollection<Table>
    {
        internal Views(System.Func<IEnumerable<Table>> load) : base(load, view => view.Name)
        {
        }
    }

    public class Table
    {
        public string Name { get; }

        // "TABLE", "VIEW", or "SYSTEM TABLE" for SQLite's own sqlite_* tables.
        public string Type { get; }

        // SQLite keeps no dates.
        public object DateCreated => null;

        public object DateModified => null;

        public Columns Columns { get; }

        public Indexes Indexes { get; }

        public Keys Keys { get; }

        // SQLite has no linked tables.
        public Properties Properties { get; } = new Properties(("Jet OLEDB:Exclusive Link", false), ("Jet OLEDB:Cache Link Name/Password", false));

        internal Table(SqliteConnection connection, string name, string type)
        {
            Name = name;
            Type = type == "view" ? "VIEW" : name.StartsWith("sqlite_") ? "SYSTEM TABLE" : "TABLE";
            Columns = new Columns(() => Engine.Query(connection, "SELECT name, type, \"notnull\" FROM pragma_table_info($p0)", name).Select(row => new Column(connection, name, row)));
            Indexes = new Indexes(() => ReadIndexes(connection));
            Keys = new Keys(() => ReadKeys(connection));
        }

        private List<Index> ReadIndexes(SqliteConnection connection)
        {
            List<Index> indexes = new List<Index>();
            bool rowidKey = true;
            foreach (object[] row in Engine.Query(connection, "SELECT name, \"unique\", origin FROM pragma_index_list($p0)", Name))
            {
                string name = (string)row[0];
                bool primaryKey = (string)row[2] == "pk";
                rowidKey &= !primaryKey;
                List<Column> columns = Engine.Query(connection, "SELECT name FROM pragma_index_info($p0) ORDER BY seqno", name).ConvertAll(column => new Column((string)column[0]));
                indexes.Add(new Index(name, (long)row[1] == 1, primaryKey, false, columns));
            }
            // SQLite lists no index for a rowid table's INTEGER PRIMARY KEY: the rows are stored
            // in that key.
            List<string> key = Engine.PrimaryKey(connection, Name);
            if (rowidKey && key.Count > 0)
            {
                indexes.Insert(0, new Index("PrimaryKey", true, true, true, key.ConvertAll(column => new Column(column))));
            }
            return indexes;
        }

        // The primary key, then each foreign key. SQLite keeps no name for a foreign key, so its
        // name is made from its table and its id, unique in the file.
        private List<Key> ReadKeys(SqliteConnection connection)
        {
            List<Key> keys = new List<Key>();
            List<string> primary = Engine.PrimaryKey(connection, Name);
            if (primary.Count > 0)
            {
                keys.Add(new Key("PrimaryKey", KeyTypeEnum.adKeyPrimary, null, null, null, primary.ConvertAll(column => new Column(column))));
            }
            List<object[]> rows = Engine.Query(connection, "SELECT id, \"table\", \"from\", \"to\", on_delete, on_update FROM pragma_foreign_key_list($p0) ORDER BY id, seq", Name);
            foreach (IGrouping<long, object[]> foreignKey in rows.GroupBy(row => (long)row[0]))
            {
                object[] first = foreignKey.First();
                string related = (string)first[1];
                // Where the foreign key names no column, it refers to the parent's primary key.
                List<string> relatedKey = Engine.PrimaryKey(connection, related);
                List<Column> columns = foreignKey.Select((row, i) => new Column((string)row[2], (string)row[3] ?? relatedKey[i])).ToList();
                keys.Add(new Key("FK_" + Name + "_" + foreignKey.Key, KeyTypeEnum.adKeyForeign, related, (string)first[4], (string)first[5], columns));
            }
            return keys;
        }
    }

    public class Columns : NamedCollection<Column>
    {
        internal Columns(System.Func<IEnumerable<Column>> load) : base(load, column => column.Name)
        {
        }
    }

    public class Column
    {
        public string Name { get; }

        public DataTypeEnum Type { get; }

        public ColumnAttributesEnum Attributes { get; }

        // For a key's column, the column of the related table that it refers to.
        public string RelatedColumn { get; }

        public Properties Properties { get; }

        // A column of an index or a key, known by its name.
        internal Column(string name, string relatedColumn = null)
        {
            Name = name;
            RelatedColumn = relatedColumn;
        }

        // A column of a table or view, from its row of pragma table_info: name, type, notnull.
        internal Column(SqliteConnection connection, string table, object[] info) : this((string)info[0])
        {
            DeclaredType type = new DeclaredType((string)info[1]);
            Engine.Describe(connection, table, Name, out _, out _, out _, out bool autoIncrement);
            Type = (DataTypeEnum)type.Type;
            Attributes = (type.Fixed ? ColumnAttributesEnum.adColFixed : 0) | ((long)info[2] == 0 ? ColumnAttributesEnum.adColNullable : 0);
            // SQLite stores empty strings in any text column.
            Properties = new Properties(("AutoIncrement", autoIncrement), ("Jet OLEDB:Allow Zero Length", type.Text), ("Jet OLEDB:Compressed UNICODE Strings", false), ("Jet OLEDB:Hyperlink", false));
        }
    }

    public class Indexes : NamedCollection<Index>
    {
        internal Indexes(System.Func<IEnumerable<Index>> load) : base(load, index => index.Name)
        {
        }
    }

    public class Index
    {
        public string Name { get; }

        public bool Unique { get; }

        public bool PrimaryKey { get; }

        public bool Clustered { get; }

        public AllowNullsEnum IndexNulls => PrimaryKey ? AllowNullsEnum.adIndexNullsDisallow : AllowNullsEnum.adIndexNullsAllow;

        public Columns Columns { get; }

        internal Index(string name, bool unique, bool primaryKey, bool clustered, List<Column> columns)
        {
            Name = name;
            Unique = unique;
            PrimaryKey = primaryKey;
            Clustered = clustered;
            Columns = new Columns(() => columns);
        }
    }

    public class Keys : NamedCollection<Key>
    {
        internal Keys(System.Func<IEnumerable<Key>> load) : base(load, key => key.Name)
        {
        }
    }

    public class Key
    {
        public string Name { get; }

        public KeyTypeEnum Type { get; }

        public string RelatedTable { get; }

        public RuleEnum DeleteRule { get; }

        public RuleEnum UpdateRule { get; }

        public Columns Columns { get; }

        // onDelete and onUpdate are SQLite's ON DELETE and ON UPDATE actions.
        internal Key(string name, KeyTypeEnum type, string relatedTable, string onDelete, string onUpdate, List<Column> columns)
        {
            Name = name;
            Type = type;
            RelatedTable = relatedTable;
            DeleteRule = Rule(onDelete);
            UpdateRule = Rule(onUpdate);
            Columns = new Columns(() => columns);
        }

        private static RuleEnum Rule(string action)
        {
            switch (action)
            {
                case "CASCADE":
                    return RuleEnum.adRICascade;
                case "SET NULL":
                    return RuleEnum.adRISetNull;
                case "SET DEFAULT":
                    return RuleEnum.adRISetDefault;
                default:
                    return RuleEnum.adRINone;
            }
        }
    }

    // ADO's DataTypeEnum codes, as DeclaredType gives them.
    public enum DataTypeEnum
    {
    }

    [System.Flags]
    public enum ColumnAttributesEnum
    {
        adColFixed = 1,
        adColNullable = 2,
    }

    public enum AllowNullsEnum
    {
        adIndexNullsAllow = 0,
        adIndexNullsDisallow = 1,
    }

    public enum KeyTypeEnum
    {
        adKeyPrimary = 1,
        adKeyForeign = 2,
        adKeyUnique = 3,
    }

    public enum RuleEnum
    {
        adRINone = 0,
        adRICascade = 1,
        adRISetNull = 2,
        adRISetDefault = 3,
    }
}
