/*
 * Runs delegates on the Cocoa main thread. invoke stores the delegate and its arguments in fields,
 * then calls doWorkCallBack on the main thread with waiting, and returns the stored result once it
 * finishes. beginInvoke queues the same work without waiting. doWork runs inside an autorelease
 * pool, reports exceptions through exceptionOccurred and raises asyncOperationCompleted in every
 * case. Because the call state lives in instance fields, each adapter serves one call at a time.
 */
using System;
using System.Threading;

using Foundation;
using AppKit;

using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS {
	[Register ("NSCocoaThreadSwitcherAdapter")]
	public class NSCocoaThreadSwitcherAdapter : NSObject {
		/// <summary>
		/// Static, so the main thread captured by one adapter is visible to every instance.
		/// </summary>
		private static System.Threading.Thread _objMainThread;
		private Delegate _objDel;
		private object[] _arrArgs;
		private object _objRes;
		
		public event genericEventHandler<Exception, Delegate, object[]> exceptionOccurred;
		public event genericEventHandler<NSCocoaThreadSwitcherAdapter, object> asyncOperationCompleted;

		public NSCocoaThreadSwitcherAdapter () { }
		public NSCocoaThreadSwitcherAdapter (IntPtr native_object) : base (native_object) { }

		public object invoke (Delegate pDel, params object[] pArgs) {
			_objDel = pDel;
			_arrArgs = pArgs;
			PerformSelector (new ObjCRuntime.Selector ("doWorkCallBack"), NSThread.MainThread, null, true);
			// If the delegate threw, this returns the previous _objRes, which is null on a fresh
			// adapter.
			return _objRes;
		}

		public void beginInvoke (Delegate pDel, params object[] pArgs) {
			BeginInvokeOnMainThread (() => {
				_objDel = pDel;
				_arrArgs = pArgs;
				doWork ();
			});
		}

		[Export ("doWorkCallBack")]
		public void doWork () {
			using (NSAutoreleasePool objPool = new NSAutoreleasePool ()) {
				try {
					_objRes = _objDel.DynamicInvoke (_arrArgs);
				} catch (Exception e) {
					if (exceptionOccurred != null) {
						exceptionOccurred (e, _objDel, _arrArgs);
					}
				}finally {
					// Raised from finally, so completion is reported even after an exception, with
					// the result left as described above.
					if (asyncOperationCompleted != null) {
						asyncOperationCompleted (this, _objRes);
					}
				}
			} 
		}

		public Thread Thread {
			get {
				// Blocks until the callback has run on the main thread and recorded the thread it
				// ran on.
				PerformSelector (new ObjCRuntime.Selector ("getMainThreadCallback"), NSThread.MainThread, null, true);
				return _objMainThread;
			}
		}

		[Export ("getMainThreadCallback")]
		public void getMainThreadCallback () {
			try {
				_objMainThread = System.Threading.Thread.CurrentThread;
			} catch (Exception objE) {
				if (exceptionOccurred != null) {
					exceptionOccurred (objE, new genericEventHandler (getMainThreadCallback), null);
				}
			}
		}
	}

}
