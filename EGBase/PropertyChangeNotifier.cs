/*
 * Base for the settings classes. SetProperty stores a new value and raises PropertyChanged with
 * the caller's property name, but does nothing when the new value is equal by the type's default
 * equality.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EGBase
{
    /// <summary>
    /// 属性改变通知的基类
    /// </summary>
    [Serializable]
    public abstract class PropertyChangeNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 辅助方法：设置属性并触发通知（如果值有变化）
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string name = null)
        {
            // The returned bool lets callers, such as the view model setters, run follow-up work
            // only after a real change.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(name);
            return true;
        }
    }
}
