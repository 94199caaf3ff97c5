/*
 * Tests the vault and workspace registries through minimal subclasses that confirm every
 * cancellation at once and do nothing on open, close, import, remove or destroy. Both registries
 * are keyed by name: adding a second item under a known name is refused, and removing an item
 * cancels it. Refreshing with workspace objects keeps the existing object for a known name, copies
 * only its label, and registers names not seen before.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DaldeNor;
using Logging.Debug;
using Workspace;
using Workspace.Factory;
using Xunit;

namespace BelnoZo.Tests
{
    public class VaultWorkspaceTests
    {
        class TestVaults : Vault.Vaults<Vault.Vault>
        {
            /// <summary>
            /// Confirms every cancellation request at once, so nothing is still pending when a test
            /// checks IsCancelled.
            /// </summary>
            protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info) => confirmCancel.Confirm();
        }

        class TestWorkspace : Workspace<Vault.Vault>
        {
            public TestWorkspace(string name, string label)
                : base(Guid.NewGuid(), new WorkspaceCreateDescriptor(label, name, "127.0.0.1", null)) { }
            public override bool HasVault => false;
            public override void ChangeLabel(string label) => Label = label;
            public override Task Import() => Task.CompletedTask;
            public override Task Open() => Task.CompletedTask;
            public override Task Close() => Task.CompletedTask;
            public override Task Remove() => Task.CompletedTask;
            public override Task Destroy() => Task.CompletedTask;
        }

        class TestWorkspaces : Workspaces<TestWorkspace, Vault.Vault>
        {
            public TestWorkspaces() : base(new DebugLog("test"), null) { }
            /// <summary>
            /// Every registered workspace counts as active.
            /// </summary>
            public override IEnumerable<TestWorkspace> GetActiveWorkspaces() => GetAllWorkspaces();
            /// <summary>
            /// Both WorkspaceInfo overloads do nothing, so the refresh in the test goes through the
            /// overload that takes workspace objects.
            /// </summary>
            public override void UpdateAvailableWorkspaces(WorkspaceInfo workspaceInfo) { }
            public override void UpdateAvailableWorkspaces(IEnumerable<WorkspaceInfo> workspaceInfoCollection) { }
            protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info) => confirmCancel.Confirm();
        }

        [Fact]
        public void VaultsKeepOneVaultPerNameAndDisposeWhatTheyRemove()
        {
            var vaults = new TestVaults();
            var first = new Vault.Vault("ws", "First");
            Assert.True(vaults.Add(first));
            // Same first argument "ws" with another label is refused, and Remove looks vaults up
            // by that same string.
            Assert.False(vaults.Add(new Vault.Vault("ws", "Second")));
            Assert.True(vaults.Remove("ws"));
            // The removed vault is cancelled, and a second removal of the same name finds nothing.
            Assert.True(first.IsCancelled);
            Assert.False(vaults.Remove("ws"));
        }

        [Fact]
        public void RefreshedWorkspaceChangesOnlyTheLabelOfAKnownName()
        {
            var workspaces = new TestWorkspaces();
            var known = new TestWorkspace("a", "Old");
            Assert.True(workspaces.Add(known));
            // Name "a" is already known and "b" is new.
            workspaces.UpdateAvailableWorkspaces(new[] { new TestWorkspace("a", "New"), new TestWorkspace("b", "B") });
            Assert.Same(known, workspaces.GetByName("a"));
            Assert.Equal("New", known.Label);
            // The newly added workspace can be found both by name and by its ID.
            Assert.NotNull(workspaces.GetByID(workspaces.GetByName("b").ID));
        }

        [Fact]
        public void DuplicateOrUnknownWorkspaceNamesAreRefused()
        {
            var workspaces = new TestWorkspaces();
            var ws = new TestWorkspace("a", "A");
            workspaces.Add(ws);
            Assert.False(workspaces.Add(new TestWorkspace("a", "Other")));
            // Removing by an unknown name returns false, while removing by object succeeds and
            // cancels it.
            Assert.False(workspaces.Remove("missing"));
            Assert.True(workspaces.Remove(ws));
            Assert.True(ws.IsCancelled);
        }
    }
}
