/*
 * Describes a database opened through the Microsoft ACE OLE DB provider over ADODB. It lists
 * tables, columns, indexes, foreign-key relations or views and writes the result to a file. Main
 * reads the database path, user, password, command name, a parameter and an output path from the
 * arguments, then connects and runs the named command. It writes whichever string comes back, or
 * the connect error code. Each command has a JSON form built with Newtonsoft.Json and a plain form
 * joined by six separator strings; most plain forms first serialize to JSON and then walk the
 * parsed rows again. Metadata comes from ADOX catalogs and OpenSchema recordsets, with one-row
 * queries supplying sizes, scales and collation; connect must succeed before any info method runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ADOX;
using ADODB;
using Index = ADOX.Index;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AccessExec 
{
    /// <summary>
    /// One instance holds the connection string, the shared ADODB connection and the six
    /// separators, and every catalog and schema query in the info methods reads that same
    /// connection.
    /// </summary>
    class Program 
    {
        /// <summary>
        /// Ends at "Data Source=" so setBanco can append the database path and a closing semicolon
        /// to form the full connection string.
        /// </summary>
        private string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=";

        /// <summary>
        /// connect creates this just before Open; Main stops unless connect reports success, so the
        /// info methods only run on an opened connection.
        /// </summary>
        private ADODB.Connection conn;
        /// <summary>
        /// Defaults for the plain output: sep1 between records, sep2 between key-value pairs in a
        /// record, sep3 between a key and its value, sep4 between entries of a nested fields group,
        /// sep6 between a nested key and its value, and sep5 after nested entries only under the
        /// rule in the relations serializers.
        /// </summary>
        private string sep1 = "nm!nm";
        private string sep2 = "nm@nm";
        private string sep3 = "nm#nm";
        private string sep4 = "nm*nm";
        private string sep5 = "nm:nm";
        private string sep6 = "nm%nm";

        /// <summary>
        /// Takes six positional arguments: database path, user, password, command name, command
        /// parameter and output file path; with fewer than six an args index throws before anything
        /// is written. The output file then holds one string: the connect error code, the command's
        /// result, or "1" for an unknown command.
        /// </summary>
        static void Main(string[] args) 
        {
            // Criar uma instancia
            Program db = new Program();

            // Recupera os dados passador por linha de comando
            string banco = args[0];
            string user = args[1];
            string password = args[2];

            // Command names come in pairs: a name ending in Json returns a JSON array, and the
            // same name without it returns the separator-joined text describing the same objects.
            string cmd = args[3];
            // Its meaning depends on the command: a table type filter for the table lists, a table
            // name for tableInfo and the tbl commands, a view name for the view column commands;
            // the other commands ignore it.
            string strParam = args[4];
            string pathFile = args[5];

            string msg = "";
            TextWriter writer;

            // Verifica se o arquivo eisre para gravar a resposta no arquivo temporario
            // para ser recuperado pela aplicação
            if (!File.Exists(pathFile))
            {
                FileStream streamFile = File.Create(pathFile);
                streamFile.Close();
            }
            // A StreamWriter on an existing path truncates it, so the file holds only this run's
            // output.
            writer = new StreamWriter(pathFile);

            // Conecta no banco
            msg = db.connect(banco, user, password); 
            // connect returns this exact literal only on success; any other value is an exception
            // HResult as text, written as the whole result before Main returns.
            if (msg != "Connectado")
            {
                writer.Write(msg);
                 writer.Close();
                 return;
            }

            // De acordo com o parametro executa a opção
            if (cmd == "tablesInfoJson")
            {
                if (strParam != "")
                {
                    msg = db.tablesInfoJson(strParam);
                }
                else 
                {
                    // An empty parameter falls back to the plain table type; a parameter starting
                    // with "!" is passed through unchanged and inverts the type filter in the
                    // serializers.
                    msg = db.tablesInfoJson("TABLE");
                }
                
            }
            else if (cmd == "tablesInfo")
            {
                if (strParam != "")
                {
                  msg = db.tablesInfo(strParam);
                }
                else
                {
                  msg = db.tablesInfo("TABLE");
                }
                
                
            }
            else if (cmd == "tableInfoJson")
            {
                // A name the catalog lacks makes the lookup throw, so the file receives an error
                // code rather than JSON.
                msg = db.tableInfoJson(strParam);
            }
            else if (cmd == "tableInfo")
            {
                msg = db.tableInfo(strParam);
            }
            else if (cmd == "columnsInfoJson")
            {
                msg = db.columnsInfoJson();
            }
            else if (cmd == "columnsInfo")
            {
                msg = db.columnsInfo();
            }
            else if (cmd == "tblColumnsInfoJson")
            {
                msg = db.tblColumnsInfoJson(strParam);
            }
            else if (cmd == "tblColumnsInfo")
            {
                msg = db.tblColumnsInfo(strParam);
            }
            else if (cmd == "indexesInfoJson")
            {
                msg = db.indexesInfoJson();
            }
            else if (cmd == "indexesInfo")
            {
                msg = db.indexesInfo();
            }
            else if (cmd == "tblIndexesInfoJson")
            {
                msg = db.tblIndexesInfoJson(strParam);
            }
            else if (cmd == "tblIndexesInfo")
            {
                msg = db.tblIndexesInfo(strParam);
            }
            else if (cmd == "relationsInfoJson")
            {
                msg = db.relationsInfoJson();
            }
            else if (cmd == "relationsInfo")
            {
                msg = db.relationsInfo();
            }
            else if (cmd == "tblRelationsInfoJson")
            {
                msg = db.tblRelationsInfoJson(strParam);
            }
            else if (cmd == "tblRelationsInfo")
            {
                msg = db.tblRelationsInfo(strParam);
            }
            else if (cmd == "viewsInfoJson")
            {
                msg = db.viewsInfoJson();
            }
            else if (cmd == "viewsInfo")
            {
                msg = db.viewsInfo();
            }
            else if (cmd == "viewsColumnsInfoJson")
            {
                msg = db.viewsColumnsInfoJson(strParam);
            }
            else if (cmd == "viewsColumnsInfo")
            {
                msg = db.viewsColumnsInfo(strParam);
            }
            else 
            {
                // An unknown command name produces the text "1" instead of throwing, so the caller
                // still finds a result in the file.
                msg = "1";
            }

            writer.Write(msg);
             writer.Close();
        }
        

        // Altera o nome do banco de dados na string de conexão
        private void setBanco(string banco)
        {
            // Builds from whatever strConn holds now. Example: banco "db.accdb" turns the prefix
            // into "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=db.accdb;".
            StringBuilder sbStrBanco = new StringBuilder();
            sbStrBanco.Append(strConn);
            sbStrBanco.Append(banco);
            sbStrBanco.Append(";");
            strConn = sbStrBanco.ToString();
           
        }
        // Conecta no banco de dados
        public string connect(string bancoName, string user = "", string password = "")
        {
            try
            {
                // The path has to be in strConn before Open, because Open reads that field.
                setBanco(bancoName);
                conn = new ADODB.Connection();
                // User and password go to Open as separate arguments rather than into the
                // connection string, and they default to empty strings when omitted.
                conn.Open(strConn,user,password,-1);
                return "Connectado";
            }
            catch (Exception ex)
            {
                // Any failure comes back as the exception's HResult in decimal, which the caller
                // tells apart from the success literal.
                return ex.HResult.ToString();
            }

        }

        // Altera o separador dos dados serializados da função serializeNM
        public void setSeparators(string sep1, string sep2, string sep3, string sep4, string sep5, string sep6)
        {
            // Affects only output built after the call, because every plain serializer reads these
            // fields while it builds its text.
            this.sep1 = sep1;
            this.sep2 = sep2;
            this.sep3 = sep3;
            this.sep4 = sep4;
            this.sep5 = sep5;
            this.sep6 = sep6;

        }
        // informação das tabelas / TABLE
        public string tablesInfoJson(string tipo = "TABLE")
        {
            try
            {
                // A fresh catalog is created on each call and bound to the shared connection; its
                // Tables collection is unfiltered, and serializeTablesJson applies the tipo
                // filter.
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                ADOX.Tables tables = catTables.Tables;

                return serializeTablesJson(tables, tipo);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação da tabelas / TABLE
        public string tableInfoJson(string tableName)
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                // The indexer takes the name; an unknown name throws, and the catch returns its
                // HResult.
                ADOX.Table table = catTables.Tables[tableName];

                return serializeJson(table);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }
        // informação das colunas
        public string columnsInfoJson()
        {
            try
            {
                // Unrestricted schema, with a row for each column the provider reports. The
                // serializer looks each row's table and column up in the catalog, so a row naming
                // something missing from the catalog throws and the whole call returns an error
                // code.
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaColumns);
                
                Catalog catTables = new Catalog();
                Tables tables = catTables.Tables;
                catTables.ActiveConnection = conn;

                return serializeJson(rs, tables);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação das colunas da tabela
        public string tblColumnsInfoJson(string tableName)
        {
            try
            {
                // The restriction array follows the columns rowset order catalog, schema, table,
                // column, and the nulls leave the other three open. An unknown tableName gives no
                // rows and the result "[]".
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaColumns,new object[]{null,null,tableName,null});
                
                Catalog catTables = new Catalog();
                Tables tables = catTables.Tables;
                catTables.ActiveConnection = conn;

                return serializeJson(rs, tables);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação dos indices
        public string indexesInfoJson()
        {
            try
            {
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaIndexes);
                
                Catalog catTables = new Catalog();
                Tables tables = catTables.Tables;
                catTables.ActiveConnection = conn;

                // The third argument only selects the index overload of serializeJson; without it
                // the call would resolve to the column serializer, which has the same first two
                // parameter types.
                return serializeJson(rs, tables, true);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação dos indices da tabela
        public string tblIndexesInfoJson(string tableName)
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                ADOX.Table table = catTables.Tables[tableName];

                // The string argument picks the per-table index overload; serializeJson(table)
                // with no second argument would build the table summary instead.
                return serializeJson(table, "index");
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação das relações
        public string relationsInfoJson()
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                ADOX.Tables tables = catTables.Tables;

                // The bool picks the relations overload; passing a string here would resolve to
                // the view-columns overload, which takes Tables and a name.
                return serializeJson(tables, true);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação das relações da tabela
        public string tblRelationsInfoJson(string tableName)
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                Table table = catTables.Tables[tableName];

                // With a Table, a bool selects foreign-key relations, a string selects indexes,
                // and no second argument selects the summary row.
                return serializeJson(table, true);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        

        // informação das tabelas / TABLE
        public string tablesInfo(string tipo = "TABLE")
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                ADOX.Tables tables = catTables.Tables;
                catTables.ActiveConnection = conn;

                // Same catalog and filter rules as tablesInfoJson, but the output uses the
                // separators instead of JSON.
                return serializeTablesNM(tables, tipo);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação da tabelas / TABLE
        public string tableInfo(string tableName)
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                ADOX.Table table = catTables.Tables[tableName];

                // Builds the separator text straight from the Table, without going through JSON
                // first.
                return serializeNM(table);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }
        // informação das colunas
        public string columnsInfo()
        {
            try
            {
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaColumns);
                
                Catalog catTables = new Catalog();
                Tables tables = catTables.Tables;
                catTables.ActiveConnection = conn;

                // Produces the column JSON first and then rewrites each row with separators, so
                // rows keep its table-then-ordinal order.
                return serializeNM(rs, tables);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        /// <summary>
        /// Column text limited to one table through the schema restriction; an unknown name yields
        /// no schema rows, so the result is an empty string.
        /// </summary>
        public string tblColumnsInfo(string tableName)
        {
            try
            {
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaColumns,new object[]{null,null,tableName,null});
                
                Catalog catTables = new Catalog();
                Tables tables = catTables.Tables;
                catTables.ActiveConnection = conn;

                return serializeNM(rs, tables);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação dos indices
        public string indexesInfo()
        {
            try
            {
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaIndexes);
                
                Catalog catTables = new Catalog();
                Tables tables = catTables.Tables;
                catTables.ActiveConnection = conn;

                // The bool routes to the index version of the separator serializer, which itself
                // builds the index JSON first.
                return serializeNM(rs, tables, true);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação dos indices da tabela
        public string tblIndexesInfo(string tableName)
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                ADOX.Table table = catTables.Tables[tableName];

                // The per-table index text, built from the table's Indexes collection through its
                // JSON form.
                return serializeNM(table, "index");
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação das relações
        public string relationsInfo()
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                ADOX.Tables tables = catTables.Tables;

                // All foreign-key relations in the catalog, built through the JSON form and then
                // flattened with the separators.
                return serializeNM(tables, true);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }
        
        // informação das relações da tabela
        public string tblRelationsInfo(string tableName)
        {
            try
            {
                ADOX.Catalog catTables = new ADOX.Catalog();

                catTables.ActiveConnection = conn;

                Table table = catTables.Tables[tableName];

                // Relations of one table; a table without keys gives "[]" as JSON and so an empty
                // string here.
                return serializeNM(table, true);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        // informação das views
        public string viewsInfoJson()
        {
            try
            {
                // Each view's stored SQL from this recordset is later run with TOP 1 to count its
                // output columns, so a view whose SQL cannot be opened makes the whole call return
                // an error code.
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaViews);

                Catalog catViews = new Catalog();
                
                catViews.ActiveConnection = conn;
                Views views = catViews.Views;

                return serializeJson(rs, views);
            }
            catch (Exception ex)
            {
                // The message also goes to the console, but the output file still receives only
                // the HResult text.
                System.Console.WriteLine(ex.Message);
                
                return ex.HResult.ToString();
            }
        }

        /// <summary>
        /// Goes through the catalog's Tables rather than Views: the name must be found there, and
        /// its columns are described by the same serializer that handles table columns.
        /// </summary>
        public string viewsColumnsInfoJson(string viewName)
        {
            try
            {
                Catalog catTables = new Catalog();
                catTables.ActiveConnection = conn;

                ADOX.Tables tables = catTables.Tables;
                
                return serializeJson(tables, viewName);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }
        
        // informação das views
        public string viewsInfo()
        {
            try
            {
                Recordset rs = conn.OpenSchema(SchemaEnum.adSchemaViews);

                Catalog catViews = new Catalog();
                
                catViews.ActiveConnection = conn;
                Views views = catViews.Views;

                return serializeNM(rs, views);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        /// <summary>
        /// Separator-text twin of viewsColumnsInfoJson, with the same lookup through the catalog's
        /// Tables.
        /// </summary>
        public string viewsColumnsInfo(string viewName)
        {
            try
            {
                Catalog catTables = new Catalog();
                catTables.ActiveConnection = conn;

                ADOX.Tables tables = catTables.Tables;
                
                return serializeNM(tables, viewName);
            }
            catch (Exception ex)
            {
                return ex.HResult.ToString();
            }
        }

        /// <summary>
        /// Looks the query up in the catalog's Tables collection first, so an unknown name throws
        /// there before the schema query runs.
        /// </summary>
        private string serializeJson(ADOX.Tables tables, string view)
        {
            Table tabView = tables[view];

            // The catalog's own spelling of the name restricts the columns schema to that single
            // object.
            Recordset rs = getColumnsView(tabView.Name);

            // Reuses the column serializer, which opens the object with a one-row query and
            // matches each column back through tables.
            string strData = serializeJson(rs, tables);
                
            return strData;
        }

        /// <summary>
        /// Mirrors the JSON view-columns path but hands the schema rows to the separator version of
        /// the column serializer.
        /// </summary>
        private string serializeNM(ADOX.Tables tables, string view)
        {
            Table tabView = tables[view];

            Recordset rs = getColumnsView(tabView.Name);

            string strData = serializeNM(rs, tables);
                
            return strData;
        }
        
        // informações das views
        private string serializeJson(Recordset rs, Views views)
        {
            // Rows hold name, creation date, modification date and the number of output columns of
            // each view.
            List<Dictionary<string, dynamic>> list = new List<Dictionary<string, dynamic>>();
            while (!rs.EOF)
            {
                Dictionary<string,dynamic> row = new Dictionary<string,dynamic>();

                row.Add("name", rs.Fields["TABLE_NAME"].Value);
                row.Add("date_created", rs.Fields["DATE_CREATED"].Value);
                row.Add("last_updated", rs.Fields["DATE_MODIFIED"].Value);
                // VIEW_DEFINITION holds the view's SQL; getColumns rewrites it to return at most
                // one row and runs it, and only the count of the returned fields is kept as
                // "fields".
                ADODB.Fields fields = getColumns(rs.Fields["VIEW_DEFINITION"].Value, true);
                row.Add("fields", fields.Count);
                
                list.Add(row);
                rs.MoveNext();
            }


            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(list);
                
            return strData;
        }

        /// <summary>
        /// Lists one row for each column of each foreign key on the table; primary and unique keys
        /// give no rows.
        /// </summary>
        private string serializeJson(Table table, bool isRelations)
        {
            List<Dictionary<string, dynamic>> toReturnList = new List<Dictionary<string, dynamic>>();
            Keys keys = table.Keys;
            // A table without keys returns the literal "[]", the same text an empty list would
            // serialize to.
            if (keys.Count == 0)
            {
                return "[]";
            }

            foreach (Key key in keys)
            {
                if (key.Type == KeyTypeEnum.adKeyForeign)
                {
                    Dictionary<string,dynamic> dictionary = new Dictionary<string,dynamic>();
                    dictionary.Add("name", key.Name);
                    dictionary.Add("table", table.Name);
                    dictionary.Add("foreign_table", key.RelatedTable);
                    // The attributes code comes from the first test that matches in this chain;
                    // delete cascade is tested before update cascade, so a key that cascades both
                    // gives 4096, and a key with neither gives 0.
                    if (key.Type == KeyTypeEnum.adKeyUnique)
                    {
                        dictionary.Add("attributes", 1);
                    }
                    else if (key.DeleteRule == RuleEnum.adRICascade)
                    {
                        dictionary.Add("attributes", 4096);
                    }
                    else if (key.UpdateRule == RuleEnum.adRICascade)
                    {
                        dictionary.Add("attributes", 256);
                    }
                    else
                    {
                        dictionary.Add("attributes", 0);
                    }
                        
                    // Each column gets its own row with the key's values, so a key with more than
                    // one column gives a row per column.
                    foreach (Column column in key.Columns)
                    {
                        Dictionary<string,dynamic> fields = new Dictionary<string,dynamic>();
                        fields.Add("name", column.Name);
                        fields.Add("foreign_name", column.RelatedColumn);
                        // Each row gets its own copy of the shared values, because adding "fields"
                        // twice to one dictionary would throw on the duplicate key.
                        Dictionary<string,dynamic> row = new Dictionary<string,dynamic>(dictionary);
                        row.Add("fields", fields);
                        toReturnList.Add(row);
                    }
                }
            }

            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(toReturnList);
                
            return strData;
        }

        /// <summary>
        /// Applies the per-table relation logic to every table in the catalog and gathers all rows
        /// into one array; tables without keys add nothing, so a database with no foreign keys
        /// yields "[]".
        /// </summary>
        private string serializeJson(Tables tables, bool isRelations)
        {
            List<Dictionary<string, dynamic>> toReturnList = new List<Dictionary<string, dynamic>>();

            foreach (Table table in tables)
            {
                Keys keys = table.Keys;
                if (keys.Count == 0)
                {
                    continue;
                }
                foreach (Key key in keys)
                {
                    if (key.Type == KeyTypeEnum.adKeyForeign)
                    {
                        Dictionary<string,dynamic> dictionary = new Dictionary<string,dynamic>();
                        dictionary.Add("name", key.Name);
                        dictionary.Add("table", table.Name);
                        dictionary.Add("foreign_table", key.RelatedTable);
                        if (key.Type == KeyTypeEnum.adKeyUnique)
                        {
                            dictionary.Add("attributes", 1);
                        }
                        else if (key.DeleteRule == RuleEnum.adRICascade)
                        {
                            dictionary.Add("attributes", 4096);
                        }
                        else if (key.UpdateRule == RuleEnum.adRICascade)
                        {
                            dictionary.Add("attributes", 256);
                        }
                        else
                        {
                            dictionary.Add("attributes", 0);
                        }
                        
                        foreach (Column column in key.Columns)
                        {
                            Dictionary<string,dynamic> fields = new Dictionary<string,dynamic>();
                            fields.Add("name", column.Name);
                            fields.Add("foreign_name", column.RelatedColumn);
                            // As in the single-table version, a row per column of the key.
                            Dictionary<string,dynamic> row = new Dictionary<string,dynamic>(dictionary);
                            row.Add("fields", fields);
                            toReturnList.Add(row);
                        }
                    }
                }
            }

            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(toReturnList);
                
            return strData;
        }

        /// <summary>
        /// Builds one row per schema index row, looking the index up by TABLE_NAME and INDEX_NAME;
        /// a name missing from the catalog throws and ends the whole call.
        /// </summary>
        private string serializeJson(Recordset rs, Tables tables, bool isIndex)
        {
            List<Dictionary<string, dynamic>> list = new List<Dictionary<string, dynamic>>();
            while (!rs.EOF)
            {
                Dictionary<string,dynamic> row = new Dictionary<string,dynamic>();
                Table table = tables[rs.Fields["TABLE_NAME"].Value];
                Index index = table.Indexes[rs.Fields["INDEX_NAME"].Value];

                row.Add("name", index.Name);
                row.Add("clustered", index.Clustered);
                string strfields = "";
                // Starts false and becomes true as soon as any column of the index also appears in
                // any foreign key of the same table.
                row.Add("foreign", false);
                foreach (Column col in index.Columns)
                {
                    Keys keys = table.Keys;
                    foreach (Key key in keys)
                    {
                        if (key.Type == KeyTypeEnum.adKeyForeign)
                        {   
                            try
                            {
                                // The discarded lookup is a membership test: Columns throws when
                                // the key has no column by that name, and the empty catch treats
                                // that as no match.
                                _ = key.Columns[col.Name];
                                row["foreign"] = true;
                                // Leaves only the key loop; the remaining columns of the index are
                                // still checked and appended.
                                break;
                            }
                            catch
                            {
                                
                            }
                        }
                    }
                    // Each column adds a leading "+", so columns A then B give "+A+B" and a
                    // one-column index gives "+A".
                    strfields = strfields + "+" + col.Name;
                }
                row.Add("fields", strfields);
                row.Add("ignore_nulls", index.IndexNulls);
                row.Add("primary", index.PrimaryKey);
                row.Add("required", index.IndexNulls);
                row.Add("unique", index.Unique);
                row.Add("table", table.Name);
                

                list.Add(row);
                rs.MoveNext();
            }

            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(list);
                
            return strData;
        }

        /// <summary>
        /// Per-table index rows with the same keys and rules as the schema version, taken in the
        /// order of the table's Indexes collection; a table with no indexes gives "[]".
        /// </summary>
        private string serializeJson(Table table, string strindex)
        {
            List<Dictionary<string, dynamic>> list = new List<Dictionary<string, dynamic>>();
            foreach (Index index in table.Indexes)
            {
                
                Dictionary<string,dynamic> row = new Dictionary<string,dynamic>();


                row.Add("name", index.Name);
                row.Add("clustered", index.Clustered);
                string strfields = "";
                row.Add("foreign", false);
                foreach (Column col in index.Columns)
                {
                    Keys keys = table.Keys;
                    foreach (Key key in keys)
                    {
                        if (key.Type == KeyTypeEnum.adKeyForeign)
                        {   
                            try
                            {
                                _ = key.Columns[col.Name];
                                row["foreign"] = true;
                                break;
                            }
                            catch
                            {
                                
                            }
                        }
                    }
                    strfields = strfields + "+" + col.Name;
                }
                row.Add("fields", strfields);
                row.Add("ignore_nulls", index.IndexNulls);
                row.Add("primary", index.PrimaryKey);
                row.Add("required", index.IndexNulls);
                row.Add("unique", index.Unique);
                row.Add("table", table.Name);
                

                list.Add(row);
            }

            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(list);
                
            return strData;
        }

        /// <summary>
        /// Column description: one row per schema row, combining schema values, ADOX column
        /// properties and the ADODB fields of a one-row query on that row's table.
        /// </summary>
        public string serializeJson(Recordset rs, Tables tables)
        {
            List<Dictionary<string, dynamic>> list = new List<Dictionary<string, dynamic>>();
            Fields fields = null;
            string strTable = "";
            // Each row's table, numbered in the order the recordset gives the tables.
            Dictionary<Dictionary<string, dynamic>, int> tableOfRow = new Dictionary<Dictionary<string, dynamic>, int>();
            int tableNo = 0;
            while (!rs.EOF)
            {
                Dictionary<string,dynamic> row = new Dictionary<string,dynamic>();
                // getColumns runs only when TABLE_NAME differs from the previous row's. Rows of
                // one table that arrive together therefore share one query and one table number,
                // and a table whose rows come back split gets queried again under a new number.
                if (rs.Fields["TABLE_NAME"].Value != strTable)
                {
                    // The one-row query supplies the ADODB Fields whose size, scale, attributes
                    // and collation properties are read below.
                    fields = getColumns(rs.Fields["TABLE_NAME"].Value);
                    strTable = rs.Fields["TABLE_NAME"].Value;
                    tableNo++;
                }
                tableOfRow.Add(row, tableNo);
                Table table = tables[rs.Fields["TABLE_NAME"].Value];
                // Both lookups throw on a name missing from the catalog, which ends the call with
                // an error code.
                Column column = table.Columns[rs.Fields["COLUMN_NAME"].Value];

                row.Add("name", column.Name);
                row.Add("allow_zero_length", column.Properties["Jet OLEDB:Allow Zero Length"].Value);
                row.Add("default_value", rs.Fields["COLUMN_DEFAULT"].Value);
                row.Add("ordinal_position", rs.Fields["ORDINAL_POSITION"].Value);
                // See defColumnAttribute for how the code is picked; the fields argument feeds its
                // ADODB attribute test.
                row.Add("attributes", defColumnAttribute(column, fields));
                // Attributes holds flags: a column with the nullable flag is not required, whatever
                // other flag it carries.
                if (column.Attributes.HasFlag(ADOX.ColumnAttributesEnum.adColNullable))
                {
                    row.Add("required", false);
                }
                else
                {
                    row.Add("required", true);
                }
                // Size, decimal scale and collating order are read from the one-row query's field
                // with the same name as the column, because these values come from ADODB fields
                // rather than from the ADOX column.
                row.Add("size", fields[column.Name].DefinedSize);
                // Names come from getDataType, so two type codes can print the same name; 6 and
                // 130 both give "char".
                row.Add("type", getDataType((int)column.Type));
                
                row.Add("collating_order", fields[column.Name].Properties["COLLATINGSEQUENCE"].Value);
                // AutoIncrement is cast to bool, and the result is written as "S" or "N" rather
                // than as a boolean.
                if ((bool)column.Properties["AutoIncrement"].Value)
                {
                    row.Add("auto_incr_field", "S");
                }
                else
                {
                    row.Add("auto_incr_field", "N");
                }
                row.Add("decimal", fields[column.Name].NumericScale);
                row.Add("unicode", column.Properties["Jet OLEDB:Compressed UNICODE Strings"].Value);

                list.Add(row);
                rs.MoveNext();
            }

            // Each table's columns stay together, in ordinal position.
            list = list.OrderBy(a => tableOfRow[a]).ThenBy(a => a["ordinal_position"]).ToList();
            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(list);
                
            return strData;
        }
        /// <summary>
        /// Emits a row for each catalog table whose Type passes the tipo filter. The id counts only
        /// emitted rows, from 0: with three tables where the second is filtered out, the ids are 0
        /// and 1.
        /// </summary>
        public string serializeTablesJson(Tables tables, string tipo)
        {
            List<Dictionary<string, dynamic>> list = new List<Dictionary<string, dynamic>>();
            int id = 0;
            foreach (Table table in tables)
            {
                bool filtro;
                // A leading "!" inverts the test: "!LINK" keeps every table whose Type is not
                // exactly LINK, while "LINK" keeps only those whose Type is. Both comparisons are
                // exact and case-sensitive.
                if (tipo.IndexOf("!") == 0)
                {
                    filtro = table.Type != tipo.Substring(1);
                }
                else
                {
                    filtro = table.Type == tipo;
                }
                if (filtro)
                {
                    Dictionary<string,dynamic>row = new Dictionary<string,dynamic>();
                    if (table.Type == "LINK")
                    {
                        // The path is the link's data source, a backslash and the remote table
                        // name, after which every '#' becomes '.'. So "D" with "T#x" gives
                        // "D\T.x".
                        string strPath = (string)table.Properties["Jet OLEDB:Link Datasource"].Value + @"\" + table.Properties["Jet OLEDB:Remote Table Name"].Value;
                        strPath = strPath.Replace('#', '.');
                        // When that file is absent the row gets an Error entry and no fields,
                        // indexes or attribute entries, and it still uses up an id.
                        if (!File.Exists(strPath))
                        {
                            row.Add("id", id++);
                            // Names go through toLatin1 in both branches of the list.
                            row.Add("name", toLatin1(table.Name));
                            row.Add("data_created", table.DateCreated);
                            row.Add("last_updated", table.DateModified);
                            row.Add("type", table.Type);
                            row.Add("Error", "Missing Linked Table");

                            list.Add(row);
                            continue;
                        }
                    }
                    row.Add("id", id++);
                    row.Add("name", toLatin1(table.Name));
                    row.Add("data_created", table.DateCreated);
                    row.Add("last_updated", table.DateModified);
                    row.Add("fields", table.Columns.Count);
                    row.Add("indexes", table.Indexes.Count);
                    // See defTableAttribute; the first matching link or type test decides the
                    // code.
                    row.Add("attribute", defTableAttribute(table));
                    row.Add("type", table.Type);
                    list.Add(row);
                }
            }
            
            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(list);
            return strData;
        }

        /// <summary>
        /// Round-trips the text through UTF-8 bytes into ISO-8859-1, so Latin-1 characters such as
        /// "é" come back unchanged, while characters outside it are replaced by the encoding's
        /// fallback, by default "?".
        /// </summary>
        private string toLatin1(string valor)
        {
            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(valor);

            bytes = Encoding.Convert (Encoding.UTF8, latin1, bytes);
            string result = latin1.GetString(bytes);

            return result;

        }
        
        /// <summary>
        /// Single-table summary in the same shape as a serializeTablesJson row. id is always 0,
        /// there is no type filter, and a table that is not a missing link keeps its name as is,
        /// without toLatin1.
        /// </summary>
        public string serializeJson(Table table)
        {
            List<Dictionary<string, dynamic>> list = new List<Dictionary<string, dynamic>>();
            int id = 0;

            Dictionary<string,dynamic>row = new Dictionary<string,dynamic>();
            if (table.Type == "LINK")
            {
                string strPath = (string)table.Properties["Jet OLEDB:Link Datasource"].Value + @"\" + table.Properties["Jet OLEDB:Remote Table Name"].Value;
                strPath = strPath.Replace('#', '.');
                if (!File.Exists(strPath))
                {
                    row.Add("id", id++);
                    row.Add("name", toLatin1(table.Name));
                    row.Add("data_created", table.DateCreated);
                    row.Add("last_updated", table.DateModified);
                    row.Add("type", table.Type);
                    row.Add("Error", "Missing Linked Table");

                    list.Add(row);
                    return Newtonsoft.Json.JsonConvert.SerializeObject(list);
                }
            }
            row.Add("id", id++);
            row.Add("name", table.Name);
            row.Add("data_created", table.DateCreated);
            row.Add("last_updated", table.DateModified);
            row.Add("fields", table.Columns.Count);
            row.Add("indexes", table.Indexes.Count);
            row.Add("attribute", defTableAttribute(table));
            row.Add("type", table.Type);
            list.Add(row);
                
            string strData = Newtonsoft.Json.JsonConvert.SerializeObject(list);
            return strData;
        }

        /// <summary>
        /// Maps the ADOX DataTypeEnum value, cast to int, to a type name; any code not listed
        /// returns "Undefened". Example: 202 gives "text" and 3 gives "long".
        /// </summary>
        private string getDataType(int dataType)
        {
            string toReturnType;
            switch (dataType)
            {
                case 202:
                    toReturnType = "text";
                    break;
                case 20:
                    toReturnType = "big_int";
                    break;
                case 17:
                    toReturnType = "byte";
                    break;
                case 130:
                    toReturnType = "char";
                    break;
                case 204:
                    toReturnType = "binary";
                    break;
                case 11:
                    toReturnType = "boolean";
                    break;
                case 6:
                    toReturnType = "char";
                    break;
                case 7:
                    toReturnType = "date";
                    break;
                case 131:
                    toReturnType = "decimal";
                    break;
                case 5:
                    toReturnType = "double";
                    break;
                case 72:
                    toReturnType = "guid";
                    break;
                case 2:
                    toReturnType = "integer";
                    break;
                case 3:
                    toReturnType = "long";
                    break;
                case 205:
                    toReturnType = "long_binary";
                    break;
                case 203:
                    toReturnType = "memo";
                    break;
                case 139:
                    toReturnType = "numeric";
                    break;
                case 4:
                    toReturnType = "single";
                    break;
                case 134:
                    toReturnType = "time";
                    break;
                case 135:
                    toReturnType = "timestamp";
                    break;
                default:
                    toReturnType = "Undefened";
                    break;
            }

            return toReturnType;
        }

        /// <summary>
        /// Opens a query limited to one row only to get its Fields collection, which describes the
        /// selected columns even when the table has no rows.
        /// </summary>
        private Fields getColumns(string tableName)
        {
            Recordset rsAux = new Recordset(); 
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT TOP 1 * FROM ");
            sbSql.Append("[");
            // Brackets quote the name, and doubling each "]" keeps a name such as "a]b" inside
            // them as "[a]]b]".
            sbSql.Append(tableName.Replace("]", "]]"));
            sbSql.Append("]");
            rsAux.Open(sbSql.ToString(), conn); 

            return rsAux.Fields;
        }

        /// <summary>
        /// Rewrites a view's SQL so it returns at most one row, then opens it only for its Fields
        /// collection; the views flag only selects this overload.
        /// </summary>
        private Fields getColumns(string sql, bool views)
        {
            Recordset rsAux = new Recordset(); 
            // The tests run with the longest prefix first: each TOP form before its plain form,
            // and DISTINCTROW before DISTINCT, because "SELECT DISTINCT" is also the start of
            // "SELECT DISTINCTROW" and would otherwise catch that SQL.
            if (sql.IndexOf("SELECT ALL TOP") == 0)
            {
                                
                // Finds the space after the existing TOP count and puts 1 in its place, so "SELECT
                // ALL TOP 25 a FROM t" becomes "SELECT ALL TOP 1 a FROM t".
                int i = sql.IndexOf(" ","SELECT ALL TOP ".Length);
                               
                sql = sql.Substring(0,"SELECT ALL TOP ".Length) + 1 + sql.Substring(i);
            }
            else if (sql.IndexOf("SELECT DISTINCT TOP") == 0)
            {
                int i = sql.IndexOf(" ","SELECT DISTINCT TOP ".Length);
                               
                sql = sql.Substring(0,"SELECT DISTINCT TOP ".Length) + 1 + sql.Substring(i);                
            }
            else if (sql.IndexOf("SELECT DISTINCTROW TOP") == 0)
            {
                int i = sql.IndexOf(" ","SELECT DISTINCTROW TOP ".Length);
                               
                sql = sql.Substring(0,"SELECT DISTINCTROW TOP ".Length) + 1 + sql.Substring(i);                
            }
            else if (sql.IndexOf("SELECT DISTINCTROW") == 0)
            {
                // Inserts TOP 1 right after the qualifier, so "SELECT DISTINCTROW a FROM t"
                // becomes "SELECT DISTINCTROW TOP 1 a FROM t".
                sql = ReplaceFirst(sql, "SELECT DISTINCTROW", "SELECT DISTINCTROW TOP 1");
            }
            else if (sql.IndexOf("SELECT DISTINCT") == 0)
            {
                sql = ReplaceFirst(sql, "SELECT DISTINCT", "SELECT DISTINCT TOP 1");
            }
            else if (sql.IndexOf("SELECT ALL") == 0)
            {
                sql = ReplaceFirst(sql, "SELECT ALL", "SELECT ALL TOP 1");
            }
            else if (sql.IndexOf("SELECT TOP") == 0)
            {
                int i = sql.IndexOf(" ","SELECT TOP ".Length);
                               
                sql = sql.Substring(0,"SELECT TOP ".Length) + 1 + sql.Substring(i);                
            }
            else
            {
                // Any other text gets TOP 1 after its first uppercase "SELECT", wherever that
                // occurs; text containing no uppercase "SELECT" runs unchanged and without a row
                // limit.
                sql = ReplaceFirst(sql, "SELECT", "SELECT TOP 1");
            }

            
            rsAux.Open(sql, conn); 

            return rsAux.Fields;
        }


        /// <summary>
        /// Replaces only the first occurrence and returns the text unchanged when search is absent.
        /// Example: "SELECT a FROM SELECTED" with "SELECT TOP 1" gives "SELECT TOP 1 a FROM
        /// SELECTED".
        /// </summary>
        private string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }


        private Recordset getColumnsView(string tableName)
        {
            // The restriction array is in catalog, schema, table, column order, with only the
            // table name set.
            return conn.OpenSchema(SchemaEnum.adSchemaColumns,new object[]{null,null,tableName,null});
        }
        /// <summary>
        /// Returns the first matching attribute code in this order: auto-increment 16, fixed 1,
        /// hyperlink 32768, the field's attribute flag 4 gives 32, otherwise 2. The earlier checks
        /// win, so an auto-increment hyperlink reports 16. Because the fixed branch already
        /// returned, the final else that returns 0 is never reached.
        /// </summary>
        private int defColumnAttribute(ADOX.Column column, ADODB.Fields fields )
        {
            // AutoIncrement and Jet OLEDB:Hyperlink are cast straight to bool, so the column must
            // expose both as booleans for this method to return.
            if ((bool)column.Properties["AutoIncrement"].Value)
            {
                return 16;
            }
            else 
            if (column.Attributes.HasFlag(ADOX.ColumnAttributesEnum.adColFixed))
            {
                return 1;
            }
            else 
            if ((bool)column.Properties["Jet OLEDB:Hyperlink"].Value)
            {
                return 32768;
            }
            else
            if ((fields[column.Name].Attributes & 4) == 4)
            {
                return 32;
            }
            else
            if (column.Attributes != ADOX.ColumnAttributesEnum.adColFixed)
            {
                return 2;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first match in this order: exclusive link, cached link password, LINK type,
        /// PASS-THROUGH type, otherwise 0. A LINK table with Exclusive Link set therefore reports
        /// 65537, not 1073741825.
        /// </summary>
        private int defTableAttribute(Table table)
        {
            if ((bool)table.Properties["Jet OLEDB:Exclusive Link"].Value)
            {
                return 65537;
            }
            else if ((bool)table.Properties["Jet OLEDB:Cache Link Name/Password"].Value)
            {
                return 131073;
            }
            else if (table.Type == "LINK")
            {
                return 1073741825;
            }
            else if (table.Type == "PASS-THROUGH")
            {
                return 536870913;
            }
            else
            {
                return 0;
            }
        }

        // resultado das informações das views / VIEW
        private string serializeNM(Recordset rs, Views views)
        {
            // Gets the view rows as JSON and parses them back into dictionaries; dates come back
            // from the parse as DateTime values and print in the current culture's format.
            StringBuilder sbData = new StringBuilder();

            string strData = serializeJson(rs, views);
            List<Dictionary<string, dynamic>> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string,dynamic>>>(strData);
            foreach (Dictionary<string,dynamic> row in list)
            {
                if (sbData.Length > 0)
                {
                    // The separator goes only between rows, so a single row gets no sep1 and an
                    // empty list gives an empty string.
                    sbData.Append(sep1);
                }
                int i = 1;

                foreach (string key in row.Keys)
                {

                    sbData.Append(key);
                    sbData.Append(sep3);
                    // A null value, such as a missing date, is appended as an object.
                    sbData.Append((object)row[key]);
                    // Example: a row with keys name, date_created, last_updated and fields gets
                    // three sep2s, none after the fields value.
                    if (i < row.Keys.Count)
                    {
                        sbData.Append(sep2);
                    }
                    i++;
                }
            }
                
            return sbData.ToString();
        }

        // resultado das informações das Relações / RELATION
        private string serializeNM(Tables tables, bool isRelations)
        {
            // Flattens the JSON relation rows: scalar keys use sep3 and sep2 as elsewhere, and the
            // nested "fields" object is written as its own group of pairs joined by sep6 and sep4.
            StringBuilder sbData = new StringBuilder();

            string strData = serializeJson(tables, true);
            List<Dictionary<string, dynamic>> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string,dynamic>>>(strData);
            foreach (Dictionary<string,dynamic> row in list)
            {
                if (sbData.Length > 0)
                {
                    sbData.Append(sep1);
                }
                int i = 1;

                foreach (string key in row.Keys)
                {
                    if (key == "fields")
                    {
                        sbData.Append(key);
                        sbData.Append(sep3);
                        int j = 1;
                        // After the JSON round trip a nested object comes back as a JObject rather
                        // than a dictionary, so it is cast and converted before its entries can be
                        // walked.
                        JObject jObject = (JObject)row[key];
                        Dictionary<string,dynamic> fields = jObject.ToObject<Dictionary<string,dynamic>>();
                        foreach (string campo in fields.Keys)
                        {
                            if (j > 1)
                            {
                                // Example: fields {name: x, foreign_name: y} becomes "fields",
                                // sep3, "name", sep6, "x", sep4, "foreign_name", sep6, "y".
                                sbData.Append(sep4);
                            }
                            sbData.Append(campo);
                            sbData.Append(sep6);
                            sbData.Append(fields[campo]);
                            // The sep5 separator is written only for entries before the
                            // second-to-last one. serializeJson builds two entries, name and
                            // foreign_name, so Count - 1 is 1 and sep5 is never written.
                            if (j < (fields.Keys.Count - 1))
                            {
                                sbData.Append(sep5);
                            }
                            j++;
                        }
                    }
                    else
                    {
                        sbData.Append(key);
                        sbData.Append(sep3);
                        sbData.Append(row[key]);
                        // The counter i only advances for non-"fields" keys, while Count includes
                        // "fields", so each of them is followed by sep2. "fields" is the last key,
                        // so the row still ends without a sep2.
                        if (i < row.Keys.Count)
                        {
                            sbData.Append(sep2);
                        }
                        i++;
                    }
                }
            }
                
            return sbData.ToString();
        }

        private string serializeNM(Table table, bool isRelations)
        {
            // Single-table relation text with the same layout as the catalog-wide version.
            StringBuilder sbData = new StringBuilder();


            string strData = serializeJson(table, true);
            List<Dictionary<string, dynamic>> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string,dynamic>>>(strData);
            foreach (Dictionary<string,dynamic> row in list)
            {
                if (sbData.Length > 0)
                {
                    sbData.Append(sep1);
                }
                int i = 1;

                foreach (string key in row.Keys)
                {
                    if (key == "fields")
                    {
                        sbData.Append(key);
                        sbData.Append(sep3);
                        int j = 1;
                        JObject jObject = (JObject)row[key];
                        Dictionary<string,dynamic> fields = jObject.ToObject<Dictionary<string,dynamic>>();
                        foreach (string campo in fields.Keys)
                        {
                            if (j > 1)
                            {
                                sbData.Append(sep4);
                            }
                            sbData.Append(campo);
                            sbData.Append(sep6);
                            sbData.Append(fields[campo]);
                            // Same rule as the all-tables version. For the two-entry "fields"
                            // dictionary, no sep5 is appended.
                            if (j < (fields.Keys.Count - 1))
                            {
                                sbData.Append(sep5);
                            }
                            j++;
                        }
                    }
                    else
                    {
                        sbData.Append(key);
                        sbData.Append(sep3);
                        sbData.Append(row[key]);
                        if (i < row.Keys.Count)
                        {
                            sbData.Append(sep2);
                        }
                        i++;
                    }
                }
            }
                
            return sbData.ToString();
        }
        // resultado das informações dos indices / INDEX
        private string serializeNM(Recordset rs, Tables tables, bool isIndex)
        {
            // Booleans from the index rows print as True or False, and the column list keeps its
            // "+A+B" form.
            StringBuilder sbData = new StringBuilder();

            string strData = serializeJson(rs, tables, isIndex);
            List<Dictionary<string, dynamic>> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string,dynamic>>>(strData);
            foreach (Dictionary<string,dynamic> row in list)
            {
                if (sbData.Length > 0)
                {
                    sbData.Append(sep1);
                }
                int i = 1;

                foreach (string key in row.Keys)
                {
                    sbData.Append(key);
                    sbData.Append(sep3);
                    sbData.Append(row[key]);
                    if (i < row.Keys.Count)
                    {
                        sbData.Append(sep2);
                    }
                    i++;
                }
            }
                
            return sbData.ToString();
        }

        private string serializeNM(Table table, string strIndex)
        {
            // Same layout as the schema-driven index text, fed from the table's Indexes
            // collection.
            StringBuilder sbData = new StringBuilder();

            string strData = serializeJson(table, strIndex);
            List<Dictionary<string, dynamic>> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string,dynamic>>>(strData);
            foreach (Dictionary<string,dynamic> row in list)
            {
                if (sbData.Length > 0)
                {
                    sbData.Append(sep1);
                }
                int i = 1;

                foreach (string key in row.Keys)
                {
                    sbData.Append(key);
                    sbData.Append(sep3);
                    sbData.Append(row[key]);
                    if (i < row.Keys.Count)
                    {
                        sbData.Append(sep2);
                    }
                    i++;
                }
            }
                
            return sbData.ToString();
        }

        // resultado das informações dos campos / FIELD
        private string serializeNM(Recordset rs, Tables tables)
        {
            // The text keeps the sorted order of the JSON list, so rows still follow table order
            // and then ordinal position.
            StringBuilder sbData = new StringBuilder();

            string strData = serializeJson(rs, tables);
            List<Dictionary<string, dynamic>> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string,dynamic>>>(strData);
            foreach (Dictionary<string,dynamic> row in list)
            {
                if (sbData.Length > 0)
                {
                    sbData.Append(sep1);
                }
                int i = 1;

                foreach (string key in row.Keys)
                {
                    sbData.Append(key);
                    sbData.Append(sep3);
                    // A null value, such as a column with no default, is appended as an object.
                    sbData.Append((object)row[key]);
                    if (i < row.Keys.Count)
                    {
                        sbData.Append(sep2);
                    }
                    i++;
                }
            }
                
            return sbData.ToString();
        }

        private string serializeNM(Table table)
        {
            // Builds the single-table text directly, with id always 0. Its keys are "date_created"
            // and "attributes", where the JSON form writes "data_created" and "attribute".
            StringBuilder sbData = new StringBuilder();

            if (table.Type == "LINK")
            {
                string strPath = (string)table.Properties["Jet OLEDB:Link Datasource"].Value + @"\" + table.Properties["Jet OLEDB:Remote Table Name"].Value;
                strPath = strPath.Replace('#', '.');
                if (!File.Exists(strPath))
                {
                    // For a missing linked file the Error pair comes before type, no fields,
                    // indexes or attributes pairs are written, and the text ends with the type
                    // value.
                    sbData.Append("id");
                    sbData.Append(sep3);
                    sbData.Append(0);
                    sbData.Append(sep2);
                    sbData.Append("name");
                    sbData.Append(sep3);
                    sbData.Append(table.Name);
                    sbData.Append(sep2);
                    sbData.Append("date_created");
                    sbData.Append(sep3);
                    // DateCreated and DateModified are appended as objects, so their text follows
                    // the current culture's date format.
                    sbData.Append(table.DateCreated);
                    sbData.Append(sep2);
                    sbData.Append("last_updated");
                    sbData.Append(sep3);
                    sbData.Append(table.DateModified);
                    sbData.Append(sep2);
                    sbData.Append("Error");
                    sbData.Append(sep3);
                    sbData.Append("Missing Linked Table");
                    sbData.Append(sep2);
                    sbData.Append("type");
                    sbData.Append(sep3);
                    sbData.Append(table.Type);
                    return sbData.ToString();
                }
            }
            sbData.Append("id");
            sbData.Append(sep3);
            sbData.Append(0);
            sbData.Append(sep2);
            sbData.Append("name");
            sbData.Append(sep3);
            sbData.Append(table.Name);
            sbData.Append(sep2);
            sbData.Append("date_created");
            sbData.Append(sep3);
            sbData.Append(table.DateCreated);
            sbData.Append(sep2);
            sbData.Append("last_updated");
            sbData.Append(sep3);
            sbData.Append(table.DateModified);
            sbData.Append(sep2);
            sbData.Append("fields");
            sbData.Append(sep3);
            sbData.Append(table.Columns.Count);
            sbData.Append(sep2);
            sbData.Append("indexes");
            sbData.Append(sep3);
            sbData.Append(table.Indexes.Count);
            sbData.Append(sep2);
            sbData.Append("attributes");
            sbData.Append(sep3);
            sbData.Append(defTableAttribute(table));
            sbData.Append(sep2);
            sbData.Append("type");
            sbData.Append(sep3);
            sbData.Append(table.Type);
                
            return sbData.ToString();
        }

        private string serializeTablesNM(Tables tables, string tipo)
        {
            // Separator twin of serializeTablesJson, with the same tipo filter, id counting and
            // missing-link check; names are written without toLatin1.
            StringBuilder sbData = new StringBuilder();
            int id = 0;

            foreach (Table table in tables)
            {
                bool filtro;
                if (tipo.IndexOf("!") == 0)
                {
                    filtro = table.Type != tipo.Substring(1);
                }
                else
                {
                    filtro = table.Type == tipo;
                }
                if (filtro)
                {
                    // Every included table appends text, so this length test puts sep1 between
                    // tables and never before the first one.
                    if (sbData.Length > 0)
                    {
                        sbData.Append(sep1);
                    }
                    if (table.Type == "LINK")
                    {
                        string strPath = (string)table.Properties["Jet OLEDB:Link Datasource"].Value + @"\" + table.Properties["Jet OLEDB:Remote Table Name"].Value;
                        strPath = strPath.Replace('#', '.');
                        if (!File.Exists(strPath))
                        {
                            sbData.Append("id");
                            sbData.Append(sep3);
                            sbData.Append(id++);
                            sbData.Append(sep2);
                            sbData.Append("name");
                            sbData.Append(sep3);
                            sbData.Append(table.Name);
                            sbData.Append(sep2);
                            sbData.Append("date_created");
                            sbData.Append(sep3);
                            sbData.Append(table.DateCreated);
                            sbData.Append(sep2);
                            sbData.Append("last_updated");
                            sbData.Append(sep3);
                            sbData.Append(table.DateModified);
                            sbData.Append(sep2);
                            sbData.Append("Error");
                            sbData.Append(sep3);
                            sbData.Append("Missing Linked Table");
                            sbData.Append(sep2);
                            sbData.Append("type");
                            sbData.Append(sep3);
                            sbData.Append(table.Type);
                            // Skips the full record, so a missing-link entry ends with its type
                            // value and the next table starts with sep1.
                            continue;
                        }
                    }
                    sbData.Append("id");
                    sbData.Append(sep3);
                    sbData.Append(id++);
                    sbData.Append(sep2);
                    sbData.Append("name");
                    sbData.Append(sep3);
                    sbData.Append(table.Name);
                    sbData.Append(sep2);
                    sbData.Append("date_created");
                    sbData.Append(sep3);
                    sbData.Append(table.DateCreated);
                    sbData.Append(sep2);
                    sbData.Append("last_updated");
                    sbData.Append(sep3);
                    sbData.Append(table.DateModified);
                    sbData.Append(sep2);
                    sbData.Append("fields");
                    sbData.Append(sep3);
                    sbData.Append(table.Columns.Count);
                    sbData.Append(sep2);
                    sbData.Append("indexes");
                    sbData.Append(sep3);
                    sbData.Append(table.Indexes.Count);
                    sbData.Append(sep2);
                    sbData.Append("attributes");
                    sbData.Append(sep3);
                    sbData.Append(defTableAttribute(table));
                    sbData.Append(sep2);
                    sbData.Append("type");
                    sbData.Append(sep3);
                    sbData.Append(table.Type);
                }
            }
                
            return sbData.ToString();
        }

        public void close()
        {
            // conn is null if connect never ran, and then this call throws.
            conn.Close();
        }
    }
}
