/*
 * Carries IPC over Win32 window messages. The client finds the target's top-level window by its
 * exact title and maps the message kind to a native message. It puts the code in wParam and the
 * string in an unmanaged UTF-16 buffer described by a copy-data struct, then sends with a timeout
 * and frees the buffer. The listener is a form: activate gives it the title clients search for,
 * and WndProc turns the three native messages back into events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace SendMessageUtilities.WinForms {
	#region Native
	internal enum WndMsg {
		WM_ACTIVATE = 6,
		WM_COPYDATA = 74,
		WM_QUIT     = 18,
	}
	internal struct CopyDataStruct {
		public IntPtr dwData;
		public IntPtr cbData;
		public IntPtr lpData;
	}
	#endregion Native
	
	#region SendMessageUtilities.WinForms
	public class IpcClient : Interfaces.IIpcClient {
		#region DllImport
		[DllImport("user32.dll",EntryPoint="SendMessage"       )] static extern IntPtr SendMessage       (IntPtr hWnd,WndMsg Msg,IntPtr wParam,ref CopyDataStruct lParam                                 );
		[DllImport("user32.dll",EntryPoint="SendMessageTimeout")] static extern IntPtr SendMessageTimeout(IntPtr hWnd,WndMsg Msg,IntPtr wParam,ref CopyDataStruct lParam,uint fuFlags,uint uTimeout,IntPtr lpdwResult);
		[DllImport("user32.dll",EntryPoint="FindWindow"        )] static extern IntPtr FindWindow        (string lpClassName,string lpWindowName);
		#endregion DllImport

		#region Protected
		/// <summary>
		/// Maps each message kind to the native message sent; aliases such as Call resolve to Data
		/// and so to WM_COPYDATA.
		/// </summary>
		private Dictionary<IpcMessages,WndMsg> dictIpcMsgToWndMsg = initIpcMsgToWndMsg();
		static private Dictionary<IpcMessages,WndMsg> initIpcMsgToWndMsg() {
			Dictionary<IpcMessages,WndMsg> d = new Dictionary<IpcMessages,WndMsg>()     ;
			d[IpcMessages.Activate] = WndMsg.WM_ACTIVATE                                ; 
			d[IpcMessages.Quit    ] = WndMsg.WM_QUIT                                    ; 
			d[IpcMessages.Data    ] = WndMsg.WM_COPYDATA                                ; 
			return d                                                                    ;
		}
		#endregion Protected
		
		#region IIpc
		public bool find(string pListener) {
			IntPtr lhWnd=FindWindow(null,pListener);
			if (!lhWnd.Equals(IntPtr.Zero)) {
				return true ;
			}
			return false    ;
		}
		public void sendTo(string pListener,IpcMessages pIpcMessage,IpcData pIpcData) {
			IntPtr lhWnd               = FindWindow(null,pListener)                       ;
			if (!lhWnd.Equals(IntPtr.Zero)) {
				// A null payload sends code 0 with a zero pointer and zero length, which the
				// listener reads back as null data.
				if (pIpcData==null) pIpcData=new IpcData(0,null)                          ;
				CopyDataStruct      lgcdata                                               ;
				lgcdata = new CopyDataStruct()                                            ;
				lgcdata.lpData = Marshal.StringToHGlobalUni(pIpcData.Data)                ;
				// The byte count excludes the terminator that the copy adds: "abc" gives 3 * 2 = 6
				// bytes, which the listener decodes back to "abc".
				lgcdata.cbData = new IntPtr((pIpcData.Data==null?0:(pIpcData.Data.Length * System.Runtime.InteropServices.Marshal.SystemDefaultCharSize)));
				try {
					// Flag 2 abandons the call if the target is hung, and 50 is the wait in
					// milliseconds; the result is ignored, so a slow or missing reply goes
					// unreported.
					SendMessageTimeout(lhWnd,dictIpcMsgToWndMsg[pIpcMessage],new IntPtr(pIpcData.Code),ref lgcdata,2,50,IntPtr.Zero)                           ;
				} finally {
					// The buffer is freed even if sending throws, so the receiver has to copy the
					// data before it returns.
					Marshal.FreeHGlobal(lgcdata.lpData)                                   ;
				}
			} 
		}
		#endregion IIpc
	}
	public class IpcListener : Form,Interfaces.IIpcListener {
		#region IpcListener
		public event Interfaces.ipcActivateEventHandler ipcActivate;
		public event Interfaces.ipcQuitEventHandler     ipcQuit    ;
		public event Interfaces.ipcDataEventHandler     ipcData    ;
		public void activate(string pName) {
			this.Text   = pName;
			// Reading Handle creates the native window, so FindWindow can locate it by the new
			// title even if the form is never shown.
			IntPtr lpId = this.Handle;
		}
		#endregion IpcListener

		#region protected
		/// <summary>
		/// Matched messages are handled here and not passed to the base form; all others go on to
		/// default processing.
		/// </summary>
		protected override void WndProc(ref Message m) {
			switch ((WndMsg)m.Msg) {
				case WndMsg.WM_ACTIVATE :
					if (ipcActivate!=null)
						ipcActivate() ;
				break;
				case WndMsg.WM_COPYDATA :
					if (ipcData!=null)
						ipcData(new IpcData(m.WParam.ToInt32(),lparamToString(m))) ;
				break;
				case WndMsg.WM_QUIT :
					if (ipcQuit!=null)
						ipcQuit() ;
				break;
				default:
					base.WndProc(ref m) ;
				break;
			}
		}
		private string lparamToString(Message m) {
			CopyDataStruct cdata = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
			// A zero length maps to null, so an empty string sent by a client also arrives as
			// null.
			if (cdata.cbData.Equals(IntPtr.Zero)) return null                                                          ;
			Byte[] lparray = new Byte[cdata.cbData.ToInt32()]                                                          ;
			Marshal.Copy(cdata.lpData,lparray,0,cdata.cbData.ToInt32())                                                ;
			return Encoding.Unicode.GetString(lparray)                                                                 ;
		}
		#endregion protected
	}
	#endregion SendMessageUtilities.WinForms
}
