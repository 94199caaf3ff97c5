/*
 * Supplies the app's images from files under a Resources/Images folder, through one shared
 * instance. Each image property reads its file from disk and builds a new NSImage on every access;
 * nothing is cached. GetIcon maps a string key to one of those properties through a table of
 * delegates built in the constructor, so an image is loaded only when its key is requested. A
 * failed load is logged and yields an empty image instead of an exception.
 */
using System;
using Logging;
using System.IO;
using Foundation;
using System.Collections.Generic;

namespace BelnoZo.Presentation.macOS{

	public class Icons {
		
		/// <summary>
		/// Created eagerly when the class is first used. The constructor is private, so this is the
		/// only instance.
		/// </summary>
		private static Icons _instance = new Icons ();
		/// <summary>
		/// Keys are matched case-sensitively, and each value calls the property of the same name at
		/// lookup time. A new image needs both a property and a key here before GetIcon can return
		/// it.
		/// </summary>
		Dictionary<string, Func<AppKit.NSImage>> _iconsMapping;
		readonly ILog log=LogManager.GetClassLogger(typeof(Icons));

		Icons(){
			_iconsMapping=new Dictionary<string,Func<AppKit.NSImage>>();
			_iconsMapping["ActionRequired"]=()=>ActionRequired;
			_iconsMapping["icon_close"]=()=>icon_close;
			_iconsMapping["icon_fileserverMenu"]=()=>icon_fileserverMenu;
			_iconsMapping["icon_Notification"]=()=>icon_Notification;
			_iconsMapping["icon_Proxy"]=()=>icon_Proxy;
			_iconsMapping["InConflict"]=()=>InConflict;
			_iconsMapping["InSync"]=()=>InSync;
			_iconsMapping["ListViewIcon"]=()=>ListViewIcon;
			_iconsMapping["logo"]=()=>logo;
			_iconsMapping["logo_about"]=()=>logo_about;
			_iconsMapping["logo_logon"]=()=>logo_logon;
			_iconsMapping["LowLocalDiskSpace"]=()=>LowLocalDiskSpace;
			_iconsMapping["NoAccess"]=()=>NoAccess;
			_iconsMapping["NoConnection"]=()=>NoConnection;
			_iconsMapping["NoLoggedOnAccounts"]=()=>NoLoggedOnAccounts;
			_iconsMapping["DiskIcon"]=()=>DiskIcon;
			_iconsMapping["NotInSync"]=()=>NotInSync;
			_iconsMapping["NotPaid"]=()=>NotPaid;
			_iconsMapping["Syncing"]=()=>Syncing;
			_iconsMapping["ThumbViewIcon"]=()=>ThumbViewIcon;
			_iconsMapping["UnableToSync"]=()=>UnableToSync;
			_iconsMapping["UserActionRequired"]=()=>UserActionRequired;
			_iconsMapping["UserDisconnected"]=()=>UserDisconnected;
			_iconsMapping["wizard_fileservers"]=()=>wizard_fileservers;
			_iconsMapping["wizard_finish"]=()=>wizard_finish;
			_iconsMapping["wizard_repeater"]=()=>wizard_repeater;
			_iconsMapping["workspace_gradient"]=()=>workspace_gradient;
			_iconsMapping["Directory"]=()=>Directory;
			_iconsMapping["WebDrive"]=()=>WebDrive;
			_iconsMapping["Vault"]=()=>Vault;
			_iconsMapping["icInSync"]=()=>icInSync;
			_iconsMapping["icActionRequired"]=()=>icActionRequired;
			_iconsMapping["icNotInSync"]=()=>icNotInSync;
			_iconsMapping["icNoConnection"]=()=>icNoConnection;
			_iconsMapping["icDisconnected"]=()=>icDisconnected;
			_iconsMapping["warning"]=()=>warning;
			_iconsMapping["import"]=()=>import;
			
		}

		public static Icons Instance {
			get {
				return _instance;
			}
		}

		/// <summary>
		/// The path is relative, so it resolves against the process's current working directory.
		/// Example: "InSync.icns" reads ../Resources/Images/InSync.icns, and "Icons/vault.png"
		/// reads ../Resources/Images/Icons/vault.png. Any exception from reading the file or
		/// creating the image is logged with the full path, and an empty NSImage is returned.
		/// </summary>
		AppKit.NSImage LoadResource(string name){
			name=Path.Combine("..","Resources","Images",name);
			try{
				return new AppKit.NSImage( NSData.FromArray(System.IO.File.ReadAllBytes(name)),false);
			} catch (Exception e){
				log.Error("Could not load resource '"+name+"'");
				log.Error(e);
			}
			return new AppKit.NSImage();
		}

