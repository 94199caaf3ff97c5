using System.Text.RegularExpressions;





namespace Utilities {
    /// <summary>
    ///     Validator for e-mailaddresses.
    /// </summary>
    public class EmailValidator {
        /// <summary>
        /// Requires a local part free of spaces, brackets and separators, a domain of 1 to 253
        /// characters, and a final dot with a 2 to 6 alphanumeric suffix.
        /// </summary>
        public static bool Validate(string emailAddress) {
            string strRegex = @"^[^@ \(\)\[\]\\;:,\<\>]+@[a-zA-Z0-9\.\-_]{1,253}\.[a-zA-Z0-9]{2,6}$";
            Match match = Regex.Match(emailAddress, strRegex);
            return match.Success;
        }
    }

    /// <summary>
    ///     Validator for passwords.
    /// </summary>
    public class PasswordValidator {
        /// <summary>
        ///     Can be printable characters, 6 or more characters.
        /// </summary>
        public static bool Validate(string pValue) {
            if (string.IsNullOrEmpty(pValue)) {
                return false;
            }
            
            // Any 6 or more characters other than a newline pass; there is no upper limit.
            string strRegex = @"^.{6,}$";
            Match match = Regex.Match(pValue, strRegex);
            return match.Success;
        }
    }

    /// <summary>
    ///     Validator for phonenumbers.
    /// </summary>
    public class PhoneNumberValidator {
        /// <summary>
        ///     Can be numbers, [- . / ( ) +] or whitespaces.
        /// </summary>
        public static bool Validate(string pPhoneNumber) {
            // The zero-or-more quantifier means an empty string is accepted as a valid phone
            // number.
            string strRegex = @"^([0-9\-\.\/\(\)\+\s]){0,}$";
            Match match = Regex.Match(pPhoneNumber, strRegex);
            return match.Success;
        }
    }

    /// <summary>
    ///     Workspace label validator.
    /// </summary>
    public class WorkspaceLabelValidator {
        public static bool Validate(string pValue) {
            // Accepts 2 to 63 characters that start and end with a letter or digit; a
            // single-character label is rejected.
            string strRegex = @"^[a-zA-Z0-9]{1}[a-zA-Z0-9\-]{0,61}[a-zA-Z0-9]{1}$";
            Match match = Regex.Match(pValue, strRegex);
            return match.Success;
        }
    }
}
