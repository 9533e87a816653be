using Xamarin.Forms;

namespace TorveNex.App.Renderer
{
    /// <summary>
    /// 清單(平台端自訂繪製)
    /// </summary>
    public class CustmerListView : ListView
    {
    }
}
