using System;
using System.IO;
using System.Runtime.InteropServices;
using LogicNP.EZShellExtensions;

namespace BelnoZo
{
    namespace ShellExt
    {
        /// <summary>
        /// Overlay for the roots of team workspace drives. The registry key name sets this
        /// handler's place in Explorer's ordering of overlay handlers.
        /// </summary>
        [Guid("9E447F8A-49CC-44D6-AD79-03AB14E81365")]
        [TargetExtension("Drive",true)]
        [RegistryKeyName("000TeamFileserver")]
        [ComVisible(true)]
        public class TeamFileserverOverlay : OverlayIconExtension
        {
            #region "     Extension Registration      "

            /// <summary>
            /// This function is called when the DLL is about to be registered.
            /// You can put your own code in here that should be run during
            /// registration.
            /// </summary>
            [ComRegisterFunction()]
            public static void Register(System.Type t)
            {
                OverlayIconExtension.RegisterExtension(typeof(BelnoZo.ShellExt.TeamFileserverOverlay));
            }


            /// <summary>
            /// This function is called when the DLL is about to be unregistered.
            /// You can put your own code in here that should be run during
            /// unregistration.
            /// </summary>
            [ComUnregisterFunction()]
            public static void UnRegister(System.Type t)
            {
                OverlayIconExtension.UnRegisterExtension(typeof(BelnoZo.ShellExt.TeamFileserverOverlay));
            }
            #endregion

            /// <summary>
            /// When the client is not running, no overlay is shown and the client is not queried.
            /// </summary>
            protected override bool OnShouldDisplayOverlayIcon()
            {
                if (!Communicator.ClientRunning)
                    return false;

                try
                {
                    // If the icon file is missing, no overlay is shown.
                    if (!File.Exists(Settings.ShellExtensionIconPath + "TeamFileserver.ico"))
                        return false;

                    // Only three-character drive roots qualify.
                    if (this.TargetFile.Length != 3)
                        return false;

                    DriveInfo d = new DriveInfo(this.TargetFile);
                    // Drives other than fixed drives never show this overlay.
                    if (d.DriveType != DriveType.Fixed)
                        return false;

                    Communicator co = new Communicator();
                    // A new Communicator is created for every query Explorer makes.
                    if (co.getWorkspaceType(this.TargetFile) != WorkspaceType.TeamFileserver)
                        return false;


                    return true;
                }
                catch(Exception Ex)
                {
                    // Any failure is logged and leads to no overlay.
                    Logger.Log(this,Ex);
                }

                return false;
                
            }

            protected override bool OnGetOverlayIconFileAndIndex(IconFileAndIndexEventArgs e)
            {
                e.IconFile = Settings.ShellExtensionIconPath + @"\TeamFileserver.ico";
                // Index 0 is the first icon in the file.
                e.IconIndex = 0;
                return true;
            }
        }
    }
}
