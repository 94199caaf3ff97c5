/*
 * Checks that ActiveDirectoryContact orders by Name alone: List.Sort puts "Adam" before "Zoe"
 * whatever the addresses, and two contacts with the same name but different addresses compare as
 * 0.
 */
using System.Collections.Generic;
using System.Linq;
using Utilities.Interfaces;
using Xunit;

namespace BelnoZo.Tests
{
    public class UtilitiesInterfacesTests
    {
        [Fact]
        public void ContactsSortByNameOnly()
        {
            var contacts = new List<ActiveDirectoryContact> { new ActiveDirectoryContact("Zoe", "a@x"), new ActiveDirectoryContact("Adam", "z@x") };
            contacts.Sort();
            Assert.Equal(new[] { "Adam", "Zoe" }, contacts.Select(c => c.Name));
            Assert.Equal(0, new ActiveDirectoryContact("Bo", "1@x").CompareTo(new ActiveDirectoryContact("Bo", "2@x")));
        }
    }
}
