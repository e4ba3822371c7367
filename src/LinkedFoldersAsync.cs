/*
 * Refreshes the suggestion database's linked-folder rows from the server on a thread-pool task.
 * The async entry points wrap GetAllLinkedFolders, which fetches every linked folder through the
 * connector and replaces each database's stored rows with the fetched ones. It then posts a
 * message asking the notify window to refresh icons. The returned count is the number of objects
 * the server gave back, not the number inserted.
 */
using System;
using System.Threading.Tasks;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using iwForms;
using System.Diagnostics;
using System.Windows.Forms;

namespace teldeRa
{
	public static class LinkedFoldersAsync
	{
		/// <summary>
		/// The Task&lt;int&gt; is returned as a plain Task, so callers can await completion but do
		/// not see the count.
		/// </summary>
		public static Task GetAllLinkedFoldersAsync(bool remote)
		{
			return Task.Run<int>((Func<int>)(() => GetAllLinkedFolders(remote)));
		}

		public static Task GetAllLinkedFoldersAsync()
		{
			return GetAllLinkedFoldersAsync(true);
		}
		private static int GetAllLinkedFolders(bool remote)
		{
			 
			Log.TraceEnter("The task started");
			Stopwatch oCopyTimer = new Stopwatch();
			oCopyTimer.Start();
			int count = 0;

			var client = ConnectionMgr.CurrentServer?.RestService;
			// With no REST client nothing is fetched or deleted, and 0 is returned.
			if (client == null)
			{
				oCopyTimer.Stop();
				Log.TraceExit(string.Format("{0}; the task failed; the client is null, do not get linked folders; time taken: {1} ms", count, oCopyTimer.ElapsedMilliseconds));
				return count;
			}

			try
			{
				ILinkFolderConnector oLFConnector = LinkFolderConnector.Instance;
				
				daldaTia.IWInterfaces.IWObjects oLinkedFolderObjects = oLFConnector.GetAllLinkedFolders(client, remote);

				if (oLinkedFolderObjects != null && oLinkedFolderObjects.Count > 0)
				{
					count = oLinkedFolderObjects.Count;

					System.Collections.Generic.List<string> dbList = new System.Collections.Generic.List<string>();	
					foreach (var oLinkedFolderObject in oLinkedFolderObjects)
					{
						daldaTia.IWInterfaces.IWFilingFolder oLinkedFolder = oLinkedFolderObject as daldaTia.IWInterfaces.IWFilingFolder;
						if (oLinkedFolder != null)
						{
							string sServerName = oLinkedFolder.Database?.ToLower();
							if (!string.IsNullOrEmpty(sServerName))
							{
								// The first folder seen for a database clears that database's
								// stored rows, so older entries are replaced rather than
								// duplicated; later folders of the same database only insert. The
								// key is lowercased for this check, while the insert receives
								// Database as returned.
								if (!dbList.Contains(sServerName))
								{
									Globals.SuggestionDB.DeleteLinkFolders(sServerName, String.Empty, String.Empty);
									dbList.Add(sServerName);
								}
								Log.Debug("Inserting linked folder, name = " + oLinkedFolder.folder_name + ", EntryID = " + oLinkedFolder.folder_entryid);
								if (Globals.SuggestionDB.InsertLinkFolder(oLinkedFolder.folder_entryid, oLinkedFolder.store_entryid,
									oLinkedFolder.folder_name, oLinkedFolder.folder_id, oLinkedFolder.Database, oLinkedFolder.sid))
								{
									Log.Debug(string.Format("The linked folder, name = {0}, EntryID = {1}, Enabled = {2}", oLinkedFolder.folder_name, oLinkedFolder.folder_entryid, oLinkedFolder.enabled));
								}
								else
								{
									Log.Debug(string.Format("Did not insert linked folder, name = {0}, EntryID = {1}, Enabled = {2}", oLinkedFolder.folder_name, oLinkedFolder.folder_entryid, oLinkedFolder.enabled));
								}
							}
						}
					}
					Log.Debug("Linked folders database updated");
				}
				// Posted even when no folders came back; an exception before this line skips it
				// and is only logged, with count possibly already set.
				NotifyWindow.Instance?.PostUserMessage(NotifyWindow.UserMessages.DoUpdateIcons);
			}
			catch (Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.INFO, e, "CLinkedFoldersAsync.GetAllLinkedFolders");
			}
			oCopyTimer.Stop();
			Log.TraceExit(string.Format("{0}; the task completed; time taken: {1} ms", count, oCopyTimer.ElapsedMilliseconds));
			return count;
		}
	}
}
