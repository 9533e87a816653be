/*
 * Lets the user switch home-menu functions on or off. After the menu items load, each item's
 * IsCheck change is written into system config under that item's FunctionCode.
 */
using System.ComponentModel;
using TorveNex.App.Models;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 選單設定：設定首頁功能選單的顯示、隱藏
    /// </summary>
    public class ShortcutButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// 建構式
        /// </summary>
        public ShortcutButtonViewModel()
        {
            // Must run before the loop, which subscribes only to the items already in
            // FunctionMenuCollection; items added later get no handler.
            ExecuteFunctionMenuCommand();
            foreach (FunctionMenu item in FunctionMenuCollection)
            {
                item.PropertyChanged += FunctionMenu_PropertyChanged;
            }
        }

        /// <summary>
        /// 開關切換時依FunctionCode存入系統設定，首頁選單依此顯示
        /// </summary>
        private void FunctionMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCheck")
            {
                FunctionMenu item = (FunctionMenu)sender;
                // Saved as bool text, so the stored value is "True" or "False".
                SystemConfigService[item.FunctionCode] = item.IsCheck.ToString();
            }
        }
    }
}
