using System;

namespace TalmeLin.EvenRaisers
{
    /// <summary>
    /// class to use when there is no event arg data or you want only want to pass in some relevant instance information
    /// </summary>
    public static class EventRaiser
    {
        /// <param name="sender">this</param>
        public static void Raise(this EventHandler handler, object sender)
        {
            if (handler != null) handler(sender, EventArgs.Empty);
        }

        /// <param name="sender">this</param>
        /// <param name="value">Value to be pass is returned by evert</param>
        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            if (handler != null)
                handler(sender, new EventArgs<T>(value));
        }

        /// <summary>
        /// Passes the caller's own EventArgs-derived object unchanged.
        /// </summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T value) where T : EventArgs
        {
            if (handler != null)
                handler(sender, value);
        }

        /// <summary>
        /// Raises with an EventArgs&lt;T&gt; the caller already built, instead of wrapping a bare
        /// value.
        /// </summary>
        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, EventArgs<T> value)
        {
            if (handler != null)
                handler(sender, value);
        }
    }

    /// <summary>
    /// Wraps a single value of any type for an event; the value is set only at construction.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
