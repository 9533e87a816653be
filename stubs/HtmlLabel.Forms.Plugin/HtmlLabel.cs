// Stand-in for the HtmlLabel.Forms.Plugin package: a Label whose text is HTML.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
        public HtmlLabel() => TextType = TextType.Html;

        public bool AndroidLegacyMode { get; set; }
    }
}
