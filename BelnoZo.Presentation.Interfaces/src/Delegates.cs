/*
 * Declares the void-returning delegate types that the presentation interfaces use as event
 * signatures. They cover parameterless signals, one-value notifications such as a label string, a
 * bool flag or an exception, and a genericEventHandler family.
 */
using System;

namespace BelnoZo.Presentation.Interfaces
{
    public delegate void exitEventHandler();
    public delegate void startedEventHandler();
    public delegate void LoadEventHandler();
    public delegate void LabelChangedEventHandler(string pValue);
    public delegate void closeWarningOkClicked(bool pDoNotShowAgain);

    public delegate void genericEventHandler();
    /// <summary>
    /// C# tells same-named delegates apart by their number of type parameters, so
    /// genericEventHandler has distinct variants taking zero to seven arguments.
    /// </summary>
    public delegate void genericEventHandler<A>(A arg1);
    public delegate void genericEventHandler<A, B>(A arg1, B arg2);
    public delegate void genericEventHandler<A, B, C>(A arg1, B arg2, C arg3);
    public delegate void genericEventHandler<A, B, C, D>(A arg1, B arg2, C arg3, D arg4);
    public delegate void genericEventHandler<A, B, C, D, E>(A arg1, B arg2, C arg3, D arg4, E arg5);
    public delegate void genericEventHandler<A, B, C, D, E, F>(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6);
    public delegate void genericEventHandler<A, B, C, D, E, F, G>(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7);
    public delegate void exceptionEventHandler(Exception e);
}
