/*
 * Keeps the folder path for the GetWidget form and compares infos by that path.
 */
using System;

namespace BelnoZo.Presentation.FormInfo {
    public class GetWidgetFormInfo : FormInfo {

        private String _strFolderPath;

        public GetWidgetFormInfo(String pFolderPath) : base(DorneVioForm.GetWidget) {
            this._strFolderPath = pFolderPath;
        }

        public String FolderPath {
            get { return this._strFolderPath; }
        }

        public override bool ContentEquals(FormInfo pInfo) {
            GetWidgetFormInfo lInfo = pInfo as GetWidgetFormInfo;
            if (lInfo == null) {
                return false;
            }
            // String.Equals here is ordinal and case-sensitive, so paths differing only in case
            // count as different; this FolderPath must be non-null for the call.
            return this.FolderPath.Equals(lInfo.FolderPath);
        }

    }

}
