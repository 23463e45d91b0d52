/*
 * Every Singleton<T> object shares one T per closed generic type, created on the first Instance
 * read.
 */
using System;
using System.Collections.Concurrent;

namespace Selnevel.IJ.Common.Utility
{
    public class Singleton<T>
        where T : new()
    {
        private static readonly ConcurrentDictionary<Type, T> Instances =
            new ConcurrentDictionary<Type, T>();

        public T Instance
            => Singleton<T>.Instances.GetOrAdd(typeof(T), t => new T());
    }
}
