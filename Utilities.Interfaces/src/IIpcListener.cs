using System;

namespace Utilities.Interfaces
{
    /// <summary>
    /// The activate and quit handlers take no arguments; only data events carry an IpcData payload.
    /// </summary>
    public delegate void ipcActivateEventHandler();
    public delegate void ipcQuitEventHandler();
    public delegate void ipcDataEventHandler(IpcData pIpcData);
    

    // Interface class for inter process communication - Listener interface.
    public interface IIpcListener
    {
        

        /// <summary>
        /// Listener must supply the method.
        /// </summary>
        /// <param name="pName"></param>
        void activate(string pName);


        /// <summary>
        /// Return2 operational status of the listener.
        /// </summary>
        /// <returns></returns>
        bool Status();


        /// <summary>
        /// enable listener to hook up and subscribe to event notifications
        /// </summary>
        event ipcActivateEventHandler ipcActivate;


        /// <summary>
        /// Enable listener to hook up and subscribe to event notifications
        /// </summary>
        event ipcQuitEventHandler ipcQuit;


        /// <summary>
        /// Enable listner to hook up and subscribe to event notifications
        /// </summary>
        event ipcDataEventHandler ipcData;


        /// <summary>
        /// Notify shell extension that a context event has arrived.
        /// </summary>
        event EventHandler<ContextEventArguments> ipcContextEvent;


        /// <summary>
        /// Notify Lookup controler that an event has arrived.
        /// </summary>
        event EventHandler<LookupEventArgs> ipcLookup;

    }
}
