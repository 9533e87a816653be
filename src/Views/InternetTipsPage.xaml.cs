/*
 * Shows a popup page whose label displays the network tip text passed in by the caller.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    /// <summary>
    /// 網路提示頁面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InternetTipsPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// 網路提示頁面初始化
        /// </summary>
        /// <param name="InternetTips">提示文字</param>
        public InternetTipsPage(string InternetTips)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the XAML-named TipsLabel; before that
            // call the field is null.
            TipsLabel.Text = InternetTips;
        }
    }
}
