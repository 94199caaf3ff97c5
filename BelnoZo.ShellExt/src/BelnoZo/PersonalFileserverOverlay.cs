using System;
using System.IO;
using System.Runtime.InteropServices;
using LogicNP.EZShellExtensions;

namespace BelnoZo
{
    namespace ShellExt
    {
        /// <summary>
        /// Overlay for the roots of personal workspace drives. Explorer orders overlay handlers by
        /// registry key name and uses only a limited number of them, so the leading "000" affects
        /// whether this one is shown.
        /// </summary>
        [Guid("CF9B0966-E77E-3397-37CA-E5938982B488")]
        [TargetExtension("Drive",true)]
        [RegistryKeyName("000PersonalFileserver")]
        [ComVisible(true)]
        public class PersonalFileserverOverlay: OverlayIconExtension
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
                OverlayIconExtension.RegisterExtension(typeof(BelnoZo.ShellExt.PersonalFileserverOverlay));
            }


            /// <summary>
            /// This function is called when the DLL is about to be unregistered.
            /// You can put your own code in here that should be run during
            /// unregistration.
            /// </summary>
            [ComUnregisterFunction()]
            public static void UnRegister(System.Type t)
            {
                OverlayIconExtension.UnRegisterExtension(typeof(BelnoZo.ShellExt.PersonalFileserverOverlay));
            }

            #endregion
         
            /// <summary>
            /// The running check comes before the try block, so no other query is made while the
            /// client is down.
            /// </summary>
            protected override bool OnShouldDisplayOverlayIcon()
            {
                if (!Communicator.ClientRunning)
                    return false;

                try
                {
                    // If the icon file is missing, no overlay is shown.
                    if (!File.Exists(Settings.ShellExtensionIconPath + "PersonalFileserver.ico"))
                        return false;

                    // Only drive roots such as "C:\" qualify, so files and folders never get the
                    // overlay.
                    if (this.TargetFile.Length != 3)
                        return false;

                    // Network, removable and other non-fixed drives are skipped.
                    DriveInfo d = new DriveInfo(this.TargetFile);
                    if (d.DriveType != DriveType.Fixed)
                        return false;

                    Communicator co = new Communicator();
                    if (co.getWorkspaceType(this.TargetFile) != WorkspaceType.PersonalFileserver)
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
                e.IconFile = Settings.ShellExtensionIconPath + @"\PersonalFileserver.ico";
                // Index 0 is the first icon in the file.
                e.IconIndex = 0;
                return true;
            }
        }
    }
}
