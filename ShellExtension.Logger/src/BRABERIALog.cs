/*
 * Writes error text to the Windows Application event log under a source named by the branding ID,
 * registering that source first when absent. If any step throws, the message plus the caught
 * exception goes to the same log under the "Application" source.
 */
using BelnoZo.Branding;
using System;
using System.Diagnostics;

namespace ShellExtension.Logger
{
    public static class BRABERIALog
    {
        /// <summary>
        /// Logs the exception's full ToString text, stack trace included.
        /// </summary>
        public static void log(this Exception e)
        {
            log(e.ToString());
        }

        public static void log(string errormessage)
        {
            try
            {
                string eventSource = BrandSettings.BrandingID;
                string eventLog = "Application";

                // Registering a new source usually needs administrator rights; failure falls to
                // the catch block.
                if (!EventLog.SourceExists(eventSource))
                {
                    EventLog.CreateEventSource(eventSource, eventLog);
                }


                EventLog.WriteEntry(eventSource, errormessage, EventLogEntryType.Error);





            }
            catch (Exception r)
            {
                using (EventLog evtLog = new EventLog("Application"))
                {
                    evtLog.Source = "Application";
                    // Recorded as Error with event ID 101 and category 1.
                    evtLog.WriteEntry(string.Format("{0}{1}{2}", errormessage, Environment.NewLine, r), EventLogEntryType.Error, 101, 1);


                }
            }
        }
    }
}
