/*
 * Hosts a web view for a given URL, hands mailto links and links ending in .pdf to the system
 * launcher instead of loading them, and lets the user reload or leave the page. The loading flag
 * passed to the view model at construction is cleared once a navigation completes, and the back
 * tap is ignored while that flag is still set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNex.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        public static string CurrentUrl { get; set; }
        public WebViewViewModel vm;
        public WebViewPage(string url, bool isShowLoading = false)
        {
            InitializeComponent();
            vm = new WebViewViewModel(url, isShowLoading);
            BindingContext = vm;
        }

        void webView_Navigating(object sender, WebNavigatingEventArgs args)
        {
            if (args.Url.StartsWith("mailto:") || args.Url.EndsWith(".pdf"))
            {
                //前往mailto網址時，啟動郵件應用程式
                Launcher.OpenAsync(new Uri(args.Url));
                // Cancelling keeps the web view on its current page after the link has been handed
                // to the launcher.
                args.Cancel = true;
            }
        }
        async void TapGestureRecognizer_Back(object sender, EventArgs e)
        {
            // Leaving is blocked until a navigation has finished, because customWebView_Navigated
            // is what clears the loading flag.
            if (!vm.IsShowLoading && Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
            {
                List<Page> pages = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.ToList();
                foreach (Page page in pages)
                {
                    // Removes only this page, and only when the stack held more than one page
                    // when the copy was taken; a web page deeper in the stack stays.
                    if (page == this && pages.Count > 1)
                    {
                        Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(page);
                    }
                }
            }
        }
        private void TapGestureRecognizer_Reload(object sender, EventArgs e)
        {
            customWebView.Reload();
        }

        private void customWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Any completed navigation, including one started by Reload, clears the flag and so
            // re-enables the back tap.
            vm.IsShowLoading = false;
        }
    }
}
