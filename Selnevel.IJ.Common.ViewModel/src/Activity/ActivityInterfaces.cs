/*
 * Defines two serializable name-and-value records for view process results and view state, plus an
 * internal contract for registering results, commands and state. Only code in this assembly can
 * construct either record. The name is fixed once set, while the value stays writable. Equality
 * and hash codes use the name alone, so two records that share a name but hold different values
 * compare equal.
 */
using System;
using Selnevel.IJ.Common.ViewModel.Properties;

namespace Selnevel.IJ.Common.ViewModel.Activity
{
    /// <summary>
    /// This provides read only interface for ViewProcess.
    /// </summary>
    [Serializable]
    public sealed class ViewProcess
    {
        internal ViewProcess(string processName, object processResult)
        {
            ProcessName = processName;
            ProcessResult = processResult;
        }

        public string ProcessName { get; }
        public object ProcessResult { get; set; }
        public override bool Equals(object obj)
        {
            var vp = obj as ViewProcess;
            // ProcessResult is ignored here, so changing it after the record is stored in a set or
            // dictionary never changes its equality or hash bucket.
            return vp != null && ProcessName == vp.ProcessName;
        }

        public override int GetHashCode()
        {
            return ProcessName.GetHashCode();
        }

        public override string ToString()
        {
            // Joins name and result with a comma: a name Install with result Success gives
            // Install,Success.
            return $"{ProcessName},{ProcessResult}";
        }
    }

    /// <summary>
    /// This provides read only interface for ViewState.
    /// </summary>
    [Serializable]
    public sealed class ViewState
    {
        internal ViewState(string name, object value)
        {
            StateName = name;
            StateValue = value;
        }

        public string StateName { get; }
        public object StateValue { get; set; }

        public override bool Equals(object obj)
        {
            var vs = obj as ViewState;
            // As with ViewProcess, StateValue plays no part in equality.
            return vs != null && StateName == vs.StateName;
        }

        public override int GetHashCode()
        {
            return StateName.GetHashCode();
        }

        public override string ToString()
        {
            return $"{StateName},{StateValue}";
        }
    }

    /// <summary>
    /// This provides interface for ViewActivity to register Views process activities
    /// </summary>
    internal interface IActivityRegistrant
    {
        void RegisterViewActivity(bool isSkipOnBack);
        void RegisterProcessResult(string processName, object processResult);
        void RegisterCommand(string commandName, ViewCommandType commandType);
        void RegisterState(string propertyName, object value);
        object GetOrInitializeState(string propertyName, object initialValue);
    }
}
