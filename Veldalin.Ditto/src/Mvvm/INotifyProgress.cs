/*
 * Combines progress reporting with property change notification and exposes a Value that bindings
 * can read.
 */
using System;
using System.ComponentModel;

namespace Veldalin.Ditto.Mvvm
{
    public interface INotifyProgress<T> : IProgress<T>, INotifyPropertyChanged
    {
        T Value { get; }
    }
}
