// Stand-in for VirtualizingObservableCollection of the AlphaChiTech library (not served as a
// package): a list for WPF item controls whose items come page by page from a
// PaginationManager, so only the rows shown are read from the case file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection;

namespace AlphaChiTech.Virtualization
{
    public class VirtualizingObservableCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly PaginationManager<T> _provider;

        public VirtualizingObservableCollection(PaginationManager<T> provider)
        {
            _provider = provider;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Count
        {
            get { return _provider.Count; }
        }

        public T this[int index]
        {
            get { return _provider.GetAt(index); }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        public int IndexOf(T item)
        {
            return _provider.IndexOf(item);
        }

        public bool Contains(T item)
        {
            return _provider.Contains(item);
        }

        /// <summary>
        /// Drops the pages read so far and tells the bound controls to read the list again.
        /// </summary>
        public void Reset()
        {
            _provider.Reset();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Adds an item the source already holds at its end (it counts it): the list hands out
        /// this object at the last place and tells the bound controls.
        /// </summary>
        public void Add(T item)
        {
            int index = _provider.OnAppend(item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        private void Raise(NotifyCollectionChangedEventArgs change)
        {
            Action raise = () =>
            {
                if (CollectionChanged != null)
                    CollectionChanged(this, change);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Count"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
                }
            };
            if (VirtualizationManager.IsInitialized)
                VirtualizationManager.Instance.RunOnUi(raise);
            else
                raise();
        }

        public IEnumerator<T> GetEnumerator()
        {
            int count = Count;
            for (int i = 0; i < count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (T item in this)
                array[arrayIndex++] = item;
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (T item in this)
                array.SetValue(item, index++);
        }

        public bool IsReadOnly { get { return false; } }
        bool IList.IsFixedSize { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }

        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }

        public void Insert(int index, T item) { throw new NotSupportedException(); }
        public bool Remove(T item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        int IList.Add(object value) { Add((T)value); return Count - 1; }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList.Remove(object value) { throw new NotSupportedException(); }
    }
}