		public AppKit.NSImage ActionRequired{ get { return LoadResource("ActionRequired.icns"); } }
		public AppKit.NSImage icon_close { get { return LoadResource("icon_close.icns"); } }
		/// <summary>
		/// Some names have no extension and are read exactly as given, so the file on disk must
		/// match the string, including the missing extension.
		/// </summary>
		public AppKit.NSImage icon_fileserverMenu { get { return LoadResource("fileserverMenu"); } }
		public AppKit.NSImage icon_Notification { get { return LoadResource("icon_Notification"); } }
		public AppKit.NSImage icon_Proxy { get { return LoadResource("icon_Proxy.img"); } }
		public AppKit.NSImage InConflict { get { return LoadResource("InConflict.icns"); } }
		public AppKit.NSImage InSync { get { return LoadResource("InSync.icns"); } }
		public AppKit.NSImage ListViewIcon { get { return LoadResource("ListViewIcon"); } }
		public AppKit.NSImage logo { get { return LoadResource("header.png"); } }
		public AppKit.NSImage logo_about { get { return LoadResource("logo_about"); } }
		/// <summary>
		/// logo and logo_logon both load header.png, each access giving a separate NSImage object
		/// from the same file.
		/// </summary>
		public AppKit.NSImage logo_logon { get { return LoadResource("header.png"); } }
		public AppKit.NSImage LowLocalDiskSpace { get { return LoadResource("LowLocalDiskSpace.icns"); } }
		public AppKit.NSImage NoAccess { get { return LoadResource("NoAccess.icns"); } }
		public AppKit.NSImage NoConnection { get { return LoadResource("NoConnection.icns"); } }
		public AppKit.NSImage NoLoggedOnAccounts { get { return LoadResource("NoLoggedOnAccounts.icns"); } }
		public AppKit.NSImage DiskIcon { get { return LoadResource("AppIcon.icns"); } }
		public AppKit.NSImage NotInSync { get { return LoadResource("NotInSync.icns"); } }
		public AppKit.NSImage NotPaid { get { return LoadResource("NotPaid.icns"); } }
		public AppKit.NSImage Syncing { get { return LoadResource("Syncing.icns"); } }
		public AppKit.NSImage ThumbViewIcon { get { return LoadResource("ThumbViewIcon"); } }
		public AppKit.NSImage UnableToSync { get { return LoadResource("UnableToSync.icns"); } }
		public AppKit.NSImage UserActionRequired { get { return LoadResource("UserActionRequired.icns"); } }
		public AppKit.NSImage UserDisconnected { get { return LoadResource("UserDisconnected.icns"); } }
		public AppKit.NSImage wizard_fileservers { get { return LoadResource("wizard_fileservers"); } }
		public AppKit.NSImage wizard_finish { get { return LoadResource("wizard_finish"); } }
		public AppKit.NSImage wizard_repeater { get { return LoadResource("wizard_repeater"); } }
		public AppKit.NSImage workspace_gradient { get { return LoadResource("workspace_gradient"); } }

		/// <summary>
		/// A name with a subfolder is combined as one segment; its forward slash works as a path
		/// separator on macOS.
		/// </summary>
		public AppKit.NSImage Directory { get { return LoadResource("Icons/directory.png"); } }
		public AppKit.NSImage Vault { get { return LoadResource("Icons/vault.png"); } }
		public AppKit.NSImage WebDrive { get { return LoadResource("Icons/webdrive.png"); } }
		
		public AppKit.NSImage icInSync{get{return LoadResource("Icons/inSync.png");}}
		public AppKit.NSImage icActionRequired{get{return LoadResource("Icons/actionRequired.png");}}
		public AppKit.NSImage icNotInSync{get{return LoadResource("Icons/notInSync.png");}}
		public AppKit.NSImage icNoConnection{get{return LoadResource("Icons/noconnection.png");}}
		public AppKit.NSImage icDisconnected{get{return LoadResource("Icons/disconnected.png");}}

		public AppKit.NSImage warning { get { return LoadResource("Icons/warning.png"); } }
		public AppKit.NSImage import { get { return LoadResource("Icons/download.png"); } }

        /// <summary>
        /// Throws KeyNotFoundException for a name that is not in _iconsMapping, unlike the
        /// properties, which log and return an empty image when a file is missing. Example:
        /// GetIcon("import") returns the image from Icons/download.png.
        /// </summary>
        public AppKit.NSImage GetIcon(string name){
            return _iconsMapping[name]();
        }

	}
	
	
}
