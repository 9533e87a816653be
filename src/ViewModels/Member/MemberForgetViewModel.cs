/*
 * Backs the forgot-password screen. The member enters a 10-digit phone number and a new password,
 * requests an SMS verification code, and then submits the code to reset the password.
 * VerifyCodeCommand runs GetForgetPasswordVerifyCode, which checks the same fields as the reset,
 * asks MemberService for a code and, on "0000", starts a 60-second countdown that disables and
 * greys the send button. RestPasswordCommand runs RestPassword, which also requires the code and
 * sends the reset with the device token. On success it opens a MemberLoginPage and removes older
 * forget and login pages from the stack. Both commands share the inherited IsBusy guard, so only
 * one of them runs at a time.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Models;
using TorveNex.App.Models.Member;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberForgetViewModel : BaseViewModel, INotifyPropertyChanged
    {
        #region 欄位屬性
        private string _PhoneNbr;
        public string PhoneNbr
        {
            get { return _PhoneNbr; }
            set
            {
                _PhoneNbr = value;
                OnPropertyChanged(nameof(PhoneNbr));
            }
        }

        /// <summary>
        /// Bound to whether the phone entry is enabled. It is set false after a code is sent or a
        /// reset succeeds, so the number cannot be edited afterwards.
        /// </summary>
        private bool _PhoneNbrEnabled;
        public bool PhoneNbrEnabled
        {
            get { return _PhoneNbrEnabled; }
            set
            {
                _PhoneNbrEnabled = value;
                OnPropertyChanged(nameof(PhoneNbrEnabled));
            }
        }

        private string _Password;
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        private string _CheckPassword;
        public string CheckPassword
        {
            get { return _CheckPassword; }
            set
            {
                _CheckPassword = value;
                OnPropertyChanged(nameof(CheckPassword));
            }
        }

        private string _VerifyCode;
        public string VerifyCode
        {
            get { return _VerifyCode; }
            set
            {
                _VerifyCode = value;
                OnPropertyChanged(nameof(VerifyCode));
            }
        }

        private string _LabelVerifyCode;
        public string LabelVerifyCode
        {
            get { return _LabelVerifyCode; }
            set
            {
                _LabelVerifyCode = value;
                OnPropertyChanged(nameof(LabelVerifyCode));
            }
        }

        /// <summary>
        /// VerifyButtonText, VerifyButtonColor and VerifyButtonIsEnabled together drive the
        /// send-code button. The countdown timer changes all three and restores them when it
        /// reaches zero.
        /// </summary>
        private string _VerifyButtonText;
        public string VerifyButtonText
        {
            get { return _VerifyButtonText; }
            set
            {
                _VerifyButtonText = value;
                OnPropertyChanged(nameof(VerifyButtonText));
            }
        }

        private Color _VerifyButtonColor;
        public Color VerifyButtonColor
        {
            get { return _VerifyButtonColor; }
            set
            {
                _VerifyButtonColor = value;
                OnPropertyChanged(nameof(VerifyButtonColor));
            }
        }

        private bool _VerifyButtonIsEnabled;
        public bool VerifyButtonIsEnabled
        {
            get { return _VerifyButtonIsEnabled; }
            set
            {
                _VerifyButtonIsEnabled = value;
                OnPropertyChanged(nameof(VerifyButtonIsEnabled));
            }
        }

        /// <summary>
        /// Seconds left before another code can be requested. It starts at 60, drops by one on each
        /// timer tick and is set back to 60 when the countdown ends, so the next request also
        /// starts from a full minute.
        /// </summary>
        private int _ReloadCountDown = 60;
        public int ReloadCountDown
        {
            get { return _ReloadCountDown; }
            set
            {
                _ReloadCountDown = value;
                OnPropertyChanged(nameof(ReloadCountDown));
            }
        }
        #endregion

        #region 按鈕
        public ICommand RestPasswordCommand { get; protected set; }

        public ICommand VerifyCodeCommand { get; protected set; }
        #endregion

        #region 建構子
        /// <summary>
        /// Starts with the send button enabled in its normal blue, and with the phone entry
        /// editable and empty.
        /// </summary>
        public MemberForgetViewModel()
        {
            VerifyButtonText = "發送驗證碼";
            VerifyButtonColor = Color.FromRgb(48, 156, 219);
            VerifyButtonIsEnabled = true;

            RestPasswordCommand = new Command(async () => await RestPassword());
            VerifyCodeCommand = new Command(async () => await GetForgetPasswordVerifyCode());

            PhoneNbrEnabled = true;
            PhoneNbr = "";
        }
        #endregion

        #region 重設密碼
        private async Task RestPassword()
        {
            // Re-entry guard shared with GetForgetPasswordVerifyCode; the finally block clears
            // IsBusy on every exit, including the early returns.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                string token = string.Empty;
                CommonService service = new CommonService();
                MemberService memberService = new MemberService();
                if (string.IsNullOrEmpty(PhoneNbr))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"請輸入手機號碼。", "關閉");
                    return;
                }
                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(CheckPassword))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"請輸入密碼。", "關閉");
                    return;
                }
                // This runs after the empty checks, so reading Length is safe. Exactly 10
                // characters are required, so a 9-character entry is rejected before IsNumber is
                // called.
                if (PhoneNbr.Length != 10 || !service.IsNumber(PhoneNbr))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"手機號碼格式錯誤，請輸入10碼手機號碼", "關閉");
                    return;
                }
                if (Password.Length > 20 || Password.Length < 6)
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }
                if (!service.IsHasEnglishAndNumber(Password))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }
                if (Password != CheckPassword)
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"確認密碼與所設定密碼不同，請重新輸入。", "關閉");
                    return;
                }
                // The code is checked only for presence; its length and digits are not checked
                // locally.
                if (string.IsNullOrEmpty(VerifyCode))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"驗證碼未輸入，請輸入簡訊中的6碼數字。", "關閉");
                    return;
                }
                DeviceDataBaseService deviceDataBaseService = new DeviceDataBaseService();
                Models.SQLite.DataBase.DeviceDataBase deviceDataBase = deviceDataBaseService.GetDevice();
                if (deviceDataBase != null && !string.IsNullOrEmpty(deviceDataBase.Token))
                {
                    token = deviceDataBase.Token;
                }
                // The token is empty when no device record or device token is stored.
                var result = memberService.ForgotPassword(PhoneNbr, Password, VerifyCode, token);
                if (result == null)
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"重設密碼失敗", "關閉");
                    return;
                }
                if (result.Code == "0000")
                {
                    // Locks the phone entry once the reset has been accepted.
                    PhoneNbrEnabled = false;
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"重設密碼成功，導向捷粉登入頁面。", "關閉");

                    // With no connection or an unknown one, the method stops after the success
                    // alert and the member stays on this page.
                    if (ConnectStatus == Xamarin.Essentials.NetworkAccess.None || ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown)
                    {
                        PopError("連線異常，請檢查網路連線");
                        return;
                    }
                    if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(MemberLoginPage))
                    {
                        PopupNavigation.Instance.PopAsync();
                    }
                    // Pushes a login page only when the top is not already a MemberLoginPage,
                    // prefilled with the phone number just reset.
                    if (App.Current.MainPage.Navigation.NavigationStack.Count == 0 || App.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLoginPage))
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new MemberLoginPage(PhoneNbr));
                    }

                    if (App.Current.MainPage.Navigation.NavigationStack.Count > 0)
                    {
                        // Walks a copy of the stack, because RemovePage changes NavigationStack.
                        // Reassigning navList after a removal does not change the sequence this
                        // foreach is enumerating, which keeps walking the first copy.
                        var navList = App.Current.MainPage.Navigation.NavigationStack.ToList();
                        foreach (var nav in navList)
                        {
                            // Removes every MemberForgetPasswordPage and MemberLoginPage except
                            // the current top. Example: [other, MemberLoginPage,
                            // MemberForgetPasswordPage, MemberLoginPage] becomes [other,
                            // MemberLoginPage].
                            if (nav.GetType() == typeof(MemberForgetPasswordPage) || nav.GetType() == typeof(MemberLoginPage))
                            {
                                if (nav != App.Current.MainPage.Navigation.NavigationStack.Last())
                                {
                                    App.Current.MainPage.Navigation.RemovePage(nav);
                                    navList = App.Current.MainPage.Navigation.NavigationStack.ToList();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-"0000" codes show the server's message as it was received.
                    await App.Current.MainPage.DisplayAlert("忘記密碼", result.Message, "關閉");
                    return;
                }
            }
            catch (Exception err)
            {
                await App.Current.MainPage.DisplayAlert("忘記密碼", $"取得驗證碼失敗", "關閉");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region 發送驗證碼
        /// <summary>
        /// Runs the same phone and password checks as RestPassword before asking for a code, so a
        /// code is requested only once the new password is already valid. VerifyCode is not needed
        /// at this step.
        /// </summary>
        private async Task GetForgetPasswordVerifyCode()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                CommonService service = new CommonService();
                MemberService memberService = new MemberService();

                if (string.IsNullOrEmpty(PhoneNbr))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"請輸入手機號碼。", "關閉");
                    return;
                }
                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(CheckPassword))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"請輸入密碼。", "關閉");
                    return;
                }
                if (PhoneNbr.Length != 10 || !service.IsNumber(PhoneNbr))
                {
                    // The phone-format message here is shorter than the one RestPassword shows,
                    // but the rule is the same: exactly 10 characters that pass IsNumber.
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"手機號碼格式錯誤。", "關閉");
                    return;
                }
                if (Password.Length > 20 || Password.Length < 6)
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }
                if (!service.IsHasEnglishAndNumber(Password))
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }
                if (Password != CheckPassword)
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"確認密碼與所設定密碼不同，請重新輸入。", "關閉");
                    return;
                }

                // A null result means no code could be requested, and the button and countdown are
                // left unchanged.
                var result = memberService.GetForgetPasswordVerifyCode(PhoneNbr);
                if (result == null)
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", $"無法發送驗證碼，請與客服人員聯絡。", "關閉");
                    return;
                }

                // With no braces, this if covers only the StartTimer call. The countdown starts
                // only on "0000", and the second check below shows the alerts.
                if (result.Code == "0000")
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    // Each tick comes one second after the last. While the count is positive, the
                    // tick disables and greys the button and shows the current value before
                    // reducing it. Example: the first tick shows 60 seconds and leaves 59; the
                    // sixtieth tick shows 1 and leaves 0.
                    if (ReloadCountDown > 0)
                    {
                        // 關閉按鈕
                        VerifyButtonIsEnabled = false;
                        // 變換顏色
                        VerifyButtonColor = Color.LightGray;
                        VerifyButtonText = "發送驗證碼(" + ReloadCountDown-- + "秒)";
                    }
                    // Checked in the same tick as the decrement, so the tick that reaches 0 at
                    // once restores the text, the colour, the enabled state and the 60-second
                    // count.
                    if (ReloadCountDown == 0)
                    {
                        VerifyButtonText = "發送驗證碼";
                        ReloadCountDown = 60;
                        // 改為開啟
                        VerifyButtonColor = Color.FromRgb(48, 156, 219);
                        // 開啟按鈕
                        VerifyButtonIsEnabled = true;
                        // Returning false stops the Device timer; returning true at the end keeps
                        // it ticking every second.
                        return false;
                    }
                    return true;
                });

                // The phone entry is locked only when the code request succeeded; the server's
                // message is shown in both branches.
                if (result.Code == "0000")
                {
                    PhoneNbrEnabled = false;
                    await App.Current.MainPage.DisplayAlert("忘記密碼", result.Message, "關閉");
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("忘記密碼", result.Message, "關閉");
                    return;
                }
            }
            catch (Exception err)
            {
                // Exceptions from the check helpers or the service call end in a generic failure
                // alert, and finally still clears IsBusy.
                await App.Current.MainPage.DisplayAlert("忘記密碼", $"取得驗證碼失敗", "關閉");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
