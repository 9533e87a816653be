/*
 * A Xamarin.Forms page whose layout is compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PTXAPIPage : ContentPage
    {
        public PTXAPIPage()
        {
            // Builds the XAML-declared elements; code using them must come after.
            InitializeComponent();
        }
    }
}
