/*
 * Defines the message kinds and the payload of an integer code plus a string. It also declares the
 * client and listener contracts, through which one process finds a window by its title and raises
 * activate, quit or data events in another.
 */
using System.Windows.Forms;

namespace SendMessageUtilities {
	public class IpcData {
		public int    Code;
		public string Data;
		public IpcData(int pCode,string pData) {
			this.Code  = pCode  ;
			this.Data  = pData  ;
		}
	}
	/// <summary>
	/// The aliases share values with Activate and Data, so any switch or dictionary keyed by this
	/// enum treats them as those members.
	/// </summary>
	public enum IpcMessages {
		Activate  ,
		Quit      ,
		Data       ,
		WM_ACTIVATE = Activate, WM_NOTIFYTRAYCLICK = Data, // the names the older shell extension (098) sends them by
		Call = Data, // the name the dashboard API (094) sends its WM_COPYDATA requests by
	}

}
namespace SendMessageUtilities.Interfaces {

	public interface IIpcClient {
		bool find(string pListener);
		void sendTo (string pListener,IpcMessages pIpcMessage,IpcData pIpcData);
	}
	public interface IIpcListener {
		void activate(string pName);

		event ipcActivateEventHandler  ipcActivate;
		event ipcQuitEventHandler      ipcQuit    ;
		event ipcDataEventHandler      ipcData    ;
	}
	public delegate void ipcActivateEventHandler ();
	public delegate void ipcQuitEventHandler     ();
	public delegate void ipcDataEventHandler     (IpcData pIpcData);

}
