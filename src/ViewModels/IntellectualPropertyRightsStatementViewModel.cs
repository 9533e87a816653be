/*
 * Exposes the intellectual-property statement text, read once from system settings when the view
 * model is built.
 */
namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 智慧財產權聲明
    /// </summary>
    public class IntellectualPropertyRightsStatementViewModel : BaseViewModel
    {
        /// <summary>
        /// 聲明內容(HTML)
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 建構式
        /// </summary>
        public IntellectualPropertyRightsStatementViewModel()
        {
            // The setting value is used as stored, without the HTML decoding the terms view model
            // applies.
            Content = SystemConfigService["IntellectualPropertyRightsStatement"];
        }
    }
}
