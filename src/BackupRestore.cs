using System;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// <para>The BackupRestore class allows you to invoke backup, restore, and cancel operations on a SYDAVAN machine.<br></br>
	/// Normally you will invoke a backup or restore operation, and then poll the operation status using the "Refresh"
	/// method.  Once the asynchronous backup or restore operation has completed, call the "Refresh" method one more time
	/// to learn the final status of the operation, then discard this BackupRestore object.</para>
	/// <para> While an operation is in progress, the normal backup or restore operations will not proceed, until the current one
	/// has completed.  To cancel a currently executing backup or restore operation, invoke the CancelBackupOrRestore operation.</para>
	/// </summary>
	public partial class BackupRestore
	{
		/// <summary>
		/// The last polled state, guarded by lock(this). Its status field holds a BackRestStatus
		/// value stored as uint, and SetStarted may overwrite it before any poll has reported.
		/// </summary>
		private CLIMGT_BR_POLL_RESULTS poll_result;
		/// <summary>
		/// Stays null until a Refresh sees a recorded operation. It is set only in EndRefresh.
		/// </summary>
		private string lastRunSummary ;

		/// <summary>
		/// Instantiates a new BackupRestore object
		/// </summary>
		public BackupRestore()
		{
			BackRestChanged = null;
			BackRestComplete = null;
			lastRunSummary = null;
		}

		/// <summary>
		/// <para>Backs up all applications.</para><para>This is a synchronous operation.  For asynchronous invocation, use BeginBackup instead.</para>
		/// </summary>
		/// <param name="path">The path to the backup file; for example, c:\\backup.db2.zip</param>
		/// <param name="backupId">An arbitrary id for the backup</param>
		/// <param name="maxFileSizeBytes">The maximum file size, for zip files</param>
		public void Backup(string path, string backupId, ulong maxFileSizeBytes)
		{
			// appName is passed as null because it is used only with UseAppName.
			Backup(path, backupId, BackRestAppIdType.All, null, maxFileSizeBytes);
		}

		/// <summary>
		/// <para>
		/// In order to backup a SYDAVAN machine, first call the BeginBackup operation and do not call the corresponding EndBackup
		/// method until the asynchronous operation has completed.</para>
		/// </summary>
		/// <param name="br_args">An unsafe (within the Climgt Interop layer) pointer to an CLIMGT_BR_ARGS object, which specifies the path, appIdType, appId, backup_type, and desired attributes for the backup.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about the backup
		/// operation.  Call the EndBackup method to finalize the request.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public unsafe IAsyncResult BeginBackup(CLIMGT_BR_ARGS* br_args, AsyncCallback callback, object asyncState)
		{
			return ManagementServices.Instance.BeginStartBackup(br_args, callback, asyncState);
		}

		/// <summary>
		/// <para>
		/// Ends a pending asynchronous Backup operation.</para>
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous operation to finish.</param>
		public void EndBackup(IAsyncResult asyncResult)
		{
			ManagementServices.Instance.EndStartBackup(asyncResult);
		}

		/// <summary>
		/// <para>Restores all applications.<br></br>
		/// This is a synchronous operation.  For asynchronous operation, use BeginRestore instead.</para>
		/// </summary>
		/// <param name="path">The path to the backup file; for example, c:\\backup.db2.zip</param>
		/// <param name="backupId">An arbitrary id for the backup</param>
		/// <param name="overwrite">Specify as true to override any entries that exist in the store, as false to preserve the entries</param>
		public void Restore(string path, string backupId, bool overwrite)
		{
			// appName is passed as null for the same reason as in Backup.
			Restore(path, backupId, BackRestAppIdType.All, null, overwrite);
		}

		/// <summary>
		/// <para>In order to invoke a restore operation, first call the BeginRestore() operation, and then
		/// call the corresponding EndRestore operation after the BeginRestore() has finished.</para>
		/// </summary>
		/// <param name="br_args">An unsafe (within the Climgt Interop layer) pointer to an CLIMGT_BR_ARGS object, which specifies the path, appIdType, appId, backup_type, overwrite, and desired attributes for the pending restore operation.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about the restore
		/// operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public unsafe IAsyncResult BeginRestore(CLIMGT_BR_ARGS* br_args, AsyncCallback callback, object asyncState)
		{
			return ManagementServices.Instance.BeginStartRestore(br_args, callback, asyncState);
		}

		/// <summary>
		/// <para>Ends a pending asynchronous restore operation.</para>
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous operation to finish.</param>
		public void EndRestore(IAsyncResult asyncResult)
		{
			ManagementServices.Instance.EndStartRestore(asyncResult);
		}

		/// <summary>
		/// <para>Cancels a pending backup or restore operation, if any is pending.<br></br>
		///	This is a synchronous operation.  For an asynchronous operation, use the BeginCancelBackupOrRestore operation.</para>
		/// </summary>
		/// <returns>Returns a BackRestResult object corresponding to the current/last backup or attempted backup.</returns>
		public BackRestResult CancelBackupOrRestore()
		{
			// Runs the begin/end pair back to back, so the call blocks on the calling thread until
			// the cancel request completes.
			return EndCancelBackupOrRestore(BeginCancelBackupOrRestore(null, null));
		}

		/// <summary>
		/// <para>
		/// In order to cancel a backup or restore operation, call the BeginCancelBackupOrRestore operation
		/// and then the corresponding EndCancelBackupOrRestore operation once the asynchronous
		/// operation has completed.</para>
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the cancel backup or restore operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginCancelBackupOrRestore(AsyncCallback callback, object asyncState)
		{
			return ManagementServices.Instance.BeginBackRestCancel(callback, asyncState);
		}

		/// <summary>
		/// <para>
		/// Ends a call to BeginCancelBackupOrRestore.
		/// </para>
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous operation to finish.</param>
		/// <returns>Returns a BackRestResult object corresponding to the current/last backup or attempted backup.</returns>
		public BackRestResult EndCancelBackupOrRestore(IAsyncResult asyncResult)
		{
			return ManagementServices.Instance.EndBackRestCancel(asyncResult);
		}

		/// <summary>
		/// <para>Refreshes a BackupRestore object's internal state including the BackupProgress and last run summary.</para>
		/// </summary>
		public void Refresh()
		{
			// Runs the begin/end pair back to back, so any BackRestChanged or BackRestComplete
			// handlers run on the calling thread before Refresh returns.
			EndRefresh(BeginRefresh(null, null));
		}

		/// <summary>
		/// <para>
		/// To refresh a BackupRestore object's internal state including the BackupProgress and last run summary,
		/// call the BeginRefresh method and then call the corresponding EndRefresh operation after the asynchronous
		/// operation has completed.
		/// </para>
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the get operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
		{
			return ManagementServices.Instance.BeginGetBackRestStatus(callback, asyncState);
		}

		/// <summary>
		/// Returns a summary of the most recent backup or restore operation.
		/// </summary>
		public string LastRunSummary 
		{
			get
			{
				// Read without taking the lock. Within EndRefresh it is written only under
				// lock(this).
				return lastRunSummary;
			}
		}

		/// <summary>
		/// <para>Signifies that BackRest information has changed.</para>
		/// </summary>
        public event BackRestChangedEventHandler BackRestChanged;

		/// <summary>
		/// <para>Raises the BackRestChanged event.</para>
		/// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_BackRestChanged(BackupRestore backrest)
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot leave a null to invoke.
            BackRestChangedEventHandler eventDelegate = BackRestChanged;
            if (eventDelegate != null)
                eventDelegate(backrest);
        }
        
        /// <summary>
		/// <para>Signifies that a backup or restore operation has just completed.</para>
		/// </summary>
        public event BackRestCompleteEventHandler BackRestComplete;

		/// <summary>
		/// <para>Raises the BackRestComplete event.</para>
		/// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_BackRestComplete(BackupRestore backrest)
        {
            // Same local copy as in raise_BackRestChanged, for the same reason.
            BackRestCompleteEventHandler eventDelegate = BackRestComplete;
            if (eventDelegate != null)
                eventDelegate(backrest);
        }
	}
}
