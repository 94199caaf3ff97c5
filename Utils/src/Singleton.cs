using System.Reflection;

namespace DaldeNor
{
    /// <summary>
    /// Singleton base class. Use this to get singletons. You just need to provide the singleton type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Singleton<T> where T : class
    {
        protected Singleton()
        {
        }

        public static T Instance
        {
            get { return Nested.Singleton; }
        }

        /// <summary>
        /// The nested class delays creating the instance until Instance is first read, and the
        /// runtime's type initialisation makes that creation happen once.
        /// </summary>
        private sealed class Nested
        {
            internal static T Singleton
            {
                get
                {
                    return _instance;
                }
            }

            /// <summary>
            /// The call needs a non-public parameterless instance constructor. A type with only a
            /// public constructor is not found by these binding flags.
            /// </summary>
            private static readonly T _instance =
                    typeof(T).InvokeMember(typeof(T).Name,
                        BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.NonPublic,
                                null,
                                null,
                                 null) as T;
        }
    }
}
