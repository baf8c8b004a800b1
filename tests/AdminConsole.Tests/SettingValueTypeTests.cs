/*
 * Builds Setting objects from one-row data tables and checks how
 * SettingValueType.GetSettingValueTypeFrom maps each one to the console class named in its
 * ValueTypeClass. One test reads every Settings insert from the database creation script and
 * resolves each named class, so a value type added to the schema without a console class fails
 * here. The remaining tests cover an unknown class name, the forwarding-type labels and what the
 * display value shows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Csla.Data;
using TelneLor.Server.BusinessObjects;
using Xunit;

namespace TelneLor.Server.AdminConsole.Tests
{
    /// <summary>
    /// A setting's ValueTypeClass names the console class that shows and edits its value.
    /// </summary>
    public class SettingValueTypeTests
    {
        private static Setting SettingOf(string name, string value, string valueTypeClass)
        {
            // String columns for the text fields and integer Visibility and Order columns give a
            // row in the shape the Setting reader constructor is fed.
            var table = new DataTable();
            foreach (var column in new[] { "Name", "DisplayName", "Value", "ValueTypeClass", "ValueDefaultHint", "Description" })
            {
                table.Columns.Add(column, typeof(string));
            }
            table.Columns.Add("Visibility", typeof(int));
            table.Columns.Add("Order", typeof(int));
            // The name also serves as display name; visibility 1 and order 0 are fixed values
            // shared by every setting built here.
            table.Rows.Add(name, name, value, valueTypeClass, string.Empty, string.Empty, 1, 0);

            var reader = new SafeDataReader(table.CreateDataReader());
            // Read moves the reader onto the single row before the constructor reads from it.
            reader.Read();
            // The reader constructor is non-public, so it is found by reflection with its exact
            // parameter type.
            var constructor = typeof(Setting).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SafeDataReader) }, null);
            return (Setting)constructor.Invoke(new object[] { reader });
        }

        [Fact]
        public void EverySettingOfTheDatabaseHasItsValueTypeInTheConsole()
        {
            var schema = File.ReadAllText(TestPaths.SourceFile(Path.Combine("TelneLor.Server.Configuration.Tools", "src", "Configuration", "Tools", "CreateDatabase.sqlce")));
            // The lazy [^;]*? spans from INSERT to VALUES without crossing a semicolon, keeping
            // each match inside one statement. The groups take the first three quoted values in
            // order: VALUES (N'A', N'B', N'C' gives name A, value B and class C.
            var rows = Regex.Matches(schema, @"INSERT INTO \[Settings\][^;]*?VALUES\s*\(N?'([^']*)',\s*N?'[^']*',\s*N?'([^']*)',\s*N?'([^']*)'");
            // An empty match list would let the loop pass without checking anything, so at least
            // one row is required.
            Assert.NotEmpty(rows);

            // Rows with an empty class name have no value type to resolve and are skipped.
            foreach (Match row in rows.Cast<Match>().Where(r => r.Groups[3].Value.Length > 0))
            {
                var valueType = SettingValueType.GetSettingValueTypeFrom(SettingOf(row.Groups[1].Value, row.Groups[2].Value, row.Groups[3].Value));
                // Matching only the end of the full name checks the class itself, whatever
                // namespace it lives in.
                Assert.EndsWith("." + row.Groups[3].Value, valueType.GetType().FullName);
            }
        }

        [Fact]
        public void AnUnknownValueTypeIsReportedAsAnApplicationError()
        {
            Assert.Throws<ApplicationException>(() => SettingValueType.GetSettingValueTypeFrom(SettingOf("X", "1", "SettingValueTypeNoSuchKind")));
        }

        [Theory]
        [InlineData("0", "DWGUICODE_LK0_55")]
        [InlineData("1", "DWGUICODE_LK0_56")]
        [InlineData("2", "DWGUICODE_LK0_57")]
        public void ForwardingTypeShowsTheLabelOfItsStoredNumber(string stored, string label)
        {
            var valueType = new SettingValueTypeMrcForwardingType(SettingOf("CentralServer_MrcForwardingType", stored, "SettingValueTypeMrcForwardingType"));
            // The expected label comes from the same resources the console reads, for whatever UI
            // culture is current.
            Assert.Equal(Properties.Resources.ResourceManager.GetString(label), valueType.GetDisplayValue());
        }

        [Fact]
        public void AForwardingTypeOutsideTheKnownNumbersIsAnApplicationError()
        {
            // Seven lies outside the stored numbers 0 to 2 that the labels cover.
            var valueType = new SettingValueTypeMrcForwardingType(SettingOf("CentralServer_MrcForwardingType", "7", "SettingValueTypeMrcForwardingType"));
            Assert.Throws<ApplicationException>(() => valueType.GetDisplayValue());
        }

        [Fact]
        public void AnInvisibleStringIsNeverShownWhileOtherKindsShowTheStoredValue()
        {
            Assert.Equal(string.Empty, new SettingValueTypeInvisibleString(SettingOf("S", "secret", "SettingValueTypeInvisibleString")).GetDisplayValue());
            Assert.Equal("8080", new SettingValueTypeInteger(SettingOf("P", "8080", "SettingValueTypeInteger")).GetDisplayValue());
        }
    }
}
