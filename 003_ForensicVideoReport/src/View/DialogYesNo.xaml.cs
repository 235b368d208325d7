/*
 * Asks a yes/no question in a modal window bound to its own Header, Message and TabSelectedIndex,
 * so ShowDialog returns true for Yes and false for No.
 */
using AlphaChiTech.Virtualization;
using Forensic_Video_Report.Model;
using System.Windows;


namespace Forensic_Video_Report.View
{
    /// <summary>
    /// Interaction logic for DialogYesNo.xaml
    /// </summary>
    public partial class DialogYesNo : Window
    {
        private bool TabletMode = false;
        private string _Header = "Bla";
        public string Header { get => _Header; }
        private string _Message = "BlaBla";
        public string Message { get => _Message; }
        /// <summary>
        /// Index 1 is used in tablet mode and index 0 otherwise.
        /// </summary>
        public int TabSelectedIndex { get => (TabletMode == true) ? 1 : 0; }

        public DialogYesNo(string Header, string Message, bool TabletModeIsTrue)
        {
            this._Header = Header;
            this._Message = Message;
            TabletMode = TabletModeIsTrue;
            // The properties never notify, so their values must already be set when the bindings
            // first read them.
            this.DataContext = this;
            InitializeComponent();
        }



        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult still closes the window.
            this.DialogResult = false;
        }




    }
}
