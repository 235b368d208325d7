using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// Represents a dynamic data collection that provides notifications when items 
    /// get added, removed, or when the whole list is refreshed.
    /// Collection update must be done on the parent thread while observation can be done 
    /// from any thread.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Registers this collection with WPF under one lock shared by all instances, so bindings
        /// can follow changes made on other threads.
        /// </summary>
        public AsyncObservableCollection():base()
        {
            AsyncObservableCollection<T>.enableCollectionSynchronization(this, AsyncObservableCollection<T>._syncLock);
        }

        NotifyCollectionChangedEventHandler cceReference;

        /// <summary>
        /// Occurs when an item is added, removed, changed, moved, or the entire list is refreshed.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged {
            // Adds the handler without a lock: the swap is retried until no other thread changed
            // the delegate in between, so no subscription is lost.
            add
            {
                NotifyCollectionChangedEventHandler _handlerReference;
                NotifyCollectionChangedEventHandler g_handlerNew;
                do
                {
                    _handlerReference = cceReference;
                    g_handlerNew = (NotifyCollectionChangedEventHandler)Delegate.Combine(_handlerReference, value);                    
                }while (
                    Interlocked.CompareExchange(ref cceReference, 
                    g_handlerNew, _handlerReference)
                    != _handlerReference);              

            }
            remove
            {
                NotifyCollectionChangedEventHandler _handlerReference;
                NotifyCollectionChangedEventHandler g_handlerNew;
                do
                {
                    _handlerReference = cceReference;
                    g_handlerNew = (NotifyCollectionChangedEventHandler)Delegate.Remove(_handlerReference, value);
                } while (
                    Interlocked.CompareExchange(ref cceReference,
                    g_handlerNew, _handlerReference)
                    != _handlerReference);
            }
        }

        /// <summary>
        /// Raises the CollectionChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler _cceInstance = cceReference;
            if (_cceInstance == null)
                return;

            // The dispatcher is taken from the first handler whose target is a WPF object;
            // handlers on other kinds of objects never force marshalling.
            System.Windows.Threading.Dispatcher dispatcher = (from NotifyCollectionChangedEventHandler nh in _cceInstance.GetInvocationList()
                                                              let dpo = nh.Target as DispatcherObject
                                                              where dpo != null
                                                              select dpo.Dispatcher).FirstOrDefault();
            if (dispatcher != null && dispatcher.CheckAccess() == false)
            {
                // Calls back on the UI thread and blocks until it finishes; the recursive call
                // then lands in the else branch because CheckAccess is true there.
                dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => OnCollectionChanged(e)));
            }
            else
            {
                foreach (NotifyCollectionChangedEventHandler item in _cceInstance.GetInvocationList())
                    item.Invoke(this, e);
            }
        }

        // Calls the "EnableCollectionSynchronization" of WPF
        private static void enableCollectionSynchronization(IEnumerable collection, object lockObject)
        {
            // Found by reflection, so on a framework without this method the call is skipped and
            // nothing fails.
            var method = typeof(BindingOperations).GetMethod("EnableCollectionSynchronization", new Type[] { typeof(IEnumerable), typeof(object) });
            if (method != null)
                // It's a WPF 4.5 app, so we call EnableCollectionSynchronization normally.
                method.Invoke(null, new object[] { collection, lockObject });

        }


        private static object _syncLock = new object();
    }
}
