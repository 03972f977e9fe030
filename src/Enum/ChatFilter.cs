/*
 * Defines the chat list filters and maps each one to its localized display name through TextExt.
 */
using System;

namespace SelroTia.Enum
{
    public enum ChatFilter
    {
        All = 0,
        Unread,
        Read,
        Favorite,
    }

    static class ChatFilterExt
    {
        public static string Name(this ChatFilter self)
        {
            switch(self)
            {
            case ChatFilter.All:
                return Utils.TextExt.Get(Utils.Text.All);
            case ChatFilter.Unread:
                return Utils.TextExt.Get(Utils.Text.Unread);
            case ChatFilter.Read:
                return Utils.TextExt.Get(Utils.Text.Read);
            case ChatFilter.Favorite:
                return Utils.TextExt.Get(Utils.Text.Favorite);
            }

            // Reached only for values outside the four named members, such as a cast integer.
            return string.Empty;
        }

    }
}
