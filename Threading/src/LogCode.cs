/*
 * Status codes, cast to int when building error report arguments.
 */
namespace Threading
{
    public enum LogCode
    {
        Success = 0,

        /// <summary>
        /// Reported when casting a switched call's result to R fails.
        /// </summary>
        EX_InvocationException = 902,
		EX_AppDomainException = 903,
		EX_ApplicationException = 904
	}
}
