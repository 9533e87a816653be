// Stand-in for the app's web API: a minimal API at {url}api/{Area}/{Action} answering from the invented line data
using System.Globalization;
using System.Text.Encodings.Web;

public static class BackendServer
{
    /// <summary>The backend's clock: local time, the time the phone shows too; tests may replace it.</summary>
    public static Func<DateTime> Clock = () => DateTime.Now;
    /// <summary>The SMS gateway, stood in for: the text a phone number is sent (to stderr; a test may read it instead).</summary>
    public static Action<string, string> Sms = (phone, text) => Console.Error.WriteLine($"[簡訊 {phone}] {text}");

    public static void Main(string[] args)
    {
        var app = Start(args.FirstOrDefault() ?? "http://127.0.0.1:5080");
        Console.WriteLine("Backend stand-in on " + app.Urls.First());
        app.WaitForShutdown();
    }

    /// <summary>Builds and starts the backend on url (port 0 = a free port); the bound address is app.Urls.First().</summary>
    public static WebApplication Start(string url)
    {
        var b = WebApplication.CreateSlimBuilder();
        b.Logging.ClearProviders();
        b.WebHost.UseUrls(url);
        b.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        });
        var app = b.Build();
        Map(app, LineData.Load());
        app.Start();
        return app;
    }

    static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}/";
    static string Abs(string s, HttpRequest r) => s?.Replace("{base}", Base(r));
    /// <summary>The result of a member call.</summary>
    static object R(object data, string code = "0000", string msg = "成功") => new { Code = code, Message = msg, Data = data };

    static void Map(WebApplication app, LineData d)
    {
        var st = new State(d);
        var now = () => Clock();
        var api = app.MapGroup("api");

        // ---- shared: config, images, web pages
        api.MapGet("SystemConfig/GetSystemConfigList", (HttpRequest r) => d.Config.Select(c => new { ConfigItem = c.Key, ConfigValue = Abs(c.Value, r) }));
        app.MapGet("img/{name}", (string name) => Results.File(LineData.BlankPng, "image/png"));
        app.MapGet("web/{page}", (string page) => d.Pages.TryGetValue(page, out var t)
            ? Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{t}</title></head><body><h1>{t}</h1><p>{d.Operator} {d.Line}</p></body></html>", "text/html; charset=utf-8")
            : Results.NotFound());

        // ---- stations
        object SiteVm(int i, HttpRequest r, bool full = false)
        {
            var s = d.Stations[i];
            string x = s.X ?? "", img = Base(r) + "img/";
            var sv = d.Service;
            return new
            {
                ID = i + 1, Guid = LineData.G("site", s.Code), SiteCode = s.Code, SiteName = s.Name, SiteNameEn = s.En,
                SiteNote = $"本站位於{s.Addr}，共有{s.Exits.Length}個出口。", SiteLine = d.Line, SiteSn = i + 1, Active = true,
                ProjSiteCode = "L" + i, PositionLat = LineData.F(s.Lat), PositionLon = LineData.F(s.Lon),
                IsShowTRA = x.Contains('T'), TRAFilePath = x.Contains('T') ? img + "icon-tra.png" : null,
                IsShowTHSR = x.Contains('H'), THSRFilePath = x.Contains('H') ? img + "icon-thsr.png" : null,
                IsShowMetroBus = x.Contains('B'), MetroBusFilePath = x.Contains('B') ? img + "icon-bus.png" : null,
                PtxSiteID = d.Rail["TRA"].At.GetValueOrDefault(s.Code),
                // the station page's information: layout map, facilities, exits, lockers (free ones by the clock), first/last trains and headways
                SiteLayoutMapimgActualPath = full ? img + $"layout-{s.Code}.png" : null,
                SiteDevice = full ? d.Facilities.Select((f, k) => new { SiteCode = s.Code, SiteID = LineData.G("site", s.Code), Sequence = k + 1,
                    FacilityName = f[0], Position = string.Format(f[1], i % s.Exits.Length + 1), ImagePath = img + $"facility-{k + 1}.png" }) : null,
                SiteGateway = full ? s.Exits.Select((e, k) => new { SiteCode = s.Code, SiteID = LineData.G("site", s.Code), Sequence = k + 1, GatewayNo = (k + 1).ToString(), Position = e,
                    Attached = new[] { "exit", "elevator" }.Take(k == i % s.Exits.Length ? 2 : 1).Select((a, m) => new { SequenceNo = m + 1, FileName = $"{a}-{s.Code}-{k + 1}.png", FilePath = img + $"{a}-{s.Code}-{k + 1}.png" }) }) : null,
                Locker = full && s.Lk != null ? new
                {
                    SiteCode = s.Code, SiteName = s.Name, LockersLLocation = s.Exits[0] + "出口旁", LockersLName = d.Locker.L[0], LockersLTotal = s.Lk[0], LockersLEmpty = LineData.FreeLockers(s.Lk[0], now()),
                    LockersLFee = d.Locker.L[2], LockersLSize = d.Locker.L[1], LockersLHours = d.Locker.Hours, LockersLPay = d.Locker.Pay,
                    LockersMLocation = s.Exits[^1] + "出口旁", LockersMName = d.Locker.M[0], LockersMTotal = s.Lk[1], LockersMEmpty = LineData.FreeLockers(s.Lk[1], now()),
                    LockersMFee = d.Locker.M[2], LockersMSize = d.Locker.M[1], LockersMHours = d.Locker.Hours, LockersMPay = d.Locker.Pay,
                    DescriptionAddress = s.Addr, HasEmpty = LineData.FreeLockers(s.Lk[0], now()) + LineData.FreeLockers(s.Lk[1], now()) > 0,
                } : null,
                ShiftDistance = full ? new
                {
                    SequenceNo = i + 1, SiteName = s.Name,
                    PeakMinuteWeekday = sv.Weekday.Min(b => b[1].GetDouble()), OffPeakMinuteWeekday = LineData.Headway(sv.Weekday, 12 * 60), LateNightMinuteWeekday = LineData.Headway(sv.Weekday, 23 * 60),
                    PeakMinuteHoliday = sv.Holiday.Min(b => b[1].GetDouble()), OffPeakMinuteHoliday = LineData.Headway(sv.Holiday, 12 * 60), LateNightMinuteHoliday = LineData.Headway(sv.Holiday, 23 * 60),
                    FirstTrainToStartStop = LineData.Hhmm(LineData.Min(sv.First) + d.RideMin(d.Stations.Length - 1, i)), FirstTrainToEndStop = LineData.Hhmm(LineData.Min(sv.First) + d.RideMin(0, i)),
                    LastTrainToStartStop = LineData.Hhmm(LineData.Min(sv.Last) + d.RideMin(d.Stations.Length - 1, i)), LastTrainToEndStop = LineData.Hhmm(LineData.Min(sv.Last) + d.RideMin(0, i)),
                    ServiceRemark = $"全線營運時間 {sv.First}～{sv.Last}（末班車自起點站發車時間）", TimeRemark = $"平日尖峰時段 {d.PeakSpans(sv.Weekday)}；假日尖峰時段 {d.PeakSpans(sv.Holiday)}",
                } : null,
            };
        }
        object Location(double lat, double lon)
        {
            if (d.Nearest(lat, lon) is not var (i, m)) return null;
            var s = d.Stations[i];
            return new
            {
                AdjacentStationName = s.Name, AdjacentStationCode = s.Code, AdjacentStationGuid = LineData.G("site", s.Code), AdjacentStationLine = d.Line,
                Distance = Math.Round(m), DisView = LineData.DisView(m), PositionLat = LineData.F(s.Lat), PositionLon = LineData.F(s.Lon), AdjacentStationAddress = s.Addr,
            };
        }
        api.MapGet("Site/GetSites", (HttpRequest r) => d.Stations.Select((_, i) => SiteVm(i, r)));
        api.MapGet("Site/GetSiteInformation", (Guid siteGuid, HttpRequest r) =>
            Array.FindIndex(d.Stations, s => LineData.G("site", s.Code) == siteGuid) is var i && i >= 0 ? Results.Ok(SiteVm(i, r, true)) : Results.NotFound());
        api.MapGet("FareTime/GetFareTime", (string siteCode) =>
        {
            int a = siteCode == null ? -1 : d.Index(siteCode);
            if (a < 0) return Results.NotFound();
            var s = d.Stations[a];
            return Results.Ok(d.Stations.Select((e, b) => (e, b)).Where(x => x.b != a).Select(x =>
            {
                var (g, el, re) = d.Fares(a, x.b);
                return new
                {
                    StartStation = s.Name, StartStationSiteCode = s.Code, StartStationProjSiteCode = "L" + a, EndStation = x.e.Name, EndStationSiteCode = x.e.Code, EndStationProjSiteCode = "L" + x.b,
                    GeneralFare = g.ToString(), ElectronicFare = el.ToString(), RespectFare = re.ToString(), SpendTime = d.RideMin(a, x.b).ToString(), SN = x.b + 1,
                };
            }));
        });

        // ---- shops at a station and their current activities
        object Store(int k, HttpRequest r)
        {
            var c = d.Shops[k];
            int i = d.Index(c[0]);
            var s = d.Stations[i];
            return new
            {
                ID = k + 1, Guid = LineData.G("store", k), SiteID = LineData.G("site", s.Code), StoreName = c[1], StoreDesc = c[2], StoreOpenDesc = c[3],
                StorePhone = $"(04) 2{300 + i * 11:000}-{1000 + k * 257:0000}", StoreAddress = $"{s.Addr}（{s.Exits[0]}出口）", GpsLatitude = LineData.F(s.Lat), GpsLongitude = LineData.F(s.Lon),
                OperatorName = c[1], StartDate = DateTime.Parse(c[4]), EndDate = DateTime.Parse(c[5]), Active = true, StoreLogoFileActualPath = Base(r) + $"img/store-{k + 1}.png",
            };
        }
        api.MapGet("SiteStore/GetSiteStore", (Guid siteGuid, HttpRequest r) =>
            d.Shops.Select((c, k) => (c, k)).Where(x => LineData.G("site", x.c[0]) == siteGuid).Select(x => Store(x.k, r)));
        api.MapGet("SiteStore/GetSiteStoreActivity", (Guid storeId) =>
        {
            int k = Enumerable.Range(0, d.Shops.Length).FirstOrDefault(n => LineData.G("store", n) == storeId, -1);
            if (k < 0) return Results.NotFound();
            return Results.Ok(d.Deals.Select((a, n) => (a, n)).Where(x => x.a.Shop == k && x.a.Start <= now() && now() < x.a.End.AddDays(1)).Select(x => new
            {
                ID = x.n + 1, Guid = LineData.G("deal", x.n), StoreID = storeId, ActivityStartDate = x.a.Start, ActivityEndDate = x.a.End, ActivityContent = x.a.Content,
                Active = true, CreateTime = x.a.Start, Creator = "admin", StoreName = d.Shops[k][1],
            }));
        });
        api.MapGet("Site/GetSiteForDdl", (HttpRequest r) => d.Stations.Select((_, i) => SiteVm(i, r)));
        api.MapGet("Site/GetLocationInformation", (double lat, double lon) => Location(lat, lon) is { } l ? Results.Ok(l) : Results.NotFound());

        // ---- guide maps: the whole line's, and a station's with its shops
        api.MapGet("AccompanyMelletoConfig/GetAccompanyMelletoPicture", (HttpRequest r) =>
            new { ConfigItem = "AccompanyMelletoPicture", ConfigValue = "guide-map.png", FileActualPath = Base(r) + "img/guide-map.png", SiteStoreList = Array.Empty<object>() });
        api.MapGet("AccompanyMelletoConfig/GetAccompanyMelletoConfig", (string siteCode, HttpRequest r) => d.Index(siteCode) < 0 ? Results.NotFound()
            : Results.Ok(new { ConfigItem = "AccompanyMelleto" + siteCode, ConfigValue = $"guide-{siteCode}.png", FileActualPath = Base(r) + $"img/guide-{siteCode}.png",
                SiteStoreList = d.Shops.Select((c, k) => (c, k)).Where(x => x.c[0] == siteCode).Select(x => Store(x.k, r)) }));

        // ---- arrival times: trains run from both terminals by the timetable (first and last train, headways), reach each station after its ride time
        string Toward(string to) => d.Stations[d.Stations.Length - 1 - d.From(to)].Name;
        string Platform(string to) => to == "HSR" ? "第1月台" : "第2月台";
        api.MapGet("ArrivalTime/GetStationTime", (string siteCode) =>
        {
            int i = d.Index(siteCode);
            if (i < 0) return Results.NotFound();
            var (day, hsr, bms) = d.Coming(i, now());
            string T(List<(int trip, int dep, int min)> l, int k) => k < l.Count ? LineData.Hhmm(l[k].min) : "";
            int N(List<(int trip, int dep, int min)> l, int k) => k < l.Count ? l[k].trip : 0;
            var memo = new List<string> { LineData.Holiday(day) ? "假日時刻" : "平日時刻" };
            if (day > now().AddHours(-3).Date) memo.Add("今日營運已結束，以下為明日首班車");
            foreach (var (to, l) in new[] { ("HSR", hsr), ("BMS", bms) })
                if (l.Count == 0) memo.Add(i == d.Stations.Length - 1 - d.From(to) ? "本站為終點站" : $"往{Toward(to)}末班車已過");
            return Results.Ok(new
            {
                SiteCode = siteCode, ToHSRNextTime = T(hsr, 0), ToHSRSecondTime = T(hsr, 1), ToBMSNextTime = T(bms, 0), ToBMSSecondTime = T(bms, 1),
                Memo = string.Join("；", memo), ThatDate = day.ToString("yyyy-MM-dd"),
                ToHSRNextTripNumber = N(hsr, 0), ToHSRSecondTripNumber = N(hsr, 1), ToBMSNextTripNumber = N(bms, 0), ToBMSSecondTripNumber = N(bms, 1),
            });
        });
        // the coming hour at each platform, from the next train
        api.MapGet("ArrivalTime/GetStationSchedule", (string siteCode) =>
        {
            int i = d.Index(siteCode);
            if (i < 0) return Results.NotFound();
            var (_, hsr, bms) = d.Coming(i, now());
            int start = hsr.Concat(bms).Select(x => x.min).DefaultIfEmpty().Min();
            return Results.Ok(new[] { ("HSR", hsr), ("BMS", bms) }.SelectMany(x => x.Item2.Where(t => t.min < start + 60).Select(t => new
            {
                SiteCode = siteCode, PlatForm = $"{Platform(x.Item1)} 往{Toward(x.Item1)}",
                ArrivalTime = i == d.From(x.Item1) ? "--" : LineData.Hhmm(t.min), LeaveTime = LineData.Hhmm(t.dep + d.LeaveMin(d.From(x.Item1), i)),
            })));
        });
        // one train from a station on: its stops, the fares from that station and the time it reaches each
        api.MapGet("ArrivalTime/GetTrainDetail", (string siteCode, DateTime thatDate, int tripNumber, string to) =>
        {
            int i = d.Index(siteCode), from = d.From(to), end = d.Stations.Length - 1 - from;
            var deps = d.Departures(thatDate);
            if (i < 0 || to is not ("HSR" or "BMS") || tripNumber < 1 || tripNumber > deps.Count) return Results.NotFound();
            return Results.Ok(Enumerable.Range(0, Math.Abs(end - i) + 1).Select(k => i + k * Math.Sign(end - i)).Select(j =>
            {
                var (g, el, re) = j == i ? (0, 0, 0) : d.Fares(i, j);
                return new
                {
                    StopSiteCode = d.Stations[j].Code, StopSiteName = d.Stations[j].Name, Platform = Platform(to),
                    GeneralFare = g.ToString(), ElectronicFare = el.ToString(), RespectFare = re.ToString(), ArrivalTime = LineData.Hhmm(deps[tripNumber - 1] + d.RideMin(from, j)),
                };
            }));
        });
        // each favourite trip (slot n of a direction): the next two trains at its start and when they reach its end
        api.MapPost("ArrivalTime/GetMyFavoriteArrivalTime", (Dictionary<string, string> p) =>
        {
            object Zone(string to, int n)
            {
                int a = d.Index(p.GetValueOrDefault($"{to}_Start_SiteCode{n}")), b = d.Index(p.GetValueOrDefault($"{to}_End_SiteCode{n}"));
                var l = a < 0 || b < 0 ? new() : to == "HSR" ? d.Coming(a, now()).hsr : d.Coming(a, now()).bms;
                string At(int k, int j) => k < l.Count ? LineData.Hhmm(l[k].dep + d.RideMin(d.From(to), j)) : "";
                return new { NextArrivalTimeStart = At(0, a), NextArrivalTimeEnd = At(0, b), SecondArrivalTimeStart = At(1, a), SecondArrivalTimeEnd = At(1, b) };
            }
            return new[] { "BMS", "HSR" }.SelectMany(to => new[] { 1, 2, 3 }.Select(n => (to, n))).ToDictionary(x => $"{x.to}_ZoneModel_{x.n}", x => Zone(x.to, x.n));
        });

        // ---- operating status: running in service hours, else closed
        object Status(string site)
        {
            int i = site == null ? -1 : d.Index(site);
            var (open, close) = d.Hours(i);
            int m = LineData.ServiceMin(now());
            bool on = m >= open && m < close;
            string text = on ? (i < 0 ? "全線營運正常" : $"{d.Stations[i].Name}站營運正常") : $"非營運時段，首班車 {LineData.Hhmm(open)}";
            return new { SequenceNo = 1, ID = LineData.G("status", site), ConfigKey = "OperatingStatus", ConfigValue = text, UpdateTime = now(), RunStatus = text, RunColor = on ? "G" : "GRAY" };
        }
        api.MapGet("OperatingStatus/GetOperatingStatusBySite", (string siteCode) =>
            siteCode != null && d.Index(siteCode) < 0 ? Results.NotFound() : Results.Ok(Status(siteCode)));

        // ---- events
        object Event(Ev e, HttpRequest r)
        {
            string img = Base(r) + "img/ev" + e.ID;
            return new
            {
                e.ID, Guid = LineData.G("event", e.ID), IsEnabled = true, IsDeleted = false, CreateTime = e.Start, Creator = "admin",
                e.Title, Desc = e.Sub, e.Content, StartDate = e.Start, EndDate = e.End, ShowDate = e.Start,
                ShowDateInfo = $"{e.Start:yyyy/MM/dd} ~ {e.End:yyyy/MM/dd}", BannerFileName1 = $"ev{e.ID}-2.png", BannerFileName2 = $"ev{e.ID}-1.png",
                MainBanner = 1, BannerUrl = Abs(e.BannerUrl, r), BannerShowIndex = e.Banner, File1ActualPath = img + "-1.png", File2ActualPath = img + "-2.png",
                BannerStatus = "上架", e.Sort, SubTitle = e.Sub, IsIndexAdvertise = e.Ad,
                IndexAdvertiseFileName = e.Ad ? $"ev{e.ID}-ad.png" : null, IndexAdvertiseFileActualPath = e.Ad ? img + "-ad.png" : null,
                IndexAdvertiseUrl = Abs(e.AdUrl, r), RedPointShow = true,
            };
        }
        IEnumerable<Ev> Live() => d.Events.Where(e => LineData.Active(e, now())).OrderBy(e => e.Sort);
        api.MapGet("Event/GetEvent", (string id, HttpRequest r) =>
            d.Events.FirstOrDefault(e => e.ID.ToString() == id || LineData.G("event", e.ID).ToString().Equals(id, StringComparison.OrdinalIgnoreCase)) is { } e
                ? Results.Ok(Event(e, r)) : Results.NotFound());
        api.MapGet("Event/GetEvents", (HttpRequest r) => Live().Select(e => Event(e, r)));
        api.MapGet("Event/GetEventsIndexAdvertise", (HttpRequest r) => Live().Where(e => e.Ad).Select(e => Event(e, r)));
        api.MapGet("Event/GetEventsGuidList", () => Live().Select(e => LineData.G("event", e.ID)));
        // a push went out at 09:00 on each event's first day
        api.MapGet("FcmPush/GetTop10", () => d.Events.Select(e => (e, t: e.Start.AddHours(9))).Where(x => x.t <= now()).OrderByDescending(x => x.t).Take(10)
            .Select(x => new { x.e.ID, Guid = LineData.G("push", x.e.ID), x.e.Title, Body = x.e.Sub, PushTime = x.t, PushStatus = "已推播", CreateTime = x.e.Start, ModifyTime = x.t, EventID = x.e.ID.ToString(), NowBatchNumber = 1, MaxBatchNumber = 1 }));

        // ---- bulletins: the published ones, newest first, each a page of the web site
        api.MapGet("News/GetNewsList", (HttpRequest r) => d.Bulletins.Where(b => b.Time <= now()).OrderByDescending(b => b.Time)
            .Select((b, i) => new { ID = LineData.G("news", b.ID), Sort = i + 1, ArticleType = b.Type, b.Title, URL = Base(r) + "web/" + b.Page, CreateTime = b.Time.ToString("yyyy/MM/dd") }));

        // ---- home page
        object Background(HttpRequest r) => new { ConfigItem = "CarouselIndexPicture", ConfigValue = "home-bg.png", FileActualPath = Base(r) + "img/home-bg.png", SiteStoreList = Array.Empty<object>() };
        api.MapGet("MainPage/GetMainPageInfo", (double? lat, double? lon, HttpRequest r) => new
        {
            OperatingStatus = Status(null),
            LocationInformation = lat is { } la && lon is { } lo ? Location(la, lo) : null,
            EventList = Live().Where(e => e.Banner).Select(e => Event(e, r)),
            AccompanyMelletoConfigViewModel = Background(r),
        });
        api.MapGet("AccompanyMelletoConfig/GetCarouselIndexPicture", Background);
        api.MapGet("MainPage/GetEmergencyWebsitSetting", (HttpRequest r) => new { st.Emergency.Status, Url = Abs(st.Emergency.Url, r) });
        api.MapPost("MainPage/SetEmergencyWebsitSetting", (Emergency e, HttpRequest r) =>
        {
            st.Emergency = new(e.Status == "on" ? "on" : "off", e.Url ?? d.Emergency.Url);
            return new { st.Emergency.Status, Url = Abs(st.Emergency.Url, r) };
        });

        // ---- maintenance: the current or next weekly window
        api.MapGet("SystemMaintenance/GetSystemMaintenance", () =>
        {
            var mt = d.Maintenance;
            for (var day = now().Date; ; day = day.AddDays(1))
            {
                var (from, to) = (day + TimeSpan.Parse(mt.From), day + TimeSpan.Parse(mt.To));
                if ((int)day.DayOfWeek == mt.Weekday && to > now())
                    return new[] { new { Guid = LineData.G("maint", day.ToString("yyyyMMdd")), StartTime = from, EndTime = to, MaintenanceMessage = mt.Message, IsDeleted = false, Creator = "system", CreateTime = from.AddDays(-7) } };
            }
        });

        // ---- device push tokens (kept in memory)
        api.MapPost("UserToken/SaveUserToken", (TokenReq q) =>
        {
            if (string.IsNullOrEmpty(q.Token) || string.IsNullOrEmpty(q.UUID)) return Results.BadRequest(false);
            lock (st) st.Tokens[q.UUID] = new(q.UUID, q.Token, st.Tokens.GetValueOrDefault(q.UUID)?.IsPush ?? true, now());
            return Results.Ok(true);
        });
        api.MapPost("UserToken/UpdateUserToken", (TokenReq q) =>
        {
            lock (st)
            {
                var hit = st.Tokens.Values.Where(t => t.Value == q.Token).ToList();
                foreach (var t in hit) st.Tokens[t.UUID] = t with { IsPush = q.IsPush ?? t.IsPush, UpdateTime = now() };
                return hit.Count > 0 ? Results.Ok(true) : Results.NotFound(false);
            }
        });
        api.MapGet("UserToken/GetUserToken", (string token) =>
        {
            lock (st) return st.Tokens.Values.FirstOrDefault(t => t.Value == token) is { } t ? Results.Ok(new { Token = t.Value, t.UUID, t.IsPush, t.UpdateTime }) : Results.NotFound();
        });

        // ---- member news (read marks kept in memory per phone)
        IEnumerable<NewsItem> Published() => d.News.Where(n => n.Time <= now()).OrderByDescending(n => n.Time);
        HashSet<int> Read(string phone) { lock (st) return st.NewsRead.TryGetValue(phone, out var h) ? h : st.NewsRead[phone] = new(); }
        api.MapGet("Member/GetPushNew", (string id, string phone, HttpRequest r) =>
        {
            var n = Published().FirstOrDefault(n => n.ID.ToString() == id);
            if (n == null) return R(null, "0001", "查無此訊息");
            if (!string.IsNullOrEmpty(phone)) lock (st) Read(phone).Add(n.ID);
            return R(new { ID = n.ID.ToString(), n.Title, n.Body, PushTime = n.Time, ContentHtml = n.Html, UrlLink = Abs(n.Url, r) });
        });
        api.MapGet("Member/GetPushNewList", (string phone, HttpRequest r) => string.IsNullOrEmpty(phone) ? R(null, "0002", "請輸入手機號碼")
            : R(Published().Select(n => new { ID = n.ID.ToString(), n.Title, n.Body, PushTime = n.Time, UrlLink = Abs(n.Url, r), IsRead = Read(phone).Contains(n.ID) })));
        api.MapGet("Member/GetMemberNewsNotReadCount", (string phone) => string.IsNullOrEmpty(phone) ? R(0, "0002", "請輸入手機號碼")
            : R(Published().Count(n => !Read(phone).Contains(n.ID))));

        // ---- rail transfers: today's trains of the conventional (TRA) and high-speed (THSR) line at a station shared with the metro,
        // the departures not yet gone in time order, and one train's stops with those it has left
        int Minute() => now().Hour * 60 + now().Minute;
        string Day() => now().ToString("yyyy-MM-dd");
        object Name(RailLine l, int s) => new { Zh_tw = l.Stations[s][1].GetString() };
        string Id(RailLine l, int s) => l.Stations[s][0].GetString();
        IEnumerable<(Train t, (int s, int arr, int dep) x)> Departures(RailLine l, string id, int dir)
        {
            int i = Array.FindIndex(l.Stations, s => s[0].GetString() == id);
            return LineData.Trains(l).Where(t => i >= 0 && t.Dir == dir && t.Stops[^1].s != i).Select(t => (t, x: t.Stops.First(x => x.s == i)))
                .Where(p => p.x.dep >= Minute()).OrderBy(p => p.x.dep);
        }
        api.MapGet("PtxTRA/GetTRADailyTimetable", (string stationId, string siteCode) =>
        {
            var l = d.Rail["TRA"];
            string id = string.IsNullOrEmpty(stationId) ? l.At.GetValueOrDefault(siteCode ?? "") : stationId;
            IEnumerable<object> Rows(int dir) => Departures(l, id, dir).Select(p => new
            {
                TrainDate = Day(), StationID = id, StationName = Name(l, p.x.s), TrainNo = p.t.No, Direction = dir.ToString(), TripLine = l.Types[p.t.Type][1].GetString(),
                TrainTypeID = (p.t.Type + 1).ToString(), TrainTypeCode = (p.t.Type + 1).ToString(), TrainTypeName = new { Zh_tw = l.Types[p.t.Type][0].GetString() },
                StartingStationID = Id(l, p.t.Stops[0].s), StartingStationName = Name(l, p.t.Stops[0].s), EndingStationID = Id(l, p.t.Stops[^1].s), EndingStationName = Name(l, p.t.Stops[^1].s),
                ArrivalTime = LineData.Hhmm(p.x.arr), DepartureTime = LineData.Hhmm(p.x.dep), UpdateTime = now(),
            });
            return new { TrainToNorth = Rows(1), TrainToSouth = Rows(0) };
        });
        api.MapGet("PtxTRA/GetTRATrainStopTimes", (string trainNo, string trainDate) =>
        {
            var l = d.Rail["TRA"];
            int day = string.CompareOrdinal(trainDate, Day());
            return (LineData.Trains(l).FirstOrDefault(t => t.No == trainNo)?.Stops ?? []).Select((x, j) => new
            {
                StopSequence = j + 1, StationID = Id(l, x.s), StationName = Name(l, x.s), ArrivalTime = LineData.Hhmm(x.arr), DepartureTime = LineData.Hhmm(x.dep),
                IsLeft = day < 0 || day == 0 && Minute() > x.dep,
            });
        });
        api.MapGet("PtxThsr/GetThsrDailyTimetable", (string siteCode, int direction) =>
        {
            var l = d.Rail["THSR"];
            string id = l.At.GetValueOrDefault(siteCode ?? "");
            return Departures(l, id, direction).Select(p =>
            {
                var next = p.t.Stops.SkipWhile(x => x.s != p.x.s).Skip(1).Take(6).ToList();
                string Stop(int k) => k < next.Count ? l.Stations[next[k].s][1].GetString() : null;
                string Time(int k) => k < next.Count ? LineData.Hhmm(next[k].arr) : null;
                return new
                {
                    TrainDate = Day(), StationID = id, StationName = Name(l, p.x.s), TrainNo = p.t.No, Direction = direction,
                    StartingStationID = Id(l, p.t.Stops[0].s), StartingStationName = Name(l, p.t.Stops[0].s), EndingStationID = Id(l, p.t.Stops[^1].s), EndingStationName = Name(l, p.t.Stops[^1].s),
                    ArrivalTime = LineData.Hhmm(p.x.arr), DepartureTime = LineData.Hhmm(p.x.dep), UpdateTime = now(),
                    FirstStop = Stop(0), FirstTime = Time(0), SecondStop = Stop(1), SecondTime = Time(1), ThirdStop = Stop(2), ThirdTime = Time(2),
                    FourthStop = Stop(3), FourthTime = Time(3), FifthStop = Stop(4), FifthTime = Time(4), SixthStop = Stop(5), SixthTime = Time(5),
                };
            });
        });

        // ---- members and SMS verify codes (kept in memory); the code goes out only by SMS
        var notMember = R(null, "0003", "此手機號碼尚未註冊捷粉。");
        var badCode = R(null, "0006", "驗證碼錯誤或已逾時，請重新發送驗證碼。");
        object SendCode(string kind, string phone)
        {
            var day = $"{kind}:{phone}:{now():yyyyMMdd}";
            if (st.Sent.GetValueOrDefault(day) >= 3) return R(null, "0005", "今日驗證碼已發送3次，請明日再試。");
            st.Sent[day] = st.Sent.GetValueOrDefault(day) + 1;
            var code = System.Security.Cryptography.RandomNumberGenerator.GetInt32(1000000).ToString("000000");
            st.Codes[kind + ":" + phone] = (code, now().AddMinutes(10));
            Sms(phone, $"您的捷粉驗證碼為{code}");
            return R(new { PhoneNum = phone }, "0000", "驗證碼已發送，10分鐘內有效。");
        }
        bool CodeOk(string kind, MemberReq q) => st.Codes.TryGetValue(kind + ":" + q.PhoneNum, out var c) && c.Code == q.VerifyCode && now() <= c.Until && st.Codes.Remove(kind + ":" + q.PhoneNum);
        State.Member Find(MemberReq q) => st.Members.GetValueOrDefault(q.PhoneNum ?? "");
        api.MapPost("Member/GetVerifyCode", (MemberReq q) => { lock (st) return Find(q) != null ? R(null, "0004", "此手機號碼已註冊捷粉。") : SendCode("reg", q.PhoneNum); });
        api.MapPost("Member/GetForgetPasswordVerifyCode", (MemberReq q) => { lock (st) return Find(q) == null ? notMember : SendCode("forget", q.PhoneNum); });
        api.MapPost("Member/Register", (MemberReq q) =>
        {
            lock (st)
            {
                if (Find(q) != null) return R(null, "0004", "此手機號碼已註冊捷粉。");
                if (!CodeOk("reg", q)) return badCode;
                st.Members[q.PhoneNum] = new(st.Members.Count + 1, q.PhoneNum, q.Password, false);
                return R(null, "0000", "註冊成功");
            }
        });
        api.MapPost("Member/Login", (MemberReq q) =>
        {
            lock (st)
            {
                if (Find(q) is not { } m) return notMember;
                if (m.Password != q.Password) return R(null, "0001", "手機號碼或密碼錯誤。");
                return R(new { PhoneNum = m.Phone, MemberPassword = new { MemberId = m.Id, m.Password, m.IsPasswordReset, VerifyCode = "" } }, "0000", "登入成功");
            }
        });
        api.MapPost("Member/ForgotPassword", (MemberReq q) =>
        {
            lock (st)
            {
                if (Find(q) is not { } m) return notMember;
                if (!CodeOk("forget", q)) return badCode;
                st.Members[m.Phone] = m with { Password = q.Password, IsPasswordReset = true };
                return R(null, "0000", "重設密碼成功");
            }
        });
        api.MapPost("Member/ChangePassword", (MemberReq q) =>
        {
            lock (st)
            {
                if (Find(q) is not { } m) return notMember;
                if (m.Password != q.OldPassword) return R(null, "OldPassword Error", "舊密碼錯誤");
                st.Members[m.Phone] = m with { Password = q.Password, IsPasswordReset = false };
                return R(null, "0000", "修改密碼成功");
            }
        });
        api.MapPost("Member/Logout", (MemberReq q) => { lock (st) return Find(q) == null ? notMember : R(null, "0000", "登出成功"); });

        // ---- member ticket cards (kept in memory); rides and refunds computed from the card's chip number, the month and the line's fares
        object Cards(string phone) => R(new { PhoneNum = phone, MemberCards = st.Cards.Where(c => c.Phone == phone).OrderBy(c => c.Id)
            .Select(c => new { c.Id, PhoneNum = c.Phone, CardTypeId = c.Type, CardName = c.Name, CardNvm = c.Nvm, CardDes = c.Des, IconFileName = $"card-{c.Type}.png" }).ToList() });
        State.Card Owned(string phone, int id) => st.Cards.FirstOrDefault(c => c.Id == id && c.Phone == phone);
        var noCard = R(null, "0011", "查無此票卡。");
        var badName = R(null, "0010", "票卡名稱太長，請輸入20字內票卡名稱。");
        api.MapGet("Member/GetMemberCardType", () => R(d.Card.Types.Select(t => new { CardTypeId = t[0], CardTypeName = t[1] })));
        api.MapGet("Member/GetMemberCards", (string phone) => { lock (st) return st.Members.ContainsKey(phone ?? "") ? Cards(phone) : notMember; });
        api.MapPost("Member/SaveTicketCard", (CardReq q) =>
        {
            lock (st)
            {
                if (!st.Members.ContainsKey(q.PhoneNum ?? "")) return notMember;
                if (!d.Card.Types.Any(t => t[0] == q.CardTypeId)) return R(null, "0007", "請選擇票卡種類。");
                if (string.IsNullOrEmpty(q.CardName) || q.CardName.Length > 20) return badName;
                string nvm = q.CardNvm, des = q.CardDes, number = string.IsNullOrEmpty(nvm) ? des : nvm;
                if (string.IsNullOrEmpty(number) || !number.All(char.IsAsciiDigit)) return R(null, "0008", "卡號格式錯誤，請輸入數字卡號。");
                nvm = string.IsNullOrEmpty(nvm) ? LineData.OtherNumber(des, false) : nvm;
                des = string.IsNullOrEmpty(des) ? LineData.OtherNumber(nvm, true) : des;
                if (st.Cards.Any(c => c.Nvm == nvm || c.Des == des)) return R(null, "0009", "此票卡已被登錄。");
                st.Cards.Add(new(st.Cards.Count == 0 ? 1 : st.Cards.Max(c => c.Id) + 1, q.PhoneNum, q.CardTypeId, q.CardName, nvm, des));
                return Cards(q.PhoneNum);
            }
        });
        api.MapPost("Member/EditCard", (CardReq q) =>
        {
            lock (st)
            {
                if (Owned(q.PhoneNum, q.Id) is not { } c) return noCard;
                if (string.IsNullOrEmpty(q.CardName) || q.CardName.Length > 20) return badName;
                st.Cards[st.Cards.IndexOf(c)] = c with { Name = q.CardName };
                return Cards(q.PhoneNum);
            }
        });
        api.MapPost("Member/DeleteCard", (CardReq q) => { lock (st) return st.Cards.Remove(Owned(q.PhoneNum, q.Id)) ? Cards(q.PhoneNum) : noCard; });
        api.MapGet("Member/GetRidePath", (string phone, int id, int year, int month) =>
        {
            State.Card c;
            lock (st) c = Owned(phone, id);
            if (c == null || month < 1 || month > 12) return noCard;
            var rides = d.Rides(c.Des, year, month, now());
            return R(new
            {
                RidePaths = rides.Select(x => new { RideTime = x.Time, RideStartSiteName = d.Stations[x.From].Name, RideEndSiteName = d.Stations[x.To].Name, RideCost = x.Cost, CarbonReduction = x.Co2 }),
                MonthCarbonReduction = Math.Round(rides.Sum(x => x.Co2), 2),
                YearCarbonReduction = Math.Round(Enumerable.Range(1, month).Sum(m => d.Rides(c.Des, year, m, now()).Sum(x => x.Co2)), 2),
            });
        });
        // a month's refund: the share of its fares of the highest tier its ride count reaches, paid on RefundDay of the next month; the six months before this one
        api.MapGet("Member/GetRefun", (string phone, int id) =>
        {
            State.Card c;
            lock (st) c = Owned(phone, id);
            if (c == null) return noCard;
            return R(Enumerable.Range(1, 6).Select(k => now().AddMonths(-k)).Select(t =>
            {
                var rides = d.Rides(c.Des, t.Year, t.Month, now());
                int cost = rides.Sum(x => x.Cost), refund = (int)Math.Round(cost * d.Card.Refund.Where(r => rides.Count >= r[0]).Select(r => r[1]).DefaultIfEmpty(0).Max());
                return new { t.Year, t.Month, AccumRide = rides.Count, AccumRideCost = cost, ExpectedRefun = refund,
                    ReceiveDate = refund > 0 ? new DateTime(t.Year, t.Month, d.Card.RefundDay).AddMonths(1).ToString("yyyy/MM/dd") : "" };
            }));
        });

        // ---- assistance bookings (kept in memory per device)
        object Reserve(State.Booking b)
        {
            var (a, z) = (d.Stations[d.Index(b.Start)], d.Stations[d.Index(b.End)]);
            return new
            {
                b.ID, b.Guid, b.ServiceDateTime, StartSitesid = a.Code, StartSitesName = a.Name, EndSitesid = z.Code, EndSitesName = z.Name, b.UserName, b.UserMobile,
                ReserverStates = State.BookingState(b, now()), CancelService = b.Cancelled != null, b.DeviceId, IsEnabled = true, IsDeleted = false,
                b.CreateTime, Creator = b.DeviceId, ModifyTime = b.Cancelled, Modifier = b.Cancelled == null ? null : b.DeviceId,
            };
        }
        api.MapPost("Reserve/AddReserve", (ReserveReq q) =>
        {
            var today = now().Date;
            if (string.IsNullOrEmpty(q.DeviceId)) return R(null, "0001", "無法識別裝置，請重新開啟APP");
            if (d.Index(q.StartSitesid ?? "") < 0 || d.Index(q.EndSitesid ?? "") < 0) return R(null, "0002", "請選擇出發站與到達站");
            if (q.StartSitesid == q.EndSitesid) return R(null, "0003", "出發站與到達站不可相同");
            if (string.IsNullOrWhiteSpace(q.UserName) || string.IsNullOrWhiteSpace(q.UserMobile)) return R(null, "0004", "請填寫姓名與連絡電話");
            if (q.ServiceDateTime.Date <= today || q.ServiceDateTime.Date > today.AddDays(10)) return R(null, "0005", "僅受理十日內（不含今日）之預約");
            lock (st)
            {
                var b = new State.Booking { ID = st.Bookings.Count + 1, Guid = Guid.NewGuid(), ServiceDateTime = q.ServiceDateTime, Start = q.StartSitesid, End = q.EndSitesid,
                    UserName = q.UserName, UserMobile = q.UserMobile, DeviceId = q.DeviceId, CreateTime = now() };
                st.Bookings.Add(b);
                return R(Reserve(b), "0000", "預約申請已送出，請至預約查詢確認預約狀態");
            }
        });
        api.MapGet("Reserve/GetReserveList", (string deviceId) =>
        {
            lock (st) return st.Bookings.Where(b => b.DeviceId == deviceId).OrderBy(b => b.ServiceDateTime).Select(Reserve).ToList();
        });
        api.MapPost("Reserve/CancelReserve", (CancelReq q) =>
        {
            lock (st)
            {
                var b = st.Bookings.FirstOrDefault(b => b.Guid == q.Guid && b.DeviceId == q.DeviceId);
                if (b == null) return R(null, "0001", "查無此預約");
                var state = State.BookingState(b, now());
                if (state != "申請中" && state != "預約成功") return R(Reserve(b), "0002", $"{state}的預約無法取消");
                b.Cancelled = now();
                return R(Reserve(b), "0000", "預約已取消");
            }
        });

        // ---- transfers: bike docks and car parks within 1 km of a point, places free by the clock; taxi apps
        api.MapGet("PtxBikeSite/GetBikeSite", (string lat, string lon) => LineData.Near(d.Bikes, lat, lon, 2).Select(x =>
        {
            var (b, m) = x;
            string id = b[0].GetString(), ver = b[5].GetString();
            int cap = b[4].GetInt32(), rent = LineData.Taken(id, cap, now()), electric = ver == "1.0" ? 0 : rent / 3;
            return new
            {
                ID = int.Parse(id[1..]), StationUID = "QCB" + id, StationID = id, AuthorityID = "QCB", StationNameTW = b[1].GetString(),
                PositionLat = LineData.F(b[2].GetDouble()), PositionLon = LineData.F(b[3].GetDouble()), StationAddressTW = "晴川市" + b[6].GetString(),
                BikesCapacity = cap.ToString(), SrcUpdateTime = now(), UpdateTime = now(), DisView = LineData.DisView(m), Dis = (int)Math.Round(m),
                AvailableRentBikes = rent, AvailableReturnBikes = cap - rent, StationVersion = ver, GeneralBikes = rent - electric, ElectricBikes = electric,
            };
        }));
        api.MapGet("Parking/GetParking", (string lat, string lon) => LineData.Near(d.Parking, lat, lon, 3).Select(x =>
        {
            var (p, m) = x;
            string id = p[0].GetString();
            int car = p[5].GetInt32(), motor = p[6].GetInt32();
            return new
            {
                No = int.Parse(id[1..]), ParkID = id, Name = p[1].GetString(), Address = "晴川市" + p[2].GetString(), Lat = LineData.F(p[3].GetDouble()), Lon = LineData.F(p[4].GetDouble()),
                CarGrid = car.ToString(), MotorGrid = motor.ToString(), emptyCarGrid = (car - LineData.Taken(id + "car", car, now())).ToString(),
                emptyMotorGrid = (motor - LineData.Taken(id + "motor", motor, now())).ToString(), UpdateTimeGrid = now().ToString("yyyy/MM/dd HH:mm:ss"), DisView = LineData.DisView(m), Dis = (int)Math.Round(m),
            };
        }));
        api.MapGet("Taxi/GetTaxi", (HttpRequest r) => d.Taxi.Select((t, i) => new
        {
            ID = i + 1, Guid = LineData.G("taxi", i + 1), TAXIName = t[0], TAXIAppName = t[1], TAXIiconFileName = $"taxi{i + 1}.png", TAXIiconFileActualPath = Base(r) + $"img/taxi{i + 1}.png",
            TAXIDeepLink = $"https://taxi{i + 1}.example.invalid/app", Active = true, IsEnabled = true, IsDeleted = false,
        }));

        // ---- buses: stops within 500 m, the routes through them, each stop's next bus by the timetable and the clock
        string StopName(string id) => d.BusStop(id)[1].GetString();
        object Transfer(string siteCode, BusRoute r, string stop)
        {
            var (dir, (min, plate, at)) = new[] { 0, 1 }.Where(w => LineData.Way(r, w).Last() != stop).Select(w => (w, d.BusDue(r, w, stop, now()))).MinBy(x => x.Item2.at);
            string eta = min <= 1 ? "進站中" : min != null ? $"約{min}分" : at.Date == now().Date ? "尚未發車" : "末班駛離";
            return new { SiteCode = siteCode, ManageUnit = r.Unit, DosplayFromText = $"{StopName(stop)} 往{StopName(LineData.Way(r, dir).Last())} {eta}", SubRouteNameTW = r.No, PlateNumb = plate ?? "", IsShowMetorBus = r.Metro };
        }
        api.MapGet("Bus/GetPublicSiteTransfer", (string siteCode) =>
        {
            if (siteCode == null || d.Index(siteCode) is var i && i < 0) return [];
            var near = d.StopsNear(d.Stations[i].Lat, d.Stations[i].Lon).Select(x => x.s[0].GetString()).ToList();
            return d.BusRoutes.Where(r => r.Stops.Any(near.Contains)).Select(r => Transfer(siteCode, r, near.First(r.Stops.Contains))).ToList();
        });
        api.MapGet("Bus/GetStopTransfer", (string stopUID) => d.BusRoutes.Where(r => r.Stops.Contains(stopUID)).Select(r => Transfer(null, r, stopUID)));
        api.MapGet("Bus/GetBusStop", (string lat, string lon) =>
            double.TryParse(lat, CultureInfo.InvariantCulture, out var la) && double.TryParse(lon, CultureInfo.InvariantCulture, out var lo)
                ? d.StopsNear(la, lo).Select((x, i) => new
                {
                    ID = i + 1, StopUID = x.s[0].GetString(), StopID = x.s[0].GetString(), StopNameTW = x.s[1].GetString(),
                    StopPositionLat = LineData.F(x.s[2].GetDouble()), StopPositionLon = LineData.F(x.s[3].GetDouble()), DisView = LineData.DisView(x.m), Dis = (int)Math.Round(x.m),
                }).ToList<object>() : []);
        object Flow(BusRoute r, int dir) => LineData.Way(r, dir).Select((s, k) =>
        {
            var (min, plate, at) = d.BusDue(r, dir, s, now());
            // the text comes before the time: with no bus on the road the app shows the next bus's time in its place
            return new
            {
                StopUID = s, StopID = s, StopName = new { Zh_tw = StopName(s) }, RouteID = r.No, Direction = dir, StopSequence = k + 1, EstimateTime = min * 60,
                DisplayEstimateText = min?.ToString(), NextBusTime = new DateTimeOffset(at), PlateNumb = plate ?? "-1", IsShowPlateNumb = plate != null,
            };
        });
        api.MapGet("Bus/GetBusRouteEstimated", (string subRouteName) => d.BusRoutes.FirstOrDefault(r => r.No == subRouteName) is { } r
            ? Results.Ok(new
            {
                RouteID = r.No, Inbound = Flow(r, 0), InboundDisplayEndStopText = "往" + StopName(r.Stops.Last()),
                Outbound = Flow(r, 1), OutboundDisplayEndStopText = "往" + StopName(r.Stops.First()),
            })
            : Results.NotFound());
    }

    record ReserveReq(DateTime ServiceDateTime, string StartSitesid, string EndSitesid, string UserName, string UserMobile, string DeviceId);
    record CancelReq(Guid Guid, string DeviceId);
    record TokenReq(string Token, string UUID, bool? IsPush);
    record MemberReq(string PhoneNum, string Password, string OldPassword, string VerifyCode);
    record CardReq(int Id, string PhoneNum, string CardTypeId, string CardName, string CardNvm, string CardDes);
}
