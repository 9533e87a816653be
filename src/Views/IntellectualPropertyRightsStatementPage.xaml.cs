/*
 * Shows the intellectual property rights statement page by loading its compiled XAML layout and
 * binding it to a view model.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    /// <summary>
    /// 智慧財產權頁面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntellectualPropertyRightsStatementPage : ContentPage
    {
        /// <summary>
        /// 智慧財產權頁面初始化
        /// </summary>
        public IntellectualPropertyRightsStatementPage()
        {
            InitializeComponent();
            // Each page instance gets its own new view model rather than a shared one.
            BindingContext = new IntellectualPropertyRightsStatementViewModel();
        }
    }
}
