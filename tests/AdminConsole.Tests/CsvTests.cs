/*
 * Checks both halves of the CSV path for users. Each value escaped by CSVHelper.EscapeStringForCsv
 * is compared with its expected text. A joined line of escaped values is then read back through a
 * TextFieldParser set to honour quotes, so writer and reader agree. Further tests check how an
 * exported login name splits into domain and user name, and that the two import templates in the
 * test's bin folder hold just one header line each.
 */
using System.IO;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using Xunit;

namespace TelneLor.Server.AdminConsole.Tests
{
    /// <summary>
    /// The users export writes values with CSVHelper and checks files with a quoting
    /// TextFieldParser; the import forms read the templates shipped beside the program.
    /// </summary>
    public class CsvTests
    {
        [Theory]
        [InlineData("jdoe", "jdoe")]
        [InlineData("Doe, John", "\"Doe, John\"")]
        [InlineData("say \"hi\"", "\"say \"\"hi\"\"\"")]
        [InlineData("two\nlines", "\"two\nlines\"")]
        [InlineData(null, "")]
        public void ValuesNeedingQuotesAreQuotedWithQuotesDoubled(string value, string written)
        {
            Assert.Equal(written, CSVHelper.EscapeStringForCsv(value));
        }

        [Fact]
        public void EscapedValuesReadBackUnchangedByTheQuotingParser()
        {
            // The values cover a plain word, an embedded comma, an embedded quote, a CRLF break
            // and an empty string, so each quoting case is read back in one record.
            var values = new[] { "plain", "a,b", "q\"q", "x\r\ny", "" };
            var line = new StringBuilder();
            foreach (var value in values)
            {
                // The first value goes in bare and each later one after a comma; the empty last
                // value leaves the line ending in a comma.
                line.Append(line.Length == 0 ? string.Empty : ",").Append(CSVHelper.EscapeStringForCsv(value));
            }

            using (var parser = new TextFieldParser(new StringReader(line.ToString())))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                // Without quote handling the parser would split "a,b" at its comma and end the
                // record at the break inside "x\r\ny".
                parser.HasFieldsEnclosedInQuotes = true;
                Assert.Equal(values, parser.ReadFields());
            }
        }

        [Theory]
        [InlineData(@"CORP\jdoe", "CORP", "jdoe")]
        [InlineData(@"a\b\jdoe", @"a\b", "jdoe")]
        [InlineData("admin", "", "admin")]
        public void ExportedUserSplitsTheLoginNameAtTheLastBackslash(string loginName, string domain, string username)
        {
            // For a\b\jdoe the split falls at the last backslash, giving domain a\b and user jdoe;
            // admin, with no backslash, gets an empty domain.
            var user = CentralServerLicensedUser.FromLoginName(loginName);
            Assert.Equal(domain, user.Domain);
            Assert.Equal(username, user.Username);
        }

        [Fact]
        public void GatewayTemplateHeaderIsTheOneTheUsersImportRequires()
        {
            var header = File.ReadAllLines(Path.Combine(TestPaths.BinFolder, "ImportUsersTemplate.csv"));
            Assert.Single(header);
            // Splitting both at commas compares the template's header column by column with the
            // header text kept in the console's resources.
            Assert.Equal(Properties.Resources.DWGUICODE_OK0_39.Split(','), header[0].Split(','));
        }

        [Fact]
        public void CentralServerTemplateHoldsOnlyTheHeaderTheImportSkips()
        {
            var lines = File.ReadAllLines(Path.Combine(TestPaths.BinFolder, "ImportUsersForCentralServerTemplate.csv"));
            Assert.Single(lines);
            // Only the count of five columns is checked here, not their names.
            Assert.Equal(5, lines[0].Split(',').Length);
        }
    }
}
