/*
 * Checks the table commands against a fixture database through the shared Run helper, running each
 * test once per command form, JSON and plain, so that both forms must yield the same rows.
 * Run.Rows is used for row results and Run.Reply for single reply codes.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace AccessExec.Tests
{
    public class TablesTests
    {
        [Theory]
        [InlineData("tablesInfoJson")]
        [InlineData("tablesInfo")]
        public void TablesByType(string command)
        {
            // An empty parameter lists the plain tables.
            var tables = Run.Rows(command, "");
            Assert.Equal(new[] { "categories", "products", "orders", "order_lines", "returns" }, tables.Select(row => row["name"]));
            // Ids count from zero in listing order.
            Assert.Equal(new[] { "0", "1", "2", "3", "4" }, tables.Select(row => row["id"]));
            // Row 1 is products, expected to report 6 fields and 3 indexes.
            Assert.Equal(new[] { "6", "3" }, new[] { tables[1]["fields"], tables[1]["indexes"] });

            Assert.Equal(new[] { "order_details", "used_categories" }, Run.Rows(command, "VIEW").Select(row => row["name"]));
            // A parameter of "!TABLE" is expected to give every listed object whose type is not
            // TABLE, here one system table and both views.
            Assert.Equal(new[] { "SYSTEM TABLE", "VIEW", "VIEW" }, Run.Rows(command, "!TABLE").Select(row => row["type"]));
        }

        [Theory]
        [InlineData("tableInfoJson")]
        [InlineData("tableInfo")]
        public void OneTable(string command)
        {
            var table = Assert.Single(Run.Rows(command, "order_lines"));
            Assert.Equal("order_lines", table["name"]);
            Assert.Equal("4", table["fields"]);
            Assert.Equal("1", table["indexes"]);
            Assert.Equal("TABLE", table["type"]);

            // ADO's error for a name the collection does not hold.
            Assert.Equal("-2146825023", Run.Reply(command, "no_such_table"));
        }

        [Fact]
        public void MissingDatabaseRepliesHResultAndCreatesNoFile()
        {
            string database = Path.Combine(Path.GetTempPath(), "accessexec-missing.db");
            // The third argument points at a database path that is not there.
            Assert.Equal("-2147467259", Run.Reply("tablesInfoJson", "", database));
            // The failed open must leave no file behind at that path.
            Assert.False(File.Exists(database));
        }

        [Fact]
        public void UnknownCommandRepliesOne()
        {
            // An unrecognised command name replies "1" instead of giving rows.
            Assert.Equal("1", Run.Reply("dropTable", "products"));
        }
    }
}
