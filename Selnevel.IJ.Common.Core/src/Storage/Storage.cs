namespace Selnevel.IJ.Common.Core.Storage
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// Class representing a generic storage.
    /// </summary>
    internal class Storage<T> : IReadOnlyStorage<T>, IStorage<T> where T : class
    {
        /// <summary>
        /// Holder for storage data.
        /// </summary>
        private readonly ObservableCollection<T> storage = new ObservableCollection<T>();

        /// <summary>
        /// To avoid multiple data addition.
        /// </summary>
        private readonly object syncObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Storage{T}"/> class.
        /// </summary>
        public Storage()
        {
            // Re-raises inner change events with this store as sender, so subscribers never reach
            // the inner collection.
            this.storage.CollectionChanged += this.OnCollectionChanged;
        }

        /// <summary>
        /// Fires when collection changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Stores the user data object.
        /// </summary>
        /// <param name="item">The data to store.</param>
        public void Add(T item)
        {
            if (item == null)
            {
                // Nulls are rejected so that Update can treat a null match result as "not found".
                throw new ArgumentNullException(nameof(item));
            }

            // The lock covers Add and Update only; Count, ListAllAsReadOnly and RemoveAll run
            // without it.
            lock (this.syncObject)
            {
                this.storage.Add(item);
            }
        }
        
        /// <summary>
        /// Updates an item in the storage by an item with the same key.
        /// </summary>
        /// <param name="match">Condition that needs to perform the update.</param>
        /// <param name="updateItem">The item that would like to update.</param>
        /// <returns>A value indicating whether this operation success.</returns>
        public bool Update(Func<T, bool> match, T updateItem)
        {
            if (updateItem == null)
            {
                throw new ArgumentNullException(nameof(updateItem));
            }

            lock (this.syncObject)
            {
                // Only the first item satisfying match is replaced; later matches stay as they
                // are.
                var item = this.storage.FirstOrDefault(match);
                if (item == null)
                {
                    return false;
                }

                // IndexOf uses equality, so with equal duplicates the first equal item's slot is
                // replaced, which is the same item FirstOrDefault found.
                var index = this.storage.IndexOf(item);
                // The indexer raises a Replace change event, not Remove then Add.
                this.storage[index] = updateItem;
                return true;
            }
        }

        /// <summary>
        /// Gets the number of items in the storage.
        /// </summary>
        /// <returns>The number of items.</returns>
        public int Count()
        {
            return this.storage.Count;
        }

        /// <summary>
        /// Lists all items in the storage.
        /// </summary>
        /// <returns>All items in the storage.</returns>
        public ReadOnlyCollection<T> ListAllAsReadOnly()
        {
            // The wrapper is a live view, not a snapshot: later changes show through it, and
            // enumerating it while another thread changes the store can throw.
            return new ReadOnlyCollection<T>(this.storage);
        }

        /// <summary>
        /// Removes all items in the storage.
        /// </summary>
        public void RemoveAll()
        {
            this.storage.Clear();
        }

        /// <summary>
        /// Notifies the action of the changed item.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers run on whatever thread changed the store.
            this.CollectionChanged?.Invoke(this, e);
        }
    }
}
