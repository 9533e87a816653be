/*
 * Backs the change-password screen for a signed-in member. The bound PhoneNbr, OldPassword,
 * Password and CheckPassword properties raise change notifications, and ChangePasswordCommand runs
 * ChangePassword. ChangePassword checks the inputs locally, reads the stored login record and
 * device token from local databases, and calls MemberService.ChangePassword with the phone number
 * from that stored record. On a "0000" result it deletes the stored login data, asks the member to
 * sign in again and rearranges the navigation stack so a MemberLoginPage is on top. The inherited
 * IsBusy flag stops a second tap from starting another run while one is still awaiting.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberChangePasswordViewModel : BaseViewModel, INotifyPropertyChanged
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

        private string _OldPassword;
        public string OldPassword
        {
            get { return _OldPassword; }
            set
            {
                _OldPassword = value;
                OnPropertyChanged(nameof(OldPassword));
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
        #endregion

        #region 按鈕
        public ICommand ChangePasswordCommand { get; protected set; }
        #endregion

        #region 建構子
        /// <summary>
        /// phoneNbr is used only to prefill the MemberLoginPage opened after a successful change;
        /// the request itself uses the phone number from the stored login record. Password starts
        /// empty while OldPassword and CheckPassword start null, and the checks treat both cases
        /// the same through IsNullOrEmpty.
        /// </summary>
        public MemberChangePasswordViewModel(string phoneNbr)
        {
            Password = "";
            PhoneNbr = phoneNbr;

            // The command starts the async method without awaiting it; errors are handled by
            // ChangePassword's own try/catch.
            ChangePasswordCommand = new Command(async () => await ChangePassword());
        }
        #endregion

        #region 修改密碼
        private async Task ChangePassword()
        {
            // Re-entry guard: a tap during a run that is still awaiting returns at once. The
            // finally block clears IsBusy on every exit, including the early returns after each
            // alert.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                CommonService service = new CommonService();
                MemberService memberService = new MemberService();
                // Stays empty when no device record or device token is stored, and is then sent as
                // an empty string.
                string token = string.Empty;
                if (string.IsNullOrEmpty(OldPassword))
                {
                    await App.Current.MainPage.DisplayAlert("修改密碼", $"請輸入密碼。", "關閉");
                    return;
                }
                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(CheckPassword))
                {
                    await App.Current.MainPage.DisplayAlert("修改密碼", $"請輸入密碼。", "關閉");
                    return;
                }
                // Length must be 6 to 20 inclusive: a 5-character value and a 21-character value
                // are rejected, and a 6-character value moves on to the letter-and-digit check.
                if (Password.Length > 20 || Password.Length < 6)
                {
                    await App.Current.MainPage.DisplayAlert("修改密碼", $"密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }
                if (!service.IsHasEnglishAndNumber(Password))
                {
                    await App.Current.MainPage.DisplayAlert("修改密碼", $"密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。", "關閉");
                    return;
                }
                // This is compared only after the format checks, so a mismatch is reported only
                // for a new password that is already well formed.
                if (Password != CheckPassword)
                {
                    await App.Current.MainPage.DisplayAlert("修改密碼", $"確認密碼與所設定密碼不同，請重新輸入。", "關閉");
                    return;
                }
                MemberDataBaseService memberDataBaseService = new MemberDataBaseService();
                // The change request uses LoginPhoneNumber from this stored record. If no record
                // exists, no request is made and the method ends without any alert.
                Models.SQLite.DataBase.MemberDataBase memberDataBase = await memberDataBaseService.GetMemberLoginInfoAsync();
                DeviceDataBaseService deviceDataBaseService = new DeviceDataBaseService();
                Models.SQLite.DataBase.DeviceDataBase deviceDataBase = deviceDataBaseService.GetDevice();
                if (deviceDataBase != null && !string.IsNullOrEmpty(deviceDataBase.Token))
                {
                    token = deviceDataBase.Token;
                }
                if (memberDataBase != null)
                {
                    var result = memberService.ChangePassword(memberDataBase.LoginPhoneNumber, OldPassword, Password, token);
                    // A null result gets the same wrong-old-password message as the "OldPassword
                    // Error" code below.
                    if (result == null)
                    {
                        await App.Current.MainPage.DisplayAlert("修改密碼", $"請輸入正確舊密碼，若忘記舊密碼，請登出回到捷粉登入頁面，點擊「忘記密碼」重新設定密碼。", "關閉");
                        return;
                    }
                    if (result.Code == "0000")
                    {
                        // Stored login data is deleted right after success and before the
                        // connectivity check, so the member must sign in again even when
                        // navigation is skipped for lack of network.
                        await memberDataBaseService.DeleteAllAsync();
                        await App.Current.MainPage.DisplayAlert("修改密碼", $"修改密碼成功，請重新登入。", "關閉");

                        if (ConnectStatus == Xamarin.Essentials.NetworkAccess.None || ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown)
                        {
                            PopError("連線異常，請檢查網路連線");
                            return;
                        }
                        // Closes a MemberLoginPage shown as a popup so that it does not stay above
                        // the page stack.
                        if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(MemberLoginPage))
                        {
                            PopupNavigation.Instance.PopAsync();
                        }
                        // Pushes a login page only when the stack is empty or its top is not
                        // already a MemberLoginPage. The new page is prefilled with the phone
                        // number given to the constructor.
                        if (App.Current.MainPage.Navigation.NavigationStack.Count == 0 || App.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLoginPage))
                        {
                            await App.Current.MainPage.Navigation.PushAsync(new MemberLoginPage(PhoneNbr));
                        }
                        if (App.Current.MainPage.Navigation.NavigationStack.Count > 0)
                        {
                            // Iterates a copy, because RemovePage changes NavigationStack during
                            // the loop.
                            var navList = App.Current.MainPage.Navigation.NavigationStack.ToList();
                            foreach (var nav in navList)
                            {
                                // && binds tighter than ||, so every MemberPage is removed
                                // wherever it sits, while MemberLoginPage and
                                // MemberChangePasswordPage are removed only when they are not on
                                // top. Example: [other, MemberPage, MemberChangePasswordPage,
                                // MemberLoginPage] becomes [other, MemberLoginPage].
                                if (nav.GetType() == typeof(MemberPage) || 
                                    (nav.GetType() == typeof(MemberLoginPage) || nav.GetType() == typeof(MemberChangePasswordPage)) && nav != App.Current.MainPage.Navigation.NavigationStack.Last())
                                {
                                    App.Current.MainPage.Navigation.RemovePage(nav);

                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other non-"0000" code shows the server's message inside the failure
                        // alert.
                        if (result.Code == "OldPassword Error")
                        {
                            await App.Current.MainPage.DisplayAlert("修改密碼", $"請輸入正確舊密碼，若忘記舊密碼，請登出回到捷粉登入頁面，點擊「忘記密碼」重新設定密碼。", "關閉");
                            return;
                        }
                        await App.Current.MainPage.DisplayAlert("修改密碼", $"修改密碼失敗({result.Message})", "關閉");
                        return;
                    }
                }

            }
            catch (Exception err)
            {
                // An exception from the checks, the local reads, the service call or navigation
                // ends here in a generic failure alert, without the exception details.
                await App.Current.MainPage.DisplayAlert("修改密碼", $"修改密碼失敗", "關閉");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
