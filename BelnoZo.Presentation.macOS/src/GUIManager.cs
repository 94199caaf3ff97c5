/*
 * Provides the macOS implementation of IGUIManager. bootstrap must run before run: it initializes
 * NSApplication and sets the nib language, and run then enters the Cocoa main loop with the
 * process arguments. createGui builds view controllers by naming convention through reflection.
 * show and showDialog dispatch on IShowable or IForm. exit goes through App.Controller, and
 * getGuiSynchronizer returns a MacOSThreadSwitcherAdapter, which sends delegates to the main
 * thread through a new NSCocoaThreadSwitcherAdapter for each call.
 */
using System;
using System.Threading;

using AppKit;

using Installer.MacOS;

using ErrorHandling.CommonExceptions;
using ErrorHandling;

using Logging;

using Threading;

using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation;

namespace BelnoZo.Presentation.macOS {
	public class GUIManager : IGUIManager {
		private static readonly ILog log = LogManager.GetClassLogger(typeof(GUIManager));

		public GUIManager() { }

		public void notify (ISpecificNotification pNotification) {
			Notifier.Instance.notify (pNotification);
		}
		public void notify (INotification pNotification) {
			Notifier.Instance.notify (pNotification);
		}

		public void bootstrap () {
			NSApplication.Init ();
			NibLocalizer.SetLanguage();
		}

		/// <summary>
		/// GUIManager run.
		/// </summary>
		public void run () {
			NSApplication.Main (System.Environment.GetCommandLineArgs ());
		}
		
		/// <summary>
		/// Resolves "BelnoZo.Presentation.macOS.&lt;pName&gt;Controller" by name, so "MainMenu"
		/// gives MainMenuController. Returns null if the type is missing or its constructor throws.
		/// </summary>
		public object createGui(string pName){
			
			try{
				log.Info("Creating Gui for " + pName);

				// throwOnError is true, so a missing type throws into the catch instead of
				// reaching Activator as null; a type without a public parameterless constructor
				// also ends in the catch and yields null.
				return Activator.CreateInstance (Type.GetType (string.Format ("BelnoZo.Presentation.macOS.{0}Controller", pName), true));
            }
            catch {
				return null;
			}
		}
		

		public void RunInstaller(){
			new Installer.MacOS.Installer ().Run ();
		}

		public void setCulture(string pCulture){
			try {
				// Both assignments use the same name, so they either both succeed or, when
				// CultureInfo rejects the name, neither runs and the thread keeps its previous
				// cultures while the exception goes to the console.
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(pCulture);
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(pCulture);
			} catch(Exception pE) {
				Console.WriteLine("Exception occurred when setting thread culture.");
				Console.WriteLine(pE);
			}
		}

		/// <summary>
		/// GUIManager show the specified pGui.
		/// </summary>
		/// <param name="pGui">P gui.</param>
		public void show (object pGui) {
			// A null pGui throws here at GetType before any dispatch happens.
			log.Info ("Showing " + pGui.GetType().Name);
			// IShowable is tested first, so an object implementing both interfaces is shown
			// through IShowable.Show; any other type throws NotImplementedException.
			if (pGui is IShowable) {
				((IShowable)pGui).Show ();
			}
			else if (pGui is IForm) {
				((IForm)pGui).Show ();
			} else {
				throw new NotImplementedException ();
			}
		}

		public void showDialog(object objGui){
			if (objGui is IForm) {
				((IForm) objGui).showDialog();
			} else {
				throw new NotImplementedException();
			}
		}

		public void exit (bool pShowWarning) {
			App.Controller.ExitApplication(pShowWarning);
		}

		/// <summary>
		/// A new adapter per call; each adapter resolves and caches the main thread on its own.
		/// </summary>
		public Threading.ThreadSwitcher getGuiSynchronizer () {
			return new MacOSThreadSwitcherAdapter ();
		}
	}

	public class MacOSThreadSwitcherAdapter : ThreadSwitcher {
		private System.Threading.Thread _main;

		/// <summary>
		/// The main thread is resolved once, by running a callback on it synchronously, and the
		/// result is cached in _main for later reads.
		/// </summary>
		public override System.Threading.Thread Thread {
			get {
				if (_main == null) {
					NSCocoaThreadSwitcherAdapter objAD = new NSCocoaThreadSwitcherAdapter ();
					_main = objAD.Thread;
				}
				return _main;
			}
		}

		/// <summary>
		/// Fire-and-forget: the Cocoa adapter is not disposed here but in
		/// ObjAD_AsyncOperationCompleted, which doWork raises from its finally block after the
		/// delegate runs or throws; the method returns null instead of an IAsyncResult.
		/// </summary>
		protected override IAsyncResult beginInvoke (Delegate pDel, params object[] pArgs) {
			NSCocoaThreadSwitcherAdapter objAD = new NSCocoaThreadSwitcherAdapter ();
			objAD.exceptionOccurred += handleException;
			objAD.asyncOperationCompleted += ObjAD_AsyncOperationCompleted;
			objAD.beginInvoke (pDel, pArgs);
			return null;
		}
		protected override object invoke (Delegate pDel, params object[] pArgs) {
			object objRes = null;
			// The synchronous path needs no completion handler; the using block disposes the
			// adapter once invoke has returned the result.
			using (NSCocoaThreadSwitcherAdapter objAD = new NSCocoaThreadSwitcherAdapter ()) {
				objAD.exceptionOccurred += handleException;
				objRes = objAD.invoke (pDel, pArgs);
				objAD.exceptionOccurred -= handleException;
			}

			return objRes;
		}

		/// <summary>
		/// Runs on the main thread at the end of doWork; it detaches both handlers before disposing
		/// so the adapter keeps no reference back to this switcher.
		/// </summary>
		private void ObjAD_AsyncOperationCompleted (NSCocoaThreadSwitcherAdapter sender, object result) {
			sender.asyncOperationCompleted -= ObjAD_AsyncOperationCompleted;
			sender.exceptionOccurred -= handleException;
			if (sender != null)
				sender.Dispose ();
		}
	}
}
