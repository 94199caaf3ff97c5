using ErrorHandling;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    /// <summary>
    /// Handles the following fatal error. Most likely caused by 32/64-bit issues.
    /// Fatal error: Warning: inconsistent state.
    /// </summary>
    public class ArchiveInconsistentStateHandler : Handler
    {
        protected override bool match(string pInfo)
        {
            return pInfo.Contains("Fatal error: Warning: inconsistent state.");
        }

        /// <summary>
        /// Asks for archive removal so the next sync starts from scratch instead of reusing the
        /// inconsistent archive.
        /// </summary>
        protected override void execute(IHandlerCallback pHandlerCallback, string pInfo = "")
        {
            pHandlerCallback.onErrorReport(LogCode.Unison_ArchiveInconsistentState,
                $"Unison reported: \"Fatal error: Warning: inconsistent state.\" for. A new full sync will be scheduled after sync completion.");
            pHandlerCallback.requestArchiveRemoval();
        }
    }
}
