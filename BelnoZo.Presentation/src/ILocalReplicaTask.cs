/*
 * Declares one operation that returns drive letters as a list of strings.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation
{
    public interface ILocalReplicaTask
    {
        List<string> GetUnusedDriveLetters();
    }
}
