/*
 * Describes a fixed notification. The title is the error window title, the text is the
 * WSC_RemoteDelete_LocalChange code, Wait is true, and Url is the customer support link read from
 * Settings on each get.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Notifications
{
    public class LocalDeletedDirectoryConflictNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get
            {
                return GUIMessageCode.ErrorWindowTitle;
            }
            // The setters are empty, so any value assigned to these properties is discarded and
            // the getters keep returning the same results.
            set
            {
            }
        }

        public override GUIMessageCode Text
        {
            get
            {
                return GUIMessageCode.WSC_RemoteDelete_LocalChange;
            }
            set
            {
            }
        }

        public override bool Wait
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public override string Url
        {
            get
            {
                return Settings.CustomerSupportUrl;
            }
            set
            {
            }
        }

        /// <summary>
        /// Clicking this notification performs no action.
        /// </summary>
        public override void onClick()
        {
        }

    }
}
