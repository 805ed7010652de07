using System;

namespace Sydavan.ClientMgt
{
	public partial class BackupRestore
	{
		/// <summary>
		/// <para>Backs up all applications, the default application or one named application.</para>
		/// <para>This is a synchronous operation that starts the backup; call Refresh to follow it.
		/// For asynchronous invocation, use BeginBackup instead.</para>
		/// </summary>
		/// <param name="path">The path to the backup file; for example, c:\\backup.db2.zip</param>
		/// <param name="backupId">An arbitrary id for the backup</param>
		/// <param name="appIdType">Which applications to back up</param>
		/// <param name="appName">The application to back up, when appIdType is UseAppName</param>
		/// <param name="maxFileSizeBytes">The maximum file size, for zip files</param>
		public unsafe void Backup(string path, string backupId, BackRestAppIdType appIdType, string appName, ulong maxFileSizeBytes)
		{
			CLIMGT_BR_ARGS br_args = new CLIMGT_BR_ARGS();

			br_args.path = path;
			br_args.backupId = backupId;
			br_args.appIdType = (uint)appIdType;
			br_args.appName = appName;
			br_args.maxFileSize = maxFileSizeBytes;
			// This blocks until the start request completes. If EndBackup throws, SetStarted is
			// never reached and the recorded status stays as it was.
			EndBackup(BeginBackup(&br_args, null, null));
			SetStarted(BackRestStatus.Backup);
		}

		/// <summary>
		/// <para>Restores all applications, the default application or one named application.</para>
		/// <para>This is a synchronous operation that starts the restore; call Refresh to follow it.
		/// For asynchronous operation, use BeginRestore instead.</para>
		/// </summary>
		/// <param name="path">The path to the backup file; for example, c:\\backup.db2.zip</param>
		/// <param name="backupId">The id given to the backup</param>
		/// <param name="appIdType">Which applications to restore</param>
		/// <param name="appName">The application to restore, when appIdType is UseAppName</param>
		/// <param name="overwrite">Specify as true to override any entries that exist in the store, as false to preserve the entries</param>
		public unsafe void Restore(string path, string backupId, BackRestAppIdType appIdType, string appName, bool overwrite)
		{
			CLIMGT_BR_ARGS br_args = new CLIMGT_BR_ARGS();

			br_args.path = path;
			br_args.backupId = backupId;
			br_args.appIdType = (uint)appIdType;
			br_args.appName = appName;
			br_args.overwriteOk = overwrite ? 1u : 0u;
			// As with Backup, the status is forced only after EndRestore returns without throwing.
			EndRestore(BeginRestore(&br_args, null, null));
			SetStarted(BackRestStatus.Restore);
		}

		// Force the status to the operation just started, even if no poll has seen it yet,
		// so that the next Refresh reports its completion.
		private void SetStarted(BackRestStatus status)
		{
			// This lock on the object is shared with EndRefresh, so a forced status cannot
			// interleave with a poll result being stored. Only status changes here; lastOperation
			// and lastResult keep their polled values.
			lock (this)
			{
				poll_result.status = (uint)status;
			}
		}

		/// <summary>
		/// <para>Ends a pending asynchronous Refresh request: keeps the poll results and the summary of the
		/// last operation, raises BackRestChanged when the state has changed and BackRestComplete when a
		/// backup or restore has ended.</para>
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous operation to finish.</param>
		public void EndRefresh(IAsyncResult asyncResult)
		{
			CLIMGT_BR_POLL_RESULTS tmp = ManagementServices.Instance.EndGetBackRestStatus(asyncResult);
			bool changed = false;
			bool complete = false;

			lock (this)
			{
				changed = tmp.status != poll_result.status || tmp.lastOperation != poll_result.lastOperation ||
					tmp.lastResult != poll_result.lastResult;
				// True only on a transition from Backup or Restore to Inactive. For example, a
				// previous status of 2 and a new status of 1 gives true, while 1 followed by 1
				// gives false. This is why SetStarted forces the status.
				complete = tmp.status == (uint)BackRestStatus.Inactive &&
					(poll_result.status == (uint)BackRestStatus.Backup || poll_result.status == (uint)BackRestStatus.Restore);
				poll_result = tmp;
				// lastOperation 0 is treated as no operation recorded. The summary is left
				// unchanged when the result is not Ok and the operation is neither Backup nor
				// Restore.
				if (tmp.lastResult == (uint)BackRestResult.Ok && tmp.lastOperation != 0)
					lastRunSummary = StringResources.INFO_BACKREST_COMPLETE;
				else if (tmp.lastOperation == (uint)BackRestStatus.Backup)
					lastRunSummary = StringResources.INFO_BACKUP_FAILED;
				else if (tmp.lastOperation == (uint)BackRestStatus.Restore)
					lastRunSummary = StringResources.INFO_RESTORE_FAILED;
			}
			// Both events are raised after the lock is released, so handlers never run while it is
			// held.
			if (changed)
				raise_BackRestChanged(this);
			if (complete)
				raise_BackRestComplete(this);
		}
	}
}
