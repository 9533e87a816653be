/*
 * Tests assistance booking, booking inquiry and cancel, and the delay certificate page, each
 * opened from the side menu. Every test instance stores its own device uuid, so bookings made in
 * one test do not appear in another's list. Bookings are made either through the form or directly
 * with ReserveService, and read back with GetReserveList for the same uuid. The constructor sets
 * the backend clock to real time and Dispose restores it, because one test moves that clock to
 * just past a booking's service time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Platform;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>Assistance booking, booking inquiry and cancel, delay certificate (issue 12), from the side menu of a started app.</summary>
    public class PassengerServiceTests : IDisposable
    {
        /// <summary>
        /// Backend clock in effect before this test changed it; Dispose puts it back.
        /// </summary>
        readonly Func<DateTime> clock = BackendServer.Clock;
        /// <summary>
        /// Unique for each instance; format "N" gives 32 hex digits with no dashes.
        /// </summary>
        readonly string uuid = "test-" + Guid.NewGuid().ToString("N");

        public PassengerServiceTests()
        {
            AppFixture.Start();
            // the phone's clock is the line's clock
            BackendServer.Clock = () => DateTime.Now;
        }

        public void Dispose() => BackendServer.Clock = clock;

        /// <summary>A started app on its loaded home page with this test's device uuid, the entry opened from the side menu.</summary>
        App Open<TPage>(string entry)
        {
            var app = Home();
            // Stored after the app starts but before the entry opens, so the page books and
            // queries under this uuid.
            new SystemConfigService()["UUID"] = uuid;
            Menu(entry);
            Until(() => Top(app) is TPage);
            return app;
        }

        /// <summary>
        /// Waits for any alert, keeps its message, then taps the close button so later taps are not
        /// covered by it.
        /// </summary>
        static string Answer()
        {
            Until(() => LastAlert() != null);
            var message = LastAlert().Message;
            Tap("關閉");
            return message;
        }

        /// <summary>
        /// Every logical descendant of e, depth first, each element listed before its own children.
        /// </summary>
        static IEnumerable<Element> Below(Element e) =>
            ((IElementController)e).LogicalChildren.SelectMany(k => new[] { k }.Concat(Below(k)));

        /// <summary>
        /// Books directly through the service at 10:00 on the day daysAhead from today, from
        /// station 105 to 110 by default. Returns the booking from the reply.
        /// </summary>
        Reserve Book(int daysAhead, string from = "105", string to = "110")
        {
            return new ReserveService().AddReserve(new Reserve
            {
                ServiceDateTime = DateTime.Today.AddDays(daysAhead).AddHours(10), StartSitesid = from, EndSitesid = to,
                UserName = "林小安", UserMobile = "0912345678", DeviceId = uuid
            }).Data;
        }

        void FillForm()
        {
            Assert.True(Screen.Pick("出發站", "松濤"));
            Assert.True(Screen.Pick("到達站", "市政中心"));
            Assert.True(Screen.Type("姓名", "王小明"));
            Assert.True(Screen.Type("連絡電話", "0912000111"));
        }

        [Fact]
        public void BookAssistance()
        {
            Open<AppointmentAssistancePage>("預約協助");
            FillForm();
            Tap("我已詳細閱讀並同意");
            Tap("送出");
            Assert.Equal("預約申請已送出，請至預約查詢確認預約狀態", Answer());

            // Exactly one booking exists for the uuid. The picked stations come back as codes 104
            // and 110 with their names, and the booking is in the pending state.
            var booked = Assert.Single(new ReserveService().GetReserveList(uuid));
            Assert.Equal(("104", "松濤", "110", "市政中心", "王小明", "0912000111", "申請中"),
                (booked.StartSitesid, booked.StartSitesName, booked.EndSitesid, booked.EndSitesName, booked.UserName, booked.UserMobile, booked.ReserverStates));
            // The service time is tomorrow at the current hour on the whole hour; for example, a
            // run at 15:40 expects tomorrow at 15:00.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(DateTime.Now.Hour), booked.ServiceDateTime);
        }

        /// <summary>
        /// Without ticking consent, sending raises the consent alert and stores nothing for the
        /// uuid.
        /// </summary>
        [Fact]
        public void BookingWithoutConsentIsRejected()
        {
            Open<AppointmentAssistancePage>("預約協助");
            FillForm();
            Tap("送出");
            Assert.Equal("請詳細閱讀並同意個人資料收集暨使用", Answer());
            Assert.Empty(new ReserveService().GetReserveList(uuid));
        }

        [Fact]
        public void InquireAndCancelBooking()
        {
            // A booking two days ahead, so it is still pending and can be cancelled.
            Book(2);
            Open<AppointmentInquiryPage>("預約查詢");
            Assert.Contains("105→110", Screen.Render());
            Assert.Contains("申請中", Screen.Render());

            Tap("取消");
            Assert.Equal("預約已取消", Answer());

            // After the cancel alert, the row turns to the cancelled state and its cancel button
            // is no longer rendered.
            Until(() => Screen.Render().Contains("已取消"));
            Assert.DoesNotContain("[取消]", Screen.Render());
        }

        [Fact]
        public void DelayCertificate()
        {
            Open<DelayCertificatePage>("誤點證明");
            // The page lists the certificate file with its size, and the side menu still opens
            // from it.
            Assert.Contains("誤點證明.pdf(100.32KB)", Screen.Render());
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
        }

        [Fact]
        public void ConsentButtonOpensTheConsentPageOnce()
        {
            var app = Open<AppointmentAssistancePage>("預約協助");
            var consent = Phone.Invoke(() => Below(Top(app)).OfType<Button>().Single(b => b.Text == "個人資料收集暨使用同意"));
            Phone.Invoke(() => consent.SendClicked());
            Until(() => Top(app) is PersonalInformationUsePage);
            Phone.Invoke(() => consent.SendClicked());
            // Clicking twice must push only one consent page. The wait gives a second push time to
            // happen before pages of that type are counted.
            Phone.Run(TimeSpan.FromMilliseconds(200));
            Assert.Single(Phone.Invoke(() => Nav(app).Navigation.NavigationStack.OfType<PersonalInformationUsePage>().ToList()));
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
        }

        [Fact]
        public void OnlyPendingAndConfirmedBookingsCanBeCancelled()
        {
            var served = Book(1);
            Book(3);
            // With the clock one minute past the first booking's service time, that booking reads
            // completed and the one three days ahead reads confirmed.
            BackendServer.Clock = () => served.ServiceDateTime.AddMinutes(1);
            var app = Open<AppointmentInquiryPage>("預約查詢");
            // For each list row, takes the booking state and whether the row's only button is
            // visible; only the confirmed row may offer cancel.
            var rows = Phone.Invoke(() => ((ITemplatedItemsView<Cell>)Below(Top(app)).OfType<ListView>().Single()).TemplatedItems
                .Select(c => (((Reserve)c.BindingContext).ReserverStates, Below(((ViewCell)c).View).OfType<Button>().Single().IsVisible)).ToList());
            Assert.Equal(new[] { ("已完成", false), ("預約成功", true) }, rows);
        }
    }
}
