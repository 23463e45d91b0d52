using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selnevel.IJ.Common.Utility.ICrossModel;
using System.Runtime.CompilerServices;

namespace Selnevel.IJ.Common.Utility
{
    /// <summary>
    /// Provides ALM-related functions.
    /// </summary>
    public static class CrossModelHandler
    {
        /// <summary>
        /// アプリ側の解析イベントの未完了件数を保持する
        /// </summary>
        private static int appAnalyzeRemainsCount = 0;
        /// <summary>
        /// Guards appAnalyzeRemainsCount, which background analytics tasks change concurrently.
        /// </summary>
        private static readonly object SyncObject = new object();
        /// <summary>
        /// The background start of the packet capture, which StopPacketCapture waits for.
        /// </summary>
        private static Task packetCaptureStartTask = Task.CompletedTask;

        /// <summary>
        /// Gets a ALM processing object.
        /// </summary>
        public static IAlmHandler AlmHandler { get; private set; }

        /// <summary>
        /// Gets a App解析差分処理処理ハンドラ.
        /// </summary>
        public static IAppAnalyzeHandler AppAnalyzeHandler { get; private set; }

        /// <summary>
        /// Gets a パケットログ出力ツール
        /// </summary>
        public static IPacketLogger PacketLogger { get; private set; }

        /// <summary>
        /// Initializes ALM processing object.
        /// </summary>
        /// <param name="almHandler">An processing object for ALM.</param>
        /// <param name="resetOnSetupStartList">A list of properties to reset at the start of the setup.</param>
        public static void InitializeAlm(IAlmHandler almHandler, IReadOnlyList<string> resetOnSetupStartList)
        {
            // The handler is set first, so a null handler throws before the reset list is touched.
            InitializeAlmHandler(almHandler);
            InitializeAlmResetList(resetOnSetupStartList);
        }

        /// <summary>
        /// Initializes ALM processing object.
        /// </summary>
        /// <param name="almHandler">An processing object for ALM.</param>
        public static void InitializeAlmHandler(IAlmHandler almHandler)
        {
            AlmHandler = almHandler ?? throw new ArgumentNullException(nameof(almHandler));
        }

        /// <summary>
        /// Initializes a list of properties to reset at the start of the setup.
        /// </summary>
        /// <param name="resetOnSetupStartList">A list of properties to reset at the start of the setup.</param>
        public static void InitializeAlmResetList(IReadOnlyList<string> resetOnSetupStartList)
        {
            // Replaces the list outright; a null list makes ResetAlmOnSetupStart do nothing.
            UsageInfoCollector.ResetOnSetupStartList = resetOnSetupStartList;
        }

        /// <summary>
        /// Initializes App解析差分処理処理ハンドラ
        /// </summary>
        /// <param name="appAnalyzeHandler"></param>
        public static void InitializeAppAnalyzeHandler(IAppAnalyzeHandler appAnalyzeHandler)
        {
            AppAnalyzeHandler = appAnalyzeHandler ?? throw new ArgumentNullException(nameof(appAnalyzeHandler));
            // Resets the pending count when a handler is installed; tasks still running will
            // decrement from this new base.
            appAnalyzeRemainsCount = 0;
        }

        /// <summary>
        /// パケットログ出力ツールを初期化
        /// </summary>
        /// <param name="packetLogger"></param>
        public static void InitializePacketLogger(IPacketLogger packetLogger)
        {
            // Null is accepted here, unlike the other initializers, and turns capture start and
            // stop into no-ops.
            PacketLogger = packetLogger;
        }

        /// <summary>
        /// Collects and sends ALM.
        /// </summary>
        public static void CollectAndSendAlm()
        {
            AlmHandler?.CollectAndSendAlm();
        }

        /// <summary>
        /// Initializes property no longer used.
        /// </summary>
        public static void ResetAlmOnSetupStart()
        {
            UsageInfoCollector.ResetOnSetupStart();
        }

        /// <summary>
        /// ロケールから国名のコードを取得する
        /// </summary>
        /// <returns>ロケールから国名のコード</returns>
        public static string GetUserLocaleCountryCode()
        {
            return AppAnalyzeHandler?.GetUserLocaleCountryCode();
        }

        /// <summary>
        /// Application解析同意フラグ更新する
        /// </summary>
        /// <param name="isAgree"></param>
        public static void SetAppAnalyzeAgreement(bool isAgree)
        {
            AppAnalyzeHandler?.SetAppAnalyzeAgreement(isAgree);
        }

        /// <summary>
        /// イベント名を引数に情報収集、送信を行う
        /// </summary>
        /// <param name="eventName">イベント名</param>
        public static void CollectAndSendGaEvent(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                TraceLog("CollectAndSendGaEvent eventNameparam is null or empty");
                return;
            }

