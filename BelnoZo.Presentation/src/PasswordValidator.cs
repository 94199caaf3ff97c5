/*
 * Accepts a password only when it is non-empty and at least six characters long; null or empty
 * returns false at once.
 */
using System.Text.RegularExpressions;

namespace BelnoZo.Presentation
{
  public class PasswordValidator
  {
    public static bool Validate(string pValue)
    {
      if (string.IsNullOrEmpty(pValue))
        return false;

      string strRegex = @"^.{6,}$";
      Regex reg = new Regex(strRegex);
      return reg.Match(pValue).Success;
    }
  }
}
