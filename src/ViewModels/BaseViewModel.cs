/*
 * Base for view models, providing INotifyPropertyChanged and a SetProperty helper that setters
 * call to store a value and notify bindings only when it changes.
 */
using SelroTia.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SelroTia.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {
            // When the default equality comparer finds the value unchanged, it returns false
            // without notifying. Otherwise it stores the value, raises PropertyChanged with the
            // caller's property name, runs onChanged and returns true.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler first means that a subscriber removed after the null check
            // cannot cause a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
