/*
 * Keeps the user's language and push-notification choice; the constructor maps a language code to
 * Language and ReceiveText turns the flag into display text.
 */
using SelroTia.Utils;

namespace SelroTia.Data
{
    [System.Serializable]
    class SettingData
    {
        public Language language;
        public bool isPushNotification = true;

        public SettingData( string language )
        {
            // Only the exact code "zh" selects Chinese; any other value, null included, falls back
            // to Japanese.
            if( language == "zh" )
                this.language = Language.Chinese;
            else
                this.language = Language.Japanese;
        }

        public string ReceiveText 
        { 
            get 
            {
                if (!isPushNotification)
                    return TextExt.Get(Text.NotReceive);
                return TextExt.Get(Text.Receive);
            }
        }
    }
}
