/*
 * Hosts the favourites page and restarts its data fetch and countdown when the page reappears with
 * IsClosePage set.
 */
using TorveNex.App.ViewModels.MyFavorite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    /// <summary>
    /// 我的最愛：各方向最多三組起迄站的下一班與下下班車
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyFavoritePage : ContentPage
    {
        MyFavoriteViewModel VM;

        public MyFavoritePage()
        {
            InitializeComponent();
            VM = new MyFavoriteViewModel();
            BindingContext = VM;
        }

        protected override void OnAppearing()
        {
            // 倒數在離開本頁時停止，回到本頁時重取並重新倒數
            if (VM.IsClosePage)
            {
                // Cleared first, so the reload runs once each time the flag is set; the data call
                // comes before the countdown is reset and restarted.
                VM.IsClosePage = false;
                VM.CallAPIGetData();
                VM.ResetCountDownTimer();
                VM.CountDownTimer();
            }
            base.OnAppearing();
        }
    }
}
