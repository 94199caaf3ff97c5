/*
 * Carries who requested a cancellation and why. Cancel passes it unchanged to DoCancel, and
 * ToString joins both values into one readable line.
 */
namespace DaldeNor
{
    public class CancellationInfo
    {
        #region Properties 

        public string Caller { get; private set; }

        public string Reason { get; private set; }

        #endregion Properties 

        #region Constructors

        /// <summary>
        /// Cancellation information
        /// </summary>
        /// <param name="caller">Caller name</param>
        /// <param name="reason">Reason for cancelling</param>
        public CancellationInfo(string caller, string reason)
        {
            Caller = caller;
            Reason = reason;
        }

        #endregion Constructors

        public override string ToString()
        {
            // A null Caller or Reason shows up as empty text in the interpolated string.
            return $"Cancel by {Caller} for reason: {Reason}";
        }
    }
}
