/*
 * Holds one chat line of a story in public fields named like the server's chat JSON. Read-only
 * properties expose those fields for binding. The stamp picture is not held in memory; it is
 * fetched over HTTP only when asked for.
 */
using System.Threading.Tasks;
using SelroTia.Enum;
using SelroTia.Utils;
using Xamarin.Forms;

namespace SelroTia.Models
{
    public class ChatItem
    {
        public uint actorID;
        public string name;
        public IconPos iconPos;
        public ChatType chatType;
        public string text;
        public Image image;
        public uint stampID;

        public IconPos ChatPos { get { return iconPos; } }
        public bool IsLeft { get { return iconPos == IconPos.Left; } }
        public uint ActorID { get { return actorID; } }
        public string Name { get { return name; } }
        public ChatType ChatType { get { return chatType; } }
        public string Text { get { return text; } }
        public Image Image { get { return image; } }

        public async Task<ImageSource> GetStampSource()
        {
            // The stamp is requested by passing its id as a query string. On failure WWWWrapper
            // shows an alert and throws, so the exception reaches whoever awaits this.
            var stream = await new WWWWrapper(string.Format("{0}?id={1}", API.DATA_STAMP, stampID)).Async();
            return ImageSource.FromStream(() => stream);
        }
    }
}
