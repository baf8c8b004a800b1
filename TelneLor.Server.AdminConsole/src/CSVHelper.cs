namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Writes values into comma separated files the way a quoting CSV reader reads them back.
    /// </summary>
    public static class CSVHelper
    {
        /// <summary>
        /// A value holding a comma, a quote or a line break is put in quotes, with each quote in
        /// it doubled; any other value is written as it is. Null is written as an empty value.
        /// </summary>
        public static string EscapeStringForCsv(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return value;
            }

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
