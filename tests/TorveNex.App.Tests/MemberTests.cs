/*
 * Walks the member area through the screen of a started app: login, registration with an SMS code,
 * password reset and change, logout, read state of member news, and the member web pages. Fixture
 * helpers create a member either logged in or not, open home or the member page, type into fields
 * found by their hint text, tap by label and confirm each expected alert. Results are checked on
 * screen, in the stored login record, or by logging in again through MemberService, where each
 * successful login in these tests returns "0000".
 */
using System;
using System.Linq;
using Host;
using Platform;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.ViewModels.Member;
using TorveNex.App.Views;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>The member area's jobs (issue 5), each on the screen of a started app.</summary>
    public class MemberTests
    {
        public MemberTests() => AppFixture.Start();

        /// <summary>The code reaches the phone by SMS alone: the app's alert does not show it.</summary>
        static string Sent(string phone)
        {
            // Confirms the send alert first, then reads the code the backend sent to that phone.
            Alert("驗證碼已發送，10分鐘內有效。");
            return SmsCode(phone);
        }
        /// <summary>
        /// Keeps the first four characters and everything from index 7, e.g. 0912345678 becomes
        /// 0912***678.
        /// </summary>
        static string Masked(string phone) => phone.Substring(0, 4) + "***" + phone.Substring(7);

        [Fact]
        public void MemberButtonAndMenuEntryOpenLoginOrTheMemberPage()
        {
            // With no stored login, home shows the login icon and the button opens the login page.
            new MemberDataBaseService().DeleteAll();
            var app = Home();
            Until(() => Vm(app).IsLoginedSource == "login.png");
            Tap("login");
            Until(() => Top(app) is MemberLoginPage);
            var phone = Member();
            Screen.Back();
            // Back on home, the member menu entry must show the member's two unread news.
            Until(() => Top(app) is IndexPage && Vm(app).MainPageFunctionMenuCollection.Single(m => m.FunctionCode == "Member").NotReadCount == 2);
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
            Tap("捷粉專區");
            Until(() => Top(app) is MemberPage);
            Assert.Contains("嗨，" + Masked(phone) + "，歡迎登入。", Screen.Render());
            Menu("捷粉專區"); // already on top: nothing more is pushed
            Until(() => Popups().Count == 0);
            // The extra 300 ms gives a late push time to happen before the stack is checked.
            Phone.Run(TimeSpan.FromMilliseconds(300));
            Assert.False(Stacked<MemberPage>(app));
        }

        [Fact]
        public void LoginOpensTheMemberPageAndTheLoginPageGoes()
        {
            var phone = Member(loggedIn: false);
            var app = Home();
            Tap("login");
            // A password without a phone number must first raise the missing-phone alert.
            Type("密碼長度最少6碼，需有英文字母及數字", "abc123");
            Tap("登入");
            Alert("請輸入手機號碼。");

            Type("請輸入手機號碼(10碼)", phone);
            Type("密碼長度最少6碼，需有英文字母及數字", "abc123");
            Tap("登入");
            Until(() => Top(app) is MemberPage);
            Assert.NotNull(new MemberDataBaseService().GetMemberLoginInfo().MemberId);
            // The login page leaves the stack only after the member page appears, so this is a
            // separate wait.
            Until(() => !Stacked<MemberLoginPage>(app));
        }

        [Fact]
        public void LoginPageSendsAStoredLoginOnToHomeAndGoes()
        {
            Member();
            var app = Home();
            // A login page pushed while a login is stored must send the user on to home and remove
            // itself.
            Phone.Invoke(() => Nav(app).PushAsync(new MemberLoginPage("")));
            Until(() => Top(app) is IndexPage && !Stacked<MemberLoginPage>(app));
        }

        [Fact]
        public void RegisterGoesThroughTermsAndTheSmsCodeToLoginWithThePhone()
        {
            new MemberDataBaseService().DeleteAll();
            // Random.Next excludes its upper bound, so eight digits from 10000000 to 99999998
            // follow "09", giving a ten-digit number.
            var phone = "09" + Random.Shared.Next(10000000, 99999999);
            var app = Home();
            Tap("login");
            Type("請輸入手機號碼(10碼)", phone);
            Tap("加入捷粉");
            Until(() => Top(app) is MemberRegisterTermPage);
            Assert.Contains("註冊即表示您同意本服務條款", Screen.Render());
            Tap("同意");
            Until(() => Top(app) is MemberRegisterPage);

            Type("密碼長度最少6碼，需有英文字母及數字", "abc123");
            // The second password differs by one character, so sending the code must be refused
            // with the mismatch alert.
            Type("請再次輸入密碼", "abc124");
            Tap("發送驗證碼");
            Alert("確認密碼與所設定密碼不同，請重新輸入。");
            Type("請再次輸入密碼", "abc123");
            Tap("發送驗證碼");
            Type("請輸入簡訊中的6碼數字", Sent(phone));
            Tap("立即註冊");
            Alert("捷粉註冊成功，導向捷粉登入頁面。");

            Until(() => Top(app) is MemberLoginPage);
            // The new login page arrives with the registered phone already filled in.
            Assert.Contains("{請輸入手機號碼(10碼): " + phone + "}", Screen.Render());
            // After registering, none of the three pages may remain on the stack under the new
            // login page.
            Assert.False(Stacked<MemberRegisterPage>(app) || Stacked<MemberRegisterTermPage>(app) || Stacked<MemberLoginPage>(app));
        }

        [Fact]
        public void ForgotPasswordSetsANewPasswordWithTheSmsCode()
        {
            var phone = Member(loggedIn: false);
            var app = Home();
            Tap("login");
            Tap("忘記密碼");
            Until(() => Top(app) is MemberForgetPasswordPage);
            // "091234" is too short, so sending the code must fail on format; the password fields
            // stay filled and only the phone is typed again.
            Type("請輸入手機號碼(10碼)", "091234");
            Type("密碼長度最少6碼，需有英文字母及數字", "new456");
            Type("請再次輸入密碼", "new456");
            Tap("發送驗證碼");
            Alert("手機號碼格式錯誤。");

            Type("請輸入手機號碼(10碼)", phone);
            Tap("發送驗證碼");
            Type("請輸入簡訊中的6碼數字", Sent(phone));
            Tap("重設新密碼");
            Alert("重設密碼成功，導向捷粉登入頁面。");
            Until(() => Top(app) is MemberLoginPage);
            Assert.Contains("{請輸入手機號碼(10碼): " + phone + "}", Screen.Render());
            // Logging in with the new password must succeed.
            Assert.Equal("0000", new MemberService().Login(phone, "new456", "").Code);
        }

        [Fact]
        public void MemberPageGreetsAndShowsTheUnreadDot()
        {
            var phone = Member();
            var app = MemberPage(phone);
            Assert.Contains("嗨，" + Masked(phone) + "，歡迎登入。", Screen.Render());
            // The member has unread news, so the red dot shows.
            Assert.True(Ctx<MemberPageViewModel>(app).RedPointShow);
        }

        [Fact]
        public void ChangePasswordNeedsTheRightOldPasswordThenAsksToLogInAgain()
        {
            var phone = Member();
            var app = MemberPage(phone);
            Tap("修改密碼");
            Until(() => Top(app) is MemberChangePasswordPage);
            Type("請輸入舊密碼", "abc999");
            // "new1" is shorter than six characters, so the format alert comes before the old
            // password is checked.
            Type("設定新密碼", "new1");
            Type("確認新密碼", "new1");
            Tap("確定修改");
            Alert("密碼格式錯誤，密碼長度最少6碼，需有英文及數字，勿使用特殊符號或空白。");
            Type("設定新密碼", "new123");
            Type("確認新密碼", "new123");
            Tap("確定修改");
            // With a valid new password, the wrong old one now produces its own alert.
            Alert("請輸入正確舊密碼，若忘記舊密碼，請登出回到捷粉登入頁面，點擊「忘記密碼」重新設定密碼。");

            Type("請輸入舊密碼", "abc123");
            Tap("確定修改");
            Alert("修改密碼成功，請重新登入。");
            Until(() => Top(app) is MemberLoginPage);
            // Changing the password logs the member out: the stored login is gone and the member
            // page has left the stack.
            Assert.Null(new MemberDataBaseService().GetMemberLoginInfo());
            Assert.False(Stacked<MemberPage>(app));
            Assert.Equal("0000", new MemberService().Login(phone, "new123", "").Code);
        }

        [Fact]
        public void LogoutForgetsTheLoginAndOpensLogin()
        {
            var app = MemberPage(Member());
            Tap("登出");
            Until(() => Top(app) is MemberLoginPage);
            Assert.Null(new MemberDataBaseService().GetMemberLoginInfo());
            Assert.False(Stacked<MemberPage>(app));
        }

        [Fact]
        public void OpeningMemberNewsMarksItReadForTheDotAndTheHomeBadge()
        {
            var app = MemberPage(Member());
            var member = Ctx<MemberPageViewModel>(app);
            Tap("捷粉消息");
            Until(() => Top(app) is MemberNewsPage);
            var vm = Ctx<MemberNewsViewModel>(app);
            // Both news items start unread; each one is opened, and going back must show that one
            // item marked read in the list.
            Until(() => vm.MemberNewsCollection?.Count == 2 && vm.MemberNewsCollection.All(n => !n.IsRead));
            foreach (var title in new[] { "票卡綁定教學", "捷粉會員日" })
            {
                Tap(title);
                Until(() => Top(app) is MemberNewsDetailPage);
                Assert.Contains(title, Screen.Render());
                Screen.Back();
                Until(() => Top(app) is MemberNewsPage && vm.MemberNewsCollection.Single(n => n.Title == title).IsRead);
            }
            Screen.Back();
            // With every item read, the member page's red dot must clear.
            Until(() => Top(app) is MemberPage && !member.RedPointShow);
            Screen.Back();
            // The home badge for the member entry must fall to 0 as well.
            Until(() => Top(app) is IndexPage && Vm(app).MainPageFunctionMenuCollection.Single(m => m.FunctionCode == "Member").NotReadCount == 0);
        }

        [Fact]
        public void LostAndFoundOpensTheDirectionsAndTheWebPagesWithTheMemberId()
        {
            var app = MemberPage(Member());
            var id = new MemberDataBaseService().GetMemberLoginInfo().MemberId;
            Tap("遺失物協尋");
            Until(() => Top(app) is MemberLostPage);
            Tap("服務說明");
            Until(() => Top(app) is MemberLostDirectionsPage);
            Assert.Contains("保管期限為30天", Screen.Render());
            // Each tile's page must end with its path, and the two form pages carry the stored
            // member id, e.g. web/lost-write?MemberId= followed by that id.
            foreach (var (tile, url) in new[] { ("遺失物查詢", "web/lost-select"), ("填寫協尋單", "web/lost-write?MemberId=" + id), ("我的協尋單", "web/lost-list?MemberId=" + id) })
            {
                // Going back first leaves the directions page on the first pass and the previous
                // web page after that.
                Screen.Back();
                Until(() => Top(app) is MemberLostPage);
                Tap(tile);
                Until(() => Top(app) is WebViewPage);
                Assert.EndsWith(url, ((WebViewPage)Top(app)).vm.WebViewUrl);
            }
        }

        [Fact]
        public void CardTeachingAndTermsShowTheirConfigItems()
        {
            var app = MemberPage(Member());
            Tap("票卡登錄教學");
            Until(() => Top(app) is WebViewPage);
            Assert.EndsWith("web/card-teaching", ((WebViewPage)Top(app)).vm.WebViewUrl);
            Screen.Back();
            Until(() => Top(app) is MemberPage);
            Tap("服務條款");
            Until(() => Top(app) is MemberTermPage);
            // The terms page shows its configured text, checked by one phrase from it.
            Assert.Contains("歡迎加入晴川捷運捷粉會員", Screen.Render());
        }
    }
}
