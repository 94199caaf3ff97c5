using log4net;
using System;
using System.Reflection;
using Utilities.ErrorReporting;

namespace BelnoZo.Business.Pipe
{
    /// <summary>
    /// Builds response objects, either from a type name plus code and text, or from server XML.
    /// Unknown names fall back to DefaultPipeMsgResponse.
    /// </summary>
    public class PipeMsgResponseFactory
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(PipeMsgResponseFactory));

        /// <summary>
        /// Construct a new PipeMsgResponse instance.
        /// </summary>
        /// <param name="pType">Type of the PipeMsgResponse</param>
        /// <param name="pCode">Response code</param>
        /// <param name="pDescription">Response description</param>
        /// <exception cref="ArgumentNullException">Type of PipeMsgResponse cannot be empty or null</exception>
        /// <returns>A new PipeMsgResponse instance</returns>
        public static BasePipeMsgResponse CreateInstance(string pType, int pCode, string pDescription)
        {
            try
            {
                if (pType.Trim().Equals(String.Empty) || pType == null)
                {
                    throw new ArgumentNullException("pType");
                }
                // Get the current assembly
                Assembly objAssembly = Assembly.GetAssembly(typeof(PipeMsgResponseFactory));

                // Concat PipeMsg, D iconstantt know if Response exists.
                string strType = string.Format("{0}PipeMsgResponse", pType);

                Type[] types = objAssembly.GetTypes();
                // Go through all the types.
                foreach (Type t in types)
                {
                    // If the type is the one we want
                    if (strType.Equals(t.Name))
                    {
                        // Create it 
                        object objItem = Activator.CreateInstance(t, new object[] { pCode, pDescription });

                        return (BasePipeMsgResponse)objItem;
                    }
                }
                // Default response to return if not found
                object defaultItem = objAssembly.CreateInstance("BelnoZo.Business.Pipe.PipeMsgs.Response.DefaultPipeMsgResponse", false, BindingFlags.CreateInstance, null, new object[] { pCode, pDescription }, null, null); 
                return (BasePipeMsgResponse)defaultItem;
            }
            catch (Exception exc)
            {
                ErrorReporter.report(LogCode.PipeMsgResponseCreationError, string.Format("Error while trying to create a {0}PipeMsgResponse.", pType), exc);

                // Returns null on any failure. SendComplete passes that result straight to the
                // handler.
                return null;
            }
        }


        /// <summary>
        /// Construct a new PipeMsgResponse based on an xml string.
        /// </summary>
        /// <param name="pXml">PipeMsgResponse Xml</param>
        /// <exception cref="ArgumentNullException">PipeMsgResponse Xml cannot be empty or null</exception>
        /// <returns>A new PipeMsgResponse instance</returns>
        public static BasePipeMsgResponse CreateFromXml(string pXml)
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
                Assembly objAssembly = Assembly.GetAssembly(typeof(PipeMsgResponseFactory));

                // Concat PipeMsg, D iconstantt know if Response exists.
                strType = string.Format("{0}PipeMsgResponse", strType);

                Type[] types = objAssembly.GetTypes();
                // Go through all the types.
                foreach (Type t in types)
                {
                    // If the type is the one we want
                    if (strType.Equals(t.Name))
                    {
                        // Create it
                        object objItem = Activator.CreateInstance(t, new object[] { pXml });

                        return (BasePipeMsgResponse)objItem;
                    }
                }
                // If PipeType was not found, create a default Response to handle generic errors.
                object defaultItem = objAssembly.CreateInstance("BelnoZo.Business.Pipe.PipeMsgs.Response.DefaultPipeMsgResponse", false, BindingFlags.CreateInstance, null, new string[] {pXml}, null, null);

                return (BasePipeMsgResponse)defaultItem;
            }
            catch (Exception exc)
            {
                ErrorReporter.report(LogCode.PipeMsgResponseCreationError, "Error while trying to create a PipeMsgResponse from XML.", exc);

                // Returns null on failure. SendComplete then treats the post as failed.
                return null;
            }
        }

    }
}
