using System;
using Logging;

namespace ErrorHandling
{
    /// <summary>Written from its caller (065 ReplicaWrapper): how grave a reported situation is.</summary>
    public enum ErrorClass
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Written from its caller (065 ReplicaWrapper): a situation that leaves a feature of the client not working
    /// (a workspace whose changes are no longer watched). It is logged at its class's level and raised to whoever
    /// shows such situations to the user.
    /// </summary>
    public class CriticalSituationNotifier
    {
        static readonly ILog log = LogManager.GetClassLogger(typeof(CriticalSituationNotifier));
        static readonly CriticalSituationNotifier instance = new CriticalSituationNotifier();

        public event Action<ErrorClass, string> SituationReported;

        public static CriticalSituationNotifier getInstance() => instance;

        public void Report(ErrorClass pClass, string pMessage)
        {
            if (pClass == ErrorClass.Error) log.Error(pMessage);
            else if (pClass == ErrorClass.Warning) log.Warn(pMessage);
            else log.Info(pMessage);
            SituationReported?.Invoke(pClass, pMessage);
        }
    }
}
