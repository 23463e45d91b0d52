/*
 * Formats one comma-separated record per traced event (method start, method end, error, free
 * message) and writes it to the console. It also appends the record to the log file, but only when
 * that file already existed at construction. The Trace methods take a remoting call or return
 * message, or compile-time caller info, and reduce it to module, class and method names plus
 * argument text before handing the fields to OutputLog. OutputLog builds the record with
 * OutputLogText and serializes console and file output under one lock per instance. Records that
 * fail to reach the file with an IOException are queued and written ahead of the next record that
 * succeeds.
 */
using Selnevel.IJ.Common.Utility.ICrossModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;

namespace Selnevel.IJ.Common.Logger
{
    /// <summary>
    /// ログハンドラ
    /// </summary>
    public class LogHandler : ILogHandler
    {
        /// <summary>
        /// 出力用パス
        /// </summary>
        private readonly string logOutputPath;
        /// <summary>
        /// 出力失敗時の出力用ログのキューリスト
        /// </summary>
        private readonly List<string> tmpLogList = new List<string>();
        /// <summary>
        /// スレッド同期用オブジェクト
        /// </summary>
        private readonly object syncObject = new object();
        /// <summary>
        /// 初期化時刻
        /// </summary>
        private static DateTime initTime;

        /// <summary>
        /// Markers that GetMethodDefinedModuleFileName matches as substrings against file and
        /// directory names; walking up from the source file, the first path segment containing any
        /// of them is reported as the module.
        /// </summary>
        private static string MSetup { get; } = "MSetup.WPF";
        private static string SetupCore { get; } = "Setup.Core";
        private static string SetupNet { get; } = "Setup.Net";
        private static string SetupUseCase { get; } = "Setup.UseCase";
        private static string SetupService { get; } = "Setup.Service";
        private static string CommonApp { get; } = "Common.App";
        private static string CommonAppModel { get; } = "Common.AppModel";
        private static string CommonCore { get; } = "Common.Core";
        private static string CommonLogger { get; } = "Common.Logger";
        private static string CommonUtility { get; } = "Common.Utility";
        private static string CommonView { get; } = "Common.View";
        private static string CommonViewModel { get; } = "Common.ViewModel.";

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LogHandler(string outPath)
        {
            // initTime is static, so every new instance resets the elapsed-millisecond column for
            // all instances, not just this one.
            initTime = DateTime.Now;
            // The path is kept only if the file already exists; otherwise logOutputPath stays
            // null, OutputLog writes to the console only, and the file is never created here.
            if (File.Exists(outPath))
            {
                this.logOutputPath = outPath;
            }
        }

        #endregion

        #region ILogHandler メンバー

        /// <summary>
        /// エラーログトレース
        /// </summary>
        public void TraceErrorLog(object methodReturn)
        {
            // Only a null argument is rejected; a non-null object that is not an
            // IMethodReturnMessage is skipped below without any output.
            if (methodReturn == null) throw new ArgumentNullException("methodReturn");

            // 返り値チェック
            var callReturn = methodReturn as IMethodReturnMessage;
            if (callReturn != null)
            {
                string moduleName;
                string classname;
                string methodName;
                ParseMethodMessage(callReturn, out moduleName, out classname, out methodName);
                // The exception message goes into the return column; a return without an exception
                // yields null, which OutputLogText renders as an empty quoted field.
                this.OutputLog(
                    moduleName,
                    classname,
                    methodName,
                    string.Empty,
                    string.Empty,
                    callReturn.Exception?.Message.ToString(CultureInfo.InvariantCulture),
                    string.Empty);
            }
        }

        /// <summary>
        /// ログに「MESSAGE」を割り込ませる
        /// </summary>
        public void TraceLog(string message, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null)
        {
            // callerFilePath is the caller's source path filled in by the compiler, so the module
            // is the file or nearest enclosing directory whose name contains a marker, or null
            // when none does.
            string moduleFileName = this.GetMethodDefinedModuleFileName(callerFilePath);
            // The class column is the source file name with every extension removed, not the
            // runtime type name.
            string classname = ConvertFilePathToClassName(callerFilePath);
            string methodName = callerName;
            this.OutputLog(moduleFileName, classname, methodName, string.Empty, string.Empty, string.Empty, message);
        }

        /// <summary>
        /// メソッドの終了ログ
        /// </summary>
        public void TraceMethodEndLog(object methodReturn)
        {
            if (methodReturn == null) throw new ArgumentNullException("methodReturn");

            // 返り値チェック
            var callReturn = methodReturn as IMethodReturnMessage;
            if (callReturn != null)
            {
                string moduleName;
                string classname;
                string methodName;
                string outargs;
                // The overload with outargs also collects the method's out arguments as bracketed
                // text.
                ParseMethodMessage(callReturn, out moduleName, out classname, out methodName, out outargs);
                // The return column is empty when ReturnValue is null.
                this.OutputLog(moduleName, classname, methodName, string.Empty, outargs, callReturn.ReturnValue?.ToString(), string.Empty);
            }
        }

