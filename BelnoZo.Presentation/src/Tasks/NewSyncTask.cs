/*
 * Turns sync job events into workspace state for the user interface. Init attaches three static
 * handlers to NewSyncJob's events once, and stop removes them; each handler first re-queues itself
 * on the main thread when called from elsewhere. A start marks the workspace as syncing, and
 * progress updates switch it to pulling and copy the percentage and ETA. Completion drops sync
 * problems whose paths synced, settles the full-sync state, the error count and the sync status
 * from the result, may notify the user, and saves the workspace.
 */
using Client.Problems.Sync;
using Client.Vault;
using ErrorHandling;
using Logging;
using Logging.Targets;
using BelnoZo.Business;
using BelnoZo.Business.Syncing.NewSyncEngine;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Notifications;
using DaldeNor;
using SyncLib.Client.Replica;
using System;
using System.Collections.Generic;
using System.Linq;
using Threading;
using LogCode = ErrorHandling.LogCode;

namespace BelnoZo.Presentation.Tasks
{
  public static class NewSyncTask
  {
    /// <summary>
    /// Guards Init and stop so the handlers are attached at most once; it is a plain static bool
    /// with no locking.
    /// </summary>
    private static bool _blnInitialized = false;
    /// <summary>
    /// Compared case-insensitively with the completion reason: only this text disconnects the
    /// workspace with LICENCE_EXPIRED.
    /// </summary>
    private const string LicenseExpiredReason = "License expired";

    public static void Init()
    {
      if (!_blnInitialized)
      {
        _blnInitialized = true;
        // The events are static, so these handlers stay attached until stop runs.
        NewSyncJob.completed += new NewSyncJob.CompletedEventHandler(NewSyncJob_Completed);
        NewSyncJob.started += NewSyncJob_started;
        NewSyncJob.progressUpdated += new NewSyncJob.ProgressUpdated(NewSyncJob_ProgressUpdated);
      }
    }

    public static void stop()
    {
      if (_blnInitialized)
      {
        _blnInitialized = false;
        // Removing a newly created delegate works because delegate equality compares target and
        // method, so the handlers added in Init are found.
        NewSyncJob.completed -= new NewSyncJob.CompletedEventHandler(NewSyncJob_Completed);
        NewSyncJob.started -= NewSyncJob_started;
        NewSyncJob.progressUpdated -= new NewSyncJob.ProgressUpdated(NewSyncJob_ProgressUpdated);
      }
    }

    private static void NewSyncJob_started(object sender, EventArgs e)
    {
      // Off the main thread, the handler is queued to run there asynchronously and returns at
      // once; the queued call finds no switch required and continues.
      var mainThreadSwitcher = new TypeSafeAsyncThreadSwitcher<object, EventArgs>(ThreadSwitcherFactory.MainSwitcher);

      if (mainThreadSwitcher.SwitchRequired)
      {
        mainThreadSwitcher.runAsync(NewSyncJob_started, sender, e);
        return;
      }

      // Expects the sender to be a NewSyncJob; any other sender makes the cast null, and the next
      // line throws.
      Workspace workspace = (sender as NewSyncJob).Workspace;

      ILog log = LogManager.GetNamedLogger(LogTargets.SyncLog(workspace.Name));
      Business.ReplicaManager.Get(workspace.Name);
      // SYNCING is the state that the progress handler later switches to PULLING.
      workspace.SyncStatus = Sync.SyncState.SYNCING;
    }

