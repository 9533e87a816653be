// Stand-in for the ZoomView.Forms.Plugin package: a view holding one zoomable child, shown unzoomed.
using Xamarin.Forms;

namespace ZoomView.Forms
{
    public class ZoomView : ContentView
    {
    }
}
