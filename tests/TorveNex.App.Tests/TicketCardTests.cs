/*
 * UI tests for the member ticket-card screens, driven through the statically imported AppFixture
 * helpers: each test opens a logged-in member's card list by tapping labels and waits with Until
 * for the expected page, view model state or alert. The shared MemberService seeds cards before
 * the UI opens and reads the backend afterwards, so the screen can be checked against the data.
 * Card list, terms, add, edit and history pages are reached in that order by the flows below.
 */
using System;
using System.Linq;
using Platform;
using TorveNex.App.Models.Member;
using TorveNex.App.Services.Member;
using TorveNex.App.ViewModels.Member;
using TorveNex.App.Views;
using Host;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>The member's ticket cards (issue 6): my cards, terms, add by number or NFC, rename, history, delete.</summary>
    public class TicketCardTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so AppFixture.Start runs before each one.
        /// </summary>
        public TicketCardTests() => AppFixture.Start();

        /// <summary>
        /// One MemberService is shared by all tests, both to seed cards and to read back what the
        /// UI saved.
        /// </summary>
        static readonly MemberService Service = new MemberService();
        /// <summary>
        /// Random digits 0–9, leading zeros allowed, so Number(3) can give "047"; each call gives a
        /// fresh value.
        /// </summary>
        static string Number(int digits) => string.Concat(Enumerable.Range(0, digits).Select(_ => Random.Shared.Next(10)));
        /// <summary>
        /// Saves a card with an empty fourth argument and takes the last returned card as the new
        /// one; type "9" gets 11 digits, any other type 10.
        /// </summary>
        static MemberCard Card(string phone, string name, string type = "2") =>
            Service.SaveTicketCard(phone, type, name, "", Number(type == "9" ? 11 : 10)).Data.MemberCards.Last();

        /// <summary>我的票卡 opened from the member page of a logged-in member.</summary>
        static App MyCards(string phone)
        {
            // Opens the member page; tapping 我的票卡 only counts once that page is on top.
            var app = MemberPage(phone);
            Tap("我的票卡");
            Until(() => Top(app) is MemberTicketCardPage);
            return app;
        }

        /// <summary>
        /// Must start on the card list: the terms page has to be agreed to before the add form
        /// opens.
        /// </summary>
        static MemberTicketCardAddViewModel AddPage(App app)
        {
            Tap("新增票卡");
            Until(() => Top(app) is MemberTicketCardTermsPage);
            Tap("同意");
            Until(() => Top(app) is MemberTicketCardAddPage);
            var vm = Ctx<MemberTicketCardAddViewModel>(app);
            // The form's type picker is ready once all three card types are listed; Pick is only
            // used after that.
            Until(() => vm.MemberCardTypeCollection.Count == 3);
            return vm;
        }

        [Fact]
        public void MyCardsShowsTheSelectedCardAndItsRidesOfTheMonth()
        {
            var phone = Member();
            var first = Card(phone, "甲卡");
            var second = Card(phone, "乙卡", "9");
            var app = MyCards(phone);
            var vm = Ctx<MemberTicketCardViewModel>(app);
            // The first saved card is the one selected when the list opens.
            Assert.Contains("<選擇票卡: 甲卡>", Screen.Render());
            Assert.Contains(first.CardNvm, Screen.Render());

            // Kept so the finally block restores the backend clock for later tests.
            var clock = BackendServer.Clock;
            BackendServer.Clock = () => clock().AddMonths(1); // this month is past at the Backend: all its rides are there
            try
            {
                Assert.True(Screen.Pick("選擇票卡", "乙卡"));
                Until(() => vm.SelectedMemberCard.Id == second.Id);
                // Expected rides come straight from the service, then are compared in order by
                // start site, end site and carbon reduction.
                var rides = Service.GetRidePath(second, DateTime.Now.Year, DateTime.Now.Month).RidePaths;
                Assert.Equal(rides.Select(r => r.RideStartSiteName + r.RideEndSiteName + r.CarbonReduction), vm.MemberRidePathCollection.Select(r => r.RideStartSiteName + r.RideEndSiteName + r.CarbonReduction));
                // The first ride must also be shown as "start 至 end".
                Assert.Contains(rides[0].RideStartSiteName + " 至 " + rides[0].RideEndSiteName, Screen.Render());
            }
            finally { BackendServer.Clock = clock; }
        }

        [Fact]
        public void CardTermsShowTheConfigItemAndCancelGoesBack()
        {
            var app = MyCards(Member());
            Tap("新增票卡");
            Until(() => Top(app) is MemberTicketCardTermsPage);
            Assert.Contains("綁定票卡後，本公司將依您的卡號提供乘車紀錄查詢", Screen.Render());
            Tap("取消");
            // Cancel on the terms page returns to the list, and the add flow still works
            // afterwards.
            Until(() => Top(app) is MemberTicketCardPage);
            var vm = AddPage(app);
            // With no cards the default name is 我的票卡1; with one existing card the next test
            // expects 我的票卡2.
            Assert.Equal("我的票卡1", vm.CardName);
        }

        [Fact]
        public void AddByNumberRejectsAWrongLengthThenShowsTheNewCard()
        {
            var phone = Member();
            Card(phone, "舊卡");
            var app = MyCards(phone);
            AddPage(app);
            Assert.True(Screen.Pick("請選擇票卡種類", "悠遊卡"));
            // Five digits fail for 悠遊卡, which takes 10 or 16 digits.
            Type("請輸入票卡號碼", "12345");
            Tap("確認新增");
            Alert("請輸入正確卡號，或點擊「卡號位置範例」說明，「悠遊卡」卡號為10碼或16碼。");

            // A 16-digit number passes; the new card becomes the selected one.
            var number = Number(16);
            Type("請輸入票卡號碼", number);
            Tap("確認新增");
            Alert("票卡新增成功。");
            Until(() => Top(app) is MemberTicketCardPage);
            var vm = Ctx<MemberTicketCardViewModel>(app);
            Assert.Equal(number, vm.SelectedMemberCard.CardNvm);
            Assert.Contains("<選擇票卡: 我的票卡2>", Screen.Render());
            // Stacked must be false for the list, add and terms pages once the list is back on
            // top.
            Assert.False(Stacked<MemberTicketCardPage>(app) || Stacked<MemberTicketCardAddPage>(app) || Stacked<MemberTicketCardTermsPage>(app));
        }

        [Fact]
        public void AddByNfcReadsTheHeldTagAndTheExampleOpensInAPopup()
        {
            var app = MyCards(Member());
            var vm = AddPage(app);
            Tap("卡號位置範例");
            Until(() => Popups().LastOrDefault() is MemberTicketCardAddPopPage);
            // The popup's view model is read inside Phone.Invoke; its example link must end in
            // web/card-number.
            Assert.EndsWith("web/card-number", ((MemberTicketCardAddPopViewModel)Phone.Invoke(() => Popups().Last().BindingContext)).MemberCardNumberExampleUrl);
            Tap("X");
            Until(() => Popups().Count == 0);

            Assert.True(Screen.Pick("請選擇票卡種類", "一卡通"));
            Tap("NFC感應");
            Until(() => vm.IsInsideNbrShow);
            // Eight hex characters, with every 9 turned into A so letters occur.
            var hex = Number(8).Replace('9', 'A');
            Phone.DeliverNfc(hex);
            // The expected inside number reverses the byte order and reads the result as hex, e.g.
            // "12345678" → "78563412" → 2018915346.
            var inside = Convert.ToInt64(string.Concat(Enumerable.Range(0, 4).Select(i => hex.Substring(6 - 2 * i, 2))), 16).ToString();
            Until(() => vm.CardInsideNbr == inside);
            Assert.Contains("票卡感應完成", Screen.Render());
            Tap("確認新增");
            Alert("票卡新增成功。");
            Until(() => Top(app) is MemberTicketCardPage);
            // The number read by NFC is stored as the card's CardDes.
            Assert.Equal(inside, Ctx<MemberTicketCardViewModel>(app).SelectedMemberCard.CardDes);
        }

        [Fact]
        public void RenameShowsTheNewNameOnMyCards()
        {
            var phone = Member();
            var card = Card(phone, "舊名稱");
            var app = MyCards(phone);
            Tap("編輯票卡");
            Until(() => Top(app) is MemberTicketCardEditPage);
            Type("請輸入卡片名稱", "通勤用");
            Tap("確認修改");
            Alert("編輯成功。");
            Until(() => Top(app) is MemberTicketCardPage);
            Assert.Contains("<選擇票卡: 通勤用>", Screen.Render());
            // The backend must hold the new name too, not only the screen.
            Assert.Equal("通勤用", Service.GetMemberCards(phone).Single(c => c.Id == card.Id).CardName);
            Assert.False(Stacked<MemberTicketCardPage>(app) || Stacked<MemberTicketCardEditPage>(app));
        }

        [Fact]
        public void HistoryShowsRidesByMonthRefundsAndItsTwoNotes()
        {
            var phone = Member();
            var card = Card(phone, "紀錄卡");
            var app = MyCards(phone);
            Tap("搭乘紀錄");
            Until(() => Top(app) is MemberTicketCardHistoryPage);
            var vm = Ctx<MemberTicketCardHistoryViewModel>(app);
            // The month picker shows the current month; picking two months back loads that month's
            // record.
            var month = DateTime.Now.AddMonths(-2);
            Assert.True(Screen.Pick(DateTime.Now.ToString("yyyy/MM"), month.ToString("yyyy/MM")));
            var record = Service.GetRidePath(card, month.Year, month.Month);
            // Waits until both the ride count and the monthly carbon total match the service.
            Until(() => vm.MemberRidePathCollection.Count == record.RidePaths.Count && vm.MonthCarbonReduction == record.MonthCarbonReduction);
            // The monthly total is shown with two decimals.
            Assert.Contains(record.MonthCarbonReduction.ToString("0.00"), Screen.Render());

            // Each info button opens its own alert, which must be closed before the next tap.
            Tap("減碳量 ⓘ");
            Until(() => LastAlert()?.Title == "減碳量");
            Tap("關閉");
            Tap("搭乘紀錄非即時資料 ⓘ");
            Until(() => LastAlert()?.Message?.Contains("非即時資料") == true);
            Tap("關閉");

            Tap("回饋紀錄");
            var refund = Service.GetRefun(card)[0];
            // The refund tab lists six entries; the first refund is shown as "- year/month".
            Assert.Equal(6, vm.MemberRefunCollection.Count);
            Assert.Contains($"- {refund.Year}/{refund.Month}", Screen.Render());
            // Editing from the history page returns to the card list, not to the history page.
            Tap("編輯票卡");
            Until(() => Top(app) is MemberTicketCardEditPage);
            Type("請輸入卡片名稱", "新名稱");
            Tap("確認修改");
            Alert("編輯成功。");
            Until(() => Top(app) is MemberTicketCardPage);
            Assert.False(Stacked<MemberTicketCardPage>(app) || Stacked<MemberTicketCardHistoryPage>(app));
        }

        [Fact]
        public void DeleteAsksFirstThenReturnsToMyCardsWithoutTheCard()
        {
            var phone = Member();
            var kept = Card(phone, "留下的卡");
            Card(phone, "要刪的卡");
            var app = MyCards(phone);
            Assert.True(Screen.Pick("選擇票卡", "要刪的卡"));
            Tap("搭乘紀錄");
            Until(() => Top(app) is MemberTicketCardHistoryPage);
            Tap("解除登錄");
            Until(() => LastAlert()?.Message == "確定解除登錄「要刪的卡」？");
            // Cancel in the confirm alert must leave both cards on the backend.
            Tap("取消");
            Assert.Equal(2, Service.GetMemberCards(phone).Count);
            Tap("解除登錄");
            Until(() => LastAlert()?.Message == "確定解除登錄「要刪的卡」？");
            Tap("確定");
            Alert("票卡已解除登錄。");
            Until(() => Top(app) is MemberTicketCardPage);
            // After the deletion the remaining card is selected, and it is the only card on the
            // backend.
            Assert.Equal(kept.Id, Ctx<MemberTicketCardViewModel>(app).SelectedMemberCard.Id);
            Assert.Equal(kept.Id, Service.GetMemberCards(phone).Single().Id);
            Assert.False(Stacked<MemberTicketCardPage>(app) || Stacked<MemberTicketCardHistoryPage>(app));
        }

        [Fact]
        public void AddFormRefusesNfcForIcashKeepsNamesShortAndStopsListeningWhenLeft()
        {
            var app = MyCards(Member());
            var vm = AddPage(app);
            Assert.True(Screen.Pick("請選擇票卡種類", "愛金卡"));
            Tap("NFC感應");
            // NFC is refused while 愛金卡 is chosen.
            Alert("愛金卡不支援NFC感應。");
            Assert.True(Screen.Pick("請選擇票卡種類", "一卡通"));
            Tap("NFC感應");
            Until(() => vm.IsInsideNbrShow);
            // Switching to 愛金卡 while NFC is already reading is refused as well; the choice stays
            // 愛金卡.
            Assert.True(Screen.Pick("請選擇票卡種類", "愛金卡"));
            Alert("愛金卡不支援NFC 感應。");
            // Type id "9" is the one Card gives 11-digit numbers, so the 11 digits below leave
            // only the name to fail.
            Assert.Equal("9", vm.SelectedMemberCardType.CardTypeId);

            Tap("手動輸入");
            // 21 characters, one over the 20-character limit in the alert.
            Type("請輸入票卡自訂名稱", new string('卡', 21));
            Type("請輸入票卡號碼", Number(11));
            Tap("確認新增");
            Alert("票卡名稱太長，請輸入20字內票卡名稱。");

            Tap("NFC感應");
            Until(() => vm.IsInsideNbrShow);
            // Going back from the add form shows the terms page.
            Screen.Back();
            Until(() => Top(app) is MemberTicketCardTermsPage);
            Phone.DeliverNfc("0A0B0C0D");
            // Gives the phone half a second, so an NFC listener still running would have time to
            // fill CardInsideNbr.
            Phone.Run(TimeSpan.FromSeconds(0.5));
            Assert.True(string.IsNullOrEmpty(vm.CardInsideNbr));
        }
    }
}
