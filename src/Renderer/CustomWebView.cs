/*
 * A WebView with a bindable string Uri that loads the page whenever the value changes.
 */
using Xamarin.Forms;

namespace TorveNex.App.Renderer
{
    /// <summary>
    /// 網頁，設定Uri即開啟該網址
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView),
            propertyChanged: (bindable, oldValue, newValue) => ((CustomWebView)bindable).Source = (string)newValue);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
