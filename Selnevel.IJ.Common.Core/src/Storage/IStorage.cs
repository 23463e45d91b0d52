namespace Selnevel.IJ.Common.Core.Storage
{
    using System;

    /// <summary>
    /// All the members needed by the generic Storage
    /// </summary>
    /// <typeparam name="T">Type of the data to store.</typeparam>
    public interface IStorage<T> : IReadOnlyStorage<T> where T : class
    {
        /// <summary>
        /// Stores the user data object.
        /// </summary>
        /// <param name="item">The data to store.</param>
        void Add(T item);

        /// <summary>
        /// Updates an item in the storage by an item with same key.
        /// </summary>
        /// <param name="match">Condition that needs to perform the update.</param>
        /// <param name="updateItem">The item that would like to update.</param>
        /// <returns>A value indicating whether this operation success.</returns>
        bool Update(Func<T, bool> match, T updateItem);

        /// <summary>
        /// Removes all items from the storage.
        /// </summary>
        void RemoveAll();
    }
}
