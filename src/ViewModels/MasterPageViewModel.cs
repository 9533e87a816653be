/*
 * Builds the fixed list of side-menu entries for the master page. The constructor creates the
 * collection and commands, then fills the list once. LoadMasterPageItemCommand refills it,
 * clearing first so repeated runs do not duplicate entries, and the base IsBusy flag skips a
 * refill while one is running.
 */
using System;
using TorveNex.App.Models;
using TorveNex.App.Views;
using Xamarin.Forms;
using TorveNex.App.Cores;
using System.Collections.ObjectModel;
using TorveNex.App.Services;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// Master Page, HomePage Menu
    /// </summary>
    public class MasterPageViewModel : BaseViewModel
    {
        /// <summary>
        /// 文章ViewModel - MasterPageItem
        /// </summary>
        public ObservableCollection<MasterPageItem> MasterPageItemCollection { get; set; }

        /// <summary>
        /// 重新取得MasterPageItemCommand
        /// </summary>
        public Command LoadMasterPageItemCommand { get; set; }

        /// <summary>
        /// 前往Event Command
        /// </summary>
        public Command EventCommand { get; set; }

        /// <summary>
        /// constructors
        /// </summary>
        public MasterPageViewModel()
        {
            MasterPageItemCollection = new ObservableCollection<MasterPageItem>();
            // The commands are created before the first fill, so the entries that reference
            // EventCommand receive a non-null command.
            LoadMasterPageItemCommand = new Command(() => ExecuteMasterPageItemCommand());
            EventCommand = new Command(() => ExecuteEventCommand());
            ExecuteMasterPageItemCommand();

        }

        /// <summary>
        /// 重新整理文章MasterPageItem
        /// </summary>
        /// <returns></returns>
        private void ExecuteMasterPageItemCommand()
        {
            // A refill started while IsBusy is set returns without changing the list.
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                // Clearing before adding keeps the list at six entries however often the command
                // runs. Only the first two entries carry EventCommand as their target; the other
                // four have none.
                MasterPageItemCollection.Clear();
                MasterPageItemCollection.Add(new MasterPageItem()
                {
                    Title = "回首頁",
                    IconSource = "H_ICON1.png",
                    Desc = "返回APP主頁面",
                    TargetCommand = EventCommand,
                });
                MasterPageItemCollection.Add(new MasterPageItem()
                {
                    Title = "公告訊息",
                    IconSource = "H_ICON2.png",
                    Desc = "最新公告、活動訊息",
                    TargetCommand = EventCommand
                });
                MasterPageItemCollection.Add(new MasterPageItem()
                {
                    Title = "捷運車站",
                    IconSource = "H_ICON3.png",
                    Desc = "票價車程、車站介紹、轉乘導引、景點商家"
                });
                MasterPageItemCollection.Add(new MasterPageItem()
                {
                    Title = "旅客服務",
                    IconSource = "H_ICON4.png",
                    Desc = "誤點證明、旅客信箱、計程車服務"
                });
                MasterPageItemCollection.Add(new MasterPageItem()
                {
                    Title = "捷伴台中遊",
                    IconSource = "H_ICON5.png",
                    Desc = "綠線吃喝玩樂攻略、特色商家介紹"
                });
                MasterPageItemCollection.Add(new MasterPageItem()
                {
                    Title = "設定",
                    IconSource = "H_ICON6.png",
                    Desc = "選單推播、字型大小、版權宣告"
                });
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Released in finally, so an exception while building does not block later
                // refills.
                IsBusy = false;
            }
        }
        private void ExecuteEventCommand()
        {
        }
    }
}
