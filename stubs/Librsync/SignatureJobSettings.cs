// Stand-in for librsync.net's SignatureJobSettings and MagicNumber (package not served): only what DeltaSync sets.
namespace librsync.net
{
    /// <summary>Kind of strong sum a signature uses; 005 only asks for Blake2.</summary>
    public enum MagicNumber
    {
        Blake2Signature = 0x72730137
    }

    /// <summary>How a signature is cut: block length and strong sum length in bytes.</summary>
    public class SignatureJobSettings
    {
        public MagicNumber MagicNumber { get; set; } = MagicNumber.Blake2Signature;
        public int BlockLength { get; set; } = 2048;
        public int StrongSumLength { get; set; } = 32;
    }
}
