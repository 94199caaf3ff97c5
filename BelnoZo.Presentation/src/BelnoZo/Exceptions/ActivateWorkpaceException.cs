namespace BelnoZo.Exceptions
{
    /// <summary>
    /// ActivateWorkpaceException - a wrapper around WorkpaceException
    /// </summary>
    public class ActivateWorkpaceException : WorkpaceException
    {
        /// <summary>
        /// Gets the code.
        /// </summary>
        /// <value>The code.</value>
        public int Code { get; private set; }

        /// <summary>
        /// default ctor - ActivateWorkpaceException
        /// </summary>
        public ActivateWorkpaceException(string message, int code) : base(message)
        {
            // Code stays fixed after construction because its setter is private.
            Code = code;
        }

        /// <summary>
        /// Code is carried alongside the message so callers can branch on the activation failure
        /// without parsing text.
        /// </summary>
        public ActivateWorkpaceException(string message, System.Exception inner, int code) : base(message, inner)
        {
            Code = code;
        }
    }
}
