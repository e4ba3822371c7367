/*
 * Holds one row per attachment, filled by PopulateAttachments, which subscribes to each row's
 * changes and selects the first row. Move, Reorder and Reset change the order of the observable
 * collection, then notify HasChanges and re-query every command. HasChanges is worked out afresh
 * on each read from each row's OriginalIndex, its current position and its rename state. Apply
 * passes the rows to the reorder service and asks to close only when that call does not throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using teldeRa.AttachmentManager.Common;
using teldeRa.AttachmentManager.Interfaces;
using teldeRa.AttachmentManager.Models;
using teldeRa.AttachmentManager.Services;

namespace teldeRa.AttachmentManager.ViewModels
{
    /// <summary>
    /// The Attachment Manager window's state: the item's attachments in their new order, the
    /// selection, the window size and the commands of the window's buttons. Apply hands the list
    /// to the reorder service and asks the window to close.
    /// </summary>
    public class AttachmentManagerWindowViewModel : INotifyPropertyChanged
    {
        private readonly IAttachmentReorderService _reorderService;
        /// <summary>
        /// Every command built through AddCommand is kept here so RefreshCommands can re-query them
        /// all after any change.
        /// </summary>
        private readonly List<RelayCommand> _commands = new List<RelayCommand>();
        private IOutlookItemWrapper _outlookItemWrapper;
        private AttachmentInfo _selectedAttachment;
        /// <summary>
        /// These start at the WindowService defaults; this class neither reads nor writes the
        /// stored size.
        /// </summary>
        private double _windowWidth = WindowService.DefaultWindowWidth;
        private double _windowHeight = WindowService.DefaultWindowHeight;
        private bool _closeRequested;

        public AttachmentManagerWindowViewModel()
            : this(new AttachmentReorderService())
        {
        }

        public AttachmentManagerWindowViewModel(IAttachmentReorderService reorderService)
        {
            _reorderService = reorderService;
            // SelectedIndex > 0 also rules out -1, meaning no selection. With three rows and the
            // middle one selected, all four move commands are enabled.
            MoveUpCommand = AddCommand(_ => Move(SelectedIndex - 1), _ => SelectedIndex > 0);
            MoveDownCommand = AddCommand(_ => Move(SelectedIndex + 1), _ => SelectedIndex >= 0 && SelectedIndex < Attachments.Count - 1);
            MoveToTopCommand = AddCommand(_ => Move(0), _ => SelectedIndex > 0);
            MoveToBottomCommand = AddCommand(_ => Move(Attachments.Count - 1), _ => SelectedIndex >= 0 && SelectedIndex < Attachments.Count - 1);
            // Execute checks CanExecute first, so this never runs with no selection.
            RenameCommand = AddCommand(_ => SelectedAttachment.IsEditing = true, _ => SelectedAttachment != null);
            ResetCommand = AddCommand(_ => Reset(), _ => HasChanges);
            // The wrapper is set only by PopulateAttachments, so Apply stays disabled until the
            // view model has been filled.
            ApplyCommand = AddCommand(_ => Apply(), _ => HasChanges && _outlookItemWrapper != null);
            // The list asks CanExecute with null and executes with the ReorderInfo.
            DragDropCommand = AddCommand(parameter => Reorder(parameter as ReorderInfo), _ => Attachments.Count > 1);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IWDaldaTiaServer ServerInstance { get; set; }

        public ObservableCollection<AttachmentInfo> Attachments { get; } = new ObservableCollection<AttachmentInfo>();

        public AttachmentInfo SelectedAttachment
        {
            get => _selectedAttachment;
            set
            {
                // Selecting the same row again returns here and keeps its edit mode.
                if (_selectedAttachment == value)
                {
                    return;
                }
                if (_selectedAttachment != null)
                {
                    // Leaving a row ends its edit mode.
                    _selectedAttachment.IsEditing = false;
                }
                _selectedAttachment = value;
                OnPropertyChanged(nameof(SelectedAttachment));
                RefreshCommands();
            }
        }

        public double WindowWidth
        {
            get => _windowWidth;
            set
            {
                _windowWidth = value;
                OnPropertyChanged(nameof(WindowWidth));
            }
        }

        public double WindowHeight
        {
            get => _windowHeight;
            set
            {
                _windowHeight = value;
                OnPropertyChanged(nameof(WindowHeight));
            }
        }

        /// <summary>
        /// Turns true once the changes were applied; the window closes on it.
        /// </summary>
        public bool CloseRequested
        {
            get => _closeRequested;
            private set
            {
                // PopulateAttachments sets this back to false, so it is true only after a
                // successful Apply since the last fill.
                _closeRequested = value;
                OnPropertyChanged(nameof(CloseRequested));
            }
        }

        /// <summary>
        /// True when an attachment stands elsewhere than at the start or has a new name.
        /// </summary>
        public bool HasChanges => Attachments.Where((info, index) => info.OriginalIndex != index || info.IsRenamed).Any();

        public ICommand MoveUpCommand { get; }

        public ICommand MoveDownCommand { get; }

        public ICommand MoveToTopCommand { get; }

        public ICommand MoveToBottomCommand { get; }

        public ICommand RenameCommand { get; }

        public ICommand ResetCommand { get; }

        public ICommand ApplyCommand { get; }

        public ICommand DragDropCommand { get; }

        /// <summary>
        /// -1 when nothing is selected or the selected row is not in the collection.
        /// </summary>
        private int SelectedIndex => _selectedAttachment == null ? -1 : Attachments.IndexOf(_selectedAttachment);

        public void PopulateAttachments(IOutlookItemWrapper outlookItemWrapper, List<IAttachment> attachments)
        {
            _outlookItemWrapper = outlookItemWrapper;
            // Handlers are removed from the old rows before clearing, so discarded rows no longer
            // refresh HasChanges or the commands.
            foreach (AttachmentInfo info in Attachments)
            {
                info.PropertyChanged -= OnAttachmentPropertyChanged;
            }
            Attachments.Clear();

            // OriginalIndex is the zero-based position in the list passed in. HasChanges and the
            // reorder service compare it with the current position.
            int index = 0;
            foreach (IAttachment attachment in attachments ?? new List<IAttachment>())
            {
                var info = new AttachmentInfo(attachment, index++);
                info.PropertyChanged += OnAttachmentPropertyChanged;
                Attachments.Add(info);
            }

            // This is null for an empty list. Setting it also refreshes the commands, which leaves
            // the move, rename and drag commands disabled.
            SelectedAttachment = Attachments.FirstOrDefault();
            CloseRequested = false;
            OnPropertyChanged(nameof(HasChanges));
            RefreshCommands();
        }

        private void Move(int newIndex)
        {
            int oldIndex = SelectedIndex;
            // These guards keep ObservableCollection.Move away from an index out of range and skip
            // a move to the same place.
            if (oldIndex < 0 || newIndex < 0 || newIndex >= Attachments.Count || newIndex == oldIndex)
            {
                return;
            }
            AttachmentInfo moved = _selectedAttachment;
            Attachments.Move(oldIndex, newIndex);
            // The list may drop its selection while the item moves; it is put back.
            SelectedAttachment = moved;
            OnOrderChanged();
        }

        /// <summary>
        /// The dragged item goes just before or after the target; Move takes the index the item
        /// has after being taken out, which is one less when it came from above the target.
        /// </summary>
        private void Reorder(ReorderInfo reorderInfo)
        {
            if (!(reorderInfo?.SourceItem is AttachmentInfo source) || !(reorderInfo.TargetItem is AttachmentInfo target))
            {
                return;
            }

            int oldIndex = Attachments.IndexOf(source);
            int targetIndex = Attachments.IndexOf(target);
            if (oldIndex < 0 || targetIndex < 0 || oldIndex == targetIndex)
            {
                return;
            }

            // Example: with four rows, dropping row 0 on row 2 gives 1 (before the target, which
            // shifts to 1), or 2 with InsertAfter (after it). Dropping row 3 on row 1 gives 1, or
            // 2 with InsertAfter.
            int newIndex = oldIndex < targetIndex ? targetIndex - 1 : targetIndex;
            if (reorderInfo.InsertAfter)
            {
                newIndex++;
            }

            // The index can be unchanged, as when row 1 is dropped before row 2 (newIndex 1). The
            // selection and notifications still follow.
            if (newIndex != oldIndex)
            {
                Attachments.Move(oldIndex, newIndex);
            }
            SelectedAttachment = source;
            OnOrderChanged();
        }

        private void Reset()
        {
            AttachmentInfo selected = _selectedAttachment;
            // Rows are placed in ascending OriginalIndex, so earlier positions are final before
            // later moves. Example: C, A, B (2, 0, 1) becomes A, C, B, then A, B, C.
            List<AttachmentInfo> original = Attachments.OrderBy(info => info.OriginalIndex).ToList();
            for (int i = 0; i < original.Count; i++)
            {
                // ResetName also ends edit mode, and a reverted name raises IsRenamed, which
                // reaches OnAttachmentPropertyChanged.
                original[i].ResetName();
                int current = Attachments.IndexOf(original[i]);
                if (current != i)
                {
                    Attachments.Move(current, i);
                }
            }
            SelectedAttachment = selected;
            OnOrderChanged();
        }

        private void Apply()
        {
            try
            {
                // A copy of the rows is passed. The service repoints each changed row's attachment
                // object at the new Outlook attachment.
                _reorderService.ReorderAttachments(_outlookItemWrapper, Attachments.ToList());
                CloseRequested = true;
            }
            catch (Exception ex)
            {
                // On an exception CloseRequested stays false, so the window stays open and the
                // failure goes only to the log.
                Log.PublishException(ExceptionType.DEBUGLOG, ex, "Reordering the attachments failed.");
            }
        }

        private void OnAttachmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsRenamed affects HasChanges; Name and IsEditing notifications are ignored
            // here.
            if (e.PropertyName == nameof(AttachmentInfo.IsRenamed))
            {
                OnPropertyChanged(nameof(HasChanges));
                RefreshCommands();
            }
        }

        private void OnOrderChanged()
        {
            OnPropertyChanged(nameof(HasChanges));
            RefreshCommands();
        }

        private RelayCommand AddCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            var command = new RelayCommand(execute, canExecute);
            _commands.Add(command);
            return command;
        }

        private void RefreshCommands()
        {
            foreach (RelayCommand command in _commands)
            {
                command.RaiseCanExecuteChanged();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
