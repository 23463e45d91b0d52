/*
 * Checks the core layer's shared storage, one static store per element type that the tests reset
 * with StorageFactory.Cleanup, and the use case's termination path down through its services to
 * their DLL wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnevel.IJ.Common.Core.ModelBase;
using Selnevel.IJ.Common.Core.Storage;
using Xunit;

namespace Selnevel.IJ.Common.Tests
{
    public class CoreTests
    {
        private sealed class Entry
        {
            public int Key { get; set; }
            public string Name { get; set; }
        }

        private sealed class CountingWrapper : DllWrapperBase
        {
            public int Terminated { get; private set; }

            public override void Terminate() => Terminated++;
        }

        private sealed class CountingService : ServiceBase
        {
            public CountingService(IEnumerable<object> dllWrapperList) : base(dllWrapperList) { }

            public int Terminated { get; private set; }

            public override void Terminate()
            {
                Terminated++;
                base.Terminate();
            }
        }

        private sealed class OtherService : ServiceBase
        {
            public OtherService() : base(new object[0]) { }
        }

        private sealed class ChainUseCase : UseCaseBase
        {
            public ChainUseCase(IEnumerable<object> serviceList) : base(serviceList) { }
        }

        [Fact]
        public void SharedStorageIsOneStorePerTypeAndUpdatesTheFirstMatch()
        {
            // Storage is static and shared across tests, so each test starts from Cleanup.
            StorageFactory.Cleanup();
            var store = StorageFactory.GetSharedInstance<Entry>();
            var view = StorageFactory.GetSharedInstanceAsReadOnly<Entry>();
            var actions = new List<string>();
            view.CollectionChanged += (sender, e) => actions.Add(e.Action.ToString());

            // Both calls reach the same store, and two entries with Key 1 are allowed side by
            // side.
            StorageFactory.GetSharedInstance<Entry>().Add(new Entry { Key = 1, Name = "a" });
            store.Add(new Entry { Key = 1, Name = "b" });

            // Only the first match is replaced, so the names read "c", "b"; a predicate that
            // matches nothing returns false.
            Assert.True(store.Update(e => e.Key == 1, new Entry { Key = 1, Name = "c" }));
            Assert.False(store.Update(e => e.Key == 2, new Entry { Key = 2 }));
            Assert.Equal(new[] { "c", "b" }, view.ListAllAsReadOnly().Select(e => e.Name));
            // The read-only view raises CollectionChanged for changes made through the store.
            Assert.Equal(new[] { "Add", "Add", "Replace" }, actions);

            store.RemoveAll();
            Assert.Equal(0, view.Count());
        }

        [Fact]
        public void StorageRefusesNullAndCleanupGivesAFreshStore()
        {
            StorageFactory.Cleanup();
            var store = StorageFactory.GetSharedInstance<Entry>();
            Assert.Throws<ArgumentNullException>(() => store.Add(null));
            // A null replacement throws even when the predicate would match.
            Assert.Throws<ArgumentNullException>(() => store.Update(e => true, null));
            store.Add(new Entry());

            StorageFactory.Cleanup();

            var fresh = StorageFactory.GetSharedInstance<Entry>();
            // Cleanup drops the old store, so the next request gets a new, empty one.
            Assert.NotSame(store, fresh);
            Assert.Equal(0, fresh.Count());
        }

        [Fact]
        public void UseCaseTerminatesEachServiceAndWrapperOnce()
        {
            var wrappers = new[] { new CountingWrapper(), new CountingWrapper() };
            // The string is mixed in to show that non-wrapper entries are passed over during
            // termination.
            var service = new CountingService(wrappers.Cast<object>().Append("not a wrapper").ToList());
            var other = new OtherService();
            var useCase = new ChainUseCase(new object[] { service, other });

            useCase.Terminate();
            // The repeated call must not reach the service again: its count stays at 1.
            useCase.Terminate();
            Assert.Equal(1, service.Terminated);

            // Even after this further direct call, each wrapper has been terminated exactly once.
            service.Terminate();
            Assert.All(wrappers, w => Assert.Equal(1, w.Terminated));
            // A base type matches by assignability, and the first listed service wins over
            // OtherService.
            Assert.Same(service, useCase.ExtractService(typeof(ServiceBase)));
            Assert.Same(other, useCase.ExtractService(typeof(OtherService)));
            // No listed service is a wrapper type, so the lookup returns null.
            Assert.Null(useCase.ExtractService(typeof(DllWrapperBase)));
        }
    }
}
