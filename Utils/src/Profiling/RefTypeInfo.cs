using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace Utils.Profiling
{
    public class RefTypeInfo
    {
        /// <summary>
        /// Contains the detail information of a RefTypeInfo.
        /// </summary>
        public class RefDetails
        {
            /// <summary>
            /// Count is the number of live instances, and TotalCount is the number ever created.
            /// </summary>
            public int Count;
            public int TotalCount;
            public Type RefType;
            public List<string> ConstructorCalls;
            public List<string> DestructorCalls;

            public override string ToString()
            {
                return
                    "Name: " + RefType.FullName + Environment.NewLine +
                    string.Format("Cout: {0} ", Count) + Environment.NewLine +
                    string.Format("Total cout: {0} ", TotalCount) + Environment.NewLine +
                    "Constructors: " + CallListToString(ConstructorCalls) + " Destructors " + CallListToString(DestructorCalls) + Environment.NewLine +
                    "-----------";
            }
            public string ToShortString()
            {
                return
                    "Name: " + RefType.FullName + Environment.NewLine +
                    string.Format("Cout: {0} ", Count) + Environment.NewLine +
                    string.Format("Total cout: {0} ", TotalCount) + Environment.NewLine +
                    "-----------";
            }

            private string CallListToString(List<string> callList)
            {
                string result = "";

                for (int i = 0; i < callList.Count; i++)
                {
                    result += "\t" + callList[i] + " <------------------------------>";

                    if (i < callList.Count - 1)
                        result += Environment.NewLine;
                }

                return result;
            }
        }

        public int Count { get; private set; }
        public int TotalCount { get; private set; }
        public Type RefType { get; private set; }

        /// <summary>
        /// All stack traces where constructors were called.
        /// </summary>
        BlockingCollection<string> constructors = new BlockingCollection<string>();
        /// <summary>
        /// All stack traces where destructors were called.
        /// </summary>
        BlockingCollection<string> destructors = new BlockingCollection<string>();

        /// <summary>
        /// Contains if the type was created already. It only logs call traces of the first since maybe logging of larger data will be hard.
        /// </summary>
        static BlockingCollection<string> createdTypes = new BlockingCollection<string>();

        /// <summary>
        /// Creates a new instance for the given type.
        /// </summary>
        public RefTypeInfo(Type type, string stacktrace)
        {
            this.RefType = type;

            string refType = type.ToString();
            // createdTypes is shared by all instances. A second RefTypeInfo for the same type
            // starts at zero, which is why Remove on an existing type counts correctly.
            if (!createdTypes.Contains(refType))
            {
                createdTypes.Add(refType);
                Increase(stacktrace);
            }
        }

        /// <summary>
        /// Increases the reference counter.
        /// </summary>
        /// <param name="stacktrace">The trace of the call to the constructor.</param>
        public void Increase(string stacktrace)
        {
            this.Count += 1;
            this.TotalCount += 1;

            // Identical stack traces are stored once; Contains followed by Add is not atomic, so a
            // race can store a trace twice.
            if (!constructors.Contains(stacktrace))
            {
                constructors.Add(stacktrace);
            }
        }

        /// <summary>
        /// Decreases the reference counter.
        /// </summary>
        /// <param name="stacktrace">The trace of the call to the destructor.</param>
        public void Decrease(string stacktrace)
        {
            // Count can go below zero if disposals are recorded for instances that were never
            // counted.
            this.Count -= 1;

            if (!destructors.Contains(stacktrace))
            {
                destructors.Add(stacktrace);
            }
        }

        /// <summary>
        /// Returns information about the type.
        /// </summary>
        /// <returns></returns>
        public RefDetails GetInfo()
        {
            return new RefDetails()
            {
                RefType = this.RefType,
                Count = this.Count,
                TotalCount = this.TotalCount,
                ConstructorCalls = constructors.ToList(),
                DestructorCalls = destructors.ToList()
            };
        }
    }
}
