/*
 * Lets the user pick one of three font sizes and applies it app-wide. The choice is stored under
 * FontSizeSetting in system config. It is turned into ten font-size resources, FS-11 to FS-28,
 * each set to its base size plus twice the chosen value. The constructor restores the saved value
 * through SelectFontSize, so that setter both persists and applies the size when the view model is
 * created.
 */
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using Plugin.NFC;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using TorveNex.App.Models;

namespace TorveNex.App.ViewModels
{
    public class FontSettingViewModel : BaseViewModel
    {
        public SystemConfigService _SystemConfigServices { get; set; }
        public ObservableCollection<FontSizeSettingModel> FontSizeCollection { set; get; } = new ObservableCollection<FontSizeSettingModel>();

        private FontSizeSettingModel _selectFontSize;
        /// <summary>
        /// Null and re-selecting the current item are ignored; otherwise the value is saved and
        /// applied before the change is announced.
        /// </summary>
        public FontSizeSettingModel SelectFontSize
        {
            get
            {
                return _selectFontSize;
            }
            set
            {
                if (value == null) return;
                if (value == _selectFontSize) return;
                _selectFontSize = value;
                SaveFontSizeSetting(value.FontSizeValue);
                OnPropertyChanged("SelectFontSize");
            }
        }

        public FontSettingViewModel()
        {
            // FontSizeValue is the step used by SaveFontSizeSetting: 2, 1 or 0 from largest to
            // smallest.
            var fontSizeList = new List<FontSizeSettingModel>()
            {
                new FontSizeSettingModel() {FontSizeName = "字型大" , FontSizeValue = "2" },
                new FontSizeSettingModel() {FontSizeName = "字型中(預設)" , FontSizeValue = "1" },
                new FontSizeSettingModel() {FontSizeName = "字型小" , FontSizeValue = "0" },

            };
            FontSizeCollection = new ObservableCollection<FontSizeSettingModel>(fontSizeList);

            _SystemConfigServices = new SystemConfigService();
            var configValue = _SystemConfigServices["FontSizeSetting"];
            // No stored setting means the middle size, value "1". The First call below requires
            // the stored value to be "0", "1" or "2" and throws otherwise.
            if (string.IsNullOrWhiteSpace(configValue))
            {
                configValue = "1";
            }
            SelectFontSize = fontSizeList.First(m => m.FontSizeValue == configValue);
        }
        public void SaveFontSizeSetting(string selectedSetting)
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // Stored before the resources are applied, so the saved choice remains even if a
                // resource update below throws and the exception is swallowed.
                _SystemConfigServices["FontSizeSetting"] = selectedSetting;

                // A non-numeric value is sized as 1 but still stored as given.
                if (!int.TryParse(selectedSetting, out var fontSizeValue))
                {
                    fontSizeValue = 1;
                }

                // Each resource is its base size plus 2 × value: for value 2, FS-14 becomes 18 and
                // FS-28 becomes 32; for 0 they stay 14 and 28. Preferences.Get returns the
                // computed number only when no "FontSize" preference exists; if one does, that
                // stored number is used for every key.
                Application.Current.Resources["FS-11"] = Preferences.Get("FontSize", (11 + 2 * fontSizeValue));
                Application.Current.Resources["FS-12"] = Preferences.Get("FontSize", (12 + 2 * fontSizeValue));
                Application.Current.Resources["FS-14"] = Preferences.Get("FontSize", (14 + 2 * fontSizeValue));
                Application.Current.Resources["FS-15"] = Preferences.Get("FontSize", (15 + 2 * fontSizeValue));
                Application.Current.Resources["FS-16"] = Preferences.Get("FontSize", (16 + 2 * fontSizeValue));
                Application.Current.Resources["FS-17"] = Preferences.Get("FontSize", (17 + 2 * fontSizeValue));
                Application.Current.Resources["FS-20"] = Preferences.Get("FontSize", (20 + 2 * fontSizeValue));
                Application.Current.Resources["FS-21"] = Preferences.Get("FontSize", (21 + 2 * fontSizeValue));
                Application.Current.Resources["FS-25"] = Preferences.Get("FontSize", (25 + 2 * fontSizeValue));
                Application.Current.Resources["FS-28"] = Preferences.Get("FontSize", (28 + 2 * fontSizeValue));

            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
    /// <summary>
    /// Pairs the label shown in the list with the string that is stored and used as the size step.
    /// </summary>
    public class FontSizeSettingModel
    {
        public FontSizeSettingModel()
        {
        }

        public string FontSizeName { get; set; }
        public string FontSizeValue { get; set; }
    }
}
