/*
 * Shows a member's news list for a phone number and reloads it each time the page appears.
 */
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberNewsPage : ContentPage
    {
        MemberNewsViewModel vm;

        public MemberNewsPage(string phoneNbr)
        {
            InitializeComponent();
            vm = new MemberNewsViewModel(phoneNbr);
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // 每次回到清單都重新載入，已讀的消息不再顯示紅點
            MemberNewsList.SelectedItem = null;
            vm.LoadMemberNews();
        }
    }
}
