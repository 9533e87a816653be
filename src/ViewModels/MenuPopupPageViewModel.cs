/*
 * Exposes the function menu handed in by the caller to the popup's bindings. The same collection
 * reference is kept, so items the caller adds or removes also show in the popup.
 */
using System.Collections.ObjectModel;
using TorveNex.App.Models;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 使用選單
    /// </summary>
    public class MenuPopupPageViewModel : BaseViewModel
    {
        /// <summary>
        /// 依照首頁顯示選單
        /// </summary>
        public ObservableCollection<FunctionMenu> MasterPageItemCollection { get; set; }

        /// <summary>
        /// constructors
        /// </summary>
        public MenuPopupPageViewModel(ObservableCollection<FunctionMenu> functionMenuCollection)
        {
            MasterPageItemCollection = functionMenuCollection;
        }
    }
}
