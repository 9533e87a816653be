/*
 * Gathers key names for system configuration lookups so every caller uses the same spelling. Each
 * key's text equals its identifier, so renaming the identifier alone leaves the lookup unchanged,
 * while editing the string makes callers ask for a different entry. The last constant is the app
 * version as an integer string rather than a key. These are compile-time constants, so any change
 * takes effect only when the code using them is rebuilt.
 */
namespace TorveNex.App.Cores
{
    /// <summary>
    /// 系統設定(SystemConfig)的項目名稱
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// The five Adjacent keys form one group describing a single neighbouring station: code,
        /// name, coordinates and line.
        /// </summary>
        public const string AdjacentSiteCode = "AdjacentSiteCode";
        public const string AdjacentSiteName = "AdjacentSiteName";
        public const string AdjacentLatitude = "AdjacentLatitude";
        public const string AdjacentLongitude = "AdjacentLongitude";
        public const string AdjacentStationLine = "AdjacentStationLine";
        /// <summary>
        /// Latitude and longitude are stored under separate keys and should be read and written
        /// together.
        /// </summary>
        public const string CurrentLocationLatitude = "CurrentLocationLatitude";
        public const string CurrentLocationLongitude = "CurrentLocationLongitude";
        public const string CarouselDefaultImage = "CarouselDefaultImage";
        /// <summary>
        /// Two separate keys are used for the two bike-share entries.
        /// </summary>
        public const string Youbike1 = "Youbike1";
        public const string Youbike2 = "Youbike2";
        public const string ParkingUrl = "ParkingUrl";
        public const string BusUrl = "BusUrl";
        /// <summary>
        /// LostDirections is the only Lost key without the Url suffix.
        /// </summary>
        public const string LostDirections = "LostDirections";
        public const string LostSelectUrl = "LostSelectUrl";
        public const string LostWriteUrl = "LostWriteUrl";
        public const string LostListUrl = "LostListUrl";
        public const string MemberTermsOfService = "MemberTermsOfService";
        public const string MemberFansProjectUrl = "MemberFansProjectUrl";
        public const string MemberCardLoginTeachingUrl = "MemberCardLoginTeachingUrl";
        public const string MemberCardNumberExampleUrl = "MemberCardNumberExampleUrl";
        public const string TRAUrl = "TRAUrl";
        public const string THSRUrl = "THSRUrl";
        public const string MemberTicketCardTerms = "MemberTicketCardTerms";

        /// <summary>
        /// App版本(整數)
        /// </summary>
        public const string CustomAppVersion = "1";
    }
}
