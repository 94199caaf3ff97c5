/*
 * Carries the action to run when the set-hostname form continues, plus a base hostname.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class SetHostnameFormInfo : FormInfo
    {
        public Action ContinueAction { get; private set; }
        public string BaseHostName { get; private set; }

        public SetHostnameFormInfo(Action continueAction, string baseHostname) : base(DorneVioForm.SetHostname)
        {
            ContinueAction = continueAction;
            BaseHostName = baseHostname;
        }

        /// <summary>
        /// Returns true for any argument, including null or another FormInfo type.
        /// </summary>
        public override bool ContentEquals(FormInfo pInfo)
        {
            return true;
        }
    }
}
