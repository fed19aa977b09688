using System;

namespace CrossPlatform.Extensions
{
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raise the event of the specified event handler if possible
        /// </summary>
        /// <param name="handler">Event handler to raise event for</param>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public static void SafeRaise(this EventHandler handler, object sender, EventArgs args = null)
        {
            if (args == null)
            {
                args = System.EventArgs.Empty;
            }

            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
