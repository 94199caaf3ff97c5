/*
 * Defines the solution options offered for a sync problem, each reporting its
 * GUISyncProblemSolutionType. Most are markers whose only member is an explicit Type
 * implementation. The two rename options share a base class that builds a suggested file name from
 * the problem's path and error when constructed. NewFilename exposes that suggestion and sanitizes
 * any non-empty replacement the user enters.
 */
using Client.Problems.Sync;
using Client.Problems.Sync.Solution;
using ErrorHandling;
using IO.Path;
using BelnoZo.Presentation.Interfaces;
using DaldeNor;
using Problems.Sync;
using Sync.Replica;
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Presentation.SyncProblemSolutions
{
  /// <summary>
  /// Type is an explicit implementation, so it is reachable only through an ISyncProblemSolution
  /// reference and not on a variable of this class.
  /// </summary>
  public class DeleteLocalIndexErrorSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.DeleteLocalIndex;
      }
    }
  }

  public class DeleteLocalSyncProblemSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.DeleteLocal;
      }
    }
  }

  public class DeleteRemoteSyncProblemSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.DeleteRemote;
      }
    }
  }

  public class IgnoreIndexErrorSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.IgnoreIndex;
      }
    }
  }

  public class IgnoreSyncProblemSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.Ignore;
      }
    }
  }

  public class MarkIndexErrorAsResolvedSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.MarkIndexAsResolved;
      }
    }
  }

  public class OverwriteLocalSyncProblemSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.OverwriteLocal;
      }
    }
  }

  public class OverwriteRemoteSyncProblemSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get
      {
        return GUISyncProblemSolutionType.OverwriteRemote;
      }
    }
  }

  /// <summary>
  /// Rename option reported as RenameLocal; all naming logic lives in the base class.
  /// </summary>
  public class RenameLocalSyncProblemSolution : RenameSyncProblemSolutionBase
  {
    public RenameLocalSyncProblemSolution(ISyncProblem pSyncProblem, ILocalReplica pLocalReplica) : base(pSyncProblem, pLocalReplica)
    { }

    public override GUISyncProblemSolutionType Type
    {
      get
      {
        return GUISyncProblemSolutionType.RenameLocal;
      }
    }
  }

  /// <summary>
  /// Uses the same naming logic as RenameLocalSyncProblemSolution and differs only in reporting the
  /// Rename type.
  /// </summary>
  public class RenameSyncProblemSolution : RenameSyncProblemSolutionBase
  {
    public RenameSyncProblemSolution(ISyncProblem pSyncProblem, ILocalReplica pLocalReplica) : base(pSyncProblem, pLocalReplica)
    { }

    public override GUISyncProblemSolutionType Type
    {
      get
      {
        return GUISyncProblemSolutionType.Rename;
      }
    }
  }

  /// <summary>
  /// Computes a suggested file name once, in the constructor, and lets the user replace it through
  /// NewFilename. Type is left to subclasses and is public here, unlike on the marker classes.
  /// </summary>
  public abstract class RenameSyncProblemSolutionBase : IRenameSyncProblemSolution, ISyncProblemSolution
  {
    private ILocalReplica _localReplica;

    public abstract GUISyncProblemSolutionType Type { get; }

    /// <summary>
    /// Starts empty and stays empty if building the suggestion throws, so NewFilename can return an
    /// empty string.
    /// </summary>
    private string _strNewFileName = string.Empty;

    /// <summary>
    /// Any exception while building the suggestion is reported and swallowed, so a bad path does
    /// not fail construction; the name then keeps its empty value.
    /// </summary>
    public RenameSyncProblemSolutionBase(ISyncProblem pSyncProblem, ILocalReplica pLocalReplica)
    {
      _localReplica = pLocalReplica;

      try
      {
        try
        {
          IPath problemPath;
          // The error picks the helper: FileDeletedRemotely and FileAlreadyExists each have their
          // own, and every other error uses the invalid-characters helper. Each helper builds a
          // new path through the replica's path factory.
          switch (pSyncProblem.SyncError)
          {
            case SyncError.FileDeletedRemotely:
              problemPath = ProblemPathStringUtilities.AppendNumberToPath(pSyncProblem.Path, pLocalReplica.PathFactory);
              // Only the last name segment of the new absolute path is kept; the directory part is
              // not stored.
              _strNewFileName = PathHelper.GetName(problemPath.Absolute);
              break;
            case SyncError.FileAlreadyExists:
              problemPath = ProblemPathStringUtilities.AppendNumberAndUserToPath(pSyncProblem.Path, pLocalReplica.PathFactory);
              _strNewFileName = PathHelper.GetName(problemPath.Absolute);
              break;
            default:
              problemPath = ProblemPathStringUtilities.AppendNumberToInvalidChars(pSyncProblem.Path, pLocalReplica.PathFactory);
              _strNewFileName = PathHelper.GetName(problemPath.Absolute);
              break;
          }
        }
        catch (Exception ex)
        {
          Singleton<ErrorReportManager>.Instance.Report(LogCode.RenameSyncProblemSolutionFilenameFailure, "Failed to suggest a new filename for RenameSyncProblemSolution", ex);
        }
      }
      catch (Exception ex)
      {
        Singleton<ErrorReportManager>.Instance.Report(LogCode.RenameSyncProblemSolutionFilenameFailure, "Failed to suggest a new filename for RenameSyncProblemSolution", ex);
      }
    }

    /// <summary>
    /// Sanitizes a user-entered name: invalid characters become underscores, then a trailing dot or
    /// space becomes one underscore. Example: 'a:b.' becomes 'a_b.' and then 'a_b_'.
    /// </summary>
    private string replaceInvalidCharsInFile(string pFileName)
    {
      string withOutInvalidLastChar = replaceInvalidCharsInString(pFileName);

      // Only the last character is checked, so 'ab..' becomes 'ab._'.
      if (withOutInvalidLastChar.EndsWith(".") || withOutInvalidLastChar.EndsWith(" "))
      {
        withOutInvalidLastChar = withOutInvalidLastChar.Remove(withOutInvalidLastChar.Length - 1);
        withOutInvalidLastChar += "_";
      }

      return withOutInvalidLastChar;
    }

    /// <summary>
    /// Replaces with an underscore each character listed in PathHelper.InvalidCharacters, then each
    /// colon, and on OSX each surrogate code unit.
    /// </summary>
    private string replaceInvalidCharsInString(string pOriginal)
    {
      string original = pOriginal;

      foreach (char c in PathHelper.InvalidCharacters)
      {
        original = original.Replace(c, '_');
      }

      // Colons are replaced whether or not InvalidCharacters lists them.
      original = original.Replace(':', '_');

      // Other platforms keep surrogate characters as they are.
      if (CurrentEnvironment.Platform == DaldeNor.OSPlatform.OSX)
      {
        try
        {
          // \p{Cs} matches each UTF-16 surrogate on its own, so a character outside the Basic
          // Multilingual Plane, such as an emoji, becomes two underscores.
          original = Regex.Replace(original, @"\p{Cs}", "_");
        }
        catch (Exception)
        {
          //Ignore all Regex exceptions - if it fails we have to use "original" as is...
        }
      }

      return original;
    }

    /// <summary>
    /// Returns the constructor's suggestion until a non-empty value is set; setting null or empty
    /// is ignored, so the name cannot be cleared.
    /// </summary>
    public string NewFilename
    {
      get
      {
        return _strNewFileName;
      }
      set
      {
        if (!string.IsNullOrEmpty(value))
        {
          value = replaceInvalidCharsInFile(value);
          if (!value.Equals(_strNewFileName))
          {
            _strNewFileName = value;
          }
        }
      }
    }
  }

  /// <summary>
  /// Marker option that reports Skip through an explicit implementation, like the other markers.
  /// </summary>
  public class SkipSyncProblemSolution : ISyncProblemSolution
  {
    GUISyncProblemSolutionType ISyncProblemSolution.Type
    {
      get { return GUISyncProblemSolutionType.Skip; }
    }
  }
}
