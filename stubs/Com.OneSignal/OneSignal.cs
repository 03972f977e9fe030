// Stand-in for Com.OneSignal (not served here): keeps the init and subscription state and
// writes each call as one line on standard error.
using System;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public string AppId { get; private set; }
        public OSInFocusDisplayOption InFocusDisplayOption { get; private set; }
        public bool IsInitialized { get; private set; }
        public bool IsSubscribed { get; private set; } = true;

        public OneSignal StartInit(string appId)
        {
            AppId = appId;
            Console.Error.WriteLine("OneSignal.StartInit(" + appId + ")");
            return this;
        }

        public OneSignal InFocusDisplaying(OSInFocusDisplayOption option)
        {
            InFocusDisplayOption = option;
            Console.Error.WriteLine("OneSignal.InFocusDisplaying(" + option + ")");
            return this;
        }

        /// <summary>
        /// This only sets a flag here. The real OneSignal SDK registers the device with the
        /// OneSignal service when initialization ends.
        /// </summary>
        public void EndInit()
        {
            IsInitialized = true;
            Console.Error.WriteLine("OneSignal.EndInit()");
        }

        public void SetSubscription(bool enable)
        {
            IsSubscribed = enable;
            Console.Error.WriteLine("OneSignal.SetSubscription(" + enable + ")");
        }
    }
}
