/*
 * Holds the data passed around a filing dialog: a comparer that sorts folders by name, an
 * event-argument bag carrying the user's filing choices, and option flags read from and written to
 * stored preferences. SelectedFilingOptions.Get builds a new instance from preferences, and its
 * two Store methods write only Print, Private, Delete and Rename back.
 */
using pelveVioEMMCommon;
using daldaTia.IWInterfaces;
using System;
using System.Collections;
using System.Collections.Generic;

using IWFolder = daldaTia.IWInterfaces.IWFolder;

namespace teldeRa
{
    public class NameComparer : IComparer
    {
        private readonly bool sortAscending;

        public NameComparer(bool sortAscending)
        {
            this.sortAscending = sortAscending;
        }

        /// <summary>
        /// Folders compare by name, ignoring case, in the current culture. For descending order the
        /// arguments are swapped, so "alpha" and "Beta" give a negative result ascending and a
        /// positive one descending.
        /// </summary>
        public int Compare(object x, object y)
        {
            IWFolder fold1 = x as IWFolder;
            IWFolder fold2 = y as IWFolder;


            // Any argument that is not a folder is cast to null. A null x returns -1 even when y
            // is also null. A non-null x with a null y returns 0.
            if (null != fold1 && null != fold2)
            {
                if (sortAscending)
                    return string.Compare(fold1.Name, fold2.Name, true, System.Globalization.CultureInfo.CurrentCulture);
                else
                    return string.Compare(fold2.Name, fold1.Name, true, System.Globalization.CultureInfo.CurrentCulture);
            }
            else if (null == fold1)
                return -1;
            else
                return 0;
        }
    }

    public class FilingDialogEventArgs : EventArgs
    {
        public string PrimaryLocationMoniker { get; set; }
        public FilingEvents FilingEvent { get; set; }
        public FilingLocations SelectedLocations { get; set; }


        public SelectedFilingOptions FilingOptions { get; set; }

        public bool IsOffSite { get; set; }
        public IntPtr ActiveWindowHandle { get; set; }
        public bool Cancel { get; set; }
        public FilingLocationsDialog.enumFilingOptions CurrentFilingAction { get; set; }

        /// <summary>
        /// Starts empty; 10 is only the initial capacity.
        /// </summary>
        public List<TagItems> m_oSelectedOfflineFolders { get; set; } = new List<TagItems>(10);

        public OutlookItem MailItemObject { get; set; }
        public string Client { get; set; }
        public string Matter { get; set; }
        public RESTObjectCache RestObjectCache { get; set; }

        public string EmailDescription { get; set; }

        public FilingDialogEventArgs()
        {
            PrimaryLocationMoniker = string.Empty;
            SelectedLocations = new FilingLocations();
            FilingEvent = FilingEvents.Cancel;
            FilingOptions = new SelectedFilingOptions();
            // The connection is checked once, at construction, so this flag keeps that moment's
            // state even if the connection changes later.
            IsOffSite = !ConnectionMgr.IsCurrentServerConnected();
            Cancel = false;
            // Defaults describe a cancelled dialog that sends without filing until a handler sets
            // other values.
            CurrentFilingAction = FilingLocationsDialog.enumFilingOptions.SendOnlyAndSkipFiling;
            MailItemObject = null;
            Client = string.Empty;
            Matter = string.Empty;
            EmailDescription = string.Empty;
        }


    }



    #region SelectedFilingOptions


    public class SelectedFilingOptions : ISelectedFilingOptions
    {
        public bool Delete { get; set; }
        public bool Private { get; set; }
        public bool Print { get; set; }
        public bool Docket { get; set; }

        public bool CreateTask { get; set; }
        public bool Approve { get; set; }
        public bool Custom { get; set; }
        public bool Rename { get; set; }

        public static SelectedFilingOptions Get()
        {
            // Rename comes from preferences only when DisplayRenameOnFiling is above zero and is
            // otherwise false. CreateTask and Custom are not set here and stay false.
            return new SelectedFilingOptions
            {
                Print = Preferences.FilingOptions.PrintOptionChecked,
                Private = Preferences.FilingOptions.PrivateOptionChecked,
                Delete = Preferences.FilingOptions.DeleteOptionChecked,
                Approve = Preferences.FilingOptions.ApproveOptionChecked,
                Docket = Preferences.FilingOptions.DocketingOptionChecked,
                Rename = ConfigFileReader.DisplayRenameOnFiling > 0 ? Preferences.FilingOptions.RenameOptionChecked : false
            };
        }

        /// <summary>
        /// Approve and Docket are not written back, so their stored preference values stay as they
        /// were.
        /// </summary>
        public void Store()
        {
            Preferences.FilingOptions.PrintOptionChecked = Print;
            Preferences.FilingOptions.PrivateOptionChecked = Private;
            Preferences.FilingOptions.DeleteOptionChecked = Delete;
            Preferences.FilingOptions.RenameOptionChecked = Rename;
        }

        /// <summary>
        /// Writes the same four preferences as the instance Store, taken from arguments.
        /// </summary>
        public static void Store(bool Print, bool Private, bool Delete, bool bRename)
        {
            Preferences.FilingOptions.PrintOptionChecked = Print;
            Preferences.FilingOptions.PrivateOptionChecked = Private;
            Preferences.FilingOptions.DeleteOptionChecked = Delete;
            Preferences.FilingOptions.RenameOptionChecked = bRename;
        }
    }

    #endregion

}
