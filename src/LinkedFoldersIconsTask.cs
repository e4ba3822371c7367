/*
 * Runs one background worker that polls pending linked-folder jobs and queues finished ones for
 * icon repainting. CreatePaintTask starts the worker or, if one is running, wakes it through the
 * paint event. The worker loop calls SetFolderIcons and then waits until the next job is due
 * according to LinkedFoldersList.GetTimerInterval. When SetFolderIcons finds the list empty it
 * sets the stop event; the worker then clears the paint event under the shared lock and exits, so
 * the next CreatePaintTask starts a fresh worker.
 */
using daldaTia.iwObjects;
using daldaTia.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace teldeRa
{
	public static class LinkedFoldersIconsTask
	{
		private static int TIMER_INTERVAL = 1000;
		private static AutoResetEvent s_PaintSignalEvent = null;
		private static AutoResetEvent s_SignalStopEvent = null;
		private static object _lockObject = new object();
		private const int JOB_COMPLETED = 200;
		
		private static void SetFolderIcons(int nMinTimerInterval)
		{
			try
			{
				bool bDoUpdateIcon = false;  
				bool bRetry = false;
				LinkedFolderJobInfo oLFJobInfo = null;
				Log.Debug("SetFolderIcons - Get next Item");
				// Completed jobs are removed and the loop fetches another. The first unfinished
				// job gets its retry count raised and its interval doubled, e.g. 3 to 6 seconds,
				// still measured from its unchanged StartTime, and that ends this pass.
				while (LinkedFoldersList.GetNextItem(nMinTimerInterval, out oLFJobInfo))
				{
					if (CloudEMHelper.GetJobStatus(oLFJobInfo.JobQuery) == JOB_COMPLETED)
					{
						bDoUpdateIcon = true;
						OutlookTreePaint.AddToPaintQueue(oLFJobInfo);
						LinkedFoldersList.RemoveItem(oLFJobInfo);
					}
					else
					{
						Log.Debug("SetFolderIcons - Job ID = " + oLFJobInfo.MAPIFolder.Name);
						oLFJobInfo.RetryCount++;
						Log.Debug(String.Format("SetFolderIcons - Job Interval = {0}", oLFJobInfo.Interval));
						oLFJobInfo.Interval = oLFJobInfo.Interval + oLFJobInfo.Interval;
						bRetry = true;
						break;
					}
				}
				
				if (bRetry)
				{
					if (LinkedFoldersList.IsRetryExceeded(oLFJobInfo))
					{
						LinkedFoldersList.RemoveItem(oLFJobInfo);
					}
				}
				else
				{
					Log.Debug("SetFolderIcons - Job done");
					if (bDoUpdateIcon)
					{
						NotifyWindow.Instance?.PostUserMessage(NotifyWindow.UserMessages.DoUpdateIcons);
					}
					// Reached when GetNextItem returns false, which it does for an empty list, so
					// the worker is told to stop.
					s_SignalStopEvent?.Set();
				}
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.ERROR, e, "LinkedFoldersIconsTask::m_oPaintTimer_Tick");
			}
		}
		
		public static void CreatePaintTask()
		{
			lock (_lockObject)
			{
				if (s_PaintSignalEvent == null)
				{
					// Created signaled so the worker's first wait returns at once and it runs a
					// pass immediately.
					s_PaintSignalEvent = new AutoResetEvent(true);
					s_SignalStopEvent = new AutoResetEvent(false);
					Task.Factory.StartNew(() => CreatePaintTaskAsync());
				}
				else
				{
					Log.Debug("CreatePaintTask - Set event for other thread to run");
					s_PaintSignalEvent?.Set();
				}
			}
		}
		
		private static void CreatePaintTaskAsync()
		{
			try
			{
				Log.TraceEnter();
				int nMinTimerInterval = 0; 
				int nTimeout = 0;
				// The stop event is placed first because WaitAny reports the lowest signaled
				// index, so stop wins when both events are set.
				WaitHandle[] waitHandles = new WaitHandle[] { s_SignalStopEvent, s_PaintSignalEvent };
				int index;
				while (true)
				{
					index = WaitHandle.WaitAny(waitHandles, nTimeout);
					if (index == 0)
					{
						lock (_lockObject)
						{
							s_PaintSignalEvent = null;
						}
						Log.Debug("CreatePaintTaskAsync - Stop event is signaled");
						break;
					}
					else if (index == 1)
					{
						nMinTimerInterval = TIMER_INTERVAL;
						Log.Debug("CreatePaintTaskAsync - Another event is signaled");
					}
					else if (index == WaitHandle.WaitTimeout)
					{
						Log.Debug("CreatePaintTaskAsync - Timeout is signaled");
					}
					Log.Debug("CreatePaintTaskAsync - call SetFolderIcons");
					SetFolderIcons(nMinTimerInterval);

					nMinTimerInterval = LinkedFoldersList.GetTimerInterval();
					if (nMinTimerInterval > 0)
					{
						// Seconds until the next due job become the wait in milliseconds. A value
						// of 0 (a job already due) or -1 (none left) gives a zero wait, so WaitAny
						// returns immediately for another pass.
						nTimeout = nMinTimerInterval * 1000;
					}
					else
					{
						nMinTimerInterval = 0;
						nTimeout = 0;
					}
					Log.Debug(String.Format("CreatePaintTaskAsync - Wait for signal or sleep for {0} seconds", nMinTimerInterval));
				}
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.ERROR, e, "CreatePaintTaskAsync");
			}
			Log.TraceExit();
		}
	}
}
