using System;
using Selnevel.IJ.Common.ViewModel.Properties;

namespace Selnevel.IJ.Common.ViewModel.Activity
{
    /// <summary>
    ///     画面に登録されているコマンドのクラスです。
    /// </summary>
    [Serializable]
    public sealed class ViewCommand
    {
        internal ViewCommand(string commandName, ViewCommandType commandType)
        {
            CommandName = commandName;
            CommandType = commandType;
            // ExecuteTime is local time at construction.
            ExecuteTime = DateTime.Now;
        }

        /// <summary>
        ///     コマンドの名前を取得します。
        /// </summary>
        public string CommandName { get; }

        /// <summary>
        ///     コマンドとして登録したメソッドの種類を参照します。
        /// </summary>
        public ViewCommandType CommandType { get; }

        public DateTime ExecuteTime { get; }

        /// <summary>
        /// Equality uses CommandName only and ignores the type and the time. Two runs of the same
        /// command compare equal, and GetHashCode matches this.
        /// </summary>
        public override bool Equals(object obj)
        {
            var command = obj as ViewCommand;

            return command != null && CommandName == command.CommandName;
        }

        public override int GetHashCode()
        {
            return CommandName.GetHashCode();
        }

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///     A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return $"{CommandName},{CommandType},{ExecuteTime}";
        }
    }
}
