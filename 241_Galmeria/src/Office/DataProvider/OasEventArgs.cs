using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Event data carrying one value.
    /// </summary>
    public class OasEventArgs<T> : EventArgs
    {
        public OasEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
