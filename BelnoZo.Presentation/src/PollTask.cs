/*
 * Polls the API at a fixed interval for every logged-on account and dispatches each returned pipe
 * message to its handler. StartPolling starts a timer whose Elapsed event calls Poll every
 * Settings.PollInterval milliseconds. Poll starts one PollApiTask per account, and each task's
 * OnApiMsgHandled event passes the response to Handle. Handle creates a handler for each message
 * and catches and logs exceptions per message, so one failing message does not stop the rest.
 */
using Logging;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using BelnoZo.Presentation.PipeMsgHandlers;
using System;

namespace BelnoZo.Presentation {
    public static class PollTask {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(PollTask));

        public static void StartPolling() {
            // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread,
            // so a slow poll can overlap with the next one.
            var timer = new System.Timers.Timer(Settings.PollInterval);
            timer.Elapsed += (System.Object sender, System.Timers.ElapsedEventArgs e) => {
                Poll();
            };
            timer.Start();
        }

        public static void Poll() {
            // poll for each logged in account
            AccountFactory.getInstance()
                .getLoggedOnAccounts()
                .ForEach(a => Poll(a));
        }

        public static void Poll(Account pAccount) {
            var task = new PollApiTask(pAccount);
            // The handler is attached before sendAsync, so the response event is subscribed by the
            // time the request goes out.
            task.OnApiMsgHandled += (sender, e) => Handle(e.Response);
            task.sendAsync();
        }

        private static void Handle(PollApiResponse pResponse) {
            foreach (var msg in pResponse.Messages) {
                var handler = PipeMsgHandlerFactory.Create(msg);
                // Messages for which the factory returns null are skipped silently.
                if (handler != null) {
                    try {
                        handler.Handle();
                    } catch (Exception ex) {
                        // Logs the message task and error text first, then the exception itself
                        // with its details.
                        log.Error(String.Format("Unable to handle pipe message {0}: {1}", msg.Task, ex.Message));
                        log.Error(ex);
                    }
                }
            }
        }
    }
}
