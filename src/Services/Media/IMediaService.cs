namespace TorveNex.App.Services.Media
{
    /// <summary>
    /// Resizes encoded image bytes to width and height.
    /// </summary>
    public interface IMediaService
    {
        /// <summary>
        /// 將圖片轉換位置 width 及 height ScaleTo.
        /// </summary>
        byte[] ResizeImage(byte[] byteArray, float width, float height);
    }
}
