/*
 * Shows the member terms of service before registration and sends the user either forward to the
 * registration page or back to the login page. The constructor reads the terms text from
 * SystemConfigService, decodes its HTML entities and binds the two commands. Both commands use the
 * IsBusy flag so a second tap while one is running is ignored. They stop with an error popup when
 * ConnectStatus reports no or unknown network access, close a matching popup if it is on top of
 * the popup stack, and push the target page only if it is not already on top of the navigation
 * stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Cores;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberRegisterTermViewModel:BaseViewModel
    {
        public SystemConfigService _SystemConfigServices;
        /// <summary>
        /// Passed unchanged to the new MemberRegisterPage when the user approves.
        /// </summary>
        public string PhoneNbr { get; set; }
        public ICommand ApproveCommand { get; protected set; }
        public string MemberTermsOfService { get; set; }
        public ICommand CancelCommand { get; protected set; }

        public MemberRegisterTermViewModel(string phoneNbr)
        {
            PhoneNbr = phoneNbr;
            ApproveCommand = new Command(async () => await Approve());
            CancelCommand = new Command(async () => await Cancel());

            _SystemConfigServices = new SystemConfigService();
            // HtmlDecode turns entity text back into markup, so a stored value "&lt;b&gt;" becomes
            // "<b>" before the view shows it.
            MemberTermsOfService = System.Net.WebUtility.HtmlDecode(_SystemConfigServices[Strings.MemberTermsOfService]);
        }

        /// <summary>
        /// Approve moves the user forward to registration; Cancel below sends the user back to
        /// login and prunes the stack.
        /// </summary>
        async Task Approve()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.None || ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }

                // Only the top popup is checked, so a MemberRegisterPage lower in the popup stack
                // is left in place; the Count > 0 test keeps Last() from throwing on an empty
                // stack.
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(MemberRegisterPage))
                {
                    PopupNavigation.Instance.PopAsync(true);
                }
                // The empty-stack test comes first so Last() is never called on an empty stack.
                // Pushing only when the top is not already MemberRegisterPage avoids stacking two
                // copies on repeated taps.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberRegisterPage))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MemberRegisterPage(PhoneNbr));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit, including the early return for no network, so the commands
                // work again afterwards.
                IsBusy = false;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <returns></returns>
        async Task Cancel()
        {
            // Same guard as Approve: a tap while any command of this view model is busy is
            // dropped.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.None || ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(MemberLoginPage))
                {
                    PopupNavigation.Instance.PopAsync(true);
                }

                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLoginPage))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MemberLoginPage(""));
                }

                // After a login page is on top, the earlier login and terms pages are removed so
                // Back does not return to them. ToList copies the stack because RemovePage changes
                // it inside the loop. Example: [Home, Login, Terms, Login] becomes [Home, Login],
                // because the top Login equals Last() and is kept.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
                {
                    foreach (var item in Application.Current.MainPage.Navigation.NavigationStack.ToList())
                    {
                        if (item.GetType() == typeof(MemberLoginPage) || item.GetType() == typeof(MemberRegisterTermPage))
                        {
                            if (item != Application.Current.MainPage.Navigation.NavigationStack.Last())
                            {
                                Application.Current.MainPage.Navigation.RemovePage(item);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
