/*
 * Holds a load's elapsed time and an optional exception, which defaults to null.
 */
using System;

namespace SyncLib.Utils.Loading {
  public class LoadedEventArgs {
    System.TimeSpan ElapsedTime;
    public System.Exception Exception;

    public LoadedEventArgs(System.TimeSpan timeSpan, Exception pEx=null) {
      ElapsedTime = timeSpan;
      Exception = pEx;
    }
  }
}
