/*
 * Extends VirtualizingCollection so that the item count and each page are fetched asynchronously,
 * with change notifications raised for bound views. The LoadCount and LoadPage overrides await
 * FetchCountAsync and FetchPageAsync, set IsLoading and Message around each await, and then raise
 * either a Reset or one Add event per loaded item. Both properties raise PropertyChanged on every
 * set, and all notifications go through the virtual OnCollectionChanged and OnPropertyChanged
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Specialized;

namespace Galnevo.DataVirtualization
{
    public class AsyncVirtualizingCollection<T> : VirtualizingCollection<T>, INotifyCollectionChanged, System.ComponentModel.INotifyPropertyChanged where T : new()
    {
        #region fields

        private bool _isLoading;
        private string _message;

        #endregion fields

        #region constructor

        public AsyncVirtualizingCollection(IItemsProvider<T> itemsProvider) : base(itemsProvider) { }
        public AsyncVirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize) : base(itemsProvider, pageSize) { }
        public AsyncVirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize, int pageTimeout) : base(itemsProvider, pageSize, pageTimeout) { }

        #endregion constructor

        #region events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion events

        #region protected methods

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// A Reset tells listeners to discard their view and re-read Count and the items, so it
        /// follows every count reload.
        /// </summary>
        private void FireCollectionReset()
        {
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(e);
        }

        private void FirePageAdded(int pageIndex, int realPageSize, IList<T> page)
        {
            // The loop runs to realPageSize, not PageSize, so a short last page announces only the
            // items it has. For example, with PageSize 20, pageIndex 3 and 5 items, the indices
            // are 60 to 64.
            for (int i=0; i < realPageSize; i++)
            {
                // calculate index of item in collection
                int index = (pageIndex * this.PageSize) + i;

                // fire notify event
                var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, page[i], index);
                OnCollectionChanged(e);
            }
        }

        private void FirePropertyChanged(string propertyName)
        {
            var e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(e);
        }

        #endregion protected methods

        #region properties

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // The notification below sits outside this check, so PropertyChanged is raised
                // even when the value is unchanged.
                if (value != _isLoading)
                {
                    _isLoading = value;
                }

                FirePropertyChanged("IsLoading");
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (value != _message)
                {
                    _message = value;
                }

                FirePropertyChanged("Message");
            }
        }

        #endregion properties

        #region private methods

        /// <summary>
        /// As async void, callers cannot await this method, and it returns at the first await.
        /// Count is zeroed and IsLoading raised first, so listeners see an empty, loading
        /// collection until the fetch completes.
        /// </summary>
        protected override async void LoadCount()
        {
            this.Count = 0;
            this.IsLoading = true;
            this.Message = "Lade...";

            this.Count = await LoadCountAsync();

            this.IsLoading = false;

            // A negative count selects the error message, zero selects the empty-result message,
            // and any other count clears the message.
            if (this.Count < 0)
            {
                this.Message = "Fehler beim Laden.";
            }
            else if (this.Count == 0)
            {
                this.Message = "Keine Artikel gefunden.";
            }
            else
            {
                this.Message = string.Empty;
            }

            // The reset comes last, after Count and Message are final, so listeners re-read the
            // new count.
            FireCollectionReset();
        }

        private Task<int> LoadCountAsync()
        {
            return FetchCountAsync();
        }

        protected override async void LoadPage(int pageIndex)
        {
            // set "IsLoading" flag, which indicates that content is being loaded
            this.IsLoading = true;

            // load page asynchronously
            IList<T> page = await LoadPageAsync(pageIndex);
            // A null page clears the loading flag and returns without storing the page or raising
            // Add events.
            if (page == null)
            {
                this.IsLoading = false;
                return;
            }

            // add page
            this.PopulatePage(pageIndex, page);

            // reset "IsLoading" flag
            this.IsLoading = false;

            // fire event
            FirePageAdded(pageIndex, page.Count, page);
        }

        private Task<IList<T>> LoadPageAsync(int pageIndex)
        {
            return FetchPageAsync(pageIndex);
        }

        #endregion private methods
    }
}
