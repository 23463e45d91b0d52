/*
 * Wraps an action and an optional enablement check as a WPF ICommand. The command parameter is
 * ignored. CanExecuteChanged fires only when InvokeCanExecuteChanged is called, so bound controls
 * re-query CanExecute only at that point.
 */
using System;
using System.Windows.Input;

namespace Selnevel.IJ.Common.ViewModel.Base
{
    public sealed class CommandExecutor : ICommand
    {
        private readonly Action execute;  // Called by Execute
        private readonly Func<bool> canExecute; // Called by CanExecute

        /// <summary>
        /// Commands built with this constructor are always executable.
        /// </summary>
        public CommandExecutor(Action execute) : this(execute, () => true)
        {
        }

        public CommandExecutor(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Okボタンのように操作しても、以前に使ったボタンが押下されていれば、
        /// CanExeucteの中から Returnされない仕組みになっているので、
        /// この中から CanExecuteChanged?.Invoke(this, EventArgs.Empty); するために
        /// 用意。
        /// </summary>
        public void InvokeCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute()
        {
            return canExecute();
        }

        public void Execute()
        {
            execute();
        }

        /// <summary>
        /// The interface members drop the parameter and forward to the parameterless versions.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }
    }
}
