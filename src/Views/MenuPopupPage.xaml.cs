/*
 * Side-menu popup bound to a menu view model built from the full function list; tapping an item
 * closes the popup and then runs that item's command.
 */
using System;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    /// <summary>
    /// 側邊選單
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// 側邊選單初始化
        /// </summary>
        /// <param name="functionMenuCollection">全部功能選單</param>
        public MenuPopupPage(ObservableCollection<FunctionMenu> functionMenuCollection)
        {
            InitializeComponent();
            BindingContext = new MenuPopupPageViewModel(functionMenuCollection);
        }

        /// <summary>
        /// 點擊選單項目：關閉側邊選單後執行項目的TapCommand
        /// </summary>
        private async void MenuItem_Tapped(object sender, EventArgs e)
        {
            // A binding context of any other type throws an InvalidCastException at this cast,
            // before the popup is closed.
            var functionMenu = (FunctionMenu)((BindableObject)sender).BindingContext;
            await PopupNavigation.Instance.PopAsync();
            // The item passes itself as the command parameter; an item without a TapCommand only
            // closes the menu.
            functionMenu.TapCommand?.Execute(functionMenu);
        }
    }
}
