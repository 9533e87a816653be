using Xamarin.Forms;

namespace TorveNex.App.Renderer
{
    /// <summary>
    /// 輸入框(平台端自訂繪製)
    /// </summary>
    public class CustomerEntryRender : Entry
    {
    }
}
