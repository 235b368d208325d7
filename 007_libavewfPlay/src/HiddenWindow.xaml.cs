/*
 * Acts as an invisible launcher: once loaded, it creates a PlayerWindow bound to a
 * PlayerControlViewModel that is given the startup arguments, shows it modally, and closes itself
 * when that dialog returns. The view model's RequestClose event closes the player window through a
 * handler that first unsubscribes itself.
 */
using System;
using System.Windows.Threading;
using System.Data.SqlClient;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using System.Runtime.ExceptionServices;
using System.Security;

using EWF.NetNamedPipeBinding;

namespace libavewfPlay
{
    /// <summary>
    /// Interaction logic for HiddenWindow.xaml
    /// </summary>
    public partial class HiddenWindow : Window
    {
        PlayerWindow VideoPlayerWindow;
        string[] _args;

        public HiddenWindow(string[] args)
        {
                _args = args;
                InitializeComponent();
        }

        /// <summary>
        /// PlayVideoItem blocks inside ShowDialog, so Close runs only after the player window has
        /// closed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
                PlayVideoItem();
                this.Close();
        }

        [HandleProcessCorruptedStateExceptions]
        private void PlayVideoItem()
        {
            if (VideoPlayerWindow != null)
            {
                VideoPlayerWindow.Close();
            }

            VideoPlayerWindow = new PlayerWindow();

            PlayerControlViewModel viewModel = new PlayerControlViewModel();
            EventHandler handler = null;
            // The handler is declared and set to null first so the delegate can refer to itself,
            // detaching before it closes the window so that a later RequestClose does not close it
            // again.
            handler = delegate(object sender0, EventArgs evt0) { viewModel.RequestClose -= handler; VideoPlayerWindow.Close(); };
            viewModel.RequestClose += handler;
            // The arguments are passed only after RequestClose is subscribed, so a close requested
            // during this call already reaches the window.
            viewModel.PlayerControlViewModel1(_args);

            VideoPlayerWindow.DataContext = viewModel;

            try
            {
                // ShowDialog runs a nested message loop and returns only when the player window
                // closes.
                VideoPlayerWindow.ShowDialog();

            }
            catch (Exception ex)
            {
                
                ex.ToString();
            }
        }
    
    }
}