            // Fire-and-forget: the task is not awaited, so callers use IsAppAnalyzeSendRemains to
            // learn whether sends are still pending.
            // 未完了の解析イベント件数を増やす
            IncrementAppAnalyzeRemains();
            Task.Run(() =>
            {
                // Exceptions from the handler are logged and swallowed, because nothing observes
                // this task's result.
                try
                {
                    AppAnalyzeHandler?.CollectAndSendEvent(eventName);
                }
                catch (Exception ex)
                {
                    TraceLog($"CollectAndSendGaEvent ErrorMessage: '{ex.Message}'");
                }
                finally
                {
                    // 未完了の解析イベント件数を減らす
                    DecrementAppAnalyzeRemains();
                }
            });
        }

        /// <summary>
        /// イベント名とイベントパラメータを引数に情報収集、送信を行う
        /// </summary>
        /// <param name="eventName">イベント名</param>
        /// <param name="eventParamDictionary">イベントパラメータディクショナリ</param>
        public static void CollectAndSendGaEvent(string eventName, Dictionary<string, object> eventParamDictionary)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                TraceLog("CollectAndSendGaEvent eventNameparam is null or empty");
                return;
            }

            // Same fire-and-forget pattern as the single-argument overload; the dictionary is
            // captured by reference, not copied here.
            // 未完了の解析イベント件数を増やす
            IncrementAppAnalyzeRemains();
            Task.Run(() =>
            {
                try
                {
                    AppAnalyzeHandler?.CollectAndSendEvent(eventName, eventParamDictionary);
                }
                catch (Exception ex)
                {
                    TraceLog($"CollectAndSendGaEvent ErrorMessage: '{ex.Message}'");
                }
                finally
                {
                    // 未完了の解析イベント件数を減らす
                    DecrementAppAnalyzeRemains();
                }
            });
        }

        /// <summary>
        /// Gaeventの送信が完了しているか判断する
        /// </summary>
        /// <returns>送信が完了しているか判断する</returns>
        public static bool IsAppAnalyzeSendRemains()
        {
            // The read is taken without the lock. True while any queued send is unfinished or
            // while the handler reports itself active.
            if (appAnalyzeRemainsCount > 0)
            {
                return true;
            }

            if (AppAnalyzeHandler?.IsActive() ?? false)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Collects a ALM tag value.
        /// </summary>
        /// <param name="usageInfo">An ALM tag value object.</param>
        public static void CollectAlmTagValue(UsageInfo usageInfo)
        {
            UsageInfoCollector.Collect(usageInfo);
        }

        /// <summary>
        /// setup側から呼び出して、送信用DLLのパスを設定する。
        /// </summary>
        /// <param name="dllPath"></param>
        public static void SetAlmLibPath(string dllPath)
        {
            AlmHandler?.SetDllPath(dllPath);
        }

        /// <summary>
        /// Setup側から呼び出して、ALM送信設定をする。
        /// </summary>
        /// <param name="isAgreeSendALM">ALM送信することの同意</param>
        public static void SetIsAgreeSendALM(bool isAgreeSendALM)
        {
            AlmHandler?.SetIsAgreeSendALM(isAgreeSendALM);
        }


        #region packet

        /// <summary>
        /// パケットログの出力を開始する
        /// </summary>
        public static void StartPacketCapture()
        {
            // Start runs on the thread pool; Stop waits for it, so a Stop issued right after Start
            // still stops the capture that Start launches.
            packetCaptureStartTask = Task.Run(() =>
            {
                PacketLogger?.CaptureStart();
            });
        }

        /// <summary>
        /// パケットログの出力を停止する
        /// </summary>
        public static void StopPacketCapture()
        {
            Task.WaitAny(packetCaptureStartTask);
            PacketLogger?.CaptureStop();
        }

        #endregion

        #region Logger

        /// <summary>
        /// 通常ログを出力するメソッド
        /// </summary>
        /// <param name="logMessage">ログメッセージ</param>
        /// <param name="callerName">呼び出し元メンバ名</param>
        /// <param name="callerFilePath">呼び出し元ファイル名</param>
        public static void TraceLog(string logMessage, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null)
        {
            // Nothing is logged until LoggerFactory.Initialize has run.
            LoggerFactory.GetLogger()?.TraceLog(logMessage, callerName, callerFilePath);
        }
        #endregion

        #region private method
        /// <summary>
        /// The count rises before Task.Run, so a queued event is counted from the moment it is
        /// queued.
        /// </summary>
        private static void IncrementAppAnalyzeRemains()
        {
            lock (SyncObject)
            {
                appAnalyzeRemainsCount++;
            }
        }

        private static void DecrementAppAnalyzeRemains()
        {
            lock (SyncObject)
            {
                appAnalyzeRemainsCount--;
            }
        }
        #endregion
    }
}