        /// <summary>
        /// メソッドの開始ログ
        /// </summary>
        public void TraceMethodStartLog(object methodCall)
        {
            if (methodCall == null) throw new ArgumentNullException("methodCall");

            // メソッドチェック
            var callMessage = methodCall as IMethodCallMessage;
            if (callMessage != null)
            {
                string moduleName;
                string classname;
                string methodName;
                string inArgs;
                // Input arguments are taken from the call message's InArgs, so only the arguments
                // passed in appear in the start record.
                ParseMethodMessage(callMessage, out moduleName, out classname, out methodName, out inArgs);
                this.OutputLog(
                    moduleName,
                    classname,
                    methodName,
                    inArgs,
                    string.Empty,
                    string.Empty,
                    string.Empty);
            }
        }
        #endregion

        #region 内部メソッド

        /// <summary>
        /// 呼び出し元の解析
        /// </summary>
        internal static void ParseMethodMessage(IMethodCallMessage methodCall, out string definedModuleName, out string definedClassName, out string methodName, out string inputArgs)
        {
            // Module.Name is the module's file name, so Foo.Core.dll becomes Foo.Core; a null
            // MethodBase gives an empty string.
            definedModuleName = Path.GetFileNameWithoutExtension(methodCall.MethodBase?.Module.Name ?? "");
            definedClassName = methodCall.MethodBase?.DeclaringType.Name ?? "";
            methodName = methodCall.MethodName ?? "";
            inputArgs = "";
            // With no InArgs the field stays empty; otherwise each argument is wrapped in angle
            // brackets, so arguments 1, null and "a" give <1><><a>.
            if (methodCall.InArgs == null)
            {
                return;
            }

            foreach (object arg in methodCall.InArgs)
            {
                inputArgs += "<" + arg + ">";
            }
        }

        /// <summary>
        /// リターン文字列解析
        /// </summary>
        internal static void ParseMethodMessage(IMethodReturnMessage methodReturn, out string definedModuleName, out string definedClassName, out string methodName)
        {
            definedModuleName = Path.GetFileNameWithoutExtension(methodReturn.MethodBase?.Module.Name ?? "");
            definedClassName = methodReturn.MethodBase?.DeclaringType.Name ?? "";
            methodName = methodReturn.MethodName ?? "";
        }

        /// <summary>
        /// リターン文字列解析
        /// </summary>
        internal static void ParseMethodMessage(IMethodReturnMessage methodReturn, out string definedModuleName, out string definedClassName, out string methodName, out string outputArgs)
        {
            definedModuleName = Path.GetFileNameWithoutExtension(methodReturn.MethodBase?.Module.Name ?? "");
            definedClassName = methodReturn.MethodBase?.DeclaringType.Name ?? "";
            methodName = methodReturn.MethodName ?? "";
            outputArgs = "";
            // Same bracket format as the call overload, applied to OutArgs; a method with no out
            // arguments gives an empty field.
            if (methodReturn.OutArgs == null)
            {
                return;
            }

            foreach (object arg in methodReturn.OutArgs)
            {
                outputArgs += "<" + arg + ">";
            }
        }

        /// <summary>
        /// ファイルパスをクラス名に変換する
        /// </summary>
        internal string ConvertFilePathToClassName(string filePath)
        {
            string fileExtension = System.IO.Path.GetExtension(filePath);

            // Strips one extension per call and recurses until none is left, e.g.
            // C:\src\Foo.Bar.cs gives Foo.Bar, then Foo; a null path has a null extension and is
            // returned as null.
            if (fileExtension != string.Empty && fileExtension != null)
            {
                filePath = this.ConvertFilePathToClassName(System.IO.Path.GetFileNameWithoutExtension(filePath));
            }

            return filePath;
        }

