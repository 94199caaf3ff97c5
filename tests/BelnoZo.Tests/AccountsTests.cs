/*
 * Checks the account registry: AddRange keeps only the first account per ID, lookups by ID and by
 * server name (the email plus "-srv" here) find it, and Remove by email drops every account with
 * that address.
 */
using System;
using Accounts;
using Xunit;

namespace BelnoZo.Tests
{
    public class AccountsTests
    {
        class TestAccount : Account
        {
            public TestAccount(Guid id, string email) : base(id, email, email + "-srv") { }
        }

        [Fact]
        public void RegisterKeepsFirstPerIdAndRemovesAllOfAnAddress()
        {
            var id = Guid.NewGuid();
            using (var accounts = new Accounts.Accounts())
            {
                accounts.AddRange(new IAccount[] { new TestAccount(id, "a@x"), new TestAccount(id, "b@x"), new TestAccount(Guid.NewGuid(), "a@x") });
                Assert.Equal(2, accounts.GetAll().Count);
                Assert.Equal("a@x", accounts.GetAccountById(id).Email);
                Assert.NotNull(accounts.GetAccountByServerServerName("a@x-srv"));
                accounts.Remove("a@x");
                Assert.Empty(accounts.GetAll());
            }
        }
    }
}
