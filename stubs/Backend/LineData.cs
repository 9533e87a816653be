// Stand-in for the app's web API data store: the invented line loaded from data.json, the rules that compute from it, and what users create (kept in memory)
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

public record Station(string Code, string Name, string En, double Lat, double Lon, string Addr, string[] Exits, int[] Lk, string X);
public record Ev(int ID, string Title, string Sub, string Content, DateTime Start, DateTime End, int Sort, bool Banner, string BannerUrl, bool Ad, string AdUrl);
public record NewsItem(int ID, string Title, string Body, string Html, DateTime Time, string Url);
public record Bulletin(int ID, string Title, string Type, DateTime Time, string Page);
public record Service(string First, string Last, double SpeedKmh, int DwellSec, JsonElement[][] Weekday, JsonElement[][] Holiday);
public record FareRule(int Base, double FreeKm, int PerKm, int Max, double Electronic, double Respect);
public record LockerKinds(string Hours, string Pay, string[] L, string[] M);
public record Deal(int Shop, string Content, DateTime Start, DateTime End);
/// <summary>A rail line: stations [id, name, km], the metro stations it shares (metro code → station id), train types [name, trip line, first and last departure, headway min, min per km].</summary>
public record RailLine(Dictionary<string, string> At, JsonElement[][] Stations, JsonElement[][] Types);
/// <summary>One train of the day: number, type index, direction (0 south from the first station, 1 north from the last), stops [station index, arrival, departure] in minutes of the day.</summary>
public record Train(string No, int Type, int Dir, (int s, int arr, int dep)[] Stops);
public record Maintenance(int Weekday, string From, string To, string Message);
public record Emergency(string Status, string Url);
public record CardRules(string[][] Types, double Co2PerKm, double[][] Refund, int RefundDay);
public record BusRoute(string No, string Unit, string[] Stops, string First, string Last, int Headway, bool Metro);

/// <summary>The line's data (data.json beside the assembly, read once) and the answers computed from it.</summary>
public class LineData
{
    public string Line, Operator;
    public double NearbyKm;
    public Station[] Stations;
    public Ev[] Events;
    public NewsItem[] News;
    public Bulletin[] Bulletins;
    public Service Service;
    public Maintenance Maintenance;
    public Emergency Emergency;
    public Dictionary<string, string> Config, Pages;
    public string[][] Facilities, Shops;
    public LockerKinds Locker;
    public FareRule Fare;
    public CardRules Card;
    public Deal[] Deals;
    public Dictionary<string, RailLine> Rail;
    /// <summary>Bike docks [id, name, lat, lon, capacity, version, address], car parks [id, name, address, lat, lon, cars, motorcycles], taxi apps [name, app name].</summary>
    public JsonElement[][] Bikes, Parking;
    public string[][] Taxi;
    /// <summary>Bus stops [id, name, lat, lon] and the routes through them.</summary>
    public JsonElement[][] BusStops;
    public BusRoute[] BusRoutes;

    static readonly CultureInfo CI = CultureInfo.InvariantCulture;
    static LineData loaded;
    double[] km;

    public static LineData Load()
    {
        if (loaded != null) return loaded;
        var path = Path.Combine(Path.GetDirectoryName(typeof(LineData).Assembly.Location), "data.json");
        var d = JsonSerializer.Deserialize<LineData>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
        d.km = new double[d.Stations.Length];
        for (int i = 1; i < d.km.Length; i++) d.km[i] = d.km[i - 1] + Meters(d.Stations[i - 1].Lat, d.Stations[i - 1].Lon, d.Stations[i].Lat, d.Stations[i].Lon) / 1000;
        return loaded = d;
    }

    /// <summary>Stable id of a record, so the app's read marks survive a restart.</summary>
    public static Guid G(string kind, object id) => new(MD5.HashData(Encoding.UTF8.GetBytes(kind + ":" + id)));
    public static string F(double v) => v.ToString(CI);
    public static int Min(string hhmm) => int.Parse(hhmm[..2]) * 60 + int.Parse(hhmm[3..]);
    public static string Hhmm(int m) => $"{m / 60 % 24:00}:{m % 60:00}";

    public static double Meters(double lat1, double lon1, double lat2, double lon2)
    {
        double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
        return 6371000 * 2 * Math.Asin(Math.Sqrt(a));
    }

