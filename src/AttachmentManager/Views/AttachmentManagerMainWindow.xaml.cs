using System.Windows;
using System.Windows.Input;

namespace teldeRa.AttachmentManager.Views
{
    /// <summary>
    /// Window in which users can reorder and rename attachments.
    /// </summary>
    public partial class AttachmentManagerMainWindow : Window
    {
        public AttachmentManagerMainWindow()
        {
            InitializeComponent();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnWindowBorderPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, and this handler runs on every mouse
            // move.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            if (WindowState == WindowState.Maximized)
            {
                // Calculating correct mouse offset and updating window position to maintain correct dragging position after restore
                WindowState = WindowState.Normal;
                var mousePos = e.GetPosition(null);
                Top = mousePos.Y;
                // Centres the restored window on the cursor so it stays under the title area; e.g.
                // cursor X 900 with Width 600 gives Left 600.
                Left = mousePos.X - Width / 2;
            }
            DragMove();
        }
    }
}
