/*
 * A view model for adding a ticket card, where the card number is either typed into CardOutsideNbr
 * or read from an NFC tag into CardInsideNbr. The constructor loads the card types and wires the
 * commands. ReadNFCCommand switches the view into NFC mode, subscribes the three tag handlers and
 * starts listening. Each handler turns the tag's hex number into a decimal string.
 * KeyinModeCommand, ClearCommand and StopReadNFCCommand unsubscribe the handlers and stop
 * listening. IsInsideNbrShow is shared state: it marks NFC mode for the handlers, the blink timer
 * and the card-type setter. Save checks the input, calls MemberService.SaveTicketCard and, on
 * success, moves to the card list page.
 */
using Newtonsoft.Json.Linq;
using Plugin.NFC;
using Rg.Plugins.Popup.Services;
using System;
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
    /// <summary>
    /// Binds to the add-card page; IsBusy and ConnectStatus come from BaseViewModel.
    /// </summary>
    public class MemberTicketCardAddViewModel: BaseViewModel
    {
        private string _PhoneNbr;        
        public string PhoneNbr 
        {
            get { return _PhoneNbr; }
            set
            {
                _PhoneNbr = value;
                OnPropertyChanged("PhoneNbr");
            }
        }

        private string _CardName;
        public string CardName 
        {
            get { return _CardName; }
            set
            {
                _CardName = value;
                OnPropertyChanged("CardName");
            }
        }
        /// <summary>
        /// Holds the typed card number. Save checks its length only when it is non-empty.
        /// </summary>
        private string _CardOutsideNbr;
        public string CardOutsideNbr 
        {
            get { return _CardOutsideNbr; }
            set
            {
                _CardOutsideNbr = value;
                OnPropertyChanged("CardOutsideNbr");
            }
        }
        /// <summary>
        /// True in key-in mode. Every place that sets it also sets IsInsideNbrShow to the opposite
        /// value.
        /// </summary>
        private bool _IsOutsideNbrShow;
        public bool IsOutsideNbrShow
        {
            get { return _IsOutsideNbrShow; }
            set
            {
                _IsOutsideNbrShow = value;
                OnPropertyChanged("IsOutsideNbrShow");
            }
        }

        /// <summary>
        /// Holds the decimal number written by the NFC handlers, or "" after a reset.
        /// </summary>
        private string _CardInsideNbr;
        public string CardInsideNbr 
        {
            get { return _CardInsideNbr; }
            set
            {
                _CardInsideNbr = value;
                OnPropertyChanged("CardInsideNbr");
            }
        }

        /// <summary>
        /// True while in NFC mode. The handlers write a number only while it is true, and the
        /// card-type setter refuses type "11" while it is true.
        /// </summary>
        private bool _IsInsideNbrShow;
        public bool IsInsideNbrShow
        {
            get { return _IsInsideNbrShow; }
            set
            {
                _IsInsideNbrShow = value;
                OnPropertyChanged("IsInsideNbrShow");
            }
        }

        public ICommand ReadNFCCommand { get; protected set; }
        public ICommand StopReadNFCCommand { get; protected set; }
        public ICommand SaveCommand { get; protected set; }
        public ICommand ClearCommand { get; protected set; }

        /// <summary>
        /// One of the two mode buttons is White and the other Transparent. The constructor,
        /// KeyinMode and ReadNFCCommand set the pair; Clear leaves it unchanged.
        /// </summary>
        private Color _KeyinModeBackground;
        public ICommand KeyinModeCommand { get; protected set; }
        public Color KeyinModeBackground
        {
            get { return _KeyinModeBackground; }
            set
            {
                _KeyinModeBackground = value;
                OnPropertyChanged("KeyinModeBackground");
            }
        }
        private Color _NfcModeBackground;        
        public Color NfcModeBackground
        {
            get { return _NfcModeBackground; }
            set
            {
                _NfcModeBackground = value;
                OnPropertyChanged("NfcModeBackground");
            }
        }

        private CommonService CommonService;
        private MemberService MemberService;

        private System.Collections.ObjectModel.ObservableCollection<MemberCardType> _MemberCardTypeCollection;
        public System.Collections.ObjectModel.ObservableCollection<MemberCardType> MemberCardTypeCollection
        {
            get { return _MemberCardTypeCollection; }
            set
            {
                _MemberCardTypeCollection = value;
                OnPropertyChanged("MemberCardTypeCollection");
            }
        }

        private string _NFCMessage;
        public string NFCMessage
        {
            get { return _NFCMessage; }
            set
            {
                _NFCMessage = value;
                OnPropertyChanged("NFCMessage");
            }
        }
        private string _CardNumberTitleText;
        public string CardNumberTitleText
        {
            get { return _CardNumberTitleText; }
            set
            {
                _CardNumberTitleText = value;
                OnPropertyChanged("CardNumberTitleText");
            }
        }

        /// <summary>
        /// The blink timer toggles this every 500 ms, and a handler sets it to true once a number
        /// is read.
        /// </summary>
        private bool _NfcMessageShow;
        public bool NfcMessageShow
        {
            get { return _NfcMessageShow; }
            set
            {
                _NfcMessageShow = value;
                OnPropertyChanged("NfcMessageShow");
            }
        }



        /// <summary>
        /// nextNumber is appended to the default card name. LoadMemberCardType is async void and is
        /// not awaited, so the constructor returns while the card types are still loading and
        /// IsBusy is still set.
        /// </summary>
        public MemberTicketCardAddViewModel(string phoneNbr, string nextNumber)
        {
            NFCMessage = "票卡感應中．．．";
            CardName = "我的票卡" + nextNumber;
            CardNumberTitleText = "票卡號碼";
            IsInsideNbrShow = false;
            IsOutsideNbrShow = true;
            MemberCardTypeCollection = new System.Collections.ObjectModel.ObservableCollection<MemberCardType>();
            CommonService = new CommonService();
            MemberService = new MemberService();
            KeyinModeCommand = new Command(() => { KeyinMode(); });
            KeyinModeBackground = Color.White;
            NfcModeBackground = Color.Transparent;
            LoadMemberCardType();
            PhoneNbr = phoneNbr;


            // Save and the NFC command are async lambdas inside Command, so the callers do not
            // await them.
            SaveCommand = new Command(async () => { await Save(); });
            ClearCommand = new Command(() => { Clear(); });
            ReadNFCCommand = new Command(async () =>
            {
                // The checks run in order: a card type must be chosen, it must not be "11", and
                // NFC must be available and enabled. Each failure shows one alert and leaves the
                // mode unchanged.
                if (SelectedMemberCardType == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請先選擇票卡種類。", "關閉");
                    return;
                }
                else
                {
                    if (SelectedMemberCardType.CardTypeId == "11")
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "愛金卡不支援NFC感應。", "關閉");
                        return;
                    }
                    else
                    {
                        if (!CrossNFC.Current.IsAvailable)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "您的手機未支援NFC感應，請手動輸入票卡號碼。", "關閉");
                            return;
                        }
                        else
                        {
                            if (!CrossNFC.Current.IsEnabled)
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "您的手機未開啟NFC感應，請先開啟後感應。", "關閉");
                                return;
                            }
                            else
                            {
                                CardNumberTitleText = "感應票卡卡號";
                                // This is read before IsInsideNbrShow is set. If the view is
                                // already in NFC mode and no number has been read, the earlier
                                // timer is still running, so a second tap starts no second timer.
                                bool blinking = IsInsideNbrShow && string.IsNullOrEmpty(CardInsideNbr);
                                IsOutsideNbrShow = false;
                                IsInsideNbrShow = true;
                                // Only CardInsideNbr is kept in NFC mode, so Save then receives an
                                // empty outside number.
                                CardOutsideNbr = "";
                                KeyinModeBackground = Color.Transparent;
                                NfcModeBackground = Color.White;
                                // Handlers are subscribed before listening starts so that an early
                                // tag is not missed, once however often the button is tapped.
                                // StopReadNFCCommand removes the same three handlers.
                                UnsubscribeEvents();
                                SubscribeEvents();
                                StartListen();
                                // The 500 ms timer makes the prompt blink; one runs while in NFC
                                // mode. It stops itself on the first tick after a tag fills
                                // CardInsideNbr or after the view leaves NFC mode.
                                if (!blinking)
                                Device.StartTimer(new System.TimeSpan(0, 0, 0, 0, 500), () =>
                                {
                                    // The timer returns false to stop. That happens on the first
                                    // tick after a handler fills CardInsideNbr, or after KeyinMode
                                    // or Clear sets IsInsideNbrShow to false.
                                    if (IsInsideNbrShow == true && string.IsNullOrEmpty(CardInsideNbr))
                                    {
                                        NfcMessageShow = !NfcMessageShow;
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                });
                            }
                        }
                    }
                }
            });

            // Unsubscribing first means a tag that arrives while listening stops reaches no
            // handler.
            StopReadNFCCommand = new Command(() => {
                UnsubscribeEvents();
                CrossNFC.Current.StopListening();
            });

        }

        /// <summary>
        /// IsBusy also guards Save, so a Save issued while the types are loading returns without
        /// doing anything. An exception here is reported like a missing list.
        /// </summary>
        private async void LoadMemberCardType()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                MemberService memberService = new MemberService();
                // GetMemberCardType is a synchronous call, so it blocks the calling thread until
                // the service returns.
                var memberCardTypeCollection = memberService.GetMemberCardType();

                if (memberCardTypeCollection != null)
                {
                    // The whole collection is replaced rather than filled item by item, so the
                    // single PropertyChanged lets the picker rebind.
                    MemberCardTypeCollection = new System.Collections.ObjectModel.ObservableCollection<MemberCardType>(memberCardTypeCollection);
                }
                else
                {
                    await PopError("取得票卡類型異常，請檢查網路連線狀況");
                }

            }
            catch (Exception ex)
            {
                await PopError("取得票卡類型異常，請檢查網路連線狀況");
            }
            finally
            {
                IsBusy = false;
            }

        }
        /// <summary>
        /// This resets both numbers and the NFC prompt and returns the buttons to key-in colours.
        /// It then stops NFC and ignores any exception from stopping.
        /// </summary>
        private void KeyinMode()
        {
            NFCMessage = "票卡感應中．．．";
            NfcMessageShow = false;
            IsInsideNbrShow = false;
            IsOutsideNbrShow = true;
            CardInsideNbr = "";
            CardOutsideNbr = "";
            KeyinModeBackground = Color.White;
            NfcModeBackground = Color.Transparent;
            try
            {
                StopReadNFCCommand.Execute(null);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// This is like KeyinMode but keeps the current button backgrounds and NfcMessageShow as
        /// they are.
        /// </summary>
        private void Clear()
        {
            IsInsideNbrShow = false;
            IsOutsideNbrShow = true;
            CardInsideNbr = "";
            CardOutsideNbr = "";
            NFCMessage = "票卡感應中．．．";
            try
            {
                StopReadNFCCommand.Execute(null);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// While IsBusy is set, Save returns at once, and so does a second tap. The finally block
        /// clears IsBusy on every path, including the early returns after each alert.
        /// </summary>
        private async Task Save()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {

                try
                {
                    #region 驗證
                    if (SelectedMemberCardType == null)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請選擇票卡種類。", "關閉");
                        return;
                    }
                    if (string.IsNullOrEmpty(this.CardName))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請輸入票卡自訂名稱。", "關閉");
                        return;
                    }
                    // The name is limited to 50 characters here. Whatever the service enforces
                    // beyond that reaches this method only through its response.
                    if (this.CardName.Length > 50)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "票卡自訂名稱字數限制50字。", "關閉");
                        return;
                    }
                    // One number is enough. In NFC mode CardOutsideNbr has been cleared, so the
                    // check passes on CardInsideNbr alone.
                    if (string.IsNullOrEmpty(this.CardOutsideNbr) && string.IsNullOrEmpty(this.CardInsideNbr))
                    {
                        
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請輸入票卡號碼。", "關閉");
                        return;
                    }
                    // Length rules apply only to a typed number; an NFC number is never
                    // length-checked. For example, type "2" with 12 digits is rejected, while 10
                    // or 16 digits pass. Type "9" accepts 11 or 16 digits, and type "11" accepts
                    // only 16. Other types are not checked.
                    if (!string.IsNullOrEmpty(this.CardOutsideNbr))
                    {
                        if (SelectedMemberCardType.CardTypeId == "2" && this.CardOutsideNbr.Length != 10 && this.CardOutsideNbr.Length != 16)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請輸入正確卡號，或點擊「卡號位置範例」說明，「悠遊卡」卡號為10碼或16碼。", "關閉");
                            return;
                        }

                        if (SelectedMemberCardType.CardTypeId == "9" && this.CardOutsideNbr.Length != 11 && this.CardOutsideNbr.Length != 16)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請輸入正確卡號，或點擊「卡號位置範例」說明，「一卡通」卡號為11碼或16碼。", "關閉");
                            return;
                        }

                        if (SelectedMemberCardType.CardTypeId == "11" && this.CardOutsideNbr.Length != 16)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請輸入正確卡號，或點擊「卡號位置範例」說明，「愛金卡」卡號為16碼。", "關閉");
                            return;
                        }

                    }

                    // 呼叫服務
                    var response = MemberService.SaveTicketCard(this.PhoneNbr, SelectedMemberCardType.CardTypeId, this.CardName, this.CardInsideNbr, this.CardOutsideNbr);
                    // A null response and any code other than "0000" each end at an alert; only
                    // "0000" goes on to navigation.
                    if (response == null)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "票卡名稱太長，請輸入20字內票卡名稱。", "關閉");
                        return;
                    }
                    else if (response.Code == "0000")
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "票卡新增成功。", "關閉");
                        // The success alert is shown before the network check. When offline,
                        // PopError is started without awaiting it and no navigation happens.
                        if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
                        {
                            PopError("連線異常，請檢查網路連線");
                            IsBusy = false;
                        }
                        else
                        {
                            // A card-list page left on the popup stack is dismissed before the
                            // navigation below.
                            if (PopupNavigation.PopupStack.Count > 0)
                            {
                                // Only a card page on top of the popup stack is popped. A
                                // different popup on top leaves the stack as it is.
                                if (PopupNavigation.PopupStack.Last().GetType() == typeof(MemberTicketCardPage))
                                {
                                    //做最後一頁
                                    await PopupNavigation.Instance.PopAsync(true);
                                }
                            }

                            // The card list is pushed only when it is not already on top.
                            // selectedCard matches a returned card on either number; with no
                            // list returned, the card page fetches the cards itself.
                            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberTicketCardPage))
                            {
                                // This matches on either number, so a typed or an NFC-read card
                                // can be found. For example, CardOutsideNbr "1234567890" matches a
                                // card whose CardNvm equals it. A null MemberCards gives null
                                // through ?.
                                MemberCard selectedCard = response.Data.MemberCards?.Where(x =>
                                x.CardNvm == CardOutsideNbr || x.CardDes == CardInsideNbr
                            ).FirstOrDefault();

                                if (response.Data.MemberCards != null)
                                {
                                    // Sorting happens after selectedCard is found, so it only
                                    // affects the order the page shows.
                                    response.Data.MemberCards = response.Data.MemberCards.OrderBy(x => x.Id).ToList();
                                }
                                // The card page receives the matched card's CardDes, or "" when
                                // nothing matched.
                                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new MemberTicketCardPage(this.PhoneNbr, response.Data.MemberCards, selectedCard == null ? "" : selectedCard.CardDes));
                            
                            }

                            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
                            {
                                // Iterating a ToList copy lets RemovePage run during the loop.
                                // Every list, add or terms page except the top one is removed, so
                                // Back does not return to the add flow.
                                foreach (var page in Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.ToList())
                                {
                                    if (page.GetType() == typeof(MemberTicketCardPage) ||
                                    page.GetType() == typeof(MemberTicketCardAddPage) ||
                                    page.GetType() == typeof(MemberTicketCardTermsPage))
                                    {
                                        if (page != Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last())
                                        {
                                            Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(page);
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", response.Message, "關閉");
                        return;
                    }
                    #endregion
                }
                catch (Exception e)
                {
                    // Any exception in validation, the service call or navigation ends at this
                    // same alert, and the finally block then resets IsBusy.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "請輸入正確卡號，或點擊「卡號位置範例」說明。", "關閉");
                }


            }
            finally
            {
                IsBusy = false;
            }

        }


        /// <summary>
        /// UnsubscribeEvents is always called before this, so each handler is attached at most
        /// once.
        /// </summary>
        private void SubscribeEvents()
        {
            CrossNFC.Current.OnTagDiscovered += OnTagDiscovered;
            CrossNFC.Current.OnMessageReceived += OnMessageReceived;
            CrossNFC.Current.OnMessagePublished += OnMessagePublished;
        }

        /// <summary>
        /// Removing a handler that is not attached leaves the event unchanged, so this is harmless
        /// on the first call.
        /// </summary>
        private void UnsubscribeEvents()
        {
            CrossNFC.Current.OnTagDiscovered -= OnTagDiscovered;
            CrossNFC.Current.OnMessageReceived -= OnMessageReceived;
            CrossNFC.Current.OnMessagePublished -= OnMessagePublished;
        }


        /// <summary>
        /// If StartListening throws, the handlers are detached again, so no subscription is left
        /// without a listener. The error is only written to the console.
        /// </summary>
        private void StartListen()
        {
            try
            {
                CrossNFC.Current.StartListening();
            }
            catch (Exception ex)
            {
                UnsubscribeEvents();
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The tag's SerialNumber is read as hexadecimal and stored in decimal. For example, "04A1"
        /// becomes "1185".
        /// </summary>
        private void OnMessagePublished(Plugin.NFC.ITagInfo tagInfo)
        {
            if (IsInsideNbrShow == true)
            {
                // reader
                CardInsideNbr = Convert.ToInt64(tagInfo.SerialNumber, 16).ToString();

                if (!string.IsNullOrEmpty(CardInsideNbr))
                {
                    NFCMessage = "票卡感應完成";
                    NfcMessageShow = true;
                    IsInsideNbrShow = true;
                    IsOutsideNbrShow = false;
                }
            }
        }

        /// <summary>
        /// Here the number comes from Identifier with its byte order reversed. For example, bytes
        /// 04 A1 become "A104", which is 41220.
        /// </summary>
        private void OnMessageReceived(Plugin.NFC.ITagInfo tagInfo)
        {
            if (IsInsideNbrShow == true)
            {
                var tagId = tagInfo.SerialNumber;
                tagId = Plugin.NFC.NFCUtils.ByteArrayToHexString(Enumerable.Reverse(tagInfo.Identifier).ToArray(), null);

                // The value is parsed as Int64, as in the other two handlers, so up to 7
                // identifier bytes give a positive number.
                CardInsideNbr = Convert.ToInt64(tagId, 16).ToString();
                if (!string.IsNullOrEmpty(CardInsideNbr))
                {
                    NFCMessage = "票卡感應完成";
                    NfcMessageShow = true;
                    IsInsideNbrShow = true;
                    IsOutsideNbrShow = false;
                }
            }
        }

        /// <summary>
        /// This does the same as OnMessagePublished, so whichever event fires first fills
        /// CardInsideNbr.
        /// </summary>
        private void OnTagDiscovered(Plugin.NFC.ITagInfo tagInfo, bool format)
        {
            if (IsInsideNbrShow == true)
            {
                // reader
                CardInsideNbr = Convert.ToInt64(tagInfo.SerialNumber, 16).ToString();
                if (!string.IsNullOrEmpty(CardInsideNbr))
                {
                    NFCMessage = "票卡感應完成";
                    IsInsideNbrShow = true;
                    NfcMessageShow = true;
                    IsOutsideNbrShow = false;
                }
            }
        }



        /// <summary>
        /// The selected card type drives the NFC checks and Save's length rules.
        /// </summary>
        private MemberCardType _SelectedMemberCardType;
        public MemberCardType SelectedMemberCardType
        {
            get { return _SelectedMemberCardType; }
            set
            {
                // In NFC mode, choosing type "11" keeps the previous type. The alert is started
                // without awaiting it, and PropertyChanged still fires so the picker shows the
                // kept value again.
                if (value != null && this.IsInsideNbrShow == true && value.CardTypeId == "11")
                {
                    ShowNotChangeCardTypeMessageAsync();
                    value = _SelectedMemberCardType;
                }
                _SelectedMemberCardType = value;
                OnPropertyChanged("SelectedMemberCardType");
            }
        }

        public async Task ShowNotChangeCardTypeMessageAsync()
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("新增票卡", "愛金卡不支援NFC 感應。", "關閉");
        }
    }
}