    public int Index(string code) => Array.FindIndex(Stations, s => s.Code == code);
    /// <summary>Track length between two stations (sum of the spans), km.</summary>
    public double Km(int a, int b) => Math.Abs(km[b] - km[a]);
    /// <summary>Ride time between two stations: running at the line speed plus the stops in between, whole minutes.</summary>
    public int RideMin(int a, int b) => a == b ? 0 : (int)Math.Ceiling(Km(a, b) / Service.SpeedKmh * 60 + (Math.Abs(a - b) - 1) * Service.DwellSec / 60.0);

    /// <summary>Ride time from a station until a train leaves another: as RideMin, with the stop there too.</summary>
    public int LeaveMin(int a, int b) => a == b ? 0 : (int)Math.Ceiling(Km(a, b) / Service.SpeedKmh * 60 + Math.Abs(a - b) * Service.DwellSec / 60.0);

    /// <summary>Whether a service day runs the holiday timetable (weekends).</summary>
    public static bool Holiday(DateTime day) => day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;

    /// <summary>A service day's departures from either terminal, minutes after its midnight: the first train, then one each headway in effect, up to the last.</summary>
    public List<int> Departures(DateTime day)
    {
        var bands = Holiday(day) ? Service.Holiday : Service.Weekday;
        var list = new List<int>();
        for (int t = Min(Service.First); t <= Min(Service.Last); t += (int)Headway(bands, t)) list.Add(t);
        return list;
    }

    /// <summary>The terminal a direction's trains start from: "HSR" runs from the first station towards the last, "BMS" back.</summary>
    public int From(string to) => to == "HSR" ? 0 : Stations.Length - 1;

    /// <summary>The trains of a direction that leave station i on a service day: trip number (1 = the day's first), departure from the terminal, minute it reaches i; none where the direction ends.</summary>
    public IEnumerable<(int trip, int dep, int min)> Passing(DateTime day, int i, string to) =>
        i == Stations.Length - 1 - From(to) ? [] : Departures(day).Select((t, k) => (k + 1, t, t + RideMin(From(to), i)));

    /// <summary>The trains still to reach station i each way: the current service day's while any is left, else the next day's from its first; with that day.</summary>
    public (DateTime day, List<(int trip, int dep, int min)> hsr, List<(int trip, int dep, int min)> bms) Coming(int i, DateTime now)
    {
        var day = now.AddHours(-3).Date;
        var hsr = Passing(day, i, "HSR").Where(x => x.min >= ServiceMin(now)).ToList();
        var bms = Passing(day, i, "BMS").Where(x => x.min >= ServiceMin(now)).ToList();
        if (hsr.Count + bms.Count > 0) return (day, hsr, bms);
        day = day.AddDays(1);
        return (day, Passing(day, i, "HSR").ToList(), Passing(day, i, "BMS").ToList());
    }

    /// <summary>Fares between two stations: the base fare covers FreeKm, each started km after it adds PerKm, up to Max; electronic and senior fares are shares of it.</summary>
    public (int general, int electronic, int respect) Fares(int a, int b)
    {
        var f = Fare;
        int g = Math.Min(f.Max, f.Base + (int)Math.Ceiling(Math.Max(0, Km(a, b) - f.FreeKm)) * f.PerKm);
        return (g, (int)Math.Round(g * f.Electronic), (int)Math.Round(g * f.Respect));
    }

    /// <summary>A card's rides in a month up to now: 4-23 trips drawn from the card number and the month (the same on every call), at the electronic fare, each with the CO2 a car would have spent more over its km.</summary>
    public List<(DateTime Time, int From, int To, int Cost, double Co2)> Rides(string card, int year, int month, DateTime now)
    {
        var rng = new Random(BitConverter.ToInt32(MD5.HashData(Encoding.UTF8.GetBytes($"{card}:{year}{month:00}"))));
        var list = new List<(DateTime, int, int, int, double)>();
        int n = Stations.Length;
        for (int k = rng.Next(4, 24); k > 0; k--)
        {
            var t = new DateTime(year, month, rng.Next(1, DateTime.DaysInMonth(year, month) + 1), rng.Next(6, 23), rng.Next(60), 0);
            int a = rng.Next(n), b = (a + rng.Next(1, n)) % n;
            if (t <= now) list.Add((t, a, b, Fares(a, b).electronic, Math.Round(Km(a, b) * Card.Co2PerKm, 2)));
        }
        return list.OrderByDescending(r => r.Item1).ToList();
    }

    /// <summary>The other number of a card registered by one number only: the chip number (a 4-byte id, decimal) of a printed number, or a 16-digit printed number of a chip number.</summary>
    public static string OtherNumber(string number, bool printed)
    {
        ulong h = BitConverter.ToUInt64(MD5.HashData(Encoding.UTF8.GetBytes(number)));
        return printed ? (h % 4294967296).ToString() : (h % 10000000000000000).ToString("D16");
    }

