// Stand-in for ComponentOne's C1.WPF.DateTimeEditors.NullablePropertyChangedEventArgs<T>: the
// arguments of a change of a nullable value, the old and the new value.
using System;

namespace C1.WPF.DateTimeEditors
{
    public class NullablePropertyChangedEventArgs<T> : EventArgs where T : struct
    {
        public NullablePropertyChangedEventArgs(T? oldValue, T? newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T? OldValue { get; }

        public T? NewValue { get; }
    }
}
