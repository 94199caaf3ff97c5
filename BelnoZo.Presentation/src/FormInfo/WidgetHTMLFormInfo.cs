/*
 * Carries a widget link and its width and height for the WidgetHTML form, and compares infos by
 * the link alone.
 */
using System;

namespace BelnoZo.Presentation.FormInfo {
    public class WidgetHTMLFormInfo : FormInfo {

        private String _strWidgetLink;
        private int _intWidth;
        private int _intHeight;

        public WidgetHTMLFormInfo(String pWidgetLink, int pWidth, int pHeight) : base(DorneVioForm.WidgetHTML) {
            this._strWidgetLink = pWidgetLink;
            this._intWidth = pWidth;
            this._intHeight = pHeight;
        }

        public String WidgetLink {
            get { return this._strWidgetLink; }
        }

        public int Width {
            get { return this._intWidth; }
        }

        public int Height {
            get { return this._intHeight; }
        }

        public override bool ContentEquals(FormInfo pInfo) {
            WidgetHTMLFormInfo lInfo = pInfo as WidgetHTMLFormInfo;
            if (lInfo == null) {
                return false;
            }
            // Width and Height play no part, so infos with the same link but sizes 300x200 and
            // 400x300 count as equal; the link comparison is ordinal and case-sensitive.
            return this.WidgetLink.Equals(lInfo.WidgetLink);
        }

    }

}
