// Stand-in for PaginationManager of the AlphaChiTech VirtualizingObservableCollection library
// (not served as a package): reads a paged source page by page on demand and keeps the pages
// read last, so a long list never holds all its items.
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaChiTech.VirtualizingCollection;
using AlphaChiTech.VirtualizingCollection.Interfaces;

namespace AlphaChiTech.Virtualization.Pageing
{
    public class PaginationManager<T>
    {
        private readonly IPagedSourceProvider<T> _provider;
        private readonly int _pageSize;
        private readonly int _maxPages;
        private readonly object _syncRoot;
        private readonly Dictionary<int, List<T>> _pages = new Dictionary<int, List<T>>();
        private readonly LinkedList<int> _pageUse = new LinkedList<int>();

        public PaginationManager(IPagedSourceProvider<T> provider, int pageSize = 100, int maxPages = 10)
        {
            _provider = provider;
            _pageSize = pageSize;
            _maxPages = maxPages;
            ISynchronized synchronized = provider as ISynchronized;
            _syncRoot = synchronized != null ? synchronized.SyncRoot : new object();
        }

        public IPagedSourceProvider<T> Provider { get { return _provider; } }
        public int PageSize { get { return _pageSize; } }

        /// <summary>
        /// The size as the source tells it now.
        /// </summary>
        public int Count
        {
            get { return _provider.Count; }
        }

        /// <summary>
        /// The item at index; its page is read from the source when not held. An index past the
        /// items the source returned for that page gives default(T).
        /// </summary>
        public T GetAt(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException("index");
            int page = index / _pageSize;
            List<T> items;
            lock (_syncRoot)
            {
                if (!_pages.TryGetValue(page, out items))
                {
                    PagedSourceItemsPacket<T> packet = _provider.GetItemsAt(page * _pageSize, _pageSize, false);
                    items = packet.Items == null ? new List<T>() : packet.Items.ToList();
                    _pages[page] = items;
                    QueueTrim();
                }
                _pageUse.Remove(page);
                _pageUse.AddFirst(page);
            }
            int offset = index % _pageSize;
            return offset < items.Count ? items[offset] : default(T);
        }

        /// <summary>
        /// The 0-based place of an item the list handed out, from the pages it holds; -1 when
        /// none of them holds it (bound controls look up the items they were given).
        /// </summary>
        public int IndexOf(T item)
        {
            lock (_syncRoot)
            {
                foreach (KeyValuePair<int, List<T>> page in _pages)
                {
                    int offset = page.Value.IndexOf(item);
                    if (offset >= 0)
                        return page.Key * _pageSize + offset;
                }
            }
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Holds an item the source has just taken at its end, so the list hands out this very
        /// object at that place from now on; returns its index.
        /// </summary>
        public int OnAppend(T item)
        {
            lock (_syncRoot)
            {
                int index = Count - 1;
                GetAt(index);
                List<T> items = _pages[index / _pageSize];
                int offset = index % _pageSize;
                while (items.Count <= offset)
                    items.Add(default(T));
                items[offset] = item;
                return index;
            }
        }

        /// <summary>
        /// Drops every page, so the next reads come fresh from the source.
        /// </summary>
        public void Reset()
        {
            lock (_syncRoot)
            {
                _pages.Clear();
                _pageUse.Clear();
            }
            _provider.OnReset(_provider.Count);
        }

        /// <summary>
        /// Pages beyond the ones read last are dropped by the manager's cleanup pass, or at once
        /// when no manager runs.
        /// </summary>
        private void QueueTrim()
        {
            if (VirtualizationManager.IsInitialized)
                VirtualizationManager.Instance.AddAction(TrimPages);
            else
                TrimPages();
        }

        private void TrimPages()
        {
            lock (_syncRoot)
            {
                while (_pageUse.Count > _maxPages)
                {
                    _pages.Remove(_pageUse.Last.Value);
                    _pageUse.RemoveLast();
                }
            }
        }
    }
}
