/*
 * Code-behind for a Xamarin.Forms page built from compiled XAML, adding no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideParkingDetailPage : ContentPage
    {
        public TransferQuideParkingDetailPage()
        {
            // Builds the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
