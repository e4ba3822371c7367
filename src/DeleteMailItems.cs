using System;
using System.Collections;
using ExceptionManager;
using Microsoft.Office.Tools.Outlook;
using TagItems = pelveVioEMMCommon.TagItems;
using pelveVioEMMCommon;
using daldaTia.Utilities;

using AddinUtilsCore;
using Microsoft.Office.Interop.Outlook;
using daldaTia.iwObjects;
using daldaTia.Common.Properties;

/*
 * DeleteMailItems
 * 
 * This class implements various methods to delete the mail items that
 * have been filed successfully.
 *      
 * 
 */

namespace teldeRa
{
    public class DeleteMailItems
    {
        public DeleteMailItems()
        {
        }

		/// <summary>
		/// Callers must hold this lock while adding to the list, because DoDeleteMailItems walks
		/// and clears it under the same lock.
		/// </summary>
		public static readonly object s_deleteMailItemsLock = new object();
		public static readonly ArrayList s_arrMailItemsDelete = new ArrayList();

		private static readonly object s_objForGetMailItem = new object();

        protected static object GetItemFromEntryId(object oSess, string sObjectEntryId, string sStoreEntryId)
        {
            NameSpace oOutlook = oSess as NameSpace;
            object sess = null;
			// Every lookup by entry ID goes through this one lock, so only one thread calls the
			// Outlook session lookup at a time.
			lock (s_objForGetMailItem)
			{
				sess = oOutlook.GetItemFromID(sObjectEntryId, sStoreEntryId);
			}
            return sess;
        }

        /// <summary>
        /// This method deletes the mail items that are filed and are cached 
        /// in array list to be deleted. The logic is to iterate through the 
        /// arraylist for mail item entryids. If the item is marked
        /// for deletion, delete it.
        /// </summary>
        public static int DoDeleteMailItems()
        {
            int mailsdeleted = 0;
            lock (s_deleteMailItemsLock)
            {
                // Each entry is handled separately, so a failed delete is logged and the loop
                // moves on to the next entry.
                foreach(ItemFiledInfo thisitem in s_arrMailItemsDelete)
                {
                    try
                    {
                        if (thisitem.m_bDelete == true)
                        {
                            object mailItem = null;
                            try
                            {
                                mailItem = GetItemFromEntryId(OutlookApplication.Instance.Session, thisitem.m_strEntryid, thisitem.m_storeid);

                            }
                            catch
                            {
                            }
                            // Items that cannot be found or are not mail items are silently
                            // skipped and are not counted.
                            var item = mailItem as MailItem;
                            if (item != null)
                            {
                                item.Delete();
                                ++mailsdeleted;
                            }
                        }
                    }
                    catch (System.Exception deleteex)
                    {
                        WProdCloudLog.PublishException(ExceptionType.Unhandled, deleteex, "DoDeleteMailItems.DeleteMailItems");
                    }
                }
                // The list is cleared even when deletes failed, so failed entries are never
                // retried.
                s_arrMailItemsDelete.Clear();
            }
            return mailsdeleted;
        }
    }
}