    /// <summary>The headway (minutes) of the band in effect at minute m of the day; bands are [start "hh:mm", minutes].</summary>
    public static double Headway(JsonElement[][] bands, int m) => bands.Last(b => Min(b[0].GetString()) <= m || b == bands[0])[1].GetDouble();

    /// <summary>The peak periods of a day: the spans of the bands with the shortest headway, "hh:mm-hh:mm".</summary>
    public string PeakSpans(JsonElement[][] bands)
    {
        double peak = bands.Min(b => b[1].GetDouble());
        return string.Join("、", bands.Select((b, k) => (b, k)).Where(x => x.b[1].GetDouble() == peak)
            .Select(x => x.b[0].GetString() + "-" + (x.k + 1 < bands.Length ? bands[x.k + 1][0].GetString() : Service.Last)));
    }

    /// <summary>Free lockers of a kind: few are taken at opening and closing, most in mid-afternoon.</summary>
    public static int FreeLockers(int total, DateTime t)
    {
        double load = Math.Sin(Math.PI * Math.Clamp((t.Hour * 60 + t.Minute - 360) / 1080.0, 0, 1));
        return total - (int)Math.Round(total * 0.9 * load);
    }

    /// <summary>Minutes after the service day's midnight (a day runs until 03:00 of the next date).</summary>
    public static int ServiceMin(DateTime t) => t.Hour < 3 ? t.Hour * 60 + t.Minute + 1440 : t.Hour * 60 + t.Minute;

    /// <summary>Service hours at a station (or the whole line): first departure and last train passing, in service-day minutes.</summary>
    public (int open, int close) Hours(int i)
    {
        int first = Min(Service.First), last = Min(Service.Last), n = Stations.Length - 1;
        if (i < 0) return (first, last + RideMin(0, n));
        return (first + Math.Min(RideMin(0, i), RideMin(n, i)), last + Math.Max(RideMin(0, i), RideMin(n, i)));
    }

    /// <summary>Nearest station to a point, null when none lies within NearbyKm.</summary>
    public (int i, double m)? Nearest(double lat, double lon)
    {
        var best = Stations.Select((s, i) => (i, m: Meters(lat, lon, s.Lat, s.Lon))).MinBy(x => x.m);
        return best.m <= NearbyKm * 1000 ? best : null;
    }

    public static string DisView(double m) => m < 1000 ? $"{m:0}公尺" : $"{(m / 1000).ToString("0.0", CI)}公里";

    /// <summary>The day's trains of a rail line: each type leaves both ends every headway from its first to its last departure,
    /// runs its minutes per km and stands a minute at each stop between; odd numbers run south, even north.</summary>
    public static List<Train> Trains(RailLine l)
    {
        var trains = new List<Train>();
        int n = l.Stations.Length;
        for (int t = 0; t < l.Types.Length; t++)
        {
            var y = l.Types[t];
            for (int dir = 0; dir < 2; dir++)
                for (int k = 0, m0 = Min(y[2].GetString()); m0 <= Min(y[3].GetString()); k++, m0 += y[4].GetInt32())
                {
                    var stops = new (int s, int arr, int dep)[n];
                    for (int j = 0; j < n; j++)
                    {
                        int s = dir == 0 ? j : n - 1 - j, o = dir == 0 ? 0 : n - 1;
                        int arr = m0 + (int)Math.Round(Math.Abs(l.Stations[s][2].GetDouble() - l.Stations[o][2].GetDouble()) * y[5].GetDouble()) + Math.Max(0, j - 1);
                        stops[j] = (s, arr, j == 0 || j == n - 1 ? arr : arr + 1);
                    }
                    trains.Add(new Train($"{t + 1}{2 * k + 1 + dir:000}", t, dir, stops));
                }
        }
        return trains;
    }

    /// <summary>Rows whose coordinates (columns la, la+1) lie within 1 km of a point, nearest first, with the distance in metres; none without a point.</summary>
    public static IEnumerable<(JsonElement[] r, double m)> Near(JsonElement[][] rows, string lat, string lon, int la) =>
        double.TryParse(lat, CI, out var a) && double.TryParse(lon, CI, out var o) ? rows.Select(r => (r, m: Meters(a, o, r[la].GetDouble(), r[la + 1].GetDouble()))).Where(x => x.m <= 1000).OrderBy(x => x.m) : [];

