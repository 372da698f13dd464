/*
 * Builds the example database in a new temporary folder from sample.sql, runs the AccessExec entry
 * point on it with a reply path, and returns or parses what it wrote. Reply removes the folder
 * even when the program throws. Rows turns either reply form into a list of key-to-value maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace AccessExec.Tests
{
    // Runs the program's entry point with its six arguments on a fresh copy of the example
    // database, and reads the reply file.
    internal static class Run
    {
        internal static string Reply(string command, string parameter, string database = null)
        {
            string folder = Directory.CreateTempSubdirectory("accessexec").FullName;
            try
            {
                if (database == null)
                {
                    database = Path.Combine(folder, "sample.db");
                    using SqliteConnection connection = new SqliteConnection("Data Source=" + database);
                    connection.Open();
                    using SqliteCommand create = connection.CreateCommand();
                    create.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample.sql"));
                    create.ExecuteNonQuery();
                }
                string reply = Path.Combine(folder, "reply.txt");
                System.Reflection.Assembly.Load("AccessExec").EntryPoint.Invoke(null, new object[] { new[] { database, "", "", command, parameter, reply } });
                return File.ReadAllText(reply);
            }
            finally
            {
                // Pooled connections can keep the database file open, which would make deleting
                // the folder fail.
                SqliteConnection.ClearAllPools();
                Directory.Delete(folder, true);
            }
        }

        // The reply's rows in either form, JSON or text, each a map of key to value as text.
        internal static List<Dictionary<string, string>> Rows(string command, string parameter)
        {
            string reply = Reply(command, parameter);
            if (command.EndsWith("Json"))
            {
                return JArray.Parse(reply).Select(row => ((JObject)row).Properties().ToDictionary(pair => pair.Name, pair => pair.Value.Type == JTokenType.Object ? pair.Value.ToString(Newtonsoft.Json.Formatting.None) : pair.Value.ToString())).ToList();
            }
            // Text rows are split on nm!nm, each row's pairs on nm@nm, and each pair's key and
            // value on nm#nm.
            return reply.Split("nm!nm", StringSplitOptions.RemoveEmptyEntries).Select(row => row.Split("nm@nm").Select(pair => pair.Split("nm#nm")).ToDictionary(pair => pair[0], pair => pair[1])).ToList();
        }
    }
}
