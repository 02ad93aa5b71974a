// Stand-in for the outside utilities library: checks of the numbers and addresses users type.
using System.Text.RegularExpressions;

namespace LANDETRO.FaxMaker.Utilities
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Digits, with an optional leading "+" and spaces, dashes, dots or parentheses between
        /// them, e.g. "+1 (555) 010-2000".
        /// </summary>
        public static bool IsValidPhoneNumber(string number)
        {
            return number != null && Regex.IsMatch(number, @"^\+?[0-9 ()./-]*[0-9][0-9 ()./-]*$");
        }

        public static bool IsValidEmail(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