    /// <summary>How many of cap places (bikes docked, cars parked) are taken at t: a daily wave peaking at an hour set by the id, and a smaller one within the hour.</summary>
    public static int Taken(string id, int cap, DateTime t)
    {
        int k = id.Sum(c => c) % 24;
        return (int)Math.Round(cap * (0.5 + 0.4 * Math.Cos((t.TimeOfDay.TotalHours - k) * Math.PI / 12) + 0.08 * Math.Sin((t.Minute + k) * Math.PI / 30)));
    }

    public JsonElement[] BusStop(string id) => BusStops.FirstOrDefault(s => s[0].GetString() == id);

    /// <summary>Bus stops within 500 m of a point, nearest first, with the distance in metres.</summary>
    public IEnumerable<(JsonElement[] s, double m)> StopsNear(double lat, double lon) =>
        BusStops.Select(s => (s, m: Meters(lat, lon, s[2].GetDouble(), s[3].GetDouble()))).Where(x => x.m <= 500).OrderBy(x => x.m);

    /// <summary>A route's stops one way: direction 0 from its first stop to its last, 1 back.</summary>
    public static string[] Way(BusRoute r, int dir) => dir == 0 ? r.Stops : r.Stops.Reverse().ToArray();

    /// <summary>The bus due at a stop of a route one way at t: the minutes until the nearest bus on the road gets there and its plate,
    /// else none and the time the next bus will (tomorrow's first after the last). Buses leave the end stop from First to Last every
    /// Headway minutes, run at 20 km/h and stand half a minute at each stop.</summary>
    public (int? min, string plate, DateTime at) BusDue(BusRoute r, int dir, string stop, DateTime t)
    {
        var way = Way(r, dir);
        double off = 0, now = t.TimeOfDay.TotalMinutes;
        for (int k = 1; k <= Array.IndexOf(way, stop); k++)
        {
            JsonElement[] a = BusStop(way[k - 1]), b = BusStop(way[k]);
            off += Meters(a[2].GetDouble(), a[3].GetDouble(), b[2].GetDouble(), b[3].GetDouble()) / 20000 * 60 + 0.5;
        }
        for (int dep = Min(r.First), j = 0; dep <= Min(r.Last); dep += r.Headway, j++)
            if (dep + off >= now)
                return dep <= now ? ((int)(dep + off - now), $"KKA-{(r.No.Sum(c => c) * 97 + j * 31 + dir * 17) % 9000 + 1000}", t.Date.AddMinutes(dep + off)) : (null, null, t.Date.AddMinutes(dep + off));
        return (null, null, t.Date.AddDays(1).AddMinutes(Min(r.First) + off));
    }

    public static bool Active(Ev e, DateTime now) => e.Start <= now && now < e.End.AddDays(1);

    /// <summary>The one image served for every image name: a blank placeholder (1×1, transparent).</summary>
    public static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");
}

/// <summary>What users create while the backend runs: device tokens, members, verify codes, ticket cards, read marks of member news, the emergency switch, assistance bookings.</summary>
public class State
{
    public record Token(string UUID, string Value, bool IsPush, DateTime UpdateTime);
    public readonly Dictionary<string, Token> Tokens = new();
    public readonly Dictionary<string, HashSet<int>> NewsRead = new();
    public record Member(int Id, string Phone, string Password, bool IsPasswordReset);
    public readonly Dictionary<string, Member> Members = new();
    /// <summary>Verify codes by kind:phone, and codes sent by kind:phone:day.</summary>
    public readonly Dictionary<string, (string Code, DateTime Until)> Codes = new();
    public readonly Dictionary<string, int> Sent = new();
    public Emergency Emergency;
    /// <summary>A member's ticket card: Nvm the printed number, Des the chip number.</summary>
    public record Card(int Id, string Phone, string Type, string Name, string Nvm, string Des);
    public readonly List<Card> Cards = new();

    /// <summary>An assistance booking of one device; Cancelled is when the device cancelled it.</summary>
    public class Booking { public int ID; public Guid Guid; public DateTime ServiceDateTime, CreateTime; public DateTime? Cancelled; public string Start, End, UserName, UserMobile, DeviceId; }
    public readonly List<Booking> Bookings = new();

    /// <summary>A booking is 申請中 until the station confirms it a minute after it came in (預約成功), 已完成 from its time on, 已取消 once cancelled.</summary>
    public static string BookingState(Booking b, DateTime now) =>
        b.Cancelled != null ? "已取消" : now >= b.ServiceDateTime ? "已完成" : now >= b.CreateTime.AddMinutes(1) ? "預約成功" : "申請中";

    public State(LineData d) => Emergency = d.Emergency;
}
