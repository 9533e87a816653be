namespace TorveNex.App.Models
{
    /// <summary>
    /// Lockers at one station, with one set of fields for the large size (L) and one for the small
    /// size (M). The totals and empty counts are ints, while fee, size, hours and payment are
    /// display strings. HasEmpty is its own settable value and is not computed from LockersLEmpty
    /// or LockersMEmpty, so whoever fills this record must keep it consistent with them.
    /// </summary>
    public class Locker
    {
        /// <summary>
        /// 車站Code
        /// </summary>
        public string SiteCode { get; set; }
        /// <summary>
        /// 站名
        /// </summary>
        public string SiteName { get; set; }

        /// <summary>
        /// 置物櫃-大型置置物位置
        /// </summary>
        public string LockersLLocation { get; set; }

        /// <summary>
        /// 置物櫃-大型置置物名稱
        /// </summary>
        public string LockersLName { get; set; }

        /// <summary>
        /// 置物櫃-大型置置物櫃總數量
        /// </summary>
        public int LockersLTotal { get; set; }

        /// <summary>
        /// 置物櫃-大型置置物櫃空置數量
        /// </summary>
        public int LockersLEmpty { get; set; }

        /// <summary>
        /// 置物櫃-大型置置物櫃費用
        /// </summary>
        public string LockersLFee { get; set; }

        /// <summary>
        /// 置物櫃-大型置置物櫃尺寸
        /// </summary>
        public string LockersLSize { get; set; }

        /// <summary>
        /// 置物櫃-大型置物櫃開放時間
        /// </summary>
        public string LockersLHours { get; set; }

        /// <summary>
        /// 置物櫃-大型置物櫃付款方式
        /// </summary>
        public string LockersLPay { get; set; }

        /// <summary>
        /// 置物櫃-小型置物位置
        /// </summary>
        public string LockersMLocation { get; set; }

        /// <summary>
        /// 置物櫃-小型置物名稱
        /// </summary>
        public string LockersMName { get; set; }

        /// <summary>
        /// 置物櫃-小型置物櫃總數
        /// </summary>
        public int LockersMTotal { get; set; }

        /// <summary>
        /// 置物櫃-小型置物櫃空數
        /// </summary>
        public int LockersMEmpty { get; set; }

        /// <summary>
        /// 置物櫃-小型置物櫃費用
        /// </summary>
        public string LockersMFee { get; set; }

        /// <summary>
        /// 置物櫃-小型置物櫃尺寸
        /// </summary>
        public string LockersMSize { get; set; }

        /// <summary>
        /// 置物櫃-小型置物櫃開放時間
        /// </summary>
        public string LockersMHours { get; set; }

        /// <summary>
        /// 置物櫃-小型置物櫃付費方式
        /// </summary>
        public string LockersMPay { get; set; }

        /// <summary>
        /// 袋子地址敘述
        /// </summary>
        public string DescriptionAddress { get; set; }

        public bool HasEmpty { get; set; }
    }
}
