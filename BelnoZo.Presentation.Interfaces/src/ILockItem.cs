/*
 * Lock dialog contract: header text, a file flag, duration choices and three click events.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface ILockItem : IForm
    {
        event ClickEventHandler LockClicked;
        event ClickEventHandler CancelClicked;
        event ClickEventHandler WhatIsLockingInfoClicked;


        void SetHeaderName(string headerPath);
        void SetHeaderPath(string headerPath);
        void SetIsFile(bool value);
        /// <summary>
        /// Durations come as an int-keyed dictionary of labels plus a preselected index;
        /// GetDuration returns an int.
        /// </summary>
        void SetTimeIntervals(Dictionary<int, string> intervals, int index);

        int GetDuration();
    }
}
