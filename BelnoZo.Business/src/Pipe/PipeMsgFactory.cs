using System;
using System.Reflection;
using log4net;
using Utilities.ErrorReporting;

namespace BelnoZo.Business.Pipe
{
    /// <summary>
    /// Builds an outgoing message type from XML by looking up a class named after the task, with
    /// the suffix "PipeMsg", in this assembly.
    /// </summary>
    public class PipeMsgFactory
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(PipeMsgFactory));

        /// <summary>
        /// Construct a new PipeMsg based on an xml string.
        /// </summary>
        /// <param name="pXml">PipeMsg Xml</param>
        /// <exception cref="ArgumentNullException">PipeMsg Xml cannot be empty or null</exception>
        /// <returns>A new PipeMsg instance</returns>
        public static BasePipeMsg CreateFromXml(string pXml)
        {
            try
            {
                if (pXml.Trim().Equals(String.Empty) || pXml == null)
                {
                    throw new ArgumentNullException("pXml");
                }
                
                // Determine length of the type
                int intStart = pXml.IndexOf("Task") + "Task".Length+1;
                int intEnd = (pXml.IndexOf("Task", intStart))-2;
                string strType = pXml.Substring(intStart, intEnd - intStart);

                // Get the current assembly
                Assembly objAssembly = Assembly.GetAssembly(typeof(PipeMsgFactory));

                // Concat PipeMsg, D iconstantt know if Response exists.
                strType = string.Format("{0}PipeMsg", strType);

                // Matching is by simple class name only, so two classes with the same name in
                // different namespaces would make the first one found win.
                Type[] types = objAssembly.GetTypes();
                // Go through all the types.
                foreach (Type t in types)
                {
                    // If the type is the one we want
                    if (strType.Equals(t.Name))
                    {
                        // Create it 
                        object objItem = Activator.CreateInstance(t, new object[] { pXml });

                        return (BasePipeMsg)objItem;
                    }
                }

                // An unknown task name gives null, not a default message, so callers must handle
                // null.
                return null;
            }
            catch (Exception exc)
            {
                ErrorReporter.report(LogCode.PipeMsgCreationError, "Error while trying to create a PipeMsg from XML.", exc);

                // Any failure is reported and turned into null instead of being thrown.
                return null;
            }
        }
    }
}
