/*
 * Acts as the Cocoa application delegate registered as AppDelegate and as the IApp surface of the
 * presentation layer. Construction wraps this object in an invoker and keeps the resulting
 * controller in a static field, which Controller reads. AppKit callbacks become events: nib awake
 * raises started, a reopen with no visible windows raises openDashboard, and a termination request
 * raises exit and holds back the reply. Shutdown completes that handshake, so exit handlers run
 * before quitting unless Shutdown itself began the termination.
 */
using System;
using System.Runtime.CompilerServices;

using Foundation;
using AppKit;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS {
	[Register("AppDelegate")]
    public class App : NSApplicationDelegate, IApp {
		/// <summary>
		/// Static, so the most recently constructed App replaces it; Controller casts it with as
		/// and yields null if the stored object is not an AppController.
		/// </summary>
		static object _objController;

		bool _blnHandledShutDown;
		bool _blnTerminateLaterSent;

		public event startedEventHandler started;
		public event ClickEventHandler openDashboard;
		public event exitEventHandler exit;
		public event exceptionEventHandler encounteredException;
		public event genericEventHandler<String, String> servicesCalled;

		public App () {
			_objController = BelnoZo.Presentation.GUIManager.createController(BelnoZo.Presentation.GUIManager.createInvoker<IApp>(this));

		}

		public override void AwakeFromNib () {
			base.AwakeFromNib ();
			// Raised from AwakeFromNib, which runs after construction, so handlers attached while
			// the constructor ran receive it.
			if (started != null) {
				started ();
			}
		}

		public override void DidFinishLaunching (NSNotification notification) {
			BelnoZo.Presentation.GUIManager.show (new BelnoZo.Presentation.FormInfo.StatusIconFormInfo ());
		}

		/// <summary>
		/// App should handle reopen.
		/// </summary>
		/// <returns><c>true</c>, if handle reopen was shoulded, <c>false</c> otherwise.</returns>
		/// <param name="sender">Sender.</param>
		/// <param name="hasVisibleWindows">If set to <c>true</c> has visible windows.</param>
		public override bool ApplicationShouldHandleReopen (NSApplication sender, bool hasVisibleWindows) {
			if (!hasVisibleWindows) {
				if (openDashboard != null) {
					openDashboard ();
				}
			}
			// Returning false stops AppKit's own reopen handling; the dashboard opens only through
			// openDashboard, and only when no window is visible.
			return false;
		}

		public override NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender) {
			
			// This is the second pass after Shutdown called Terminate itself; the flag lets the
			// app quit at once without raising exit again.
			if (_blnHandledShutDown) {
				return NSApplicationTerminateReply.Now;
			}
				
			if (exit != null) {
				exit();
			}

			// The flag records that AppKit is waiting on a deferred reply, so Shutdown knows to
			// answer with ReplyToApplicationShouldTerminate(true) instead of starting a new
			// Terminate.
			_blnTerminateLaterSent = true;
			return NSApplicationTerminateReply.Later;
		}

		/// <summary>
		/// App Will Terminate event handler.
		/// </summary>
		/// <param name="notification">Notification.</param>
		public override void WillTerminate (NSNotification notification) {
		}

		public void Shutdown () {
			if (_blnTerminateLaterSent) {
				NSApplication.SharedApplication.ReplyToApplicationShouldTerminate (true);
			} else {
				_blnHandledShutDown = true;
				// Setting the flag before Terminate matters because Terminate calls back into
				// ApplicationShouldTerminate, which then returns Now; without the flag that
				// callback would raise exit and defer again.
				NSApplication.SharedApplication.Terminate(this);
			}
		}

		/// <summary>
		/// static AppController getter.
		/// </summary>
		/// <value>The AppController.</value>
		public static BelnoZo.Presentation.AppController Controller {
			get {
				return _objController as BelnoZo.Presentation.AppController;
			}
		}
	}
}
