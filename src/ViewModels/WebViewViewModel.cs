/*
 * Holds the URL and the loading-indicator flag that a web view page binds to; both are set in the
 * constructor and can be changed later through their notifying setters.
 */
namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 內嵌網頁ViewModel
    /// </summary>
    public class WebViewViewModel : BaseViewModel
    {
        /// <summary>
        /// 網頁網址 - 控制變數
        /// </summary>
        private string _WebViewUrl;

        /// <summary>
        /// 網頁網址 - 控制變數
        /// </summary>
        public string WebViewUrl
        {
            get
            {
                return _WebViewUrl;
            }
            set
            {
                _WebViewUrl = value;
                OnPropertyChanged("WebViewUrl");
            }
        }

        /// <summary>
        /// 是否顯示讀取中 - 控制變數
        /// </summary>
        private bool _IsShowLoading;

        /// <summary>
        /// 是否顯示讀取中 - 控制變數
        /// </summary>
        public bool IsShowLoading
        {
            get
            {
                return _IsShowLoading;
            }
            set
            {
                _IsShowLoading = value;
                OnPropertyChanged("IsShowLoading");
            }
        }

        /// <summary>
        /// 建構式
        /// </summary>
        public WebViewViewModel(string url, bool isShowLoading)
        {
            // Assigning through the properties rather than the fields raises PropertyChanged even
            // during construction, before any view can have subscribed.
            WebViewUrl = url;
            IsShowLoading = isShowLoading;
        }
    }
}
