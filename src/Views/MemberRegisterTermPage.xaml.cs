/*
 * Shows a compiled-XAML Xamarin.Forms page whose bindings read from a MemberRegisterTermViewModel
 * built from the phoneNbe string given to the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.ViewModels.Member;

namespace TorveNex.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MemberRegisterTermPage : ContentPage
	{
		public MemberRegisterTermPage(string phoneNbe)
		{
			InitializeComponent();           
			BindingContext = new MemberRegisterTermViewModel(phoneNbe);
		}
	}
}
