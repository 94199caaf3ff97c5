using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;

namespace Utils.Profiling
{
    /// <summary>
    /// Automatically prints the ref counters to a file on a given interval.
    /// </summary>
    public class RefCouterAutoLogger
    {
        public enum PrintOptions
        {
            Detailed,
            Short,
            Both
        }

        /// <summary>
        /// Path to the logfile.
        /// </summary>
        public string StringFilePath { get; set; } = "Refcounters.txt";

        /// <summary>
        /// Prints DEBUG data if set.
        /// </summary>
        public bool DebugLogging { get; set; }

        /// <summary>
        /// Determines whether to override the same file or create new file each log.
        /// If set to false, the date is appended to the file name (yyyy-MM-dd HH-mm-ss)
        /// </summary>
        public bool OverrideFile { get; set; }

        /// <summary>
        /// The types whose counters are logged. All types are logged if the list is empty.
        /// </summary>
        public List<Type> TypesToLog { get; set; } = new List<Type>();
        /// <summary>
        /// With a zero interval the timer is never started.
        /// </summary>
        public RefCouterAutoLogger(String filePath)
        {
            StringFilePath = filePath;
            LogInterval = TimeSpan.Zero;
            InitTimer();
        }

        public RefCouterAutoLogger(TimeSpan logInterval)
        {
            LogInterval = logInterval;
            InitTimer();
            TryStartTimer();
        }

        public RefCouterAutoLogger(TimeSpan logInterval, List<Type> typesToLog)
        {
            LogInterval = logInterval;
            TypesToLog = typesToLog;
            InitTimer();
            TryStartTimer();
        }

        public RefCouterAutoLogger(string filePath, TimeSpan logInterval, List<Type> typesToLog)
        {
            StringFilePath = filePath;
            LogInterval = logInterval;
            TypesToLog = typesToLog;
            InitTimer();
            TryStartTimer();
        }

        /// <summary>
        /// Print options
        /// </summary>
        public PrintOptions Options { get; set; }

        private TimeSpan logInterval;
        /// <summary>
        /// Sets the interval of printing to the logfile.
        /// </summary>
        public TimeSpan LogInterval
        {
            get
            {
                return logInterval;
            }
            set
            {
                logInterval = value;
                // A zero or negative interval leaves the timer's previous interval unchanged.
                if (LogInterval > TimeSpan.Zero)
                {
                    timer.Interval = LogInterval.TotalMilliseconds;
                }
                // This setter runs from the constructors before InitTimer, so it uses the
                // field-initialised timer, which InitTimer then replaces. That earlier timer may
                // already be running.
                TryStartTimer();
            }
        }

        System.Timers.Timer timer = new System.Timers.Timer();
        private void InitTimer()
        {
            timer = new System.Timers.Timer();
            timer.Elapsed += (s, e) =>
            {
                Print(RefCounters.Instance.GetRefCounts());
            };
            if (LogInterval > TimeSpan.Zero)
            {
                timer.Interval = LogInterval.TotalMilliseconds;
            }
        }

        private void TryStartTimer()
        {
            timer.Stop();

            // A negative interval is not zero, so the timer still starts using its old interval.
            if (logInterval != TimeSpan.Zero)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Prints the given counters to a file with the format %AppDir/RefcountersYYYY-MM-DD HH-MM-SS.txt
        /// </summary>
        public void Print(IEnumerable<RefTypeInfo.RefDetails> details)
        {
            Print(details, this.Options);
        }

        /// <summary>
        /// Prints the given counters to a file with the format %AppDir/RefcountersYYYY-MM-DD HH-MM-SS.txt
        /// </summary>
        public void Print(IEnumerable<RefTypeInfo.RefDetails> details, PrintOptions printOptions)
        {
            // Without OverrideFile, each print writes to a new file named with the time to the
            // second. Prints within the same second overwrite one another.
            string date = OverrideFile ? "" : (DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            // The file goes to StringFilePath, with the date appended to the file name.
            using (StreamWriter file = System.IO.File.CreateText(Path.Combine(Path.GetDirectoryName(StringFilePath), Path.GetFileNameWithoutExtension(StringFilePath) + date.Replace(":", "-") + Path.GetExtension(StringFilePath))))
            {
                string line = string.Format("--[REF-COUNTS] on {0}------------------------------------------------------------", date);
                file.WriteLine(line);

                if (printOptions == PrintOptions.Both)
                {
                    PrintInternal(file, details, PrintOptions.Short);
                    PrintInternal(file, details, PrintOptions.Detailed);
                }
                else
                {
                    PrintInternal(file, details, printOptions);
                }

                file.Flush();
            }
        }

        private void PrintInternal(StreamWriter file, IEnumerable<RefTypeInfo.RefDetails> details, PrintOptions printOptions)
        {
            string line = "";

            line = string.Format("--[REF-COUNTS {0}] ------------------------------------------------------------", printOptions.ToString().ToUpper());
            file.WriteLine(line);

            // The details argument is ignored here; the counters are fetched again, filtered by
            // TypesToLog.
            foreach (RefTypeInfo.RefDetails info in RefCounters.Instance.GetRefCounts(TypesToLog))
            {
                if (printOptions == PrintOptions.Detailed)
                {
                    line = info.ToString();
                    file.WriteLine(line);
                }
                else // short
                {
                    line = info.ToShortString();
                    file.WriteLine(line);
                }
            }
        }
    }

}
