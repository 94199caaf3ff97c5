/*
 * Accepts a non-empty address that has exactly one @, with text before it and a dot inside the
 * part after it.
 */
using System.Text.RegularExpressions;

namespace BelnoZo.Presentation
{
  public class EmailValidator
  {
    public static bool Validate(string emailAddress)
    {
      if (string.IsNullOrEmpty(emailAddress))
        return false;
      return Regex.IsMatch(emailAddress, @"^[^@]+@[^@]+\.[^@]+$");
    }
  }
}
