/*
 * Checks the view commands in their JSON and plain forms: listing views with their column counts,
 * and listing one view's columns with name, type and size.
 */
using System.Linq;
using Xunit;

namespace AccessExec.Tests
{
    public class ViewsTests
    {
        [Theory]
        [InlineData("viewsInfoJson")]
        [InlineData("viewsInfo")]
        public void Views(string command)
        {
            // Each view's column count, read by running its SELECT with TOP 1 put in.
            var views = Run.Rows(command, "");
            Assert.Equal(new[] { "order_details", "used_categories" }, views.Select(row => row["name"]));
            // order_details is expected to have 3 columns and used_categories 1.
            Assert.Equal(new[] { "3", "1" }, views.Select(row => row["fields"]));
        }

        [Theory]
        [InlineData("viewsColumnsInfoJson")]
        [InlineData("viewsColumnsInfo")]
        public void ViewColumns(string command)
        {
            var columns = Run.Rows(command, "order_details");
            Assert.Equal(new[] { "order_id", "name", "quantity" }, columns.Select(row => row["name"]));
            Assert.Equal(new[] { "long", "text", "long" }, columns.Select(row => row["type"]));
            // The text column name reports a size of 50.
            Assert.Equal("50", columns[1]["size"]);

            Assert.Equal("-2146825023", Run.Reply(command, "no_such_view"));
        }
    }
}
