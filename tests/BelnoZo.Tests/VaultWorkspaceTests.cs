using DaldeNor;
using Xunit;

namespace BelnoZo.Tests
{
    public class VaultWorkspaceTests
    {
        class TestVaults : Vault.Vaults<Vault.Vault>
        {
            protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info) => confirmCancel.Confirm();
        }

        [Fact]
        public void VaultsKeepOneVaultPerNameAndDisposeWhatTheyRemove()
        {
            var vaults = new TestVaults();
            var first = new Vault.Vault("ws", "First");
            Assert.True(vaults.Add(first));
            Assert.False(vaults.Add(new Vault.Vault("ws", "Second")));
            Assert.True(vaults.Remove("ws"));
            Assert.True(first.IsCancelled);
            Assert.False(vaults.Remove("ws"));
        }
    }
}
