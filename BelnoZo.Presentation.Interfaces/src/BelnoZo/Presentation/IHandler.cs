/*
 * Declares a runnable handler: Match says whether it applies, info reports events.
 */
using System;

namespace BelnoZo.Presentation
{
    public interface IHandler
    {
        event EventHandler info;
        bool Match { get; }
        void run();
    }
}
