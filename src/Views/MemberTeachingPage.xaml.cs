/*
 * Code-behind for a compiled XAML page that builds its layout and binds it to a new member view
 * model.
 */
namespace TorveNex.App.Views
{
    using TorveNex.App.ViewModels.Member;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// MemberTeachingPage
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberTeachingPage : ContentPage
    {
        /// <summary>
        /// 初始化 <see cref="MemberTeachingPage"/> 的新執行個體
        /// </summary>
        public MemberTeachingPage()
        {
            // Creates the controls declared in the page's XAML.
            this.InitializeComponent();
            // Each page instance gets its own view model object to bind against.
            this.BindingContext = new MemberTeachingViewModel();
        }
    }
}
