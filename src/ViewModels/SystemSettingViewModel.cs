/*
 * Builds the entries of the settings menu and opens a sub-page when an entry is tapped. The
 * constructor creates every command before it loads the menu, because each entry stores a
 * reference to a command in its TapCommand, and building the menu first would store nulls. Each
 * navigation handler pushes its page onto the main page's stack only when the stack is empty or a
 * page of that type is not already on top, so a repeated tap does not stack duplicates. Four of
 * the commands are bound to menu entries.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TorveNex.App.Models;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    public class SystemSettingViewModel : BaseViewModel
    {
        public SystemSettingViewModel()
        {
            SettingMenuCollection = new ObservableCollection<SettingMenu>();
            LoadSettingMenuCommand = new Command(() => ExecuteLoadSettingMenuCommand());
            ShortcutButtonCommand = new Command(() => ExecuteShortcutButtonCommand());
            IntellectualPropertyRightsStatementCommand = new Command(() => ExecuteIntellectualPropertyRightsStatementCommand());
            PtxApiUseAnnouncementCommand = new Command(() => ExecutePtxApiUseAnnouncementCommand());
            PrivacyPolicyCommand = new Command(() => ExecutePrivacyPolicyCommand());
            BroadcastCommand = new Command(() => ExecuteBroadcastCommand());
            FontSizeSettingCommand = new Command(() => ExecuteFontSizeSettingCommand());
            // Must stay after the command assignments above, or the menu entries would get null
            // tap commands.
            ExecuteLoadSettingMenuCommand();
        }

        /// <summary>
        /// The loader edits this collection in place with Clear and Add, and the collection raises
        /// its own change events, so no property notification is needed.
        /// </summary>
        public ObservableCollection<SettingMenu> SettingMenuCollection { get; set; }
        public Command LoadSettingMenuCommand { get; set; }
        public Command ShortcutButtonCommand { get; set; }
        public Command VersionNtificationCommand { get; set; }
        public Command IntellectualPropertyRightsStatementCommand { get; set; }
        public Command PtxApiUseAnnouncementCommand { get; set; }
        public Command PrivacyPolicyCommand { get; set; }
        public Command BroadcastCommand { get; set; }
        public Command FontSizeSettingCommand { get; set; }

        /// <summary>
        /// 7-3頁面瀏覽
        /// </summary>
        private void ExecuteShortcutButtonCommand()
        {
            // The check uses the exact runtime type of the top page, so a page of a derived type
            // would not count as a match.
            if (((Application.Current.MainPage).Navigation.NavigationStack.Count == 0)
                || ((Application.Current.MainPage).Navigation.NavigationStack.Last().GetType() != typeof(Views.ShortcutButtonPage)))
            {
                (Application.Current.MainPage).Navigation.PushAsync(new Views.ShortcutButtonPage());
            }
        }

        /// <summary>
        /// 7-5頁面瀏覽
        /// </summary>
        private void ExecuteIntellectualPropertyRightsStatementCommand()
        {
            // Same top-of-stack guard as the other handlers; no menu entry binds this command, so
            // it runs only through its public property.
            if (((Application.Current.MainPage).Navigation.NavigationStack.Count == 0)
                || ((Application.Current.MainPage).Navigation.NavigationStack.Last().GetType() != typeof(Views.IntellectualPropertyRightsStatementPage)))
            {
                (Application.Current.MainPage).Navigation.PushAsync(new Views.IntellectualPropertyRightsStatementPage());
            }
        }

        /// <summary>
        /// 7-6頁面瀏覽
        /// </summary>
        private void ExecutePtxApiUseAnnouncementCommand()
        {
            if (((Application.Current.MainPage).Navigation.NavigationStack.Count == 0)
                || ((Application.Current.MainPage).Navigation.NavigationStack.Last().GetType() != typeof(Views.PtxApiUseAnnouncementPage)))
            {
                (Application.Current.MainPage).Navigation.PushAsync(new Views.PtxApiUseAnnouncementPage());
            }
        }

        /// <summary>
        /// 7-7頁面瀏覽
        /// </summary>
        private void ExecutePrivacyPolicyCommand()
        {
            // Also unbound to any menu entry; it can run only through PrivacyPolicyCommand.
            if (((Application.Current.MainPage).Navigation.NavigationStack.Count == 0)
                || ((Application.Current.MainPage).Navigation.NavigationStack.Last().GetType() != typeof(Views.PrivacyPolicyPage)))
            {
                (Application.Current.MainPage).Navigation.PushAsync(new Views.PrivacyPolicyPage());
            }
        }
        /// <summary>
        /// 10-1頁面瀏覽
        /// </summary>
        private void ExecuteFontSizeSettingCommand()
        {
            if (((Application.Current.MainPage).Navigation.NavigationStack.Count == 0)
                || ((Application.Current.MainPage).Navigation.NavigationStack.Last().GetType() != typeof(Views.FontSettingPage)))
            {
                (Application.Current.MainPage).Navigation.PushAsync(new Views.FontSettingPage());
            }
        }

        /// <summary>
        /// 7-4頁面瀏覽
        /// </summary>
        private void ExecuteBroadcastCommand()
        {
            if (((Application.Current.MainPage).Navigation.NavigationStack.Count == 0)
                || ((Application.Current.MainPage).Navigation.NavigationStack.Last().GetType() != typeof(Views.BroadcastPage)))
            {
                (Application.Current.MainPage).Navigation.PushAsync(new Views.BroadcastPage());
            }
        }
        /// <summary>
        /// Rebuilds the menu from scratch; the order of the Add calls is the display order.
        /// </summary>
        private void ExecuteLoadSettingMenuCommand()
        {
            // IsBusy is shared with the base view model, so a busy flag left set by other work
            // skips the rebuild without notice.
            if (IsBusy)
                return;
#pragma warning disable CS0168 // 已宣告變數，但從未使用過該變數
            try
            {
                IsBusy = true;
                // Clearing first lets LoadSettingMenuCommand run again without duplicating
                // entries.
                SettingMenuCollection.Clear();

                // Each TapCommand holds the same command object that was created in the
                // constructor, so tapping an entry runs the matching handler above.
                SettingMenuCollection.Add(new SettingMenu
                {
                    Title = "選單設定",
                    IconSource = "SS_ICON1.png",
                    Description = "設定顯示、隱藏首頁功能選單\u200B",
                    TapCommand = this.ShortcutButtonCommand
                });
                SettingMenuCollection.Add(new SettingMenu
                {
                    Title = "推播通知",
                    IconSource = "SS_ICON2.png",
                    Description = "開啟、關閉推播通知\u200B",
                    TapCommand = this.BroadcastCommand
                });
                SettingMenuCollection.Add(new SettingMenu
                {
                    Title = "字型大小設定",
                    IconSource = "SS_ICON3.png",
                    Description = "設定字型大小",
                    TapCommand = this.FontSizeSettingCommand
                });
                // This entry opens the PtxApiUseAnnouncementPage handler, not the
                // intellectual-property page.
                SettingMenuCollection.Add(new SettingMenu
                {
                    Title = "版權宣告",
                    IconSource = "SS_ICON4.png",
                    Description = "版權宣告、版本說明",
                    TapCommand = this.PtxApiUseAnnouncementCommand
                });

            }
            catch (Exception)
            { }
            finally
            {
                // Runs even though the empty catch above discards any exception, so a failed build
                // still clears IsBusy and leaves the menu partly filled.
                IsBusy = false;
            }
#pragma warning restore CS0168 // 已宣告變數，但從未使用過該變數
        }
    }
}
