/*
 * Declares a contract that supplies an ILog instance and a list of account strings.
 */
using System.Collections.Generic;
using Logging;

namespace Sync.Utilities {
    public interface IArchiveDataFactory {
        ILog GetLog();
        List<string> GetAccounts();
    }
}
