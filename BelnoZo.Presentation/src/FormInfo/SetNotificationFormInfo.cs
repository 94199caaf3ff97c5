/*
 * Carries the path of the file or folder a notification is being set on, and treats two form infos
 * as equal only when both are this type and their paths match.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class SetNotificationFormInfo : FormInfo
    {
        string _strPath;

        public SetNotificationFormInfo(string pPath)
            : base(DorneVioForm.SetNotification)
        {
            _strPath = pPath;
        }

        public string Path
        {
            get { return _strPath; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            SetNotificationFormInfo objSetNotificationInfo = pInfo as SetNotificationFormInfo;
            if (objSetNotificationInfo == null) return false;

            // string.Equals here is an ordinal, case-sensitive comparison of the two paths.
            return _strPath.Equals(objSetNotificationInfo.Path);
        }

    }
}
