/*
 * Holds the shared, lock-guarded list of pending linked-folder jobs and the timing rules for
 * polling them. Add stamps each job with a 3-second interval and the current time. GetNextItem and
 * GetTimerInterval compare the seconds elapsed since that stamp with the job's interval, which the
 * icon task doubles after each unfinished check. RemoveItem, IsRetryExceeded and
 * IsOutlookFolderInProcess let callers drop jobs, stop after 14 retries and test whether a folder
 * still has a running job.
 */
using daldaTia.iwObjects;
using daldaTia.Utilities;
using System;
using System.Collections.Generic;

namespace teldeRa
{
	public class LinkedFoldersList
	{
		private static int TIMER_INTERVAL = 3;
		private const int RETRY_MAX = 14;
		private static readonly object obj = new object();
		protected static List<LinkedFolderJobInfo> _listLinkedFolderJobs = new List<LinkedFolderJobInfo>();
		
		public static void Add(LinkedFolderJobInfo linkedFolderJobInfo)
		{
			lock (obj)
			{
				linkedFolderJobInfo.Interval = TIMER_INTERVAL;
				linkedFolderJobInfo.StartTime = DateTime.Now;
				_listLinkedFolderJobs.Add(linkedFolderJobInfo);
			}
		}
		
		/// <summary>
		/// Returns true whenever the list is non-empty. A job whose interval has elapsed is taken
		/// at once; otherwise the last job with an interval at most the limit is chosen, falling
		/// back to the last job above it.
		/// </summary>
		public static bool GetNextItem(int nMinTimerInterval, out LinkedFolderJobInfo oItem)
		{
			oItem = null;
			try
			{
				LinkedFolderJobInfo oTemp = null;
				
				// A non-positive limit falls back to 3 seconds.
				if (nMinTimerInterval <= 0)
				{
					nMinTimerInterval = TIMER_INTERVAL;
				}
 
				lock (obj)
				{
					DateTime dtNow = DateTime.Now;
					foreach (LinkedFolderJobInfo oLFJobInfo in _listLinkedFolderJobs)
					{
						if ((int)((TimeSpan)dtNow.Subtract(oLFJobInfo.StartTime)).TotalSeconds >= oLFJobInfo.Interval)
						{
							oItem = oLFJobInfo;
							break;
						}
						
						if (oLFJobInfo.Interval <= nMinTimerInterval)
						{
							oItem = oLFJobInfo;
						}
						else
						{
							oTemp = oLFJobInfo;
						}
					}
				}

				if (oItem == null)
				{
					oItem = oTemp;
				}
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.ERROR, e, "LinkedFoldersList::Get");
			}
			return oItem != null;
		}
		
		public static bool RemoveItem(LinkedFolderJobInfo oJob)
		{
			try
			{
				lock (obj)
				{
					_listLinkedFolderJobs.Remove(oJob);
				}
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.ERROR, e, "LinkedFoldersList::RemoveItem");
			}
			return true;
		}

		public static int GetTimerInterval()
		{
			// Returns -1 for an empty list, 0 if any job is due, and otherwise the fewest seconds
			// until one is due. For example, a job with interval 6 at 4 seconds elapsed and a job
			// with interval 3 at 1 second elapsed both give 2.
			int nSeconds = -1;
			try
			{
				DateTime dtNow = DateTime.Now;
				lock (obj)
				{
					foreach (LinkedFolderJobInfo oLFJobInfo in _listLinkedFolderJobs)
					{
						int nDiff = (int)((TimeSpan)dtNow.Subtract(oLFJobInfo.StartTime)).TotalSeconds;
						if (nDiff >= oLFJobInfo.Interval)
						{
							nSeconds = 0;
						}
						else if (nSeconds == -1)
						{
							nSeconds = oLFJobInfo.Interval - nDiff;
						}
						else
						{
							if (oLFJobInfo.Interval - nDiff < nSeconds)
							{
								nSeconds = oLFJobInfo.Interval - nDiff;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.ERROR, e, "LinkedFoldersList::Get");
			}
			return nSeconds;
		}
		
		public static bool IsRetryExceeded(LinkedFolderJobInfo linkedFolderJobInfo)
		{
			bool bRetryExceeded = false;
			
			try
			{
				lock (obj)
				{
					foreach (LinkedFolderJobInfo oLFJobInfo in _listLinkedFolderJobs)
					{
						// Matches by job ID ignoring case, so any entry with that ID at 14 or more
						// retries counts.
						if (String.Compare(oLFJobInfo.JobID, linkedFolderJobInfo.JobID, StringComparison.OrdinalIgnoreCase) == 0 &&
							oLFJobInfo.RetryCount >= RETRY_MAX)
						{
							bRetryExceeded = true;
							break;
						}
					}
				}
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.ERROR, e, "LinkedFoldersIconsTask::IsRetryExceeded");
			}
			
			return bRetryExceeded;
		}

		public static bool IsOutlookFolderInProcess(string sMAPIFolderID)
		{
			bool bFound = false;
			try
			{
				LinkedFolderJobInfo linkedFolderJobInfo = null;
				lock (obj)
				{
					foreach (LinkedFolderJobInfo oLFJobInfo in _listLinkedFolderJobs)
					{
						if (String.Compare(oLFJobInfo.MAPIFolderID, sMAPIFolderID, StringComparison.OrdinalIgnoreCase) == 0)
						{
							linkedFolderJobInfo = oLFJobInfo;
							bFound = true;
							break;
						}
					}
				}
				if (bFound)
				{
					// Status 200 is the value the icon task treats as completed; such a job is
					// dropped and the folder is reported as not in process.
					int jobStatus = CloudEMHelper.GetJobStatus(linkedFolderJobInfo?.JobQuery);
					if (jobStatus == 200)
					{
						RemoveItem(linkedFolderJobInfo);
						bFound = false;
					}
				}
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.ERROR, e, "LinkedFoldersIconsTask::IsRetryExceeded");
			}
			
			return bFound;
		}
	}
}
