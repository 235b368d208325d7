// Stand-in for VirtualizationManager of the AlphaChiTech VirtualizingObservableCollection library
// (not served as a package): holds how to run work on the UI thread and the cleanup actions the
// collections queue, which a window's timer runs through ProcessActions.
using System;
using System.Collections.Generic;

namespace AlphaChiTech.VirtualizingCollection
{
    public class VirtualizationManager
    {
        private static readonly object InstanceLock = new object();
        private static VirtualizationManager _instance;

        private readonly object _actionsLock = new object();
        private readonly Queue<Action> _actions = new Queue<Action>();
        private Action<Action> _uiThreadExcecuteAction;

        private VirtualizationManager()
        {
        }

        public static VirtualizationManager Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    if (_instance == null)
                        _instance = new VirtualizationManager();
                    return _instance;
                }
            }
        }

        /// <summary>
        /// True once a window has told the manager how to reach the UI thread.
        /// </summary>
        public static bool IsInitialized
        {
            get { return _instance != null && _instance._uiThreadExcecuteAction != null; }
        }

        public Action<Action> UiThreadExcecuteAction
        {
            get { return _uiThreadExcecuteAction; }
            set { _uiThreadExcecuteAction = value; }
        }

        public void AddAction(Action action)
        {
            lock (_actionsLock)
                _actions.Enqueue(action);
        }

        /// <summary>
        /// Runs the queued actions, each once.
        /// </summary>
        public void ProcessActions()
        {
            while (true)
            {
                Action action;
                lock (_actionsLock)
                {
                    if (_actions.Count == 0)
                        return;
                    action = _actions.Dequeue();
                }
                action();
            }
        }

        /// <summary>
        /// Runs the action on the UI thread, or here when no UI thread was given.
        /// </summary>
        public void RunOnUi(Action action)
        {
            if (_uiThreadExcecuteAction != null)
                _uiThreadExcecuteAction(action);
            else
                action();
        }
    }
}
