// Stand-in for the FFImageLoading.Forms package: its CachedImage shown as a plain Image.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}
