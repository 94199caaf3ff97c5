/*
 * Abstract base for a vault-backed workspace that stores its identity and descriptor fields and
 * leaves the lifecycle tasks, the vault check and relabelling to subclasses. Cancellation is
 * confirmed at once. Disposal is guarded by a flag, so the base disposal runs at most once,
 * including when it is reached from the finalizer.
 */
using System;
using System.Threading.Tasks;
using Vault;
using IO.Path;
using DaldeNor;
using Workspace.Factory;

namespace Workspace
{
    public abstract class Workspace<TVault> : Cancellable, IWorkspace<TVault> 
                                     where TVault: class, IVault
    {
        public string Name 
        {
            get;
            protected set;
        }

        public string Label 
        {
            get;
            protected set;
        }

        public string ServerHostName
        {
            get;
            protected set;
        }

        public Guid ID
        {
            get;
            protected set;
        }

        public IPath Root
        {
            get;
            protected set;
        }

        public abstract bool HasVault { get; }

        /// <summary>
        /// Copies the ID, name, label and host from the descriptor; the descriptor's log is not
        /// used, Root stays null unless a subclass sets it, and a null descriptor throws.
        /// </summary>
        public Workspace (Guid id, IWorkspaceCreateDescriptor desc)
        {
            ID = id;
            Name = desc.Name;
            Label = desc.Label;
            ServerHostName  = desc.ServerHostName;
        }

        ~Workspace()
        {
            this.Dispose (false);
        }

        /// <summary>
        /// The base class confirms immediately, so cancelling does not wait on any work in
        /// progress.
        /// </summary>
        protected override void DoCancel (ConfirmCancel confirmCancel, CancellationInfo info)
        {
            confirmCancel.Confirm ();
        }

        public abstract void ChangeLabel (string label);

        public abstract Task Import();
        public abstract Task Open();
        public abstract Task Close();
        public abstract Task Remove();
        public abstract Task Destroy();

        bool disposed = false;

        protected override void Dispose (bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
            base.Dispose (disposing);
        }

        public override string ToString ()
        {
            return "Name:" + Name + " Label" + Label;
        }

        /// <summary>
        /// Calls ToString on ServerHostName, so it requires that host name to be non-null.
        /// </summary>
        public virtual string ToVerboseString ()
        {
            return "Name:" + Name +
                    " Label:"+ Label +
                    " Storage url:" + ServerHostName.ToString ();
        }
    }
}
