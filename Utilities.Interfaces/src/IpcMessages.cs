using System;

namespace Utilities.Interfaces
{
    /// <summary>
    /// Members carry implicit values from zero upward, so inserting or reordering one shifts every
    /// later code that both processes must agree on.
    /// </summary>
    public enum IpcMessages : Int32
    {
        Activate,
        Quit,
        Data,
        ContextEvent,
        Lookup,
        RetrieveWorkspaces,
        WM_ACTIVATE = Activate, QUIT = Quit, WM_COPYDATA = Data, // names Utilities.Windows.IpcClient sends them by
        WMWRITE = Data, // a reply to a helper (065 SendMessageHandler): the text goes as WM_COPYDATA
        WM_SHOW_SERVICES = Activate // a second start asks the running client (068 ShellExtensionTask) to show itself
    };

}
