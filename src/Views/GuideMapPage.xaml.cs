/*
 * Page that binds a new GuideMapViewModel and, on each layout pass, sizes the map layout and image
 * to the full page width with a fixed proportional height.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuideMapPage : ContentPage
    {
        public GuideMapPage()
        {
            InitializeComponent();
            BindingContext = new GuideMapViewModel();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            MapLayout.WidthRequest = width;
            // Height follows width only; the height argument is unused, so a width of 400 requests
            // 542.8.
            MapLayout.HeightRequest = width * 1.357;
            MapImg.WidthRequest = MapLayout.WidthRequest;
            MapImg.HeightRequest = MapLayout.HeightRequest;
        }
    }
}
