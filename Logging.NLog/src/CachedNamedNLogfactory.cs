/*
 * Caches named text logs and dedicated text logs by name in front of an INamedLogFactory. That
 * factory is NamedNLogfactory unless a subclass passes another. Each Create call either returns
 * the cached log for its name and refreshes its timestamp, or asks the wrapped factory for a new
 * log and caches it. A System.Timers.Timer runs only while EnamebleTimedEviction is true and
 * periodically drops entries whose last request is older than EvictionTimeSpan. Create calls and
 * the timer thread share the two dictionaries, so both are concurrent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Logging.NLog
{
    public class CachedNamedNLogfactory : ICachedNamedLogFactory
    {
        #region private fields

        /// <summary>
        /// Builds logs on a cache miss; while a name stays cached, this factory is not asked for it
        /// again.
        /// </summary>
        private readonly INamedLogFactory component;
        /// <summary>
        /// Created once by SetupEvictionTimer, which both constructors call, so StartTimer and
        /// StopTimer always find it set.
        /// </summary>
        private Timer timer;
        private bool enamebleTimedEviction;
        private readonly object syncRoot = new object();

        #endregion private fields

        #region public field

        /// <summary>
        /// Idle time measured from the last create or cache hit. With the defaults, an entry last
        /// requested at time T is removed at the first check after T plus one hour, so at most
        /// about T plus 70 minutes.
        /// </summary>
        public TimeSpan EvictionTimeSpan { get; set; } = TimeSpan.FromHours(1);
        /// <summary>
        /// Copied into the timer interval only when StartTimer runs, so a new value takes effect
        /// only when eviction is next switched on.
        /// </summary>
        public TimeSpan EvictionCheckTimeSpan { get; set; } = TimeSpan.FromMinutes(10);

        /// <summary>
        /// False by default, so entries stay cached until removed explicitly. Only a change of
        /// value starts or stops the timer; assigning the current value again does nothing.
        /// </summary>
        public bool EnamebleTimedEviction
        {
            get => enamebleTimedEviction;
            set
            {
                var olddValue = enamebleTimedEviction;
                enamebleTimedEviction = value;
                if (olddValue != enamebleTimedEviction)
                {
                    if (enamebleTimedEviction == true)
                    {
                        StartTimer();
                    }
                    else
                    {
                        StopTimer();
                    }
                }
            }
        }

        #endregion public field

        #region constructors

        public CachedNamedNLogfactory()
        {
            this.component = new NamedNLogfactory();
            SetupEvictionTimer();
        }

        protected CachedNamedNLogfactory(INamedLogFactory component)
        {
            this.component = component;
            SetupEvictionTimer();
        }

        #endregion constructors

        #region private model

        /// <summary>
        /// Cache entry pairing a log with the local time it was created or last handed out; the
        /// eviction check compares against this timestamp.
        /// </summary>
        private class DictLog<T>
        {
            #region public property

            public T log { get; set; }
            public DateTime CreateTimeStamp { get; private set; } = DateTime.Now;

            #endregion public property

            #region constructors

            public DictLog(T log)
            {
                this.log = log;
            }
            /// <summary>
            /// Called on each cache hit, so a log that is still being requested keeps getting a
            /// fresh timestamp and is not evicted.
            /// </summary>
            public void Reset()
            {
                CreateTimeStamp = DateTime.Now;
            }

            #endregion constructors
        }

        #endregion private model

        #region private fields

        private readonly ConcurrentDictionary<string, DictLog<INamedTextLog>> textLogs = new ConcurrentDictionary<string, DictLog<INamedTextLog>>();
        private readonly ConcurrentDictionary<string, DictLog<INamedDedicatedTextLog>> dedicatedTextLog = new ConcurrentDictionary<string, DictLog<INamedDedicatedTextLog>>();

        #endregion private fields

        #region private methodes

        /// <summary>
        /// Both constructors run this while EnamebleTimedEviction is still false, so it only builds
        /// the timer and attaches the handler. The lock keeps a second call from creating a second
        /// timer.
        /// </summary>
        private void SetupEvictionTimer()
        {
            lock (syncRoot)
            {
                if (timer == null)
                {
                    timer = new Timer(EvictionCheckTimeSpan.TotalMilliseconds);
                    // Runs on a thread-pool thread each interval, concurrently with Create calls.
                    // Expired keys are collected into lists first and removed afterwards;
                    // TryRemove skips a key that was already removed in the meantime.
                    timer.Elapsed += (o, e) =>
                    {
                        DateTime now = DateTime.Now;

                        var textKeysToRemove = textLogs.Where(pair => pair.Value.CreateTimeStamp + EvictionTimeSpan < now).Select(pair => pair.Key).ToList();
                        var dediTextKeysToRemove = dedicatedTextLog.Where(pair => pair.Value.CreateTimeStamp + EvictionTimeSpan < now).Select(pair => pair.Key).ToList();
                        foreach (var key in textKeysToRemove)
                        {
                            DictLog<INamedTextLog> value;
                            textLogs.TryRemove(key, out value);
                        }
                        foreach (var key in dediTextKeysToRemove)
                        {
                            DictLog<INamedDedicatedTextLog> value;
                            dedicatedTextLog.TryRemove(key, out value);
                        }
                    };
                }
                else
                {
                    timer.Stop();
                }
                timer.AutoReset = true;
            }
            //timer must be enabled after creation
            if (this.EnamebleTimedEviction)
            {
                StartTimer();
            }    
        }

        private void StartTimer()
        {
            this.timer.Interval = this.EvictionCheckTimeSpan.TotalMilliseconds;
            this.timer.Stop();
            this.timer.Start();
        }

        private void StopTimer()
        {
            this.timer.Stop();
        }

        #endregion private methodes

        #region public methodes

        /// <summary>
        /// The key is the name alone, so a hit returns the stored log even when fullFileName
        /// differs. If the entry disappears between ContainsKey and TryGetValue, for example
        /// through eviction, the key is cleared and a new log is created.
        /// </summary>
        public INamedTextLog CreateNamedTextLog(string name, string fullFileName)
        {
            if (textLogs.ContainsKey(name))
            {
                DictLog<INamedTextLog> value;
                if (textLogs.TryGetValue(name, out value))
                {
                    value?.Reset();
                    return value.log;
                }
                else
                {
                    textLogs.TryRemove(name, out value);
                }
            }

            // A null result is not cached and ends in LogException, so the next call for this name
            // asks the factory again.
            INamedTextLog log = component.CreateNamedTextLog(name, fullFileName);

            if(log!=null)
            {
                textLogs.TryAdd(name, new DictLog<INamedTextLog>(log));
            }
            else
            {
                throw new LogException(name, "Could not create a named text log result is null");
            }
            return log;

        }

        public INamedTextLog CreateNamedTextLog(string name, string location, string fileName)
        {
            if (textLogs.ContainsKey(name))
            {
                DictLog<INamedTextLog> value;
                if (textLogs.TryGetValue(name, out value))
                {
                    value?.Reset();
                    return value.log;
                }
                else
                {
                    textLogs.TryRemove(name, out value);
                }
            }

            INamedTextLog log = component.CreateNamedTextLog(name, location, fileName);

            if (log != null)
            {
                textLogs.TryAdd(name, new DictLog<INamedTextLog>(log));
            }
            else
            {
                throw new LogException(name, "Could not create a named text log result is null");
            }
            return log;
        }

        public INamedTextLog CreateNamedTextLog(string name, string id, string location, string fileName)
        {
            // The cache key is the plain concatenation: name "app" and id "42" give "app42".
            return CreateNamedTextLog(name + id, location, fileName);
        }

        public INamedTextLog CreateNamedTextLog(string name, char separator, string id, string location, string fileName)
        {
            // With separator '-', the same inputs give the key "app-42".
            return CreateNamedTextLog(string.Format("{0}{1}{2}", name, separator, id), location, fileName);
        }

        /// <summary>
        /// Uses the same lookup, refresh and create steps as the text logs, against the separate
        /// dedicated cache.
        /// </summary>
        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string fullFileName)
        {
            if (dedicatedTextLog.ContainsKey(name))
            {
                DictLog<INamedDedicatedTextLog> value;
                if (dedicatedTextLog.TryGetValue(name, out value))
                {
                    value?.Reset();
                    return value.log;
                }
                else
                {
                    dedicatedTextLog.TryRemove(name, out value);
                }
            }

            INamedDedicatedTextLog log = component.CreateDedicatedNamedTextLog(name, fullFileName);

            if (log != null)
            {
                dedicatedTextLog.TryAdd(name, new DictLog<INamedDedicatedTextLog>(log));
            }
            else
            {
                throw new LogException(name, "Could not create a dedicated named text log result is null");
            }
            return log;
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string location, string fileName)
        {
            if (dedicatedTextLog.ContainsKey(name))
            {
                DictLog<INamedDedicatedTextLog> value;
                if (dedicatedTextLog.TryGetValue(name, out value))
                {
                    value?.Reset();
                    return value.log;
                }
                else
                {
                    dedicatedTextLog.TryRemove(name, out value);
                }
            }

            INamedDedicatedTextLog log = component.CreateDedicatedNamedTextLog(name, location, fileName);

            if (log != null)
            {
                dedicatedTextLog.TryAdd(name, new DictLog<INamedDedicatedTextLog>(log));
            }
            else
            {
                throw new LogException(name, "Could not create a dedicated named text log result is null");
            }
            return log;
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string id, string location, string fileName)
        {
            return CreateDedicatedNamedTextLog(name+id, location, fileName);
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, char separator, string id, string location, string fileName)
        {
            return CreateDedicatedNamedTextLog(string.Format("{0}{1}{2}", name, separator, id), location, fileName);
        }



        /// <summary>
        /// Drops only the cache entry and leaves the log untouched; a later Create with this name
        /// asks the factory again.
        /// </summary>
        public bool RemoveNamedTextLog(string name)
        {
            return textLogs.ContainsKey(name) && textLogs.TryRemove(name, out _);
        }

        /// <summary>
        /// Unlike RemoveNamedTextLog, this deactivates the removed log, which takes its file target
        /// and rule out of the NLog configuration. Returns false when the name was not cached.
        /// </summary>
        public bool RemoveDedicatedNamedTextLog(string name)
        {
            if (dedicatedTextLog.ContainsKey(name) && dedicatedTextLog.TryRemove(name, out var value))
            {
                value?.log.DeActivate();
                return true;
            }else
                return false;
        }

        #endregion public methodes
    }

}
