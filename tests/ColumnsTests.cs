/*
 * Checks the column reports, in JSON and in text form, against the example database. One test
 * reads a single table's columns by name, the other every column in the file. Both go through Run,
 * which runs the program on a fresh copy of the database each time.
 */
using System.Linq;
using Xunit;

namespace AccessExec.Tests
{
    public class ColumnsTests
    {
        [Theory]
        [InlineData("tblColumnsInfoJson")]
        [InlineData("tblColumnsInfo")]
        public void TableColumns(string command)
        {
            // ToDictionary throws on a repeated name, so this also checks that each column name
            // appears once in the table.
            var columns = Run.Rows(command, "products").ToDictionary(row => row["name"]);
            Assert.Equal(new[] { "id", "name", "price", "category", "added", "notes" }, columns.Keys);

            var id = columns["id"];
            Assert.Equal(new[] { "S", "long", "16" }, new[] { id["auto_incr_field"], id["type"], id["attributes"] });
            var name = columns["name"];
            Assert.Equal(new[] { "50", "text", "True", "N" }, new[] { name["size"], name["type"], name["required"], name["auto_incr_field"] });
            var price = columns["price"];
            Assert.Equal(new[] { "decimal", "2", "0" }, new[] { price["type"], price["decimal"], price["default_value"] });
            // A nullable fixed-width column: not required, and fixed.
            var added = columns["added"];
            Assert.Equal(new[] { "date", "False", "1" }, new[] { added["type"], added["required"], added["attributes"] });
            // A nullable updatable column of variable width.
            Assert.Equal("32", columns["notes"]["attributes"]);

            // An unknown table gives an empty reply: "[]" as JSON, nothing at all as text.
            Assert.Equal(command.EndsWith("Json") ? "[]" : "", Run.Reply(command, "no_such_table"));
        }

        [Theory]
        [InlineData("columnsInfoJson")]
        [InlineData("columnsInfo")]
        public void AllColumns(string command)
        {
            var columns = Run.Rows(command, "");
            // Every column of the tables, sqlite_sequence and the views.
            Assert.Equal(23, columns.Count);
            Assert.Equal("True", columns.Single(row => row["name"] == "placed")["required"]);
            // Size and decimal follow a declared width and scale, as a declaration ending in
            // (10,2) gives DeclaredType a size of 10 and a scale of 2.
            Assert.Equal(new[] { "2", "10" }, new[] { columns.Single(row => row["name"] == "price")["decimal"], columns.Single(row => row["name"] == "price")["size"] });
            Assert.Equal("False", columns.Single(row => row["name"] == "added")["required"]);
        }
    }
}
