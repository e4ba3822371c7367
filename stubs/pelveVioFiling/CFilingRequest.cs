// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): a client-side filing request for the selected items, an item or a folder's items; mail filed from a selection enters the suggestion history.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using Microsoft.Office.Interop.Outlook;
using pelveVioFiling;

namespace pelveVioEMMCommon
{
    public class CFilingRequest
    {
        private readonly List<object> m_items = new List<object>();
        private int m_nFilingOptions;
        private bool m_bSelection;

        public CFilingRequest()
        {
        }

        public CFilingRequest(object source, object taskPaneControl, bool bServerSideFiling)
        {
            if (source is Explorer explorer)
            {
                m_bSelection = true;
                Selection selection = explorer.Selection;
                for (int i = 1; selection != null && i <= selection.Count; i++)
                {
                    m_items.Add(selection[i]);
                }
            }
            else if (source is MAPIFolder folder)
            {
                Items items = folder.Items;
                for (int i = 1; items != null && i <= items.Count; i++)
                {
                    m_items.Add(items[i]);
                }
            }
            else if (source is teldeRa.OutlookItem outlookItem)
            {
                m_items.Add(outlookItem.InternalItem);
            }
            else if (source != null)
            {
                m_items.Add(source);
            }
        }

        public bool m_bHideProgressDialog { get; set; }

        public bool m_bWaitForThreadToComplete { get; set; }

        public int m_nFolderInfo_SID { get; set; }

        public IWEnumerableProfile Profile { get; set; }

        public bool MultiFiling { get; set; }

        public bool UserCancelled { get; set; }

        public void SetFilingOptions(int nFilingOptions)
        {
            m_nFilingOptions = nFilingOptions;
        }

        public void SetFilingOptions(bool bDelete, bool bPrivate, bool bPrint, bool bApprove, bool bDocket, bool bCreateTask, bool bRename)
        {
            int options = 0;
            options |= bDelete ? (int)FilingOptions.eFilingOptionOriginalDelete : 0;
            options |= bPrivate ? (int)FilingOptions.eFilingOptionMarkPrivate : 0;
            options |= bPrint ? (int)FilingOptions.eFilingOptionOneCopyPerFolder : 0;
            options |= bApprove ? (int)FilingOptions.eFilingOptionRequestApproval : 0;
            options |= bDocket ? (int)FilingOptions.eFilingOptionDocket : 0;
            options |= bCreateTask ? (int)FilingOptions.eFilingOptionCreateTask : 0;
            options |= bRename ? (int)FilingOptions.eFilingOptionRenameFileNames : 0;
            m_nFilingOptions = options;
        }

        public bool AddItemsToFilingRequest(IiClientV2 oClient, FilingLocations oLocations, string sOfflineMonikers = null)
        {
            if (UserCancelled)
            {
                return false;
            }
            if (oLocations == null)
            {
                List<string> queued = FilingEngine.ParseMonikers(sOfflineMonikers);
                if (queued.Count == 0)
                {
                    return false;
                }
                foreach (object item in m_items)
                {
                    MailFields fields = MailFields.Read(item);
                    if (FilingTaskTable.FindOpen(fields.EntryID, queued) == 0)
                    {
                        FilingTaskTable.Add(fields, queued, m_nFilingOptions, FilingTaskRow.Pending, ProfileAttributes());
                    }
                }
                return true;
            }

            List<string> monikers = Monikers(oLocations);
            if (monikers.Count == 0 || m_items.Count == 0)
            {
                return false;
            }
            bool allFiled = true;
            var folders = new List<IWFolder>();
            FilingEngine.Enter();
            try
            {
                foreach (object item in m_items)
                {
                    FilingOutcome outcome = FilingEngine.FileAndRecord(item, monikers, m_nFilingOptions, oClient, 0, ProfileAttributes());
                    allFiled &= outcome.Success;
                    folders.AddRange(outcome.Folders);
                    // A mail filed from an explorer selection enters the suggestion history here;
                    // the add-in records mail-window filing itself.
                    if (m_bSelection && outcome.Success)
                    {
                        teldeRa.Globals.SuggestionDB?.AddToFilingSuggestions(oLocations.LocationObjects, item, (m_nFilingOptions & (int)FilingOptions.eFilingOptionMarkPrivate) != 0);
                    }
                }
            }
            finally
            {
                FilingEngine.Leave();
            }
            FilingEngine.PublishResults(folders);
            return allFiled;
        }

        private static List<string> Monikers(FilingLocations oLocations)
        {
            var monikers = new List<string>();
            if (oLocations.MonikersList != null)
            {
                foreach (object moniker in (IEnumerable)oLocations.MonikersList)
                {
                    monikers.Add(Convert.ToString(moniker));
                }
            }
            if (monikers.Count == 0 && oLocations.LocationObjects != null)
            {
                foreach (LocationInfo location in oLocations.LocationObjects)
                {
                    monikers.Add(location.Moniker);
                }
            }
            return monikers.Where(m => !string.IsNullOrEmpty(m)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private Dictionary<string, string> ProfileAttributes()
        {
            var attributes = new Dictionary<string, string>();
            if (Profile != null)
            {
                foreach (DictionaryEntry entry in Profile)
                {
                    attributes[Convert.ToString(entry.Key)] = Convert.ToString(entry.Value);
                }
            }
            return attributes;
        }
    }
}
