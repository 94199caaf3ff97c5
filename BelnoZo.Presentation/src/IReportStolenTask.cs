/*
 * Declares an assembly-internal task with one parameterless report-stolen operation.
 */
namespace BelnoZo.Presentation
{
    internal interface IReportStolenTask
    {
        void ReportStolen();
    }
}
