/*
 * Runs conflict handling over a list of compared events, with auto-solve as a switch, and returns
 * a list.
 */
using System.Collections.Generic;
using SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    public interface IConflictHandler
    {
        List<ICompareEvent> HandleConflicts(List<ICompareEvent> pEvents, bool pAutoSolve);
    }
}
