/*
 * A picture known only by its id; CommonUtil builds its image source asynchronously from that id.
 */
using System.Threading.Tasks;
using SelroTia.Utils;
using Xamarin.Forms;

namespace SelroTia.Models
{
    public class Image
    {
        public uint id;

        public Task<ImageSource> GetSource()
        {
            return CommonUtil.CreateImageSource(id);
        }
    }
}
