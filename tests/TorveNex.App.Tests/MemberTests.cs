using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Platform;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.ViewModels.Member;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>The member area's jobs (issue 5), each from a started app.</summary>
    public class MemberTests
    {
        public MemberTests() => AppFixture.Start();

        /// <summary>A member registered at the Backend; logged in on the phone as the login job stores it, unless not asked.</summary>
        static string Member(bool loggedIn = true)
        {
            var phone = "09" + Random.Shared.Next(10000000, 99999999);
            var service = new MemberService();
            Assert.Equal("0000", service.Register(phone, "abc123", service.GetVerifyCode(phone).Data.MemberPassword.VerifyCode, "").Code);
            var members = new MemberDataBaseService();
            members.DeleteAll();
            if (loggedIn)
                members.SaveMemberLoginInfoAsync(new MemberDataBase { Id = phone, CreateTime = DateTime.Now, LoginPhoneNumber = phone,
                    MemberId = service.Login(phone, "abc123", "").Data.MemberPassword.MemberId }).Wait();
            return phone;
        }

        static T Open<T>(App app, Func<T> make) where T : Page
        {
            var page = Phone.Invoke(() => { var p = make(); Nav(app).PushAsync(p); return p; });
            Until(() => Top(app) == page);
            return page;
        }

        /// <summary>The app started once the 1 s timer of a member page built by an earlier test (it drops login pages) is done.</summary>
        static App StartAfterMemberPages()
        {
            Phone.Run(TimeSpan.FromSeconds(1.1));
            return StartApp();
        }

        static T Ctx<T>(App app) => (T)Phone.Invoke(() => Top(app).BindingContext);
        static void Run(ICommand command) => Phone.Invoke(() => command.Execute(null));
        static void Alert(string message)
        {
            Until(() => LastAlert()?.Message == message);
            LastAlert().Answer("關閉");
        }
        static List<Page> Stack(App app) => Phone.Invoke(() => Nav(app).Navigation.NavigationStack.ToList());
        static void Back(App app) => Phone.Invoke(() => Nav(app).PopAsync());
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));
        static string Url(App app) => ((WebViewPage)Top(app)).vm.WebViewUrl;

        [Fact]
        public void MemberButtonOpensLoginOrTheMemberPage()
        {
            new MemberDataBaseService().DeleteAll();
            var app = StartAfterMemberPages();
            var home = Vm(app);
            Until(() => home.IsLoginedSource == "login.png");
            Run(home.MemberCommand);
            Until(() => Top(app) is MemberLoginPage);

            var phone = Member();
            Back(app);
            Phone.Invoke(() => home.CheckAppMemberDataBase());
            Assert.Equal("logined.png", home.IsLoginedSource);
            Run(home.MemberCommand);
            Until(() => Top(app) is MemberPage);
            Assert.Equal(phone, Ctx<MemberPageViewModel>(app).PhoneNbr);
        }

        [Fact]
        public void LoginOpensTheMemberPageAndTheLoginPageGoes()
        {
            var phone = Member(loggedIn: false);
            var app = StartAfterMemberPages();
            Open<MemberLoginPage>(app, () => new MemberLoginPage(""));
            var vm = Ctx<MemberLoginViewModel>(app);
            Phone.Invoke(() => vm.Password = "abc123");
            Run(vm.LoginCommand);
            Alert("請輸入手機號碼。");

            Phone.Invoke(() => vm.PhoneNbr = phone);
            Run(vm.LoginCommand);
            Until(() => Top(app) is MemberPage);
            Assert.Equal(phone.Substring(0, 4) + "***" + phone.Substring(7), Ctx<MemberPageViewModel>(app).DisplayPhoneNbr);
            Assert.NotNull(new MemberDataBaseService().GetMemberLoginInfo().MemberId);
            Until(() => !Stack(app).Any(p => p is MemberLoginPage));
        }

        [Fact]
        public void LoginPageSendsAStoredLoginOnToHome()
        {
            Member();
            var app = StartAfterMemberPages();
            Phone.Invoke(() => Nav(app).PushAsync(new MemberLoginPage("")));
            Until(() => Top(app) is IndexPage && Stack(app).Count == 3);
        }

        [Fact]
        public void RegisterGoesThroughTermsAndTheSmsCodeToLoginWithThePhone()
        {
            new MemberDataBaseService().DeleteAll();
            var phone = "09" + Random.Shared.Next(10000000, 99999999);
            var app = StartAfterMemberPages();
            Open<MemberLoginPage>(app, () => new MemberLoginPage(""));
            var login = Ctx<MemberLoginViewModel>(app);
            Phone.Invoke(() => login.PhoneNbr = phone);
            Run(login.RegisterCommand);
            Until(() => Top(app) is MemberRegisterTermPage);
            Assert.Contains("服務條款", Ctx<MemberRegisterTermViewModel>(app).MemberTermsOfService);
            Run(Ctx<MemberRegisterTermViewModel>(app).ApproveCommand);
            Until(() => Top(app) is MemberRegisterPage);

            var vm = Ctx<MemberRegisterViewModel>(app);
            Assert.Equal(phone, vm.PhoneNbr);
            Phone.Invoke(() => { vm.Password = "abc123"; vm.CheckPassword = "abc124"; });
            Run(vm.VerifyCodeCommand);
            Alert("確認密碼與所設定密碼不同，請重新輸入。");
            Phone.Invoke(() => vm.CheckPassword = "abc123");
            Run(vm.VerifyCodeCommand);
            Until(() => LastAlert()?.Message?.Contains(vm.LabelVerifyCode ?? "-") == true);
            LastAlert().Answer("關閉");
            Assert.False(vm.PhoneNbrEnabled);
            Phone.Invoke(() => vm.VerifyCode = vm.LabelVerifyCode);
            Run(vm.RegisterCommand);
            Alert("捷粉註冊成功，導向捷粉登入頁面。");

            Until(() => Top(app) is MemberLoginPage);
            Assert.Equal(phone, Ctx<MemberLoginViewModel>(app).PhoneNbr);
            Assert.DoesNotContain(Stack(app), p => p is MemberRegisterPage || p is MemberRegisterTermPage || p != Top(app) && p is MemberLoginPage);
        }

        [Fact]
        public void ForgotPasswordSetsANewPasswordWithTheSmsCode()
        {
            var phone = Member(loggedIn: false);
            var app = StartAfterMemberPages();
            Open<MemberLoginPage>(app, () => new MemberLoginPage(""));
            Run(Ctx<MemberLoginViewModel>(app).ForgetPasswordCommand);
            Until(() => Top(app) is MemberForgetPasswordPage);
            var vm = Ctx<MemberForgetViewModel>(app);
            Phone.Invoke(() => { vm.PhoneNbr = "091234"; vm.Password = vm.CheckPassword = "new456"; });
            Run(vm.VerifyCodeCommand);
            Alert("手機號碼格式錯誤。");

            Phone.Invoke(() => vm.PhoneNbr = phone);
            Run(vm.VerifyCodeCommand);
            Until(() => LastAlert()?.Message?.Contains(vm.LabelVerifyCode ?? "-") == true);
            LastAlert().Answer("關閉");
            Phone.Invoke(() => vm.VerifyCode = vm.LabelVerifyCode);
            Run(vm.RestPasswordCommand);
            Alert("重設密碼成功，導向捷粉登入頁面。");
            Until(() => Top(app) is MemberLoginPage);
            Assert.Equal(phone, Ctx<MemberLoginViewModel>(app).PhoneNbr);
            Assert.Equal("0000", new MemberService().Login(phone, "new456", "").Code);
        }

        [Fact]
        public void MemberPageGreetsAndShowsTheUnreadDot()
        {
            var phone = Member();
            var app = StartApp();
            Open<MemberPage>(app, () => new MemberPage(phone));
            var vm = Ctx<MemberPageViewModel>(app);
            Assert.Equal(phone.Substring(0, 4) + "***" + phone.Substring(7), vm.DisplayPhoneNbr);
            Assert.True(vm.RedPointShow);
        }

        [Fact]
        public void ChangePasswordNeedsTheRightOldPasswordThenAsksToLogInAgain()
        {
            var phone = Member();
            var app = StartApp();
            Open<MemberPage>(app, () => new MemberPage(phone));
            Run(Ctx<MemberPageViewModel>(app).MemberChangePasswordCommand);
            Until(() => Top(app) is MemberChangePasswordPage);
            var vm = Ctx<MemberChangePasswordViewModel>(app);
            Phone.Invoke(() => { vm.OldPassword = "abc999"; vm.Password = vm.CheckPassword = "new1"; });
            Run(vm.ChangePasswordCommand);
            Alert("密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。");
            Phone.Invoke(() => vm.Password = vm.CheckPassword = "new123");
            Run(vm.ChangePasswordCommand);
            Alert("請輸入正確舊密碼，若忘記舊密碼，請登出回到捷粉登入頁面，點擊「忘記密碼」重新設定密碼。");

            Phone.Invoke(() => vm.OldPassword = "abc123");
            Run(vm.ChangePasswordCommand);
            Alert("修改密碼成功，請重新登入。");
            Until(() => Top(app) is MemberLoginPage);
            Assert.Null(new MemberDataBaseService().GetMemberLoginInfo());
            Assert.DoesNotContain(Stack(app), p => p is MemberPage);
            Assert.Equal("0000", new MemberService().Login(phone, "new123", "").Code);
        }

        [Fact]
        public void LogoutForgetsTheLoginAndOpensLogin()
        {
            var phone = Member();
            var app = StartApp();
            Open<MemberPage>(app, () => new MemberPage(phone));
            Run(Ctx<MemberPageViewModel>(app).MemberLogoutCommand);
            Until(() => Top(app) is MemberLoginPage);
            Assert.Null(new MemberDataBaseService().GetMemberLoginInfo());
            Assert.DoesNotContain(Stack(app), p => p is MemberPage);
        }

        [Fact]
        public void OpeningMemberNewsMarksItReadForTheDotAndTheHomeBadge()
        {
            var phone = Member();
            var app = StartApp();
            var member = Open<MemberPage>(app, () => new MemberPage(phone));
            Run(Ctx<MemberPageViewModel>(app).MemberNewsCommand);
            Until(() => Top(app) is MemberNewsPage);
            var vm = Ctx<MemberNewsViewModel>(app);
            Until(() => vm.MemberNewsCollection?.Count == 2);
            foreach (var id in vm.MemberNewsCollection.Select(n => n.ID).ToList())
            {
                Assert.False(vm.MemberNewsCollection.Single(n => n.ID == id).IsRead);
                Phone.Invoke(() => vm.SelectedMemberNews = vm.MemberNewsCollection.Single(n => n.ID == id));
                Until(() => Top(app) is MemberNewsDetailPage);
                Assert.Equal(id, Ctx<MemberNewsDetailViewModel>(app).MemberPushDetail.ID);
                Back(app);
                Until(() => Top(app) is MemberNewsPage && vm.MemberNewsCollection.Single(n => n.ID == id).IsRead);
            }
            Back(app);
            Until(() => !((MemberPageViewModel)member.BindingContext).RedPointShow);
            Assert.Equal(0, new MemberService().GetMemberNewsNotReadCount(phone));
        }

        [Fact]
        public void LostAndFoundOpensTheDirectionsAndTheWebPagesWithTheMemberId()
        {
            var phone = Member();
            var id = new MemberDataBaseService().GetMemberLoginInfo().MemberId;
            var app = StartApp();
            Open<MemberPage>(app, () => new MemberPage(phone));
            Run(Ctx<MemberPageViewModel>(app).MemberLostCommand);
            Until(() => Top(app) is MemberLostPage);
            var vm = Ctx<MemberLostViewModel>(app);
            Run(vm.LostDirectionsCommand);
            Until(() => Top(app) is MemberLostDirectionsPage);
            Assert.Contains("保管期限", Ctx<MemberLostDirectionsViewModel>(app).MemberLostDirections);
            foreach (var (command, url) in new[] { (vm.LostSelectCommand, "web/lost-select"), (vm.LostWriteCommand, "web/lost-write?MemberId=" + id), (vm.LostListCommand, "web/lost-list?MemberId=" + id) })
            {
                Back(app);
                Until(() => Top(app) is MemberLostPage);
                Run(command);
                Until(() => Top(app) is WebViewPage);
                Assert.EndsWith(url, Url(app));
            }
        }

        [Fact]
        public void CardTeachingAndTermsShowTheirConfigItems()
        {
            var phone = Member();
            var app = StartApp();
            var page = Open<MemberPage>(app, () => new MemberPage(phone));
            Run(Ctx<MemberPageViewModel>(app).MemberCardLoginTeachingCommand);
            Until(() => Top(app) is WebViewPage);
            Assert.EndsWith("web/card-teaching", Url(app));
            Back(app);
            Until(() => Top(app) is MemberPage);
            Phone.Invoke(() =>
            {
                var tile = All(page).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command == null));
                tile.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(tile);
            });
            Until(() => Top(app) is MemberTermPage);
            Assert.Contains("服務條款", Ctx<MemberTermViewModel>(app).MemberTermsOfService);
        }

        [Fact]
        public void VerifyCodesAreSixDigitsSingleUseAndPerKind()
        {
            var service = new MemberService();
            var phone = "0955000001";
            Assert.Equal("0003", service.GetForgetPasswordVerifyCode(phone).Code);

            var sent = service.GetVerifyCode(phone);
            var code = sent.Data.MemberPassword.VerifyCode;
            Assert.Matches("^[0-9]{6}$", code);
            Assert.Contains(code, sent.Message);
            Assert.Equal("0006", service.Register(phone, "abc123", code == "000000" ? "111111" : "000000", "").Code);
            Assert.Equal("0000", service.Register(phone, "abc123", code, "").Code);
            Assert.Equal("0004", service.GetVerifyCode(phone).Code);

            Assert.Equal("0001", service.Login(phone, "abc124", "").Code);
            for (int i = 0; i < 3; i++) Assert.Equal("0000", service.GetForgetPasswordVerifyCode(phone).Code);
            Assert.Equal("0005", service.GetForgetPasswordVerifyCode(phone).Code);
        }
    }
}
