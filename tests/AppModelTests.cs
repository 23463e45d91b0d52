/*
 * Checks the app model layer: the app use case factory shares one chain per type and terminates it
 * once, refuses types missing from any table, ALM tag lookups read only their own entries, and
 * close processes run in registration order while settings fall back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnevel.IJ.Common.AppModel.Base;
using Selnevel.IJ.Common.AppModel.Properties;
using Selnevel.IJ.Common.Utility;
using Xunit;

namespace Selnevel.IJ.Common.Tests
{
    public class AppModelTests
    {
        /// <summary>
        /// The only names an AlmTag accepts; any other name makes the base constructor throw
        /// ArgumentException.
        /// </summary>
        private static readonly IReadOnlyList<string> AlmTagNames = new[] { "AlmTag", "EmptyAlmTag" };

        private sealed class AlmTag : AlmUsageInfoBase
        {
            /// <summary>
            /// An identity function, so UpdateByFunc("alm") stores "alm" itself.
            /// </summary>
            public AlmTag(string tagName) : base(tagName, arg => arg, AlmTagNames) { }
        }

        /// <summary>
        /// Exposes the base's protected lookups so the test can call them by tag name.
        /// </summary>
        private sealed class AppTags : AlmTagsBase
        {
            public static object Alm(string tag) => ExtractAlmUsageInfoValue(tag);

            public static string AlmStr(string tag, string initial) => ExtractAlmUsageInfoValueStr(tag, initial);

            public static object Plain(string tag) => ExtractUsageInfoValue(tag);

            public static string PlainStr(string tag, string initial) => ExtractUsageInfoValueStr(tag, initial);
        }

        private sealed class Settings : ICommonAppModelSettings
        {
            public string ExeLangID { get; set; }
        }

        [Fact]
        public void FactoryBuildsOneSharedChainPerAppUseCaseAndCleanupTerminatesIt()
        {
            var factory = new WizardAppUseCaseFactory();
            var list = factory.CreateAppUseCaseList(new[] { typeof(AccountAppUseCase), typeof(AccountAppUseCase) }).ToList();

            var account = Assert.IsType<AccountAppUseCase>(list[0]);
            // Asking for the same type twice yields the very same instance, not a second chain.
            Assert.Same(account, list[1]);
            Assert.Equal(new object[] { "account.dll", 3 }, account.Inner.Service.Wrapper.Args);
            // A null type list yields an empty result rather than throwing.
            Assert.Empty(factory.CreateAppUseCaseList(null));

            factory.Cleanup();
            // The second Cleanup must not terminate again, which the count of 1 confirms.
            factory.Cleanup();

            Assert.Equal(1, account.Inner.Service.Wrapper.Terminated);
            // After Cleanup the factory builds a new chain instead of returning the terminated
            // one.
            Assert.NotSame(account, factory.CreateAppUseCaseList(new[] { typeof(AccountAppUseCase) }).Single());
        }

        [Fact]
        public void FactoryRefusesTypesNotRegisteredAtEveryLevel()
        {
            var factory = new WizardAppUseCaseFactory();
            // string is not an app use case at all, and UnregisteredAppUseCase is missing from the
            // first table.
            Assert.Throws<ArgumentOutOfRangeException>(() => factory.CreateAppUseCaseList(new[] { typeof(string) }));
            Assert.Throws<ArgumentOutOfRangeException>(() => factory.CreateAppUseCaseList(new[] { typeof(UnregisteredAppUseCase) }));

            // Registered at the top level, but UnregisteredUseCase has no row in the service
            // table, so creation still fails.
            var missingUseCase = new WizardAppUseCaseFactory(new Dictionary<Type, Type> { { typeof(UnregisteredAppUseCase), typeof(UnregisteredUseCase) } });
            Assert.Throws<ArgumentOutOfRangeException>(() => missingUseCase.CreateAppUseCaseList(new[] { typeof(UnregisteredAppUseCase) }));
        }

        [Fact]
        public void AlmTagsRefuseUnknownNamesAndExtractOnlyFromTheirEntries()
        {
            // The collected values are static and shared, so they are cleared to keep other tests'
            // entries out.
            UsageInfoCollector.CollectedValues.Clear();
            Assert.Throws<ArgumentException>(() => new AlmTag("Unknown"));
            new AlmTag("AlmTag").UpdateByFunc("alm");
            new AlmTag("EmptyAlmTag").UpdateByValue(string.Empty);
            new UsageInfo(tagName: "Plain", value: "plain").UpdateByValue("plain");

            Assert.Equal("alm", AppTags.Alm("AlmTag"));
            // "Plain" is not an ALM entry, so the ALM lookup gives null and the string form gives
            // the initial value.
            Assert.Null(AppTags.Alm("Plain"));
            Assert.Equal("NONE", AppTags.AlmStr("Plain", "NONE"));
            // An empty stored value also falls back to the initial value.
            Assert.Equal("NONE", AppTags.AlmStr("EmptyAlmTag", "NONE"));
            Assert.Equal("plain", AppTags.Plain("Plain"));
            // The plain lookups do read ALM entries, so only the ALM lookups are restricted.
            Assert.Equal("alm", AppTags.PlainStr("AlmTag", "NONE"));
            Assert.Equal("NONE", AppTags.PlainStr("EmptyAlmTag", "NONE"));
            // A null initial value throws even though "AlmTag" holds a value.
            Assert.Throws<ArgumentNullException>(() => AppTags.AlmStr("AlmTag", null));
        }

        [Fact]
        public void CloseProcessesRunInOrderAndSettingsHaveTheirDefaults()
        {
            var order = new List<int>();
            AppCloseProcessor.RegistProcess(() => order.Add(1));
            // A null registration is skipped, and 1 and 2 still run in registration order.
            AppCloseProcessor.RegistProcess(null);
            AppCloseProcessor.RegistProcess(() => order.Add(2));
            AppCloseProcessor.Execute();
            Assert.Equal(new[] { 1, 2 }, order);

            // With Settings null the language ID falls back to "1033".
            Assert.Equal("1033", CommonAppModelSettings.ExeLangID);
            CommonAppModelSettings.Settings = new Settings { ExeLangID = "1041" };
            Assert.Equal("JP", CommonAppModelDictionaries.ISOAndLCIDCorrespondenceDictionary[CommonAppModelSettings.ExeLangID]);
            // Reset so that the static settings do not leak into other tests.
            CommonAppModelSettings.Settings = null;
        }
    }
}
