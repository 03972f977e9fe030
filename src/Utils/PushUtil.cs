/*
 * Starts the OneSignal push SDK so that notifications arriving while the app is in the foreground
 * are shown, and turns the subscription on or off from the saved push-notification setting.
 */
using Com.OneSignal;
using SelroTia.Managers;

namespace SelroTia.Utils
{
    public static class PushUtil
    {
        public static void Initialize()
        {
            OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID")
            .InFocusDisplaying(Com.OneSignal.Abstractions.OSInFocusDisplayOption.Notification)
            .EndInit();
        }
        public static void UpdateSubscription()
        {
            OneSignal.Current.SetSubscription(DataManager.Inst.SettingData.isPushNotification);
        }
    }
}
