/*
 * Drives the member sign-in screen through three commands that run login, open the registration
 * terms page or open the forgot-password page. Login checks the phone number and password locally,
 * reads a device token from local storage and calls the member service. On a "0000" code it stores
 * the returned member record locally and then navigates to the member page. Each navigation step
 * first pops a matching popup and pushes the target page only when that page type is not already
 * on top of the navigation stack. GoMenuPageAsync pushes the index page and then strips login
 * pages left underneath it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Cores;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    /// <summary>
    /// 會員專案 - 登入 ViewModel
    /// </summary>
    public class MemberLoginViewModel : BaseViewModel, INotifyPropertyChanged
    {
        // -------------------- Value --------------------

        public string PhoneNbr { get; set; }
        /// <summary>
        /// Backing field for Password. The setter raises a change notification so the bound entry
        /// empties whenever Login resets the password. PhoneNbr is an auto-property and raises
        /// none.
        /// </summary>
        string _Password;
        public string Password
        {
            get { return this._Password; }
            set
            {
                this._Password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Assigned once in the constructor and bound by the view.
        /// </summary>
        public ICommand LoginCommand { get; set; }
        public ICommand RegisterCommand { get; set; }
        public ICommand ForgetPasswordCommand { get; set; }

        // -------------------- Func --------------------

        /// <summary>
        /// 會員專案 - 登入 ViewModel
        /// </summary>
        /// <param name="phoneNbr">
        /// 登入帳號
        /// </param>
        public MemberLoginViewModel(string phoneNbr)
        {
            // Each lambda becomes an async void action, so the command returns to the caller as
            // soon as the wrapped method first yields.
            LoginCommand = new Command(async () => await Login());
            RegisterCommand = new Command(async () => await Register());
            ForgetPasswordCommand = new Command(async () => await ForgetPassword());

            PhoneNbr = phoneNbr;
            // An empty start means the empty-password check in Login stops any attempt until the
            // user types something.
            Password = "";
        }

        /// <summary>
        /// 登入
        /// </summary>
        private async Task Login()
        {
            // A second tap while a login is running returns at once. The finally block clears
            // IsBusy on every exit path, including each validation return.
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;

            try
            {
                CommonService commonService = new CommonService();
                MemberService memberService = new MemberService();
                // Stays empty when no device record or stored token exists, and the empty string
                // is then passed to the service.
                string token = string.Empty;

                // Checks run in a fixed order: empty phone, empty password, phone format, password
                // length, then the letter-and-digit rule. The first failure shows its alert and
                // ends the attempt.
                if (string.IsNullOrEmpty(this.PhoneNbr))
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", "請輸入手機號碼。", "關閉");
                    return;
                }
                if (string.IsNullOrEmpty(this.Password))
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", "請輸入密碼。", "關閉");
                    return;
                }
                // The phone must be exactly 10 characters and pass IsNumber. For example,
                // "0912345678" passes, while the 9-character "091234567" fails.
                if (this.PhoneNbr.Length != 10 || commonService.IsNumber(this.PhoneNbr) == false)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", "手機號碼格式錯誤。", "關閉");
                    return;
                }
                // Length must lie in 6..20 inclusive. "abc12" (5) fails here; "abc123" (6) passes
                // and goes on to the mixed-character check.
                if (this.Password.Length > 20 || this.Password.Length < 6)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", "密碼格式錯誤。", "關閉");
                    return;
                }
                if (commonService.IsHasEnglishAndNumber(this.Password) == false)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", "密碼格式錯誤。", "關閉");
                    return;
                }

                DeviceDataBaseService deviceDataBaseService = new DeviceDataBaseService();
                // Reads the locally stored device record. A null record or a blank Token leaves
                // token empty.
                DeviceDataBase deviceDataBase = await deviceDataBaseService.GetDeviceAsync();
                if (deviceDataBase != null && string.IsNullOrEmpty(deviceDataBase.Token) == false)
                {
                    token = deviceDataBase.Token;
                }

                // Login returns the response directly rather than as an awaited task.
                var member = memberService.Login(this.PhoneNbr, this.Password, token);
                // A null response counts as failure and clears the password so the user must
                // re-enter it.
                if (member == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", "登入失敗", "關閉");
                    this.Password = string.Empty;
                    return;
                }
                // Only a Code of "0000" stores the record and navigates. Any other code falls
                // through to show the response's own Message.
                if (member.Code == "0000")
                {
                    MemberDataBaseService memberDataBaseService = new MemberDataBaseService();
                    // Builds a fresh local record from the response. Id is a new GUID on every
                    // successful login, and CreateTime is the device's local time.
                    MemberDataBase memberDataBase = new MemberDataBase();
                    memberDataBase.CreateTime = DateTime.Now;
                    memberDataBase.LoginPhoneNumber = member.Data.PhoneNum;
                    memberDataBase.Password = member.Data.MemberPassword.Password;
                    memberDataBase.IsPasswordReset = member.Data.MemberPassword.IsPasswordReset;
                    memberDataBase.VerifyCode = member.Data.MemberPassword.VerifyCode;
                    memberDataBase.MemberId = member.Data.MemberPassword.MemberId;
                    memberDataBase.Id = Guid.NewGuid().ToString();
                    // Saved before the connectivity check, so the record is kept even when the
                    // offline branch below stops navigation.
                    await memberDataBaseService.SaveMemberLoginInfoAsync(memberDataBase);

                    // 判斷網路是否是離線的
                    if (this.ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || this.ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
                    {
                        // ConnectStatus comes from the base view model. Both Unknown and None
                        // count as offline.
                        this.PopError("連線異常，請檢查網路連線");
                        return;
                    }

                    // Pops the top popup only when it is a MemberPage. PopAsync is started without
                    // await, so the push below can begin before the popup animation ends.
                    if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MemberPage))
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    }

                    // Pushes only when the stack is empty or its top is not already a MemberPage.
                    // The phone number passed comes from the response, not from the typed field.
                    if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberPage))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new MemberPage(member.Data.PhoneNum));
                    }
                    return;
                }

                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", member.Message, "關閉");
                this.Password = string.Empty;
                return;
            }
            catch (Exception ex)
            {
                var x = ex;
                // Any exception from validation, storage or the service call ends in the same
                // generic failure alert and a cleared password.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("捷粉登入", "登入失敗", "關閉");
                this.Password = string.Empty;
                return;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// 註冊頁
        /// </summary>
        private async Task Register()
        {
            // 判斷網路是否是離線的
            if (this.ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || this.ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
            {
                this.PopError("連線異常，請檢查網路連線");
                return;
            }

            // Same pop-then-push pattern as Login, here for the registration flow, which starts at
            // the terms page and carries the typed phone number.
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MemberRegisterPage))
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }

            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberRegisterTermPage))
            {
                // The push is started without await, so Register finishes before navigation does.
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new MemberRegisterTermPage(this.PhoneNbr));
            }
        }

        /// <summary>
        /// 忘記密碼頁
        /// </summary>
        private async Task ForgetPassword()
        {
            // 判斷網路是否是離線的
            if (this.ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || this.ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
            {
                this.PopError("連線異常，請檢查網路連線");
                return;
            }

            // Same pattern for the forgot-password page, which receives no phone number.
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MemberForgetPasswordPage))
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }

            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberForgetPasswordPage))
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new MemberForgetPasswordPage());
            }
        }

        /// <summary>
        /// Public entry point that pushes the index page, called with two empty strings, and then
        /// removes any login pages beneath it.
        /// </summary>
        public async Task GoMenuPageAsync()
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(Views.IndexPage))
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }

            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(IndexPage))
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new IndexPage("", ""));
            }
            // Runs after the push completes, so the login page now lies under the index page.
            this.RemoveMemberRelationPage();
        }

        /// <summary>
        /// Removes every MemberLoginPage below the top page of the navigation stack.
        /// </summary>
        public void RemoveMemberRelationPage()
        {
            //移除Login頁面
            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
            {
                // Works on a copy because RemovePage changes NavigationStack during the loop.
                // Reversing the copy walks from the top page downward.
                var navigationStacks = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.ToList();
                navigationStacks.Reverse();
                foreach (var page in navigationStacks)
                {
                    // The live top page is re-read on each pass and always kept. For [Main,
                    // MemberLoginPage, IndexPage] the login page is removed; for [Main,
                    // MemberLoginPage] nothing is removed.
                    if (page.GetType() == typeof(MemberLoginPage) && page != Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last())
                    {
                        Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(page);
                    }
                }
            }
        }
    }
}