    private static void NewSyncJob_Completed(NewSyncJob sender, CompletedEventArgs e)
    {
      var mainThreadSwitcher = new TypeSafeAsyncThreadSwitcher<NewSyncJob, CompletedEventArgs>(ThreadSwitcherFactory.MainSwitcher);

      if (mainThreadSwitcher.SwitchRequired)
      {
        mainThreadSwitcher.runAsync(NewSyncJob_Completed, sender, e);
        return;
      }

      try
      {
        // A null or not-open workspace is turned into an exception, so the catch below reports it
        // and nothing is saved.
        if (sender.Workspace == null || sender.Workspace.Status != DriveState.OPEN)
        {
          throw new Exception($"Workspace was null or closed..");
        }

        ILog log = LogManager.GetNamedLogger(LogTargets.SyncLog(sender.Workspace.Name));
        IClientLocalReplica replica = Business.ReplicaManager.Get(sender.Workspace.Name);

        Client.Vault.Dashboard.IDashboardVault vault = Business.VaultManager.GetVault(sender.Workspace.Name);

        // Problems are pruned first, so the status checks below, which read vault.SyncProblems
        // again, no longer count paths this sync fixed.
        var problems = vault.SyncProblems.GetAll();

        // With no problems or no replica, pruning is skipped.
        if (problems.Any() && replica != null)
        {
          List<IClientSyncProblem> existingSyncFailures = new List<IClientSyncProblem>();
          // Problems are matched on their relative path against a set of the successful events'
          // paths. Example: a problem at 'docs/a.txt' is removed if any successful event has the
          // path 'docs/a.txt'.
          HashSet<string> printableSuccessfullEventPaths = new HashSet<string>(e.SuccessfullEvents.Select(ev => ev.Path));
          foreach (var syncFailure in problems.ToList())
          {
            if (printableSuccessfullEventPaths.Contains(syncFailure.Path.Relative))
            {
              existingSyncFailures.Add(syncFailure);
            }
          }
          vault.SyncProblems.RemoveSyncProblems(existingSyncFailures);
        }

        // Settles a running full sync: any result other than SUCCESS or FAILED_PATH resets it to
        // NONE, so another full sync is scheduled.
        if (sender.Workspace.FullSyncStatus == FullSyncState.IN_PROGRESS)
        {
          if ((e.Result == Sync.SyncResult.SUCCESS) || (e.Result == Sync.SyncResult.FAILED_PATH))
          {
            //If full sync has run, but has errors, we mark it as done - so that we don't get an infinite [sync > full sync > sync] loop
            sender.Workspace.FullSyncStatus = FullSyncState.DONE;
          }
          else
          {
            log.Info($" --> Previous Full Sync failed: a new Full Sync will be scheduled for {sender.Workspace.Label}.");
            sender.Workspace.FullSyncStatus = FullSyncState.NONE;
          }
        }

        if (e.Result == Sync.SyncResult.SUCCESS)
        {
          // Only a full SUCCESS resets the error counter; FAILED_PATH leaves it unchanged.
          sender.Workspace.SyncErrorCount = 0;
        }

        // Status changes in this block happen only while connected; a disconnected workspace keeps
        // its status but is still logged and saved.
        if (sender.Workspace.ConnectStatus == WorkspaceConnectState.CONNECTED)
        {
          if (e.Result == Sync.SyncResult.SUCCESS)
          {
            // UP_TO_DATE needs two things: no pending local events other than INDEX_CREATE, and a
            // full sync marked DONE. One pending non-index event after a success gives
            // OUT_OF_DATE.
            if (!replica.GetNewEvents().Any(ev => ev.GetEventType() != SyncLib.DB.EventType.INDEX_CREATE) && sender.Workspace.FullSyncStatus == FullSyncState.DONE)
            {
              sender.Workspace.SyncStatus = Sync.SyncState.UP_TO_DATE;
            }
            else
            {
              sender.Workspace.SyncStatus = Sync.SyncState.OUT_OF_DATE;
            }
          }
          else if (e.Result == Sync.SyncResult.FAILED_PATH && vault.SyncProblems.GetAll().Any())
          {
            // NEED_AUTHENTICATION and SYNC_PAUSED take precedence over USER_ACTION_REQUIRED and
            // are left as they are.
            if (sender.Workspace.SyncStatus != Sync.SyncState.NEED_AUTHENTICATION && sender.Workspace.SyncStatus != Sync.SyncState.SYNC_PAUSED)
            {
              sender.Workspace.SyncStatus = Sync.SyncState.USER_ACTION_REQUIRED;
            }
            // The dialog or notification is shown only while the error count is at most
            // MaxSyncErrorCount.
            if (vault.SyncProblems.GetAll().Any() && sender.Workspace.SyncErrorCount <= Business.Settings.MaxSyncErrorCount)
            {
              if (sender.Workspace.SyncStatus != Sync.SyncState.NEED_AUTHENTICATION && sender.Workspace.SyncStatus != Sync.SyncState.SYNC_PAUSED)
              {
                sender.Workspace.SyncStatus = Sync.SyncState.USER_ACTION_REQUIRED;
              }
              //show dialog
              if (!GUIManager.activateFormIfExists(new SyncProblemHandlerFormInfo()))
              {
                GUIManager.notify<UserActionRequiredNotification>();
              }

              //log
              log?.Info("There were Failed Paths requiring User Interaction. Workspace now has the UserActionRequired status.");
            }
          }
          else if (e.Result == Sync.SyncResult.LICENCE_EXPIRED)
          {
            // Only the exact reason text disconnects the workspace. Any other reason leaves
            // UP_TO_DATE in place and otherwise sets OUT_OF_DATE.
            if (String.Equals(e.Reason, LicenseExpiredReason, StringComparison.OrdinalIgnoreCase))
            {
              WorkspaceTask.getInstance().Disconnect(sender.Workspace, Sync.SyncState.LICENCE_EXPIRED);
            }
            else
            {
              if (sender.Workspace.SyncStatus != Sync.SyncState.UP_TO_DATE)
              {
                sender.Workspace.SyncStatus = Sync.SyncState.OUT_OF_DATE;
              }
            }
          }
          else if (e.Result == Sync.SyncResult.DISK_QUOTA_EXCEEDED)
          {
            // The check further down excludes this status, so USER_ACTION_REQUIRED does not
            // overwrite it.
            sender.Workspace.SyncStatus = Sync.SyncState.DISK_QUOTA_EXCEEDED;
            GUIManager.notify<DiskQuotaExceededNotification>();
          }
          else
          {
            // Every other result counts as one error, including FAILED_PATH when no problems
            // remain. Example: with MaxSyncErrorCount 3, the fourth such result with no SUCCESS in
            // between brings the count to 4 and disconnects the workspace with ActionRequired.
            sender.Workspace.SyncStatus = Sync.SyncState.OUT_OF_DATE;
            sender.Workspace.SyncErrorCount++;

            if (sender.Workspace.SyncErrorCount > Business.Settings.MaxSyncErrorCount)
            {
              WorkspaceTask.getInstance().Disconnect(sender.Workspace, Sync.SyncState.ActionRequired);
              GUIManager.notify<ActionRequiredNotification>();
              DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WorkspaceOutOfSync, $"New synchronizer returned Error, retrying {Settings.MaxSyncErrorCount} times didn't help. Workspace now has the ActionRequired status.");
            }
          }
        }

        log.Info($" --> Synchronization Completed for Workspace {sender.Workspace.Label}");
        log.Info($" --> Result: {e.Result}");

        // Runs whether or not the workspace is connected. With problems left, an error count
        // within the limit and no disk-quota status, the workspace is set to ask for user action,
        // and the problem dialog is activated or a notification is shown.
        if (vault.SyncProblems.GetAll().Any() && sender.Workspace.SyncErrorCount <= Business.Settings.MaxSyncErrorCount && sender.Workspace.SyncStatus != Sync.SyncState.DISK_QUOTA_EXCEEDED)
        {
          if (sender.Workspace.SyncStatus != Sync.SyncState.NEED_AUTHENTICATION && sender.Workspace.SyncStatus != Sync.SyncState.SYNC_PAUSED)
          {
            sender.Workspace.SyncStatus = Sync.SyncState.USER_ACTION_REQUIRED;
          }
          //show dialog
          if (!GUIManager.activateFormIfExists(new SyncProblemHandlerFormInfo()))
          {
            GUIManager.notify<UserActionRequiredNotification>();
          }

          //log
          log?.Info("There were Failed Paths requiring User Interaction. Workspace now has the UserActionRequired status.");
        }

        // Persists every change made above; it is skipped if anything earlier threw.
        WorkspaceFactory.getInstance().Update(sender.Workspace);
      }
      catch (Exception ex)
      {
        // Any failure is reported and swallowed, and the workspace is not saved for this run.
        DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.NewSyncTaskFailure, "Failed NewSyncJob_Completed() method", ex);
      }
    }

    private static void NewSyncJob_ProgressUpdated(NewSyncJob sender, ProgressUpdatedEventArgs e)
    {
      var mainThreadSwitcher = new TypeSafeAsyncThreadSwitcher<NewSyncJob, ProgressUpdatedEventArgs>(ThreadSwitcherFactory.MainSwitcher);

      if (mainThreadSwitcher.SwitchRequired)
      {
        mainThreadSwitcher.runAsync(NewSyncJob_ProgressUpdated, sender, e);
        return;
      }

      // Only the first update after a start moves SYNCING to PULLING; any other state is left
      // alone.
      if (sender.Workspace.SyncStatus == Sync.SyncState.SYNCING)
      {
        sender.Workspace.SyncStatus = Sync.SyncState.PULLING;
      }
      // Progress and TimeLeft are copied on every update, whatever the status.
      sender.Workspace.Progress = e.Percentage;
      sender.Workspace.TimeLeft = e.ETA;
    }
  }
}
