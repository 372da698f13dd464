/*
 * Checks the index and relation reports, in both JSON and text form, for the whole file and for
 * one table. Facts and Pair turn a reply's row or column pair into values that can be compared.
 * This lets each test hold one expected list for both forms.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace AccessExec.Tests
{
    public class IndexesRelationsTests
    {
        private static string[] Facts(Dictionary<string, string> index)
        {
            // The order is table, fields, primary, unique and foreign, as each expected array
            // lists them.
            return new[] { index["table"], index["fields"], index["primary"], index["unique"], index["foreign"] };
        }

        [Theory]
        [InlineData("indexesInfoJson")]
        [InlineData("indexesInfo")]
        public void AllIndexes(string command)
        {
            // Keyed by table and name together, because index names such as PrimaryKey are not
            // unique across tables, and ToDictionary throws on a repeated key.
            var indexes = Run.Rows(command, "").ToDictionary(row => row["table"] + "." + row["name"]);
            // The rowid table's INTEGER PRIMARY KEY, which SQLite lists as no index.
            Assert.Equal(new[] { "products", "+id", "True", "True", "False" }, Facts(indexes["products.PrimaryKey"]));
            // ReadIndexes builds this index as clustered, unlike each index that SQLite itself
            // lists.
            Assert.Equal("True", indexes["products.PrimaryKey"]["clustered"]);
            Assert.Equal(new[] { "products", "+category+added", "False", "False", "True" }, Facts(indexes["products.products_category_added"]));
            Assert.Equal(new[] { "products", "+name", "False", "True", "False" }, Facts(indexes["products.products_name"]));
            Assert.Equal(new[] { "categories", "+code", "True", "True", "False" }, Facts(indexes["categories.sqlite_autoindex_categories_1"]));
            Assert.Equal(6, indexes.Count);
        }

        [Theory]
        [InlineData("tblIndexesInfoJson")]
        [InlineData("tblIndexesInfo")]
        public void TableIndexes(string command)
        {
            var indexes = Run.Rows(command, "products");
            // ReadIndexes inserts the rowid key at position 0, so it comes ahead of the listed
            // indexes.
            Assert.Equal(new[] { "PrimaryKey", "products_category_added", "products_name" }, indexes.Select(row => row["name"]));
            Assert.Equal(new[] { "products", "+category+added", "False", "False", "True" }, Facts(indexes[1]));

            // The key of categories is SQLite's own autoindex with origin pk, which stops
            // ReadIndexes from adding a PrimaryKey entry, so exactly one index is expected.
            var key = Assert.Single(Run.Rows(command, "categories"));
            Assert.Equal(new[] { "categories", "+code", "True", "True", "False" }, Facts(key));
        }

        // A relation's column pair, as each form writes it.
        private static string Pair(string command, string name, string foreignName)
        {
            // Rows writes a JSON object in compact form, so the expected JSON text carries no
            // spaces.
            return command.EndsWith("Json") ? "{\"name\":\"" + name + "\",\"foreign_name\":\"" + foreignName + "\"}" : "namenm%nm" + name + "nm*nmforeign_namenm%nm" + foreignName;
        }

        [Theory]
        [InlineData("relationsInfoJson")]
        [InlineData("relationsInfo")]
        public void AllRelations(string command)
        {
            var relations = Run.Rows(command, "").Select(row => new[] { row["table"], row["foreign_table"], row["attributes"], row["fields"] });
            Assert.Equal(new[]
            {
                new[] { "products", "categories", "256", Pair(command, "category", "code") },
                new[] { "order_lines", "products", "0", Pair(command, "product_id", "id") },
                new[] { "order_lines", "orders", "4096", Pair(command, "order_id", "id") },
                // A key on two columns: a row per column.
                new[] { "returns", "order_lines", "0", Pair(command, "order_id", "order_id") },
                new[] { "returns", "order_lines", "0", Pair(command, "line", "line") },
            }, relations);
        }

        [Theory]
        [InlineData("tblRelationsInfoJson")]
        [InlineData("tblRelationsInfo")]
        public void TableRelations(string command)
        {
            var relations = Run.Rows(command, "order_lines");
            Assert.Equal(new[] { "products", "orders" }, relations.Select(row => row["foreign_table"]));
            Assert.Equal(new[] { "0", "4096" }, relations.Select(row => row["attributes"]));
            Assert.Equal(Pair(command, "order_id", "id"), relations[1]["fields"]);
            // Two keys give two names; ReadKeys builds each name from the table and the key's id.
            Assert.Equal(2, relations.Select(row => row["name"]).Distinct().Count());

            var columns = Run.Rows(command, "returns");
            Assert.Equal(new[] { Pair(command, "order_id", "order_id"), Pair(command, "line", "line") }, columns.Select(row => row["fields"]));
            // Both rows of returns come from one two-column key, so they share a name.
            Assert.Single(columns.Select(row => row["name"]).Distinct());

            // categories is only referred to, by products, and holds no foreign key of its own, so
            // its reply is empty.
            Assert.Equal(command.EndsWith("Json") ? "[]" : "", Run.Reply(command, "categories"));
        }
    }
}
