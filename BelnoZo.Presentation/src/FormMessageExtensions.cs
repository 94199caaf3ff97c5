using System;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Written from its callers: the controllers written against Utilities' error codes (the Utilities.Threading
    /// ones) tell their form a code of that enum; the form shows the code of the same name (the two enums are copies).
    /// </summary>
    internal static class FormMessageExtensions
    {
        public static void SetMessage(this IForm pForm, Utilities.ErrorReporting.LogCode pCode, GUIKnightRiderType pType)
        {
            ErrorHandling.LogCode code;
            if (!Enum.TryParse(pCode.ToString(), out code))
                code = (ErrorHandling.LogCode)pCode;
            pForm.SetMessage(code, pType);
        }
    }
}
