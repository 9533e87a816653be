/*
 * Drives the phone-number registration form in two steps. GetVerifyCode validates the phone number
 * and both passwords, then asks MemberService to send a verify code. Register checks the same
 * fields plus the code and submits them together with a device token read from
 * DeviceDataBaseService. Each backing-field property raises PropertyChanged under its own name so
 * the page updates. When the code request returns "0000", the phone and password fields are locked
 * and a one-second timer counts the verify button down; Reset unlocks and clears them. All three
 * commands share the IsBusy guard and report problems through DisplayAlert.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Models.Member;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberRegisterViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private string _PhoneNbr;
        public string PhoneNbr
        {
            get { return _PhoneNbr; }
            set { _PhoneNbr = value; OnPropertyChanged("PhoneNbr"); }
        }

        private bool _PhoneNbrEnabled;
        public bool PhoneNbrEnabled
        {
            get { return _PhoneNbrEnabled; }
            set { _PhoneNbrEnabled = value; OnPropertyChanged("PhoneNbrEnabled"); }
        }

        private string _Password;
        public string Password
        {
            get { return _Password; }
            set { _Password = value; OnPropertyChanged("Password"); }
        }

        private bool _PasswordEnabled;
        public bool PasswordEnabled
        {
            get { return _PasswordEnabled; }
            set { _PasswordEnabled = value; OnPropertyChanged("PasswordEnabled"); }
        }


        private string _CheckPassword;
        public string CheckPassword
        {
            get { return _CheckPassword; }
            set { _CheckPassword = value; OnPropertyChanged("CheckPassword"); }
        }

        /// <summary>
        /// This backing member is an auto-property that starts as true; the other Enabled flags
        /// stay false until the constructor sets them.
        /// </summary>
        private bool _CheckPasswordEnabled { get; set; } = true;
        public bool CheckPasswordEnabled
        {
            get { return _CheckPasswordEnabled; }
            set { _CheckPasswordEnabled = value; OnPropertyChanged("CheckPasswordEnabled"); }
        }



        private string _VerifyCode;
        public string VerifyCode
        {
            get { return _VerifyCode; }
            set { _VerifyCode = value; OnPropertyChanged("VerifyCode"); }
        }

        /// <summary>
        /// When it is non-empty, Register rejects any VerifyCode that differs from it; an empty
        /// value skips that check.
        /// </summary>
        private string _LabelVerifyCode;
        public string LabelVerifyCode
        {
            get { return _LabelVerifyCode; }
            set { _LabelVerifyCode = value; OnPropertyChanged("LabelVerifyCode"); }
        }

        private string _VerifyButtonText;
        public string VerifyButtonText
        {
            get { return _VerifyButtonText; }
            set { _VerifyButtonText = value; OnPropertyChanged("VerifyButtonText"); }
        }

        private Color _VerifyButtonColor;
        public Color VerifyButtonColor
        {
            get { return _VerifyButtonColor; }
            set { _VerifyButtonColor = value; OnPropertyChanged("VerifyButtonColor"); }
        }

        private bool _VerifyButtonIsEnabled;
        public bool VerifyButtonIsEnabled
        {
            get { return _VerifyButtonIsEnabled; }
            set { _VerifyButtonIsEnabled = value; OnPropertyChanged("VerifyButtonIsEnabled"); }
        }

        /// <summary>
        /// Seconds shown on the verify button during the countdown. The timer lowers it once per
        /// tick and puts it back to 60 when it reaches 0.
        /// </summary>
        private int _ReloadCountDown = 60;
        public int ReloadCountDown
        {
            get { return _ReloadCountDown; }
            set { _ReloadCountDown = value; OnPropertyChanged("ReloadCountDown"); }
        }

        public DateTime VerifyCodeDatetime { get; set; }

        public ICommand RegisterCommand { get; protected set; }
        public ICommand VerifyCodeCommand { get; protected set; }
        public ICommand ResetCommand { get; protected set; }

        public MemberRegisterViewModel(string phoneNbr)
        {
            VerifyButtonText = "發送驗證碼";
            VerifyButtonColor = Color.FromRgb(48, 156, 219);
            VerifyButtonIsEnabled = true;
            RegisterCommand = new Command(async () => await Register());
            VerifyCodeCommand = new Command(async () => await GetVerifyCode());
            ResetCommand = new Command(async () => await Reset());
            this.PhoneNbrEnabled = true;
            this.PasswordEnabled = true;
            this.CheckPasswordEnabled = true;
            // phoneNbr must not be null because Length is read. The number is prefilled only when
            // it is exactly 10 characters long; any other length leaves the field empty.
            if (phoneNbr.Length == 10)
            {
                this.PhoneNbr = phoneNbr;
            }
        }

        /// <summary>
        /// 取得驗證碼
        /// </summary>
        /// <returns></returns>
        async Task GetVerifyCode()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                //數字判斷
                var commonService = new CommonService();
                var memberService = new MemberService();
                // The null and empty checks come before the format checks so that Length is never
                // read on a null PhoneNbr or Password.
                if (string.IsNullOrEmpty(PhoneNbr))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "請輸入手機號碼。", "關閉");
                    return;
                }

                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(CheckPassword))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "請輸入密碼。", "關閉");
                    return;
                }

                // Example: "0912345678" passes if IsNumber accepts it; "912345678" fails on length
                // and "0812345678" fails on the "09" prefix.
                if (PhoneNbr.Length != 10 || !commonService.IsNumber(PhoneNbr) || !PhoneNbr.StartsWith("09"))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "手機號碼格式錯誤。", "關閉");
                    return;
                }

                // The allowed range is 6 to 20 characters inclusive: "abc123" passes, "abc12"
                // fails, and any 21-character password fails.
                if (Password.Length > 20 || Password.Length < 6)
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }

                if ((!commonService.IsHasEnglishAndNumber(Password)))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }

                // The passwords are compared only after both format checks, so a mismatch message
                // is shown only for a password that is otherwise valid.
                if (Password != CheckPassword)
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "確認密碼與所設定密碼不同，請重新輸入。", "關閉");
                    return;
                }

                // The call is not awaited and its result is read directly; a null result is
                // reported as the code not being sent.
                var mApiResult = memberService.GetVerifyCode(PhoneNbr);

                if (mApiResult == null)
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "無法發送驗證碼，請與客服人員聯絡。", "關閉");
                    return;
                }

                // Without braces, this if covers only the StartTimer call. Trace of the ticks: the
                // first tick shows "(60秒)" and sets 59, and so on down to the tick that shows
                // "(1秒)" and sets 0. That same tick then restores the text, resets the count to
                // 60, re-enables the button and returns false, which stops the timer after about
                // 60 seconds. Returning true keeps it ticking.
                if (mApiResult.Code == "0000")
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (this.ReloadCountDown > 0)
                    {
                        this.VerifyButtonIsEnabled = false;
                        this.VerifyButtonColor = Color.LightGray;
                        this.VerifyButtonText = "發送驗證碼(" + this.ReloadCountDown + "秒)";
                        this.ReloadCountDown -= 1;
                    }

                    if (this.ReloadCountDown == 0)
                    {
                        this.VerifyButtonText = "發送驗證碼";
                        this.ReloadCountDown = 60;
                        this.VerifyButtonColor = Color.FromRgb(48, 156, 219);
                        this.VerifyButtonIsEnabled = true;
                        return false;
                    }
                    return true;
                });

                // Locking the phone and password fields keeps the values the code was sent for
                // until Reset unlocks them.
                if (mApiResult.Code == "0000")
                {
                    this.PhoneNbrEnabled = false;
                    this.PasswordEnabled = false;
                    this.CheckPasswordEnabled = false;
                }

                // The server Message is shown whatever the Code, so both success and rejection
                // reach the user here.
                await Application.Current.MainPage.DisplayAlert("捷粉註冊", mApiResult.Message, "關閉");

            }
            catch (Exception error)
            {
                // Any exception, including one thrown by the services, ends with this generic
                // alert; finally still clears IsBusy.
                await Application.Current.MainPage.DisplayAlert("捷粉註冊", "取得驗證碼失敗", "關閉");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 註冊
        /// </summary>
        /// <returns></returns>
        async Task Register()
        {
            // Register repeats the GetVerifyCode field checks without the "09" prefix test. It
            // then requires a verify code before it calls the service.
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                //數字判斷
                var commonService = new CommonService();
                var memberService = new MemberService();
                // Stays empty when there is no device record or its Token is empty, so Register
                // receives "" rather than null.
                string token = string.Empty;
                if (string.IsNullOrEmpty(PhoneNbr))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "請輸入手機號碼。", "關閉");
                    return;
                }

                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(CheckPassword))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "請輸入密碼。", "關閉");
                    return;
                }


                if (PhoneNbr.Length != 10 || !commonService.IsNumber(PhoneNbr))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "手機號碼格式錯誤。", "關閉");
                    return;
                }

                if (Password.Length > 20 || Password.Length < 6)
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }

                if ((!commonService.IsHasEnglishAndNumber(Password)))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }

                if (Password != CheckPassword)
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "確認密碼與所設定密碼不同，請重新輸入。", "關閉");
                    return;
                }

                if (string.IsNullOrEmpty(VerifyCode))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "驗證碼未輸入，請輸入簡訊中的6碼數字。", "關閉");
                    return;
                }

                // Example: when LabelVerifyCode is "", any non-empty VerifyCode passes. When it is
                // "123456", a VerifyCode of "654321" is rejected.
                if ((VerifyCode != LabelVerifyCode) && (!string.IsNullOrEmpty(LabelVerifyCode)))
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "驗證碼錯誤，請輸入簡訊中的6碼數字。", "關閉");
                    return;
                }

                var deviceDataBaseService = new DeviceDataBaseService();
                var device = deviceDataBaseService.GetDevice(); ;
                if (device != null && !string.IsNullOrEmpty(device.Token))
                {
                    token = device.Token;
                }

                var mApiResult = memberService.Register(PhoneNbr, Password, VerifyCode, token);

                if (mApiResult == null)
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "註冊失敗", "關閉");
                    return;
                }
                // Only Code "0000" leads to clearing the member records, showing the success alert
                // and navigating to login. Every other code shows the server Message.
                if (mApiResult.Code == "0000")
                {
                    var memberDataBaseService = new MemberDataBaseService();
                    memberDataBaseService.DeleteAll();
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", "捷粉註冊成功，導向捷粉登入頁面。", "關閉");
                    // This check runs after registration has already succeeded and the alert has
                    // closed; with no network the user stays on this page.
                    if (ConnectStatus == Xamarin.Essentials.NetworkAccess.None || ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown)
                    {
                        PopError("連線異常，請檢查網路連線");
                        return;
                    }
                    if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(MemberLoginPage))
                    {
                        PopupNavigation.Instance.PopAsync(true);
                    }

                    if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLoginPage))
                    {
                        // The login page receives the registered PhoneNbr.
                        await Application.Current.MainPage.Navigation.PushAsync(new MemberLoginPage(PhoneNbr));
                    }

                    // This works like the Cancel cleanup but also removes MemberRegisterPage.
                    // Example: [Home, Login, Terms, Register, Login] becomes [Home, Login],
                    // because the top Login equals Last() and is kept.
                    if (Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
                    {
                        foreach (var item in Application.Current.MainPage.Navigation.NavigationStack.ToList())
                        {
                            if (item.GetType() == typeof(MemberLoginPage) || item.GetType() == typeof(MemberRegisterPage) || item.GetType() == typeof(MemberRegisterTermPage))
                            {
                                if (item != Application.Current.MainPage.Navigation.NavigationStack.Last())
                                {
                                    Application.Current.MainPage.Navigation.RemovePage(item);
                                }
                            }
                        }
                    }

                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("捷粉註冊", mApiResult.Message, "關閉");
                    return;
                }
            }
            catch (Exception error)
            {
                await Application.Current.MainPage.DisplayAlert("捷粉註冊", "註冊失敗", "關閉");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 畫面重設
        /// </summary>
        /// <returns></returns>
        async Task Reset()
        {
            // Reset clears the phone number, both passwords and LabelVerifyCode and unlocks the
            // fields. It leaves VerifyCode and any running countdown as they are, so the verify
            // button stays disabled until the countdown ends.
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                this.PhoneNbr = "";
                this.PhoneNbrEnabled = true;
                this.Password = "";
                this.PasswordEnabled = true;
                this.CheckPassword = "";
                this.CheckPasswordEnabled = true;
                this.LabelVerifyCode = "";
            }
            catch (Exception error)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
