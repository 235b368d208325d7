namespace FensaRix
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();

            //Ændringen af vinduets position.
            ThumbDrag.DragDelta += new DragDeltaEventHandler(this.onDragDelta);
        }

        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The thumb moves with the window, so each change is the pointer's offset from its
            // grab point; adding it keeps that point under the cursor.
            this.Left = this.Left + e.HorizontalChange;
            this.Top = this.Top + e.VerticalChange;
        }

        // The window has no frame of its own, so these two buttons are its only minimise and close.
        private void MinimizeMainWindow_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void CloseMainWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
