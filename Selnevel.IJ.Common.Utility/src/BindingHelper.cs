/*
 * Implements the INotifyPropertyChanged setter step: store a new value in the backing field and
 * raise PropertyChanged only when the value really changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Selnevel.IJ.Common.Utility
{
    public static class BindingHelper
    {
        /// <summary>
        /// バインド時のProperty設定メソッド
        /// </summary>
        /// <typeparam name="T">property型</typeparam>
        /// <param name="field">propertyが参照するフィールド</param>
        /// <param name="value">セットする値</param>
        /// <param name="propertyChanged">PropertyChangedEventHandler</param>
        /// <param name="caller">呼び出し元</param>
        /// <param name="propertyName">property名</param>
        /// <returns>バインド更新有無</returns>
        public static bool SetProperty<T>(ref T field, T value, PropertyChangedEventHandler propertyChanged, object caller, [CallerMemberName] string propertyName = null)
        {
            // object.Equals handles nulls and value equality, so assigning an equal value raises
            // no event and returns false.
            if (Equals(field, value))
            {
                return false;
            }

            field = value;
            // The field is written before the event is raised, so handlers that read the property
            // see the new value.
            propertyChanged?.Invoke(caller, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
