/*
 * Holds one name in two languages: Zh_tw for Traditional Chinese and En for English.
 */
namespace TorveNex.App.Models.Common
{
    /// <summary>
    /// 中英文名稱(站牌、路線、車站)
    /// </summary>
    public class StopName
    {
        public string Zh_tw { get; set; }
        public string En { get; set; }
    }
}
