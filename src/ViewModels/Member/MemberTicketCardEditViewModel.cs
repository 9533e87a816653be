/*
 * A view model that renames an existing member card. It keeps the card and an editable copy of its
 * name. Edit checks the name, calls MemberService.EditCard and, on success, shows the card list
 * built from the returned cards. It then trims the navigation stack so only one list, history or
 * edit page remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Models.Member;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberTicketCardEditViewModel : BaseViewModel
    {
        private string _NewCardName;
        public string NewCardName
        {
            get { return _NewCardName; }
            set
            {
                _NewCardName = value;
                OnPropertyChanged("NewCardName");
            }
        }

        public ICommand EditCommand { get; set; }

        private MemberCard _MemberCard;
        public MemberCard MemberCard
        {
            get { return _MemberCard; }
            set
            {
                _MemberCard = value;
                OnPropertyChanged("MemberCard");
            }
        }

        public List<MemberCard> MemberCardList { get; set; }

        /// <summary>
        /// memberCard must not be null, because its CardName is read at once. NewCardName starts as
        /// the current name.
        /// </summary>
        public MemberTicketCardEditViewModel(MemberCard memberCard)
        {
            EditCommand = new Command(async () => { await Edit(); });
            NewCardName = memberCard.CardName;
            MemberCard = memberCard;
        }

        /// <summary>
        /// MemberCardList keeps the cards the page was opened with. The single-argument
        /// constructor leaves it null.
        /// </summary>
        public MemberTicketCardEditViewModel(List<MemberCard> memberCardList, MemberCard memberCard)
        {
            EditCommand = new Command(async () => { await Edit(); });
            MemberCardList = memberCardList;
            NewCardName = memberCard.CardName;
            MemberCard = memberCard;
        }

        /// <summary>
        /// IsBusy blocks repeated taps. The finally block resets it on every path, including the
        /// validation returns.
        /// </summary>
        private async Task Edit()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (string.IsNullOrEmpty(NewCardName))
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("編輯票卡", "請輸入卡片名稱。", "關閉");
                    return;
                }

                // For example, a 21-character name is rejected here before any service call.
                if (NewCardName.Length > 20)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("編輯票卡", "卡片名稱最多20字。", "關閉");
                    return;
                }

                MemberService memberService = new MemberService();
                // EditCard is called synchronously with the unchanged card and the new name.
                var result = memberService.EditCard(MemberCard, NewCardName);

                // Only a result with code "0000" leads to the alert and navigation below.
                if (result != null && result.Code == "0000")
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("編輯票卡", "編輯成功。", "關閉");
                    // When offline after a success, PopError is started without awaiting it, and
                    // the page stays where it is.
                    if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
                    {
                        PopError("連線異常，請檢查網路連線");
                        IsBusy = false;
                    }
                    else
                    {
                        // A card list left on top of the popup stack is closed first.
                        if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                        {
                            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberTicketCardPage))
                            {
                                //做最後一頁
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                            }
                        }

                        if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberTicketCardPage))
                        {
                            // The list shown is result.Data.MemberCards, which carries the new name.
                            // If the edited CardNvm is missing from the result, FirstOrDefault gives
                            // null, and the exception that follows ends at the failure alert below.
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new MemberTicketCardPage(MemberCard.PhoneNum, result.Data.MemberCards, result.Data.MemberCards.Where(x => x.CardNvm == MemberCard.CardNvm).FirstOrDefault().CardNvm));
                        }

                        if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
                        {
                            // The stack is copied before removing pages. Afterwards only the
                            // topmost list, history or edit page remains.
                            foreach (var page in Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.ToList())
                            {
                                if (page.GetType() == typeof(MemberTicketCardPage) ||
                                page.GetType() == typeof(MemberTicketCardHistoryPage) ||
                                page.GetType() == typeof(MemberTicketCardEditPage))
                                {
                                    if (page != Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last())
                                    {
                                        Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(page);
                                        Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.ToList();
                                    }
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from the navigation above, shows this one failure
                // alert.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("編輯票卡", "編輯失敗。", "關閉");
                return;
            }
            finally
            {
                IsBusy = false;
            }


        }

    }

}
