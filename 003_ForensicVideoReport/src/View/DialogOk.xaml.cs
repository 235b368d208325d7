/*
 * Shows a modal message window whose XAML binds to this window's own Header, Message and
 * TabSelectedIndex, and closes with a true result when its button is clicked.
 */
using System;
using Forensic_Video_Report.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Forensic_Video_Report.View
{
    /// <summary>
    /// Interaction logic for DialogOk.xaml
    /// </summary>
    public partial class DialogOk : System.Windows.Window
    {
        private bool TabletMode = false;
        private string _Header = "Bla";
        public string Header {get =>_Header;}
        private string _Message = "BlaBla";
        public string Message { get => _Message; }
        /// <summary>
        /// Tablet mode selects tab 1 and desktop mode tab 0.
        /// </summary>
        public int TabSelectedIndex { get => (TabletMode == true) ? 1 : 0; }

        public DialogOk(string Header, string Message, Boolean TabletModeIsTrue)
        {
            this._Header = Header;
            this._Message = Message;
            TabletMode = TabletModeIsTrue;
            // The fields are filled before binding because these properties raise no change
            // notification.
            this.DataContext = this;
            InitializeComponent();
        }



        private void VideoSelector1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            this.DialogResult = true;
        }




    }
}
