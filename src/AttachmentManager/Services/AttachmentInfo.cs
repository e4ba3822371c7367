using System;
using System.ComponentModel;
using teldeRa.AttachmentManager.Interfaces;

namespace teldeRa.AttachmentManager.Services
{
    /// <summary>
    /// One row of the attachment list: the attachment, where it stood when the list was filled,
    /// and its name as edited. The edited name is kept in the attachment's EditableDisplayName.
    /// </summary>
    public class AttachmentInfo : INotifyPropertyChanged
    {
        private bool _isEditing;

        public AttachmentInfo(IAttachment attachment, int originalIndex)
        {
            Attachment = attachment;
            OriginalIndex = originalIndex;
            OriginalName = attachment.EditableDisplayName ?? string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IAttachment Attachment { get; }

        /// <summary>
        /// Zero-based position in the list as it was filled.
        /// </summary>
        public int OriginalIndex { get; }

        public string OriginalName { get; }

        public string Extension => Attachment.Extension;

        /// <summary>
        /// A blank name is refused and the previous name kept.
        /// </summary>
        public string Name
        {
            get => Attachment.EditableDisplayName;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && value != Attachment.EditableDisplayName)
                {
                    Attachment.EditableDisplayName = value.Trim();
                    OnPropertyChanged(nameof(IsRenamed));
                }
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsRenamed => !string.Equals(Attachment.EditableDisplayName, OriginalName, StringComparison.Ordinal);

        /// <summary>
        /// The name the attachment gets on Apply: the edited name plus the extension, or the
        /// display name as it was when not renamed.
        /// </summary>
        public string NewDisplayName => IsRenamed ? Attachment.EditableDisplayName + Extension : Attachment.DisplayName;

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                if (_isEditing == value)
                {
                    return;
                }
                _isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
            }
        }

        public void ResetName()
        {
            IsEditing = false;
            if (IsRenamed)
            {
                Attachment.EditableDisplayName = OriginalName;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(IsRenamed));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
