/*
 * Declares DataProviderFactory as a public class with no members.
 */
using IO;
using Logging;
using Messaging;
using Messaging.Enum;

namespace Sync.Replica.DataDownloader
{
    public class DataProviderFactory
    {
      
    }
}
