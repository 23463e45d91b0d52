/*
 * Base for bindable objects. SetProperty stores a new value and raises PropertyChanged under the
 * calling member's name, but returns false and raises nothing when Equals finds the value
 * unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Selnevel.IJ.Common.ViewModel.Base
{
    public class BindablePropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            if (Equals(field, value)) { return false; }
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
