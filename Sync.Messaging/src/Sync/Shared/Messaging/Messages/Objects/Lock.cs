/*
 * Lock held on a path in a workspace, with the holder's email, an expiry value and a location ID.
 * The constructor sets all five properties, and GetLock and GetLocks responses carry these
 * objects.
 */
namespace Sync.Shared.Messaging.Messages.Objects
{
    public class Lock
    {
        public Lock(string workspaceName, string email, string path, double expiry, string locationID)
        {
            WorkspaceName = workspaceName;
            Email = email;
            Path = path;
            Expiry = expiry;
            LocationID = locationID;
        }

        public string WorkspaceName { get; set; }
        public string Path { get; set; }
        public double Expiry { get; set; }
        public string LocationID { get; set; }
        public string Email { get; set; }
    }
}
