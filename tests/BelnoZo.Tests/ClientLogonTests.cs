/*
 * Tests LogonController with a fake ILogonApi whose answer depends on the password: "ok" gives a
 * token, "bad" throws NotLoggedOnException, and anything else throws IOException. The tests show
 * that a rejected logon leaves an empty token, while other exceptions reach the caller.
 */
using System;
using System.IO;
using System.Linq;
using Client.Logon;
using Client.Logon.Provider;
using ClientAPI;
using ClientAPI.Exceptions;
using ClientAPI.Logon;
using Logging.Debug;
using Xunit;

namespace BelnoZo.Tests
{
    public class ClientLogonTests
    {
        /// <summary>Account server seam: accepts "ok" passwords, rejects "bad" ones, fails otherwise.</summary>
        class FakeLogonApi : ILogonApi
        {
            public string Logon(string email, string encryptedPassword)
            {
                if (encryptedPassword == "ok") return "token-" + email;
                if (encryptedPassword == "bad") throw new NotLoggedOnException(Status.NotLoggedIn);
                throw new IOException("server unreachable");
            }
        }

        /// <summary>
        /// The password is the third argument and drives FakeLogonApi's answer. The other fields
        /// are fixed values.
        /// </summary>
        static AccountProvider Account(string email, string password) =>
            new AccountProvider(Guid.NewGuid(), email, password, "user", "key", "cert");

        [Fact]
        public async System.Threading.Tasks.Task LogonStoresTheTokenAndLogoutClearsIt()
        {
            var controller = new LogonController(new FakeLogonApi(), new DebugLog("test"));
            var account = (await controller.LogonAccountsAsync(new[] { Account("a@example.org", "ok") })).Single();
            Assert.Equal("token-a@example.org", account.Token);
            // ToList enumerates the returned sequence before the token is checked.
            controller.LogoutAccounts(new[] { account }).ToList();
            Assert.Equal("", account.Token);
        }

        [Fact]
        public void RejectedLogonLeavesNoTokenAndOtherFailuresPropagate()
        {
            var controller = new LogonController(new FakeLogonApi(), new DebugLog("test"));
            Assert.Equal("", controller.LogonAccounts(new[] { Account("b@example.org", "bad") }).Single().Token);
            // ToList forces the enumeration inside the lambda, so the IOException is thrown where
            // Assert.Throws can catch it.
            Assert.Throws<IOException>(() => controller.LogonAccounts(new[] { Account("c@example.org", "x") }).ToList());
        }
    }
}
