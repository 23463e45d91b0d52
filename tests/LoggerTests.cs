/*
 * Checks LogHandler's Shift_JIS CSV trace lines, its console-only fallback, method logs from
 * auto-log proxies and its retry after an IOException, plus PacketLogger's capture start and stop.
 * Each test instance gets its own folder, removed in Dispose; the capture tests run tshark and
 * find live capture processes through /proc, which ties them to Linux.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Selnevel.IJ.Common.Logger;
using Selnevel.IJ.Common.Utility;
using Xunit;

namespace Selnevel.IJ.Common.Tests
{
    public class LoggerTests : IDisposable
    {
        private static readonly Encoding ShiftJis = Encoding.GetEncoding("Shift_JIS");

        /// <summary>
        /// A fresh folder per test instance, deleted with its contents in Dispose.
        /// </summary>
        private readonly string folder = Wait.NewFolder();

        public void Dispose() => Directory.Delete(folder, true);

        private string NewLogFile()
        {
            var path = Path.Combine(folder, "trace.log");
            // LogHandler appends only to an existing file, so an empty one is created first.
            File.WriteAllText(path, string.Empty);
            return path;
        }

        private string[] ReadLog(string path) => File.ReadAllLines(path, ShiftJis);

        [Fact]
        public void TraceLogAppendsAShiftJisCsvLineToTheExistingFile()
        {
            var path = NewLogFile();
            // Fields 4 to 6 come from the source path and caller:
            // /src/Selnevel.IJ.Common.Utility/Sub/Foo.xaml.cs yields "Selnevel.IJ.Common.Utility"
            // and "Foo", with every extension dropped.
            new LogHandler(path).TraceLog("日本語のメッセージ", "Caller", "/src/Selnevel.IJ.Common.Utility/Sub/Foo.xaml.cs");

            var fields = ReadLog(path).Single().Split(',');
            // Eleven comma-separated fields, with the quoted message last at index 10.
            Assert.Equal(11, fields.Length);
            Assert.Equal(new[] { "Selnevel.IJ.Common.Utility", "Foo", "Caller" }, fields.Skip(4).Take(3));
            Assert.Equal("\"日本語のメッセージ\"", fields[10]);
        }

        [Fact]
        public void WithoutAFileTheLogGoesOnlyToTheConsole()
        {
            var path = Path.Combine(folder, "missing.log");
            var console = Console.Out;
            var captured = new StringWriter();
            // Console output is captured, and restored in finally even if TraceLog throws.
            Console.SetOut(captured);
            try
            {
                new LogHandler(path).TraceLog("console only");
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("\"console only\"", captured.ToString());
            // A missing log file is not created.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void MethodLogsFromRemotingMessagesCarryArgumentsReturnValueAndException()
        {
            var path = NewLogFile();
            // The proxy factory is what lets CreateAutoLogger wrap the Calculator so that its
            // calls are logged.
            LoggerFactory.Initialize(new LogHandler(path), new AutoLogProxyFactory());
            var calculator = LoggerFactory.CreateAutoLogger(new Calculator());

            Assert.Equal(5, calculator.Add(2, 3));
            Assert.Throws<InvalidOperationException>(() => calculator.Fail("went \"wrong\""));
            // Reset so that later tests do not log into this folder, which Dispose deletes.
            LoggerFactory.Initialize(null, null);

            var lines = ReadLog(path).Select(l => l.Split(',')).ToArray();
            // Each call writes a start line and an end line: two calls, four lines.
            Assert.Equal(4, lines.Length);
            Assert.All(lines, l => Assert.Equal("Calculator", l[5]));
            // Arguments appear as "<2><3>" on the start line, whose field 9 is empty; the end line
            // carries the return value "5" there.
            Assert.Equal(new[] { "Add", "\"<2><3>\"", "\"\"" }, new[] { lines[0][6], lines[0][7], lines[0][9] });
            Assert.Equal(new[] { "Add", "\"5\"" }, new[] { lines[1][6], lines[1][9] });
            // Double quotes inside values become underscores, so "went \"wrong\"" logs as <went
            // _wrong_> and the CSV quoting stays intact.
            Assert.Equal("\"<went _wrong_>\"", lines[2][7]);
            Assert.Equal("\"went _wrong_\"", lines[3][9]);
            // A null argument to the method start log throws instead of writing a line.
            Assert.Throws<ArgumentNullException>(() => new LogHandler(path).TraceMethodStartLog(null));
        }

        [Fact]
        public void ALineThatMeetsAnIOExceptionIsWrittenBeforeTheNextOne()
        {
            var path = NewLogFile();
            var handler = new LogHandler(path);
            // FileShare.None makes the handler's write fail with an IOException while this stream
            // stays open.
            using (var locked = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                handler.TraceLog("first");
                // Nothing reached the file during the lock.
                Assert.Equal(0, locked.Length);
            }

            // The next write puts the held "first" line out before "second".
            handler.TraceLog("second");

            var messages = ReadLog(path).Select(l => l.Split(',').Last()).ToArray();
            Assert.Equal(new[] { "\"first\"", "\"second\"" }, messages);
        }

        [Fact]
        public void CaptureStartDeletesOldCapturesAndCapturesOnTheNamedAdapterUntilStopped()
        {
            var oldCapture = Path.Combine(folder, "old.pcap");
            File.WriteAllText(oldCapture, string.Empty);
            // Arguments are the capture executable, the adapter name, extra options and the output
            // folder.
            var packetLogger = new PacketLogger("/usr/bin/tshark", "Loopback", "-q", folder);

            packetLogger.CaptureStart();
            // CaptureStart deletes existing .pcap files in the folder before capturing.
            Assert.False(File.Exists(oldCapture));
            // The capture file is named after the adapter, as Loopback_*.pcap.
            Assert.True(Wait.Until(() => Directory.GetFiles(folder, "Loopback_*.pcap").Length == 1));
            packetLogger.CaptureStop();

            // The capture ends once the stopped capture process meets its next packet.
            using (var udp = new UdpClient())
            {
                // One datagram on loopback gives the stopped capture a packet to meet so that it
                // exits.
                udp.Send(new byte[8], 8, "127.0.0.1", 9);
            }

            // Polls /proc until no process names the folder any more.
            Assert.True(Wait.Until(() => !CaptureProcessesOn(folder)));
        }

        [Fact]
        public void CaptureStartDoesNothingWithoutTheAdapterOrTheExe()
        {
            var oldCapture = Path.Combine(folder, "old.pcap");
            File.WriteAllText(oldCapture, string.Empty);

            // An unknown adapter and a missing executable each stop CaptureStart before it deletes
            // or starts anything.
            new PacketLogger("/usr/bin/tshark", "no-such-adapter", "-q", folder).CaptureStart();
            new PacketLogger(Path.Combine(folder, "tshark"), "Loopback", "-q", folder).CaptureStart();

            // The old capture survives, so neither refused start cleared the folder.
            Assert.Equal(new[] { oldCapture }, Directory.GetFiles(folder));
            Assert.False(CaptureProcessesOn(folder));
        }

        /// <summary>Whether a live process names the folder on its command line.</summary>
        private static bool CaptureProcessesOn(string path)
        {
            // Entries in /proc without a readable cmdline, such as non-process folders or
            // processes that exit mid-scan, raise IOException and count as false, as do ones
            // denied with UnauthorizedAccessException.
            return Directory.GetDirectories("/proc").Any(p =>
            {
                try
                {
                    return File.ReadAllText(Path.Combine(p, "cmdline")).Contains(path);
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            });
        }
    }
}