        /// <summary>
        /// メソッドが記述されるモジュールのファイル名を取得する
        /// </summary>
        /// <param name="filePath">元となるファイルパス</param>
        /// <returns>ファイル名</returns>
        internal string GetMethodDefinedModuleFileName(string filePath)
        {
            // A null path ends the upward walk, which happens once GetDirectoryName moves above
            // the root.
            if (filePath == null)
            {
                return null;
            }

            string fileName = System.IO.Path.GetFileName(filePath);

            // A root such as C:\ has an empty file name, so the search stops there and returns
            // null.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            // For D:\repo\Selnevel.IJ.Common.Core\src\Foo.cs, neither Foo.cs nor src matches, and
            // the third step returns Selnevel.IJ.Common.Core.
            if (fileName.Contains(MSetup) || fileName.Contains(SetupCore) || fileName.Contains(SetupNet) || fileName.Contains(SetupUseCase)
               || fileName.Contains(SetupService) || fileName.Contains(CommonApp) || fileName.Contains(CommonAppModel) || fileName.Contains(CommonCore)
               || fileName.Contains(CommonLogger) || fileName.Contains(CommonUtility) || fileName.Contains(CommonView)
               || fileName.Contains(CommonViewModel))
            {
                return fileName;
            }

            // Drops the last segment and retries on the parent directory.
            filePath = System.IO.Path.GetDirectoryName(filePath);
            return this.GetMethodDefinedModuleFileName(filePath);
        }

        /// <summary>
        /// ログ文字列作成
        /// </summary>
        internal static string OutputLogText(
            string definedModuleName,
            string definedClassName,
            string methodName,
            string inputArgs,
            string outputArgs,
            string returnMessage,
            string freeMessage)
        {
            DateTime now = DateTime.Now;
            // Elapsed time since the latest constructor call, truncated to whole milliseconds by
            // the int cast.
            TimeSpan diffTime = now - initTime;
            // Date and time parts are not zero-padded, so 9:05:03 prints as 9:5:3.
            string day = now.Year.ToString(CultureInfo.InvariantCulture) + "/" + now.Month.ToString(CultureInfo.InvariantCulture) + "/" + now.Day.ToString(CultureInfo.InvariantCulture);
            string time = now.Hour.ToString(CultureInfo.InvariantCulture) + ":" + now.Minute.ToString(CultureInfo.InvariantCulture) + ":" + now.Second.ToString(CultureInfo.InvariantCulture);
            string timestamp = ((int)diffTime.TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
            int threadid = Thread.CurrentThread.ManagedThreadId;
            // Double quotes become underscores so each quoted field cannot end early; callers
            // always pass non-null input and output arguments, while the return and message fields
            // use ?. and turn null into "".
            string inputDisplay = "\"" + inputArgs.Replace("\"", "_") + "\"";
            string outputDisplay = "\"" + outputArgs.Replace("\"", "_") + "\"";
            string returnDisplay = "\"" + returnMessage?.Replace("\"", "_") + "\"";
            string messageDisplay = "\"" + freeMessage?.Replace("\"", "_") + "\"";

            // Column order is date, time, elapsed ms, thread id, module, class, method, inputs,
            // outputs, return, message; the name columns are not quoted.
            return day + "," + time + "," + timestamp + "," + threadid + "," + definedModuleName + ","
                + definedClassName + "," + methodName + "," + inputDisplay + "," + outputDisplay + "," + returnDisplay + "," + messageDisplay;
        }

        /// <summary>
        /// ログ出力（同期）
        /// </summary>
        private void OutputLog(string definedModuleName, string definedClassName, string methodName, string inputArgs, string outputArgs, string returnMessage, string freeMessage = "")
        {
            // The record is built outside the lock, so its time and thread id reflect the caller,
            // not the moment of writing.
            string logSentence = OutputLogText(definedModuleName, definedClassName, methodName, inputArgs, outputArgs, returnMessage, freeMessage);

            // The lock keeps console lines, file appends and the tmpLogList queue consistent when
            // several threads log through the same instance.
            lock (this.syncObject)
            {
                Console.WriteLine(logSentence);
                // A null path means console-only logging.
                if (this.logOutputPath != null)
                {
                    try
                    {
                        WriteLogFile(logSentence);
                    }
                    catch (IOException)
                    {
                        // Only IOException is caught; the record waits in tmpLogList for the next
                        // successful write, while any other exception reaches the Trace caller.
                        this.tmpLogList.Add(logSentence);
                    }
                }
            }
        }

        /// <summary>
        /// ログファイルへの書き込み
        /// </summary>
        /// <param name="logSentence">書き込む文</param>
        private void WriteLogFile(string logSentence)
        {
            // ログ出力
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            // 最後まで追記
            using (StreamWriter sw = new StreamWriter(this.logOutputPath, true, enc))
            {
                // 失敗時の退避ログから再出力する
                if (this.tmpLogList.Count > 0)
                {
                    // Queued records are written before the current one so the file keeps the
                    // original order.
                    foreach (string log in this.tmpLogList)
                    {
                        sw.WriteLine(log);
                    }

                    // The queue is cleared only after every queued line has been written into this
                    // writer.
                    this.tmpLogList.Clear();
                }

                // 現在のログを出力
                sw.WriteLine(logSentence);
                sw.Close();
            }
        }

        #endregion
    }
}
