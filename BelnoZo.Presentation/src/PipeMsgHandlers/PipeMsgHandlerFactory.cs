/*
 * Maps a pipe message to its handler by name: it scans every type in its own assembly for one
 * named after the message's Task followed by "PipeMsgHandler" and builds it with the message as
 * constructor argument. An unknown task or any construction failure is reported and yields null.
 */
using System;
using System.Reflection;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using Logging;


namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class PipeMsgHandlerFactory
    {
        // Logging helper
        private static readonly ILog log = LogManager.GetClassLogger(typeof(PipeMsgHandlerFactory));

        public static BasePipeMsgHandler Create(BasePipeMsg pPipeMsg){
            try
            {

                // GetTypes throws ReflectionTypeLoadException when some types fail to load; that
                // case has its own catch below, which logs each loader exception.
                Type[] types = Assembly.GetAssembly(typeof(PipeMsgHandlerFactory)).GetTypes();

                if (types != null){
                    foreach(Type type in types){
                        // Exact, case-sensitive match: Task "UpdateSettings" finds
                        // UpdateSettingsPipeMsgHandler, and the first matching type wins.
                        if (string.Format("{0}PipeMsgHandler", pPipeMsg.Task).Equals(type.Name)) {
                            // Needs a public constructor taking the message; if the matched type
                            // is not a BasePipeMsgHandler the cast throws and the general catch
                            // reports it.
                            return (BasePipeMsgHandler)Activator.CreateInstance(type,pPipeMsg);
                        }
                    }
                }

                Singleton<ErrorReportManager>.Instance.Report(LogCode.UNKNOWN_PIPEMSG_HANDLER_TYPE, string.Format("No PipeMsgHandler found for Task '{0}'. This PipeMsg will be ignored!", pPipeMsg.Task));
                return null;
            }
            catch (ReflectionTypeLoadException ex)
            {

                Singleton<ErrorReportManager>.Instance.Report(LogCode.FAILED_PIPEMSG_HANDLER_CREATE, string.Format("Failed to create the {0}PipeMsgHander.", pPipeMsg.Task), ex);

                // Log the loader exceptions.
                foreach (Exception le in ex.LoaderExceptions){
                    log.Error("LoaderException: ", le);
                }
                return null;
            }
            catch (Exception ex)
            {

                Singleton<ErrorReportManager>.Instance.Report(LogCode.FAILED_PIPEMSG_HANDLER_CREATE, string.Format("Failed to create the {0}PipeMsgHander.", pPipeMsg.Task), ex);

                // Walks down the inner exception chain, logging each exception below the top-level
                // one.
                for (Exception innerEx = ex; innerEx.InnerException != null; innerEx = innerEx.InnerException)
                {
                    log.Error("Innerexception: ", innerEx.InnerException);
                }

                return null;
            }
        }
    }
}
