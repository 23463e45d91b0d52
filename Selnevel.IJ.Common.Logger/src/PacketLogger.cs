/*
 * Runs an external capture executable twice: first a listing run with -D, whose output is scanned
 * for the line naming the configured adapter. If that line starts with a numeric index, older
 * .pcap files in the log directory are deleted and a capture run starts with the default
 * arguments, that index and a timestamped .pcap output path. The single process field holds
 * whichever run was started last, and CaptureStop kills it if it is still running. CaptureStart
 * and CaptureStop report any exception through CrossModelHandler.TraceLog instead of throwing it.
 */
using Selnevel.IJ.Common.Utility;
using Selnevel.IJ.Common.Utility.ICrossModel;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Selnevel.IJ.Common.Logger
{
    /// <summary>
    /// パシャリ
    /// </summary>
    public class PacketLogger : IPacketLogger
    {
        private readonly string exePath;
        private readonly string adapterName;
        private readonly string logFileDirectoryPath;
        private readonly string defaultArgs;

        /// <summary>
        /// キャプチャプロセス
        /// </summary>
        private Process process;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="exePath">実行ファイルパス</param>
        /// <param name="adapterName">アダプター名</param>
        /// <param name="defaultArgs">デフォルトの引数</param>
        /// <param name="logFileDirectoryPath">ログディレクトリパス</param>
        public PacketLogger(string exePath, string adapterName, string defaultArgs, string logFileDirectoryPath)
        {
            this.exePath = exePath;
            this.adapterName = adapterName;
            this.logFileDirectoryPath = logFileDirectoryPath;
            this.defaultArgs = defaultArgs;
        }

        /// <summary>
        /// キャプチャ開始
        /// </summary>
        public void CaptureStart()
        {
            try
            {
                // 起動Exeファイルがない場合は何もしない
                if (!File.Exists(this.exePath))
                {
                    // A missing executable leaves the process field unchanged and nothing is
                    // started.
                    return;
                }

                // Standard output must be redirected, which requires UseShellExecute false, so the
                // adapter listing can be read line by line as UTF-8.
                ProcessStartInfo startInfo = new ProcessStartInfo(this.exePath)
                {
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                };

                int index;
                // The first process run uses "-D" only to list adapters. Its Process object is
                // disposed and replaced by the capture process, so CaptureStop can only kill the
                // capture.
                if (this.IsAdapterNameAvailable(startInfo, out index))
                {
                    //前回キャプチャ削除
                    this.DeleteCaptureFiles();

                    // The same startInfo is reused with new Arguments for the capture run.
                    this.TsharkCaptureStart(startInfo, index);
                }
            }
            catch (Exception e)
            {
                // A missing log directory makes Directory.GetFiles throw, so no capture starts and
                // only the error is traced.
                CrossModelHandler.TraceLog("CaptureStart Error:" + e.Message);
            }
        }

        /// <summary>
        /// キャプチャ終了
        /// </summary>
        public void CaptureStop()
        {
            try
            {
                // HasExited == false is false for a null process, so calling this before any start
                // does nothing.
                if (this.process?.HasExited == false)
                {
                    this.process.Kill();
                }
            }
            catch (Exception e)
            {
                CrossModelHandler.TraceLog("CaptureStop Error:" + e.Message);
            }
        }

        /// <summary>
        /// agentのキャプチャ対象NW I/Fの指定
        /// </summary>
        /// <param name="startInfo">プロセス開始情報</param>
        /// <param name="index">指標</param>
        /// <returns>アダプターが見つかり指標を取得できたか</returns>
        private bool IsAdapterNameAvailable(ProcessStartInfo startInfo, out int index)
        {
            startInfo.Arguments = "-D";

            // The listing run is not waited for; its output is read until a matching line or end
            // of stream.
            this.process = Process.Start(startInfo);
            string iface;
            do
            {
                iface = this.process?.StandardOutput.ReadLine();

                // End of output without a line containing the adapter name gives index -1 and
                // false.
                if (iface == null)
                {
                    index = -1;
                    return false;
                }
            }
            while (!iface.Contains(this.adapterName));


            // The index is the text before the first dot, e.g. the line "3. Device (LAN)" with
            // adapter LAN yields 3; without a leading number TryParse fails and index is 0.
            string desc = iface?.Split('.')?.FirstOrDefault();

            return int.TryParse(desc, out index);
        }


        /// <summary>
        /// シムキャプチャ開始
        /// </summary>
        /// <param name="startInfo">プロセス開始情報</param>
        /// <param name="index">指標</param>
        private void TsharkCaptureStart(ProcessStartInfo startInfo, int index)
        {
            startInfo.Arguments = this.CreateTsharkArgs(index);

            this.process?.Dispose();
            this.process = Process.Start(startInfo);
        }

        /// <summary>
        /// シムキャプチャ標準引数の作成
        /// </summary>
        /// <param name="index">指標</param>
        /// <returns>標準引数</returns>
        private string CreateTsharkArgs(int index)
        {
            // Quotes are stripped from the directory and adapter name so the -w path stays one
            // quoted argument; the file is named adapter name, _yyMMdd_HHmmss and .pcap.
            string id = string.Format("-i {0}", index);
            string outFileName =
                "-w \""
                + this.logFileDirectoryPath?.Replace("\"", string.Empty)
                + Path.DirectorySeparatorChar
                + this.adapterName?.Replace("\"", string.Empty)
                + DateTime.Now.ToString("_yyMMdd_HHmmss", CultureInfo.CurrentCulture)
                + ".pcap\"";

            return this.defaultArgs + " " + id + " " + outFileName;
        }

        /// <summary>
        /// キャプチャファイル削除
        /// </summary>
        private void DeleteCaptureFiles()
        {
            // Every .pcap file in the directory is removed, whichever adapter wrote it.
            string[] files = Directory.GetFiles(this.logFileDirectoryPath, "*.pcap");

            foreach (string file in files)
            {
                // A file that cannot be deleted is skipped so the rest are still removed.
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
