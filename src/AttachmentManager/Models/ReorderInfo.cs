namespace teldeRa.AttachmentManager.Models
{
    /// <summary>
    /// A drop in the attachment list: the dragged item goes before or after the item it was dropped on.
    /// </summary>
    public class ReorderInfo
    {
        public object SourceItem { get; set; }

        public object TargetItem { get; set; }

        public bool InsertAfter { get; set; }
    }
}
