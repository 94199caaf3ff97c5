/*
 * Checks a workspace label: it must start with an ASCII letter or digit and continue with letters,
 * digits or hyphens, 2 to 63 characters in total. The two-argument overload also tells the given
 * form why a label failed, by setting a status and, for a bad pattern, a message.
 */
using BelnoZo.Presentation.Interfaces;
using System.Text.RegularExpressions;

namespace BelnoZo.Presentation
{
  public class WorkspaceLabelValidator
  {
    public static bool Validate(string strVaultName, IValidateVaultName pGuiInterface)
    {
      if (ValidateLength(strVaultName) && ValidateAlphaNumeric(strVaultName))
      {
        return true;
      }
      else
      {
        // An empty label fails the length check first and is reported as EMPTY.
        if (string.IsNullOrEmpty(strVaultName))
        {
          pGuiInterface.SetValidationStatus(GUIValidationStatus.EMPTY);
        }
        else
        {
          // A one-character label is reported as TOO_SHORT. A label long enough but failing the
          // pattern gets the invalid-characters message with the TOO_SHORT status; this includes a
          // 70-character alphanumeric label, which is over the pattern's limit.
          if (!ValidateLength(strVaultName))
          {
            pGuiInterface.SetValidationStatus(GUIValidationStatus.TOO_SHORT);
          }
          else
          {
            pGuiInterface.SetMessage(GUIMessageCode.WORKSPACE_LABEL_CONTAINS_UNVALID_CHARACTERS, GUIKnightRiderType.STOP);
            pGuiInterface.SetValidationStatus(GUIValidationStatus.TOO_SHORT);
          }
        }
      }
      return false;
    }

    // The form the wizard and rename controllers call: the same checks, without telling a form.
    public static bool Validate(string strVaultName) => ValidateLength(strVaultName) && ValidateAlphaNumeric(strVaultName);

    public static bool ValidateLength(string strVaultName)
    {
      const int MinLength = 2;
      return strVaultName.Length >= MinLength;
    }

    public static bool ValidateAlphaNumeric(string strVaultName)
    {
      // One leading letter or digit, then 1 to 62 letters, digits or hyphens, so 'a-' passes and
      // '-a' fails.
      string strRegex = @"^[a-zA-Z0-9]{1}[a-zA-Z0-9\-]{1,62}$";
      Regex reg = new Regex(strRegex);
      return reg.Match(strVaultName).Success;
    }
  }
}
