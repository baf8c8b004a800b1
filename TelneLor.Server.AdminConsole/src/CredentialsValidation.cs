using System;
using System.Text.RegularExpressions;

namespace TelneLor.Server.AdminConsole
{
    class CredentialsValidation
    {
        /// <summary>
        /// Minimum length enforced by CheckPasswordRule: a 7-character password fails and an
        /// 8-character one passes.
        /// </summary>
        const int MinimalPasswordLength = 8;

        /// <summary>
        /// A null name returns false and leaves e.Description untouched; any other name gets its
        /// description from IsValidUserName.
        /// </summary>
        public static bool CheckLoginNameRule(string loginName, RuleArgs e)
        {
            var result = false;

            if (loginName != null)
            {
                result = IsValidUserName(loginName, e);
            }

            return result;
        }

        internal static bool ValidatePasswords(string newPassword, string confirmPassword, string messageBoxTitle)
        {
            // Ordinal comparison, so passwords differing only in letter case count as a mismatch.
            if (string.Equals(newPassword, confirmPassword, StringComparison.Ordinal))
            {
                var rule = new RuleArgs("Password");

                var result = CheckPasswordRule(newPassword, rule);

                if (!result)
                {
                    // The description was set by CheckPasswordRule only because the check failed.
                    Utils.ShowErrorMessage(rule.Description, messageBoxTitle);
                    return false;
                }
            }
            else
            {
                Utils.ShowErrorMessage(Properties.Resources.DWGUICODE_OK0_23, messageBoxTitle);
                return false;
            }

            return true;
        }

        public static bool CheckPasswordRule(object target, RuleArgs e)
        {
            var result = false;

            // A target that is not a string becomes null and fails the rule.
            var password = target as string;

            if (!string.IsNullOrEmpty(password) && password.Length >= MinimalPasswordLength)
            {
                result = true;
            }

            if (!result)
            {
                e.Description = Properties.Resources.DWGUICODE_OK0_24;
            }

            return result;
        }

        static bool IsValidUserName(string userName, RuleArgs e)
        {
            // Set before matching, so the message is present even when the name is valid.
            e.Description = Properties.Resources.DWGUICODE_YO0_2;
            // Accepts 1 to 20 characters, none of them a slash, backslash, quote, bracket, colon,
            // pipe, angle bracket, plus, equals, semicolon, comma, question mark, asterisk or
            // space; "john.doe" passes, "john doe" fails.
            return Regex.IsMatch(userName, "^[^\\\\/\"\\[\\]:|<>\\+=;,\\?\\* ]{1,20}$", RegexOptions.IgnoreCase);
        }
    }
}
