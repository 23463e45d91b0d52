/*
 * Static helpers for moving text between managed strings and native UTF-8 buffers, allocating
 * zeroed unmanaged memory, joining nested sequences, loading a type from an assembly file, and
 * reading and writing JSON files with DataContractJsonSerializer. Most failures are logged through
 * CrossModelHandler.TraceLog and reported as null or false, not thrown. The UTF-8 helpers share
 * one convention: byte buffers have a fixed size and are zero padded, and decoding stops at the
 * first NUL. ReadJsonWithCopy delegates to ReadJson, which logs the parsed data by serializing it
 * again in CollectLogReadJsonData.
 */
using Selnevel.IJ.Common.Utility.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Selnevel.IJ.Common.Utility
{
    /// <summary>
    /// GeneralPurpose処理クラス
    /// </summary>
    public static class GeneralPurposeOperator
    {
        /// <summary>
        /// 文字列の前後に文字方向を決定する制御文字(LRM)を挿入する
        /// </summary>
        /// <param name="str">対象文字列</param>
        /// <returns></returns>
        public static string AddStringLRM(string str)
        {
            // This is a null-safe check of the current language against the right-to-left list.
            // With the default settings ("1033" against a list holding only "1025") the check
            // fails, so the string gets wrapped.
            if (UtilityConstants.RTLLangIDList?.Contains(UtilitySettings.ExeLangID) ?? false)
            {
                return str;
            }

            // A null str still yields the two marks, since interpolation turns null into an empty
            // string.
            return $"{UtilityConstants.LeftToRightMark}{str}{UtilityConstants.LeftToRightMark}";
        }

        /// <summary>
        /// IntPtrからString変換
        /// </summary>
        /// <param name="intPtrStr">変換対象のIntPtr</param>
        /// <param name="intPtrStrByteSize">IntPtrの変換バイト長</param>
        /// <returns>変換後の文字列</returns>
        public static string ConvertPtrToStringUtf8(IntPtr intPtrStr, uint intPtrStrByteSize)
        {
            string target = null;
            // The buffer has exactly the requested size, so a size of zero decodes to an empty
            // string.
            byte[] targetByte = new byte[(int)intPtrStrByteSize];
            try
            {
                // This reads intPtrStrByteSize bytes from native memory, so the pointer must cover
                // that many readable bytes.
                Marshal.Copy(intPtrStr, targetByte, 0, targetByte.Length);
                target = Encoding.UTF8.GetString(targetByte);

                // Only the text before the first NUL is kept, so a zero-padded buffer 'a','b',0,0
                // decodes to "ab".
                target = target?.Split('\0').ElementAtOrDefault(0);
            }
            catch (Exception ex)
            {
                // On failure the result stays null and the error is only logged.
                CrossModelHandler.TraceLog("ConvertPtrToStringUtf8：" + ex.Message.ToString(CultureInfo.InvariantCulture));
            }

            return target;
        }

        /// <summary>
        /// StringからByte配列変換
        /// </summary>
        /// <param name="str">変換対象のString</param>
        /// <param name="strByteSize">Stringの変換バイト長</param>
        /// <returns>変換後の文字列</returns>
        public static byte[] ConvertStringToByteUtf8(string str, uint strByteSize)
        {
            byte[] target = null;
            try
            {
                // A null string returns null without logging.
                if (str != null)
                {
                    // Bytes after the encoded text stay zero, which is the padding the decoding
                    // helpers cut off: "ab" with size 4 gives 61 62 00 00. If the UTF-8 form is
                    // longer than strByteSize, GetBytes throws and the catch returns null.
                    var buffer = new byte[(int)strByteSize];
                    Encoding.UTF8.GetBytes(str, 0, str.Length, buffer, 0);
                    target = buffer;
                }
            }
            catch (Exception ex)
            {
                CrossModelHandler.TraceLog("ConvertStringToByteUtf8：" + ex.Message.ToString(CultureInfo.InvariantCulture));
            }

            return target;
        }

        /// <summary>
        /// Byte配列からString変換
        /// </summary>
        /// <param name="byteStr">変換対象のbyte配列</param>
        /// <returns>変換後の文字列</returns>
        public static string ConvertByteToStringUtf8(byte[] byteStr)
        {
            string target = null;
            try
            {
                if (byteStr != null)
                {
                    target = Encoding.UTF8.GetString(byteStr);

                    // This is the same NUL cut as ConvertPtrToStringUtf8, so a string without NUL
                    // characters survives a round trip through ConvertStringToByteUtf8.
                    target = target?.Split('\0').ElementAtOrDefault(0);
                }
            }
            catch (Exception ex)
            {
                CrossModelHandler.TraceLog("ConvertByteToStringUtf8：" + ex.Message.ToString(CultureInfo.InvariantCulture));
            }

            return target;
        }

        /// <summary>
        /// 指定したバイト数のバッファを割りあてて初期化
        /// </summary>
        /// <param name="size">指定するバイト数</param>
        /// <returns>割りあてたメモリへのポインタ</returns>
        public static IntPtr AllocHGlobalWithInitialize(int size)
        {
            // The caller owns the returned memory and must release it with Marshal.FreeHGlobal.
            var pointer = Marshal.AllocHGlobal(size);
            // AllocHGlobal does not clear memory, so a zeroed managed array of the same size is
            // copied in, leaving the buffer NUL filled for the string helpers.
            var zeroBytes = new byte[size];
            Marshal.Copy(zeroBytes, 0, pointer, size);

            return pointer;
        }

        /// <summary>
        /// オブジェクト配列から文字列を連結
        /// </summary>
        /// <param name="arrayToStr">オブジェクト配列</param>
        /// <param name="separatorList">区切り文字リスト</param>
        /// <returns>連結した文字列</returns>
        public static string JoinString(IEnumerable<object> arrayToStr, IEnumerable<string> separatorList)
        {
            // If either argument is null, the result is null rather than an empty string.
            if (arrayToStr == null || separatorList == null)
            {
                return null;
            }

            // index is the nesting depth and picks the separator: separatorList[0] joins top-level
            // items, separatorList[1] joins items one level down, and so on.
            string Join(IEnumerable<object> array, int index)
            {
                var targetStr = string.Empty;
                for (int i = 0; i < array.Count(); i++)
                {
                    var element = array.ElementAtOrDefault(i);
                    var type = element?.GetType();
                    string sepStrTmp = null;
                    // Strings are IEnumerable of char but are excluded so they are not split into
                    // characters. A null element has a null type and is treated as a leaf.
                    if (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string))
                    {
                        sepStrTmp = Join((element as IEnumerable).Cast<object>(), index + 1);
                    }
                    else
                    {
                        sepStrTmp = element?.ToString();
                    }

                    // A separator is added only once the accumulated text is non-empty, so leading
                    // null or empty items vanish. For example, [null, "a"] gives "a" and [null,
                    // null] gives null, while ["a", null] with "," gives "a,".
                    if (string.IsNullOrEmpty(targetStr))
                    {
                        targetStr = sepStrTmp;
                    }
                    else
                    {
                        // With separators [",", "-"], the list [1, [2, 3], 4] is built as follows:
                        // "1", then the inner call returns "2-3", and the result is "1,2-3,4".
                        // Depths with no separator entry use an empty one.
                        targetStr += (separatorList.ElementAtOrDefault(index) ?? string.Empty) + (sepStrTmp ?? string.Empty);
                    }
                }

                return targetStr;
            }

            return Join(arrayToStr, 0);
        }

        /// <summary>
        /// ModuleをLoadしてインスタンスを作成します。
        ///  ※存在しない場合はnullが戻ります。
        /// </summary>
        /// <typeparam name="T">インスタンスを作ってほしいクラス</typeparam>
        /// <param name="moduleName">モジュール名</param>
        /// <param name="args">クラスのコンストラクタに渡す引数リスト(複数の場合は{"","",...})</param>
        /// <returns>クラスのインスタンス</returns>
        public static T LoadModuleAndCreateInstance<T>(string moduleName, object[] args = null)
            where T : class
        {
            try
            {
                // LoadFrom loads the assembly at the given path, and GetTypes lists the types it
                // defines. The first type assignable to T, in that order, is instantiated.
                var moduleTypeList = Assembly.LoadFrom(moduleName)?.GetTypes();
                if (moduleTypeList != null)
                {
                    foreach (var moduleType in moduleTypeList)
                    {
                        if (typeof(T).IsAssignableFrom(moduleType))
                        {
                            // With args, the constructor is matched to the argument types. A
                            // missing constructor, a load failure or a throwing constructor ends
                            // in the catch and gives null.
                            return (args == null) ?
                                    Activator.CreateInstance(moduleType) as T :
                                    Activator.CreateInstance(moduleType, args) as T;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CrossModelHandler.TraceLog(ex.Message);
            }

            // This is also reached when no type in the assembly is assignable to T.
            return null;
        }

        /// <summary>
        /// JSON形式のデータを読み込む
        /// </summary>
        /// <typeparam name="T">指定した型でデコードする</typeparam>
        /// <param name="jsonFilePath">JSON形式のファイルへのパス</param>
        /// <param name="jsonData">出力先のデータ</param>
        /// <returns></returns>
        public static bool ReadJson<T>(string jsonFilePath, out T jsonData)
            where T : class
        {
            jsonData = null;

            // File.Exists returns false for a null or empty path, so those get the same log line
            // and return false.
            if (!File.Exists(jsonFilePath))
            {
                CrossModelHandler.TraceLog("File Not Exist : " + jsonFilePath);
                return false;
            }

            try
            {
                // Opened for reading only, so a read-only file, or one shared for reading, is read.
                using (var fs = new FileStream(jsonFilePath, FileMode.Open, FileAccess.Read))
                {
                    var serializer = new DataContractJsonSerializer(typeof(T));
                    jsonData = serializer.ReadObject(fs) as T;
                }

                CrossModelHandler.TraceLog("ReadJson Success : " + jsonFilePath);
                // The parsed object is serialized again only to put its JSON in the trace log. An
                // exception here still lands in the catch and returns false, with jsonData already
                // set.
                CollectLogReadJsonData(jsonData);
                return true;
            }
            catch
            {
                // Any open or parse error returns false, and jsonData keeps null unless it was
                // assigned before the failure.
                CrossModelHandler.TraceLog("ReadJson Failed : " + jsonFilePath);
                return false;
            }
        }

        /// <summary>
        /// JSON形式のデータをフォルダにコピーしたうえで読み込む
        /// 参照を同時に取りたい時に有効
        /// </summary>
        /// <typeparam name="T">指定した型でデコードする</typeparam>
        /// <param name="jsonFilePath">JSON形式のファイルへのパス</param>
        /// <param name="copyFolderPath">コピー先のディレクトリへのパス</param>
        /// <param name="jsonData">出力先のデータ</param>
        /// <returns></returns>
        public static bool ReadJsonWithCopy<T>(string jsonFilePath, string copyFolderPath, out T jsonData)
            where T : class
        {
            jsonData = null;

            if (!File.Exists(jsonFilePath))
            {
                CrossModelHandler.TraceLog("File Not Exist : " + jsonFilePath);
                return false;
            }

            try
            {
                var fileName = Path.GetFileName(jsonFilePath);
                var copyPath = Path.Combine(copyFolderPath, fileName);
                // The copy keeps the source file name inside copyFolderPath and overwrites any
                // earlier copy. It stays on disk after reading, and a missing folder makes Copy
                // throw, which gives false.
                File.Copy(jsonFilePath, copyPath, true);

                // The copy, not the original file, is parsed and logged.
                return ReadJson<T>(copyPath, out jsonData);
            }
            catch
            {
                CrossModelHandler.TraceLog("ReadJson Failed : " + jsonFilePath);
                return false;
            }
        }

        /// <summary>
        /// JSON形式でデータを書き込む
        /// </summary>
        /// <typeparam name="T">指定した型でエンコードする</typeparam>
        /// <param name="jsonFilePath">JSON形式のファイルへのパス</param>
        /// <param name="value">ファイルに書き込む値</param>
        /// <returns></returns>
        public static bool WriteJson<T>(string jsonFilePath, T value)
            where T : class
        {
            // A null or empty path is rejected before any file system call.
            if (string.IsNullOrEmpty(jsonFilePath))
            {
                CrossModelHandler.TraceLog("Write jsonFilePath is Empty");
                return false;
            }

            try
            {
                var directoryPath = Path.GetDirectoryName(jsonFilePath);
                // Missing parent folders are created. A bare file name has no directory part and
                // is written relative to the current directory.
                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                var ms = new MemoryStream();
                var serializer = new DataContractJsonSerializer(typeof(T));
                // The writer does not own ms and indents its output. It is flushed and disposed
                // before ms is read, so the buffer holds the whole document.
                using (var writer = JsonReaderWriterFactory.CreateJsonWriter(ms, Encoding.UTF8, false, true))
                {
                    serializer.WriteObject(writer, value);
                    writer.Flush();
                }

                // JsonSerializerが不要なエスケープ処理を行う仕様で出力ファイルを読みにくくなるため出力文字列を置換する
                string jsonStr = Encoding.UTF8.GetString(ms.ToArray()).Replace("\\/", "/");

                // The whole JSON text goes to the trace log before the file is opened.
                CrossModelHandler.TraceLog("write json data : " + jsonStr);

                // FileMode.Create truncates an existing file, FileShare.None blocks other access
                // while writing, and UTF8Encoding(false) writes no byte order mark.
                using (var fs = new FileStream(jsonFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var sw = new StreamWriter(fs, new UTF8Encoding(false)))
                {
                    sw.Write(jsonStr);
                }

                CrossModelHandler.TraceLog("WriteJson Success : " + jsonFilePath);
                return true;
            }
            catch
            {
                CrossModelHandler.TraceLog("WriteJson Failed : " + jsonFilePath);
                return false;
            }
        }

        /// <summary>
        /// jsonデータをログへの出力用に処理し出力する
        /// </summary>
        /// <typeparam name="T">指定した型でエンコードする</typeparam>
        /// <param name="readData">ログに出力する値</param>
        /// <returns>なし</returns>
        private static void CollectLogReadJsonData<T>(T readData)
            where T : class
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            var ms = new MemoryStream();
            // Disposing the writer flushes it, so ms holds the full JSON when it is decoded below.
            using (var writer = JsonReaderWriterFactory.CreateJsonWriter(ms, Encoding.UTF8, false, true))
            {
                serializer.WriteObject(writer, readData);
            }

            // JsonSerializerが不要なエスケープ処理を行う仕様で出力ファイルを読みにくくなるため出力文字列を置換する
            string jsonStr = Encoding.UTF8.GetString(ms.ToArray()).Replace("\\/", "/");

            CrossModelHandler.TraceLog("write json data : " + jsonStr);
        }
    }
}
