// Stands in for Xamarin.Essentials: the device APIs the app calls, with the device side set by the Platform stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("Platform")]

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        internal ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        internal static NetworkAccess Access = NetworkAccess.Internet;
        public static NetworkAccess NetworkAccess => Access;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void Set(NetworkAccess access)
        {
            Access = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public static class FileSystem
    {
        internal static string Root = Path.GetTempPath();
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Root, "files")).FullName;
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Root, "cache")).FullName;
    }

    public static class Preferences
    {
        // The device keeps preferences as "key=value" lines in one file of the app data folder.
        public static int Get(string key, int defaultValue)
        {
            var file = Path.Combine(FileSystem.AppDataDirectory, "preferences.txt");
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file))
                    if (line.StartsWith(key + "=") && int.TryParse(line.Substring(key.Length + 1), out int value))
                        return value;
            return defaultValue;
        }
    }

    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        internal static Location Fix;
        static TaskCompletionSource<Location> next = new TaskCompletionSource<Location>();

        internal static void SetFix(Location fix)
        {
            Fix = fix;
            next.TrySetResult(fix);
            next = new TaskCompletionSource<Location>();
        }

        // Without a fix the device keeps searching until the timeout and then answers null.
        public static async Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (Fix != null) return Fix;
            var found = next.Task;
            await Task.WhenAny(found, Task.Delay(request.Timeout));
            return found.IsCompleted ? found.Result : null;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options) =>
            Launcher.Open(FormattableString.Invariant($"geo:{location.Latitude},{location.Longitude}?q={Uri.EscapeDataString(options?.Name ?? "")}"));
    }

    public static class Browser
    {
        /// <summary>
        /// launchMode is ignored here, whereas Xamarin.Essentials uses it to choose between an
        /// in-app and an external browser. This stub only records the absolute URI.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => Launcher.Open(new Uri(uri).AbsoluteUri);
    }

    public static class Launcher
    {
        internal static readonly List<string> Opened = new List<string>();

        /// <summary>
        /// Nothing is launched in this stub: each call appends the text to Opened under a lock and
        /// completes at once. Xamarin.Essentials instead hands the URI to the operating system.
        /// </summary>
        internal static Task Open(string text)
        {
            lock (Opened) Opened.Add(text);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));
        public static Task OpenAsync(Uri uri) => Open(uri.AbsoluteUri);
    }
}
