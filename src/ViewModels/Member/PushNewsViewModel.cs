/*
 * Holds one bound on/off value for push notifications and raises a change notice on every set; the
 * constructor takes a member push detail model but reads nothing from it.
 */
using TorveNex.App.Models.Member;

namespace TorveNex.App.ViewModels.Member
{
    /// <summary>
    /// 推播通知
    /// </summary>
    public class PushNewsViewModel : BaseViewModel
    {
        private bool _IsCheck;

        /// <summary>
        /// 推播開關 - 控制變數
        /// </summary>
        public bool IsCheck
        {
            get { return _IsCheck; }
            set { _IsCheck = value; OnPropertyChanged("IsCheck"); }
        }

        /// <summary>
        /// 建構式
        /// </summary>
        public PushNewsViewModel(MemberPushDetailModel memberPushDetailModel)
        {
        }
    }
}
