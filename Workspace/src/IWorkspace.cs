/*
 * Declares a cancellable workspace bound to a vault type: its identity, root path and server host,
 * a vault flag, asynchronous import, open, close, remove and destroy steps, and relabelling.
 */
using System.Threading.Tasks;
using DaldeNor;
using Vault;
using IO.Path;
using Logging;
using System;

namespace Workspace
{
    public interface IWorkspace<T> : ICancellable where T:IVault
    {
        Guid ID {get;}
        IPath Root {get;}
        string Label {get;}
        string Name {get;}
        string ServerHostName {get;}

        bool HasVault {get;}

        Task Import();
        Task Open();
        Task Close();
        Task Remove();
        Task Destroy();

        void ChangeLabel (string label);
    }
}
