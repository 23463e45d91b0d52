using Selnevel.IJ.Common.Core.Storage;
using Xunit;

namespace Selnevel.IJ.Common.Tests
{
    public class StorageTests
    {
        [Fact]
        public void SharedStoreIsOnePerType()
        {
            StorageFactory.Cleanup();
            StorageFactory.GetSharedInstance<string>().Add("a");
            Assert.Equal(1, StorageFactory.GetSharedInstanceAsReadOnly<string>().Count());
        }
    }
}
