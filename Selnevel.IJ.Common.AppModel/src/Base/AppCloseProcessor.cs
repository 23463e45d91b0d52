/*
 * Keeps one process-wide list of actions to run before the application closes: RegistProcess
 * appends each action, and Execute runs them in the order they were registered.
 */
using System;
using System.Collections.Generic;

namespace Selnevel.IJ.Common.AppModel.Base
{
    /// <summary>
    /// アプリケーション終了前に実行する処理を制御をするためのクラスです
    /// </summary>
    public static class AppCloseProcessor
    {
        //実行する処理一覧
        private static readonly List<Action> CloseProcesses = new List<Action>();

        /// <summary>
        /// アプリケーション終了前に実行する処理を実行します
        /// </summary>
        public static void Execute()
        {
            foreach (Action process in CloseProcesses)
            {
                // Null actions are accepted at registration and skipped here; Execute keeps the
                // list, so a second call runs every action again.
                process?.Invoke();
            }
        }

        /// <summary>
        /// アプリケーション終了前に実行する処理を登録するメソッドです
        /// </summary>
        /// <param name="process">登録対象の処理</param>
        public static void RegistProcess(Action process)
        {
            CloseProcesses.Add(process);
        }
    }
}
