/*
 * Presents a provider's items as a read-only list, fetching a page of them the first time any
 * index in it is read. Every read first drops pages untouched for longer than PageTimeout, then
 * touches or loads the page it needs. It then returns the item, or a new T() when the page lacks
 * it. The count is fetched once, on the first Count read. Both fetches block on the provider's
 * tasks in LoadCount and LoadPage, and subclasses can override these and PopulatePage to fill
 * pages another way. Nothing in the class locks its dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Galnevo.DataVirtualization
{
    /// <summary>
    /// Read-only list that loads its items page by page from an items provider, as they are read.
    /// </summary>
    public class VirtualizingCollection<T> : IList<T>, IList where T : new()
    {
        #region fields

        private readonly IItemsProvider<T> _itemsProvider;
        /// <summary>
        /// 100 items per page unless a constructor sets another size.
        /// </summary>
        private readonly int _pageSize = 100;
        /// <summary>
        /// Ten seconds, in milliseconds.
        /// </summary>
        private readonly long _pageTimeout = 10000;
        /// <summary>
        /// -1 means the count has not been requested yet.
        /// </summary>
        private int _count = -1;
        private readonly Dictionary<int, IList<T>> _pages = new Dictionary<int, IList<T>>();
        /// <summary>
        /// A page's entry is made here when the page is requested, before it arrives, so a page
        /// index can be here and not yet in _pages.
        /// </summary>
        private readonly Dictionary<int, DateTime> _pageTouchTimes = new Dictionary<int, DateTime>();

        #endregion fields

        #region constructor

        public VirtualizingCollection(IItemsProvider<T> itemsProvider)
        {
            _itemsProvider = itemsProvider;
        }

        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize) : this(itemsProvider)
        {
            _pageSize = pageSize;
        }

        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize, int pageTimeout) : this(itemsProvider, pageSize)
        {
            _pageTimeout = pageTimeout;
        }

        #endregion constructor

        #region properties

        public IItemsProvider<T> ItemsProvider
        {
            get { return _itemsProvider; }
        }

        public int PageSize
        {
            get { return _pageSize; }
        }

        /// <summary>
        /// Milliseconds a page stays held after its last read.
        /// </summary>
        public long PageTimeout
        {
            get { return _pageTimeout; }
        }

        /// <summary>
        /// The first read starts LoadCount; until the count arrives it reads 0.
        /// </summary>
        public virtual int Count
        {
            get
            {
                if (_count == -1)
                {
                    // Set to 0 before loading, so a read made while the count is loading sees 0
                    // and starts no second load. In this class LoadCount blocks, so the first read
                    // returns the fetched count. The count is never fetched again.
                    _count = 0;
                    LoadCount();
                }
                return _count;
            }
            protected set
            {
                _count = value;
            }
        }

        public T this[int index]
        {
            get
            {
                // With PageSize 100, index 250 is item 50 of page 2.
                int pageIndex = index / PageSize;
                int pageOffset = index % PageSize;

                // Cleaning before the request means a page read after its timeout is dropped and
                // fetched anew, instead of being touched and kept.
                CleanUpPages();
                RequestPage(pageIndex);

                IList<T> page;
                // A page may be missing (not yet filled by an overriding loader), null, or shorter
                // than the offset, e.g. a last page of 30 items read at offset 50. Each case gives
                // a fresh new T().
                if (_pages.TryGetValue(pageIndex, out page) && page != null && pageOffset < page.Count)
                {
                    return page[pageOffset];
                }
                return new T();
            }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        #endregion properties

        #region paging

        private void RequestPage(int pageIndex)
        {
            // An already requested page is only re-timed. This keeps it from expiring and starts
            // no second fetch, even while it is still loading.
            if (_pageTouchTimes.ContainsKey(pageIndex))
            {
                _pageTouchTimes[pageIndex] = DateTime.Now;
                return;
            }

            _pageTouchTimes.Add(pageIndex, DateTime.Now);
            LoadPage(pageIndex);
        }

        /// <summary>
        /// Drops the pages that were not read for longer than the page timeout.
        /// </summary>
        private void CleanUpPages()
        {
            // The keys are collected into a list first, because removing from the dictionary while
            // enumerating its Where query would throw.
            var expired = _pageTouchTimes.Where(touch => (DateTime.Now - touch.Value).TotalMilliseconds > PageTimeout).Select(touch => touch.Key).ToList();
            foreach (var pageIndex in expired)
            {
                _pages.Remove(pageIndex);
                _pageTouchTimes.Remove(pageIndex);
            }
        }

        protected virtual void PopulatePage(int pageIndex, IList<T> page)
        {
            // Overwrites any page already stored under that index.
            _pages[pageIndex] = page;
        }

        protected virtual void LoadCount()
        {
            // Blocks the calling thread until the provider's count task finishes.
            Count = FetchCountAsync().GetAwaiter().GetResult();
        }

        protected virtual void LoadPage(int pageIndex)
        {
            // Blocks until the page arrives, then stores it through PopulatePage.
            PopulatePage(pageIndex, FetchPageAsync(pageIndex).GetAwaiter().GetResult());
        }

        protected Task<int> FetchCountAsync()
        {
            return ItemsProvider.FetchCountAsync();
        }

        protected Task<IList<T>> FetchPageAsync(int pageIndex)
        {
            // Page 3 at size 100 asks for 100 items starting at 300.
            return ItemsProvider.FetchRangeAsync(pageIndex * PageSize, PageSize);
        }

        #endregion paging

        #region list members

        public IEnumerator<T> GetEnumerator()
        {
            // Count is read again on each pass and every item goes through the indexer, so
            // enumerating loads every page in turn.
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(T item)
        {
            // Only pages held right now are searched and nothing is loaded, so an item on an
            // expired or unread page gives -1. The position is the page index times PageSize plus
            // the offset, e.g. offset 7 on page 2 gives 207.
            foreach (var page in _pages.Where(p => p.Value != null))
            {
                int offset = page.Value.IndexOf(item);
                if (offset >= 0)
                {
                    return page.Key * PageSize + offset;
                }
            }
            return -1;
        }

        int IList.IndexOf(object value)
        {
            // A null or a value of another type gives -1.
            return value is T ? IndexOf((T)value) : -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        bool IList.Contains(object value)
        {
            return value is T && Contains((T)value);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Reads every item through the indexer, loading pages as it goes. If the array is too
            // short from arrayIndex on, the array itself throws.
            for (int i = 0; i < Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        public void Add(T item)
        {
            // Every mutator throws, in line with IsReadOnly being true.
            throw new NotSupportedException();
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public bool Remove(T item)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        #endregion list members
    }
}
