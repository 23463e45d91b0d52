namespace Selnevel.IJ.Common.Core.Storage
{
    using System.Collections.Generic;

    /// <summary>
    /// Class representing StorageFactory.
    /// </summary>
    public static class StorageFactory
    {
        /// <summary>
        /// Gets the shared instance (Singleton) of the storage.
        /// </summary>
        /// <returns>Shared instance of the storage.</returns>  
        public static IReadOnlyStorage<T> GetSharedInstanceAsReadOnly<T>() where T : class
        {
            // The read-only view is the same shared instance as GetSharedInstance returns, so
            // writers and readers always see one store per T.
            return GetSharedInstance<T>();
        }

        /// <summary>
        /// Gets the shared instance (Singleton) of the storage.
        /// </summary>
        /// <returns>Shared instance of the storage.</returns>  
        public static IStorage<T> GetSharedInstance<T>() where T : class
        {
            // Find instance
            var storage = StorageInstances?.Find(x => x is Storage<T>);

            // Create new instance if not existed
            if (storage == null)
            {
                // Only one store exists per exact T; the check and add are not locked, so two
                // threads asking at once can each create a store.
                storage = new Storage<T>();
                StorageInstances.Add(storage);
            }

            // The list holds object, so the cast recovers the typed interface; the Find predicate
            // guarantees it matches.
            return storage as IStorage<T>;
        }

        /// <summary>
        /// Cleanup the shared instances.
        /// </summary>
        public static void Cleanup()
        {
            // Existing holders keep their old stores; the next request for a type creates a fresh,
            // empty one.
            StorageInstances.Clear();
        }

        /// <summary>
        /// Gets the storage instances.
        /// </summary>
        /// <value>The storage instances.</value>
        private static List<object> StorageInstances { get; } = new List<object>();
    }
}
