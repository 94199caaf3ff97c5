/*
 * Extends ISyncProblemSolution with a read-write NewFilename string.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IRenameSyncProblemSolution : ISyncProblemSolution
    {
        string NewFilename { get; set; }
    }
}
