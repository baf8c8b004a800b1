/*
 * Generic EventArgs that carries one settable value of type T.
 */
using System;

namespace TelneLor.Server.AdminConsole
{
    public class ValueEventArgs<T> : EventArgs
    {
        public T Value { get; set; }
        public ValueEventArgs()
        {}

        public ValueEventArgs(T value)
        {
            Value = value;
        }
    }
}
