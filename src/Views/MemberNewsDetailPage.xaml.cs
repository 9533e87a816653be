/*
 * Displays one member news item by loading the compiled XAML layout, then binding it to a view
 * model created for the given id.
 */
namespace TorveNex.App.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MemberNewsDetailPage : Xamarin.Forms.ContentPage {
        
        public MemberNewsDetailPage(string id) {
            this.InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            this.BindingContext = new TorveNex.App.ViewModels.Member.MemberNewsDetailViewModel(id);
        }
    }
}
