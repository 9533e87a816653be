namespace TorveNex.App.Models.Common
{
    /// <summary>
    /// 到站預估的各車次(App未使用其欄位)
    /// </summary>
    public class Estimates
    {
    }
}
