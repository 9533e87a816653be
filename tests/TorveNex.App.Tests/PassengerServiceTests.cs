using System;
using System.Collections.Generic;
using System.Linq;
using Platform;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>預約協助、預約查詢與取消、誤點證明</summary>
    public class PassengerServiceTests : IDisposable
    {
        readonly Func<DateTime> clock = BackendServer.Clock;
        readonly string uuid = "test-" + Guid.NewGuid().ToString("N");
        readonly App app;

        public PassengerServiceTests()
        {
            AppFixture.Start();
            // the phone's clock is the line's clock
            BackendServer.Clock = () => DateTime.Now;
            app = StartApp();
            new SystemConfigService()["UUID"] = uuid;
        }

        public void Dispose() => BackendServer.Clock = clock;

        T Open<T>(Func<T> page) where T : Page
        {
            var p = Phone.Invoke(page);
            Phone.Invoke(() => Nav(app).PushAsync(p));
            Until(() => Nav(app).CurrentPage == p);
            return p;
        }

        static string Answer()
        {
            Until(() => Phone.PendingAlerts.Count > 0);
            var alert = Phone.PendingAlerts.Last();
            alert.Answer("關閉");
            return alert.Message;
        }

        static IEnumerable<Element> Below(Element e) =>
            ((IElementController)e).LogicalChildren.SelectMany(k => new[] { k }.Concat(Below(k)));

        Reserve Book(int daysAhead)
        {
            var r = new ReserveService().AddReserve(new Reserve
            {
                ServiceDateTime = DateTime.Today.AddDays(daysAhead).AddHours(10), StartSitesid = "105", EndSitesid = "110",
                UserName = "林小安", UserMobile = "0912345678", DeviceId = uuid
            });
            Assert.Equal("0000", r.Code);
            return r.Data;
        }

        [Fact]
        public void BookAssistance()
        {
            var vm = (AppointmentAssistanceViewModel)Open(() => new AppointmentAssistancePage()).BindingContext;
            Phone.Invoke(() =>
            {
                Assert.Equal(DateTime.Today.AddDays(1), vm.AppointmentDate);
                vm.SelectedStartSite = vm.StartSiteCollection.First(s => s.SiteName == "松濤");
                vm.SelectedEndSite = vm.EndSiteCollection.First(s => s.SiteName == "市政中心");
                vm.Name = "王小明";
                vm.Phone = "0912000111";
                vm.IsPrivacyCheck = true;
                vm.SendCommand.Execute(null);
            });
            Assert.StartsWith("預約申請已送出", Answer());

            var booked = Assert.Single(new ReserveService().GetReserveList(uuid));
            Assert.Equal(("104", "松濤", "110", "市政中心", "王小明", "申請中"),
                (booked.StartSitesid, booked.StartSitesName, booked.EndSitesid, booked.EndSitesName, booked.UserName, booked.ReserverStates));
            Assert.Equal(DateTime.Today.AddDays(1) + vm.AppointmentTime, booked.ServiceDateTime);
        }

        [Fact]
        public void BookingWithoutConsentIsRejected()
        {
            var vm = (AppointmentAssistanceViewModel)Open(() => new AppointmentAssistancePage()).BindingContext;
            Phone.Invoke(() =>
            {
                vm.SelectedStartSite = vm.StartSiteCollection[0];
                vm.SelectedEndSite = vm.EndSiteCollection[3];
                vm.Name = "王小明";
                vm.Phone = "0912000111";
                vm.SendCommand.Execute(null);
            });
            Assert.Equal("請詳細閱讀並同意個人資料收集暨使用", Answer());
            Assert.Empty(new ReserveService().GetReserveList(uuid));
        }

        [Fact]
        public void InquireAndCancelBooking()
        {
            Book(2);
            var page = Open(() => new AppointmentInquiryPage());
            Button CancelButton() => Below(((ViewCell)((ITemplatedItemsView<Cell>)Below(page).OfType<ListView>().Single()).TemplatedItems[0]).View)
                .OfType<Button>().Single();
            var cancel = Phone.Invoke(CancelButton);
            Assert.True(Phone.Invoke(() => cancel.IsVisible));

            Phone.Invoke(() => cancel.SendClicked());
            Assert.Equal("預約已取消", Answer());

            Until(() => ((AppointmentInquiryViewModel)page.BindingContext).ReserveCollection[0].ReserverStates == "已取消");
            Assert.False(Phone.Invoke(() => CancelButton().IsVisible));
        }
    

        [Fact]
        public void ConsentButtonOpensTheConsentPageOnce()
        {
            var page = Open(() => new AppointmentAssistancePage());
            var consent = Phone.Invoke(() => Below(page).OfType<Button>().Single(b => b.Text == "個人資料收集暨使用同意"));
            Phone.Invoke(() => consent.SendClicked());
            Until(() => Nav(app).CurrentPage is PersonalInformationUsePage);
            Phone.Invoke(() => consent.SendClicked());
            Phone.Run(TimeSpan.FromMilliseconds(200));
            Assert.Single(Phone.Invoke(() => Nav(app).Navigation.NavigationStack.OfType<PersonalInformationUsePage>().ToList()));
        }

        [Theory]
        [InlineData(0, "105", "110", "僅受理十日內（不含今日）之預約")]
        [InlineData(11, "105", "110", "僅受理十日內（不含今日）之預約")]
        [InlineData(10, "105", "105", "出發站與到達站不可相同")]
        [InlineData(10, "105", "110", "預約申請已送出，請至預約查詢確認預約狀態")]
        public void BookingsAreTakenForTheNextTenDaysBetweenTwoStations(int daysAhead, string from, string to, string message)
        {
            var r = new ReserveService().AddReserve(new Reserve
            {
                ServiceDateTime = DateTime.Today.AddDays(daysAhead).AddHours(10), StartSitesid = from, EndSitesid = to,
                UserName = "林小安", UserMobile = "0912345678", DeviceId = uuid
            });
            Assert.Equal(message, r.Message);
        }

        [Fact]
        public void OnlyPendingAndConfirmedBookingsCanBeCancelled()
        {
            var served = Book(1);
            Book(3);
            Assert.All(new ReserveService().GetReserveList(uuid), r => Assert.Equal("申請中", r.ReserverStates));
            BackendServer.Clock = () => DateTime.Now.AddMinutes(2);
            Assert.All(new ReserveService().GetReserveList(uuid), r => Assert.Equal("預約成功", r.ReserverStates));

            BackendServer.Clock = () => served.ServiceDateTime.AddMinutes(1);
            var page = Open(() => new AppointmentInquiryPage());
            var rows = Phone.Invoke(() => ((ITemplatedItemsView<Cell>)Below(page).OfType<ListView>().Single()).TemplatedItems
                .Select(c => (((Reserve)c.BindingContext).ReserverStates, Below(((ViewCell)c).View).OfType<Button>().Single().IsVisible)).ToList());
            Assert.Equal(new[] { ("已完成", false), ("預約成功", true) }, rows);
            Assert.Equal("已完成的預約無法取消", new ReserveService().CancelReserve(served).Message);
        }
    }
}
