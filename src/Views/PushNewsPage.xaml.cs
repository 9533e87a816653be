/*
 * Shows one pushed news item: the constructor builds the XAML-defined page and binds it to a
 * PushNewsViewModel wrapping the given member push detail.
 */
using System.ComponentModel;
using Rg.Plugins.Popup.Extensions;
using TorveNex.App.Models.Member;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class PushNewsPage : ContentPage
    {
        public PushNewsPage(MemberPushDetailModel memberPushDetailModel)
        {
            InitializeComponent();

            // The XAML bindings read their values from this view model.
            BindingContext = new PushNewsViewModel(memberPushDetailModel);
        }
    }
}
