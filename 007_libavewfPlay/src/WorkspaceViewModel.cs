using System;
using System.Windows.Input;


namespace libavewfPlay
{
    /// <summary>
    /// Base class for ViewModel classes that can ask to be closed.
    /// </summary>
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        protected WorkspaceViewModel()
        {
        }
        #region Private Members

        private RelayCommand _closeCommand;

        #endregion // Private Members

        #region Events

        public event EventHandler RequestClose;

        #endregion // Events

        #region CloseCommand

        /// <summary>
        /// Returns the command used to close the workspace.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                // Created lazily and cached, so every binding gets the same command instance.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand(param => this.OnRequestClose());
                return _closeCommand;
            }
        }

        void OnRequestClose()
        {
            // Copying to a local first means a handler removed on another thread between the check
            // and the call cannot cause a null call.
            EventHandler handler = this.RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion // Close Command
    }
}
