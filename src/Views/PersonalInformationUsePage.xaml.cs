/*
 * Code-behind for a Xamarin.Forms page whose content is declared in build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalInformationUsePage : ContentPage
    {
        public PersonalInformationUsePage()
        {
            // Builds the XAML-declared controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
