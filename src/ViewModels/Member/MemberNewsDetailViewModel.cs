/*
 * Loads one pushed news item by id in the constructor and passes its HTML through CKEditorReplace
 * when it is non-empty. The item is exposed both as the model and as an HtmlWebViewSource for a
 * WebView. UrlLinkCommand opens the item's link in a WebViewPage once ConvertService.UrlCheck
 * accepts it.
 */
using System;
using System.Linq;
using System.Windows.Input;
using TorveNex.App.Models.Member;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    /// <summary>
    /// 關於捷粉 - 樂活row詳細頁
    /// </summary>
    public class MemberNewsDetailViewModel : BaseViewModel
    {
        public MemberPushDetailModel MemberPushDetail { get; set; }
        public HtmlWebViewSource HtmlWebViewSource { get; set; } = new HtmlWebViewSource();

        public MemberNewsDetailViewModel(string id)
        {
            MemberService memberService = new MemberService();
            // The fetch runs synchronously in the constructor, and ContentHtml is read straight
            // from the result.
            MemberPushDetailModel memberPushDetail = memberService.GetPushNew(id);
            if (!string.IsNullOrEmpty(memberPushDetail.ContentHtml))
            {
                memberPushDetail.ContentHtml = ConvertService.CKEditorReplace(memberPushDetail.ContentHtml);
            }
            MemberPushDetail = memberPushDetail;
            // Receives the processed HTML, or the raw value when it was empty or null.
            HtmlWebViewSource.Html = memberPushDetail.ContentHtml;
        }
        #region Click
        /// <summary>
        /// 連結網址
        /// </summary>
        public ICommand UrlLinkCommand
        {
            get
            {
                // The getter builds a new Command on every access.
                return new Command(() =>
                {
                    if (this.IsBusy)
                    {
                        return;
                    }
                    this.IsBusy = true;

                    try
                    {
                        string url = this.MemberPushDetail.UrlLink;
                        // UrlCheck takes the address by ref and may replace it, so the pushed page
                        // uses the checked value. Nothing opens when the link is empty or the
                        // check returns false.
                        if (!string.IsNullOrEmpty(url) && ConvertService.UrlCheck(ref url))
                        {
                            // Pushes only when the stack is empty or its top is not already a
                            // WebViewPage.
                            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
                            {
                                // Started without await, so IsBusy is cleared before the page has
                                // finished appearing.
                                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(url, false));
                            }
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        var x = ex;
                        return;
                    }
                    finally
                    {
                        this.IsBusy = false;
                    }
                });
            }
        }
        #endregion
    }
}
