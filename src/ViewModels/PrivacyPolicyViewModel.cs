namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 隱私權政策
    /// </summary>
    public class PrivacyPolicyViewModel : BaseViewModel
    {
    }
}
