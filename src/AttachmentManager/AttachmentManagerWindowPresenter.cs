/*
 * Presents a modal attachment-manager window, routing server access and attachment loading through
 * the view model held in the window's DataContext. ShowDialog applies the stored window size,
 * shows the window, and reports any exception by logging it and returning false.
 */
using daldaTia.Utilities;
using teldeRa.AttachmentManager.Interfaces;
using teldeRa.AttachmentManager.Services;
using System.Collections.Generic;
using daldaTia.IWInterfaces;
using teldeRa.AttachmentManager.Views;
using teldeRa.AttachmentManager.ViewModels;

namespace teldeRa.AttachmentManager
{
    public class AttachmentManagerWindowPresenter:IiwAttachmentManagerWindow
    {
        /// <summary>
        /// The window and its view model are created once per presenter, so every call on this
        /// instance reuses the same window.
        /// </summary>
        private readonly AttachmentManagerMainWindow _attachmentManagerWindow = new AttachmentManagerMainWindow { DataContext = new AttachmentManagerWindowViewModel() };
        public IWDaldaTiaServer ServerInstance
        {
            get => MainViewModel?.ServerInstance;
            set
            {
                // If the DataContext is not this view model type, the value is dropped and the
                // getter returns null.
                if (MainViewModel == null) return;

                MainViewModel.ServerInstance = value;
            }
        }

        private AttachmentManagerWindowViewModel MainViewModel => _attachmentManagerWindow?.DataContext as AttachmentManagerWindowViewModel;

        public void PopulateAttachments(IOutlookItemWrapper outlookItemWrapper, List<IAttachment> attachments)
        {
            // Unlike the property, this has no null check, so a replaced DataContext throws here.
            MainViewModel.PopulateAttachments(outlookItemWrapper, attachments);
        }

        public bool? ShowDialog()
        {
            try
            {
                using (new CultureInfoAware())
                {
                    if (MainViewModel != null)
                    {
                        MainViewModel.WindowWidth = WindowService.ReadWindowWidth();
                        MainViewModel.WindowHeight = WindowService.ReadWindowHeight();
                    }
                    _attachmentManagerWindow.ShowDialog();
                    // True only means the dialog closed without an exception; the window's own
                    // dialog result is ignored.
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                Log.PublishException(ExceptionType.DEBUGLOG, ex, string.Empty);
            }

            return false;
        }
    }
}
