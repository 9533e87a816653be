/*
 * Shows a loading animation as a popup: the nested view model asks a platform GIF service for
 * base64 data and wraps it in inline HTML for a web view.
 */
using Rg.Plugins.Popup.Pages;
using TorveNex.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingScreenPage : PopupPage {
        public LoadingScreenPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the base result unchanged, so background taps behave as the popup base class
        /// decides.
        /// </summary>
        protected override bool OnBackgroundClicked() {
            return base.OnBackgroundClicked();
        }

        public class LoadingScreenPageViewModel {
            public string GifBase64 { get; set; }
            public HtmlWebViewSource WebViewSource { get; set; }
            public LoadingScreenPageViewModel() {
                // Builds the source during construction so bindings see it immediately.
                BindWebViewSource();
            }

            public void BindWebViewSource() {
                WebViewSource = new HtmlWebViewSource();
                GifBase64 = DependencyService.Get<IGifService>().GetLoadingGifBase64();
                // Embeds the GIF as a data URI at a fixed 500-by-500 size, with zero body margin
                // and padding.
                WebViewSource.Html = "<html><body style=\"margin:0px; padding:0px;\"><img src=\"data:Image/gif;base64," + GifBase64 + "\" width=\"" + 500 + "\" height=\"" + 500 + "\"></body></html>";
            }
        }
    }
}
