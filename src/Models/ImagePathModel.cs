
/*
 * Wraps one settable image path string, with no logic of its own.
 */
namespace TorveNex.App.Models
{
    public class ImagePathModel
    {
        /// <summary>
        /// 圖片路徑
        /// </summary>
        public string ImagePath { get; set; }
    }
}
