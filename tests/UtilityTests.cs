/*
 * Checks the utility layer through its public statics: usage-value collection and reset, and the
 * forwarding of Alm, GaEvent, packet-capture and app-analyze calls to injected handlers. It also
 * covers logger and auto-log proxy setup, plus the string, UTF-8, JSON, module-loading and
 * property helpers. Small private handlers record what reaches them, so each test can compare call
 * order and counts. xUnit builds a new instance for every test while these statics persist, so the
 * constructor resets the logger, the collected values and the settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Threading;
using Selnevel.IJ.Common.Logger;
using Selnevel.IJ.Common.Utility;
using Selnevel.IJ.Common.Utility.ICrossModel;
using Selnevel.IJ.Common.Utility.Properties;
using Xunit;

namespace Selnevel.IJ.Common.Tests
{
    public class UtilityTests
    {
        private readonly RecordingLogger logger = new RecordingLogger();

        public UtilityTests()
        {
            LoggerFactory.Initialize(logger, null);
            UsageInfoCollector.CollectedValues.Clear();
            // A null Settings is the starting state the AddStringLRM test relies on, in which
            // marks are added.
            UtilitySettings.Settings = null;
        }

        private sealed class AlmHandler : IAlmHandler
        {
            public List<string> Calls { get; } = new List<string>();

            public void CollectAndSendAlm() => Calls.Add("send");

            public void SetDllPath(string dllPath) => Calls.Add("path " + dllPath);

            public void SetIsAgreeSendALM(bool isAgreeSendALM) => Calls.Add("agree " + isAgreeSendALM);
        }

        private sealed class AppAnalyzeHandler : IAppAnalyzeHandler
        {
            /// <summary>
            /// Starts set, so events pass straight through unless a test resets it to hold every
            /// send at Wait.
            /// </summary>
            public ManualResetEventSlim Gate { get; } = new ManualResetEventSlim(true);

            public List<string> Events { get; } = new List<string>();

            public bool Agreement { get; private set; }

            public string GetUserLocaleCountryCode() => "JP";

            public void SetAppAnalyzeAgreement(bool isAgree) => Agreement = isAgree;

            public void CollectAndSendEvent(string eventName)
                => CollectAndSendEvent(eventName, new Dictionary<string, object>());

            public void CollectAndSendEvent(string eventName, Dictionary<string, object> eventParamDictionary)
            {
                Gate.Wait();
                // An event named throw fails before it is recorded, which drives the error-logging
                // path.
                if (eventName == "throw")
                {
                    throw new InvalidOperationException("boom");
                }

                // Sends run off the test thread, so the list is locked; each entry is the name
                // plus the parameter count, e.g. with and one parameter give with1.
                lock (Events) { Events.Add(eventName + eventParamDictionary.Count); }
            }

            public bool IsActive() => false;
        }

        private sealed class PacketLoggerSpy : IPacketLogger
        {
            public int Started;
            /// <summary>
            /// -1 marks that CaptureStop has not run yet.
            /// </summary>
            public int StartsSeenByStop = -1;

            public void CaptureStart()
            {
                // The delay keeps Started at 0 for a while, so a CaptureStop that ran before the
                // start finished would record 0 instead of the 1 the test expects.
                Thread.Sleep(50);
                Interlocked.Increment(ref Started);
            }

            public void CaptureStop() => StartsSeenByStop = Started;
        }

        private sealed class LangSettings : IUtilitySettings
        {
            public string ExeLangID { get; set; }
        }

        [DataContract]
        public sealed class JsonData
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public List<int> Values { get; set; }
        }

        private sealed class NullProxyFactory : IAutoLogProxyFactory
        {
            public T CreateAutoLogProxy<T>(T originalInstance, ILogHandler logger) where T : class => null;
        }

        private sealed class Bindable
        {
            private string name;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Returns whether the value changed; the test expects PropertyChanged with Name to be
            /// raised only on a change.
            /// </summary>
            public bool SetName(string value) => BindingHelper.SetProperty(ref name, value, PropertyChanged, this, "Name");
        }

        [Fact]
        public void UsageInfoKeepsOneValuePerTagAndResetsListedTagsOnSetupStart()
        {
            // First is set to 1, then another UsageInfo with the same tag updates it to 2. The
            // collector keeps one entry per tag at its first position, so the list reads First:2,
            // Second:b, Once:11.
            new UsageInfo("First", 1).UpdateByValue(1);
            new UsageInfo(tagName: "Second", value: "b").UpdateByValue("b");
            new UsageInfo(tagName: "First", value: null).UpdateByValue(2);
            var calls = 0;
            // The function adds the call count to its argument: the first call gives 1 + 10 = 11,
            // and the second update is skipped, so calls stays 1.
            var once = new UsageInfo("Once", null, arg => ++calls + (int)arg);
            once.UpdateByFuncOnlyFirstTime(10);
            once.UpdateByFuncOnlyFirstTime(20);

            Assert.Equal(new[] { "First:2", "Second:b", "Once:11" }, UsageInfoCollector.CollectedValues.Select(u => u.ToString()));
            Assert.Equal(1, calls);
            Assert.Equal(2, UsageInfoCollector.ExtractUsageInfoValue("First"));
            // An unknown tag gives null rather than throwing.
            Assert.Null(UsageInfoCollector.ExtractUsageInfoValue("Missing"));

            // Only tags on the reset list lose their value when setup starts, so First falls back
            // to the given default while Second keeps b.
            CrossModelHandler.InitializeAlmResetList(new[] { "First" });
            CrossModelHandler.ResetAlmOnSetupStart();

            Assert.Equal("initial", UsageInfoCollector.ExtractUsageInfoValueStr("First", "initial"));
            Assert.Equal("b", UsageInfoCollector.ExtractUsageInfoValueStr("Second", "initial"));
        }

        [Fact]
        public void UsageInfoUpdateByFuncKeepsTheValueWhenTheFunctionGivesNull()
        {
            var info = new UsageInfo("Kept", "old", arg => arg);
            // The function returns its null argument, and a null result leaves the stored old
            // value in place.
            info.UpdateByFunc(null);
            Assert.Equal("old", UsageInfoCollector.ExtractUsageInfoValue("Kept"));
            // An empty tag name is refused.
            Assert.Throws<ArgumentException>(() => new UsageInfo(tagName: string.Empty, value: null));
        }

        [Fact]
        public void CrossModelHandlerHandsAlmCallsToTheAlmHandler()
        {
            var alm = new AlmHandler();
            // A null handler is refused, while the second argument may be null.
            Assert.Throws<ArgumentNullException>(() => CrossModelHandler.InitializeAlm(null, null));
            CrossModelHandler.InitializeAlm(alm, null);

            CrossModelHandler.SetAlmLibPath("lib.dll");
            CrossModelHandler.SetIsAgreeSendALM(true);
            CrossModelHandler.CollectAndSendAlm();

            // Each call reaches the handler once and in the order it was made.
            Assert.Equal(new[] { "path lib.dll", "agree True", "send" }, alm.Calls);
        }

        [Fact]
        public void GaEventsAreSentInTheBackgroundAndCountedUntilTheyEnd()
        {
            var handler = new AppAnalyzeHandler();
            CrossModelHandler.InitializeAppAnalyzeHandler(handler);
            // Closing the gate holds both sends inside the handler, so they must still count as
            // remaining.
            handler.Gate.Reset();

            CrossModelHandler.CollectAndSendGaEvent("plain");
            CrossModelHandler.CollectAndSendGaEvent("with", new Dictionary<string, object> { { "key", 1 } });
            Assert.True(CrossModelHandler.IsAppAnalyzeSendRemains());

            handler.Gate.Set();
            // Once released, the remaining count drops to none. The events run concurrently and
            // their order is not fixed, so the list is sorted before comparing.
            Assert.True(Wait.Until(() => !CrossModelHandler.IsAppAnalyzeSendRemains()));
            Assert.Equal(new[] { "plain0", "with1" }, handler.Events.OrderBy(e => e));
            CrossModelHandler.SetAppAnalyzeAgreement(true);
            Assert.True(handler.Agreement);
            Assert.Equal("JP", CrossModelHandler.GetUserLocaleCountryCode());
        }

        [Fact]
        public void GaEventWithoutANameIsNotSentAndAHandlerErrorIsLogged()
        {
            var handler = new AppAnalyzeHandler();
            CrossModelHandler.InitializeAppAnalyzeHandler(handler);

            // An empty name is logged at once and never sent. The handler's thrown error is logged
            // from the background, hence the later wait for that message.
            CrossModelHandler.CollectAndSendGaEvent(string.Empty);
            CrossModelHandler.CollectAndSendGaEvent("throw");

            Assert.True(Wait.Until(() => !CrossModelHandler.IsAppAnalyzeSendRemains()));
            Assert.Empty(handler.Events);
            Assert.Contains("CollectAndSendGaEvent eventNameparam is null or empty", logger.Messages);
            Assert.True(Wait.Until(() => logger.Messages.Contains("CollectAndSendGaEvent ErrorMessage: 'boom'")));
        }

        [Fact]
        public void PacketCaptureCallsReachThePacketLogger()
        {
            var packetLogger = new PacketLoggerSpy();
            CrossModelHandler.InitializePacketLogger(packetLogger);

            CrossModelHandler.StartPacketCapture();
            CrossModelHandler.StopPacketCapture();

            // 1 means the start had finished before the stop read the count.
            Assert.Equal(1, packetLogger.StartsSeenByStop);
            // Clears the static packet logger so the spy does not reach later tests.
            CrossModelHandler.InitializePacketLogger(null);
        }

        [Fact]
        public void CreateAutoLoggerGivesTheFactorysProxyElseTheOriginal()
        {
            var original = new Calculator();
            LoggerFactory.Initialize(logger, new AutoLogProxyFactory());
            var proxy = LoggerFactory.CreateAutoLogger(original);
            // With a proxying factory the result is a transparent proxy that still computes
            // through the Calculator: 1 + 2 gives 3.
            Assert.True(RemotingServices.IsTransparentProxy(proxy));
            Assert.Equal(3, proxy.Add(1, 2));
            Assert.Same(logger, LoggerFactory.GetLogger());

            // A factory that returns null, or no factory at all, leaves the original instance in
            // use.
            LoggerFactory.Initialize(logger, new NullProxyFactory());
            Assert.Same(original, LoggerFactory.CreateAutoLogger(original));
            LoggerFactory.Initialize(logger, null);
            Assert.Same(original, LoggerFactory.CreateAutoLogger(original));
        }

        [Fact]
        public void AddStringLrmMarksTextExceptForRightToLeftLanguages()
        {
            // With no settings the text is wrapped in a U+200E mark on each side; with ExeLangID
            // 1025 it is returned unchanged.
            Assert.Equal("\u200Eabc\u200E", GeneralPurposeOperator.AddStringLRM("abc"));
            UtilitySettings.Settings = new LangSettings { ExeLangID = "1025" };
            Assert.Equal("abc", GeneralPurposeOperator.AddStringLRM("abc"));
        }

        [Fact]
        public void Utf8ConversionsDropThePaddingAndRefuseTooLongText()
        {
            // 日本 takes 3 UTF-8 bytes per character, 6 in all, padded to the requested length of 8,
            // and the reverse conversion drops the 2 padding bytes.
            var bytes = GeneralPurposeOperator.ConvertStringToByteUtf8("日本", 8);
            Assert.Equal(8, bytes.Length);
            Assert.Equal("日本", GeneralPurposeOperator.ConvertByteToStringUtf8(bytes));
            // A length of 4 cannot hold the 6 bytes, so null comes back instead of cut text.
            Assert.Null(GeneralPurposeOperator.ConvertStringToByteUtf8("日本", 4));

            // The 16 bytes start initialized and only 6 are copied, so the pointer conversion must
            // stop at the text and ignore the remaining 10.
            var pointer = GeneralPurposeOperator.AllocHGlobalWithInitialize(16);
            try
            {
                Marshal.Copy(bytes, 0, pointer, 6);
                Assert.Equal("日本", GeneralPurposeOperator.ConvertPtrToStringUtf8(pointer, 16));
            }
            finally
            {
                // Memory from AllocHGlobal is not garbage collected, so it is freed even when an
                // assertion fails.
                Marshal.FreeHGlobal(pointer);
            }
        }

        [Fact]
        public void JoinStringUsesASeparatorPerDepthAndSkipsLeadingEmpties()
        {
            var nested = new object[] { null, "", "a", new List<object> { "b", 1 }, "c" };
            // The null and the empty string before the first value are skipped. The top level
            // joins with the first separator and the nested list with the second, giving a,b-1,c.
            Assert.Equal("a,b-1,c", GeneralPurposeOperator.JoinString(nested, new[] { ",", "-" }));
            // An empty separator array joins with nothing, and a null separator array gives null.
            Assert.Equal("ab", GeneralPurposeOperator.JoinString(new object[] { "a", "b" }, new string[0]));
            Assert.Null(GeneralPurposeOperator.JoinString(nested, null));
        }

        [Fact]
        public void JsonIsWrittenAndReadBackDirectlyOrThroughACopy()
        {
            var folder = Wait.NewFolder();
            // The sub folder does not exist yet, so the write must create it.
            var path = Path.Combine(folder, "sub", "data.json");
            var data = new JsonData { Name = "a/b", Values = new List<int> { 1, 2 } };

            Assert.True(GeneralPurposeOperator.WriteJson(path, data));
            // The slash is written as is, not escaped.
            Assert.Contains("\"a/b\"", File.ReadAllText(path));
            Assert.True(GeneralPurposeOperator.ReadJson(path, out JsonData read));
            Assert.Equal(new[] { 1, 2 }, read.Values);

            // Reads through a copy placed in the given folder, which leaves data.json there.
            Assert.True(GeneralPurposeOperator.ReadJsonWithCopy(path, folder, out JsonData copied));
            Assert.Equal("a/b", copied.Name);
            Assert.True(File.Exists(Path.Combine(folder, "data.json")));
            // Another open handle that shares reading does not stop ReadJson.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.True(GeneralPurposeOperator.ReadJson(path, out JsonData shared));
            }

            // A missing file gives false and a null result, and an empty path makes the write
            // fail.
            Assert.False(GeneralPurposeOperator.ReadJson(Path.Combine(folder, "missing.json"), out JsonData missing));
            Assert.Null(missing);
            Assert.False(GeneralPurposeOperator.WriteJson(string.Empty, data));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LoadModuleAndCreateInstanceCreatesTheFirstAssignableType()
        {
            // The assembly holding PacketLogger is loaded from its file, with the four objects
            // handed on for creating the instance; a path that does not exist gives null.
            var module = typeof(PacketLogger).Assembly.Location;
            var created = GeneralPurposeOperator.LoadModuleAndCreateInstance<IPacketLogger>(
                module, new object[] { "exe", "adapter", string.Empty, "folder" });

            Assert.IsType<PacketLogger>(created);
            Assert.Null(GeneralPurposeOperator.LoadModuleAndCreateInstance<IPacketLogger>(module + ".missing"));
        }

        [Fact]
        public void SetPropertyRaisesTheEventOnlyOnChangeAndSingletonKeepsOneInstance()
        {
            var bindable = new Bindable();
            var raised = new List<string>();
            bindable.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            Assert.True(bindable.SetName("a"));
            Assert.False(bindable.SetName("a"));
            Assert.Equal(new[] { "Name" }, raised);
            // Two Singleton wrappers for the same type hand back the same instance.
            Assert.Same(new Singleton<JsonData>().Instance, new Singleton<JsonData>().Instance);
        }
    }
}
