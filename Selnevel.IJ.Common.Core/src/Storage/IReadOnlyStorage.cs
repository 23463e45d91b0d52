namespace Selnevel.IJ.Common.Core.Storage
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    /// <summary>
    /// For the view/viewmodel/presenter to get read only data from storage.
    /// </summary>
    public interface IReadOnlyStorage<T> : INotifyCollectionChanged
    {
        /// <summary>
        /// Retrieves All the storage.
        /// </summary>
        /// <returns>Returns the storage as ReadOnlyCollection.</returns>
        ReadOnlyCollection<T> ListAllAsReadOnly();

        /// <summary>
        /// Retrieves the number of items in the storage.
        /// </summary>
        /// <returns>The number of items in the storage.</returns>
        int Count();
    }
}
