namespace PritaRia
{
    using System;

    /// <summary>
    /// Generic EventArgs class
    /// </summary>
    /// <typeparam name="T">The type argument</typeparam>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventArgs&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public EventArgs(T value)
        {
            // Value has a private setter, so the payload fixed at construction is the one every
            // handler of the event sees.
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets the value of the event.
        /// </summary>
        /// <value>The value.</value>
        public T Value { get; private set; }
    }
}
