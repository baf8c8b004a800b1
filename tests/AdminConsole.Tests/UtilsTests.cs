/*
 * Checks that Utils.CombineMessages separates messages by one blank line, drops null and empty
 * ones, and returns empty text when given none.
 */
using Xunit;

namespace TelneLor.Server.AdminConsole.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void MessagesAreJoinedWithABlankLineAndEmptyOnesLeftOut()
        {
            var nl = System.Environment.NewLine;
            Assert.Equal("a" + nl + nl + "b", Utils.CombineMessages(new[] { "a", null, string.Empty, "b" }));
            Assert.Equal(string.Empty, Utils.CombineMessages(new string[0]));
        }
    }
}
