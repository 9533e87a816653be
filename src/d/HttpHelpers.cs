/*
 * Counts only full Internet access as connected; Local, ConstrainedInternet, None and Unknown all
 * give false.
 */
using Xamarin.Essentials;

namespace TorveNex.App.d
{
    public static class HttpHelpers
    {
        /// <summary>
        /// 是否可連上網路
        /// </summary>
        public static bool IsConnected()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
