/*
 * Outcomes of a virus scan, with Unknown as the zero default.
 */
namespace Messaging
{
    public enum VirusScanResult
    {
        Unknown = 0,
        Clean = 1,
        VirusDetected = 2,
        Error = 3,
        ScanFailed = 4,
        ScanningDisabled = 5
    }
}
