/*
 * Defines the ${dedicated-file-logger} layout renderer. It writes the timestamp and formatted
 * message, then the exception on a new line when one is present.
 */
using NLog;
using NLog.LayoutRenderers;
using System;
using System.Text;

namespace Logging.NLog
{
    [LayoutRenderer("dedicated-file-logger")]
    public class DedicatedLogRenderer : LayoutRenderer
    {
        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            // Clears the builder, so anything rendered before this renderer in the same layout is
            // discarded.
            builder.Clear();
            builder.Append(string.Format("{0:dd/MM/yyyy hh:mm:ss} {1}", logEvent.TimeStamp, logEvent.FormattedMessage));

            if (logEvent.Exception != null)
            {
                builder.Append(string.Format("{0}{1}", Environment.NewLine, logEvent.Exception));
            }
        }
    }
}
