using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Cores;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberPageViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public SystemConfigService _SystemConfigServices;
		private bool _RedPointShow;

		public string PhoneNbr { get; set; }
		public string DisplayPhoneNbr { get; set; }
		public ICommand MemberLogoutCommand { get; set; }
		public ICommand MemberChangePasswordCommand { get; set; }
		public ICommand MemberTicketCardCommand { get; set; }
		public ICommand MemberNewsCommand { get; set; }
		public ICommand MemberFansCommand { get; set; }
		public ICommand MemberCardLoginTeachingCommand { get; set; }
		public ICommand MemberLostCommand { get; set; }
		public string MemberCardLoginTeachingUrl { get; set; }
		public string MemberLostUrl { get; set; }
		public string MemberFansProjectUrl { get; set; }

		public bool RedPointShow
        {
			get => _RedPointShow;
			set
			{
				_RedPointShow = value;
				OnPropertyChanged("RedPointShow");
			}
		}

		public MemberPageViewModel(string phoneNum)
        {
			PhoneNbr = phoneNum;

			if (PhoneNbr.Length == 10)
				DisplayPhoneNbr = PhoneNbr.Substring(0, 4) + "***" + PhoneNbr.Substring(7, 3);

			LoadMemberNewsIsRedPoint();

			MemberLogoutCommand = new Command(async () => await Logout());
			MemberChangePasswordCommand = new Command(async () => await ChangePassword());
			MemberTicketCardCommand = new Command(async () => await TicketCard());
			MemberNewsCommand = new Command(async () => await MemberNews());
			MemberFansCommand = new Command(async () => await MemberFans());
			MemberCardLoginTeachingCommand = new Command(async () => await MemberCardLoginTeaching());
			MemberLostCommand = new Command(async () => await MemberLost());

			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				if (Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
				{
					foreach (Page item in Application.Current.MainPage.Navigation.NavigationStack.ToList())
					{
						if (item.GetType() == typeof(MemberLoginPage))
						{
							Application.Current.MainPage.Navigation.RemovePage(item);
						}
					}
				}
				return false;
			});
		}

		public void LoadMemberNewsIsRedPoint()
        {
			if (IsBusy) return;
			IsBusy = true;
			try
			{
				MemberService memberService = new MemberService();
				var count = memberService.GetMemberNewsNotReadCount(PhoneNbr);

				// 紅點是否顯示,依最新消息的未讀數數量判定
				RedPointShow = count > 0 ? true : false;
			}
			catch (Exception) { }
			finally
			{
				IsBusy = false;
			}
		}

		private async Task Logout()
		{
			if (IsBusy) return;
			IsBusy = true;
			try
			{
				MemberDataBaseService vService = new MemberDataBaseService();
				var vMember = vService.GetMemberLoginInfo();

				MemberService memberService = new MemberService();
				var info = memberService.Logout(vMember.LoginPhoneNumber, GetToken());

				await vService.DeleteAllAsync();

				if (ConnectStatus == NetworkAccess.ConstrainedInternet || ConnectStatus == NetworkAccess.None)
				{
					PopError("連線異常，請檢查網路連線");
					return;
				}
				if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberLoginPage))
				{
					Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
				}

                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLoginPage))
                {
					await Application.Current.MainPage.Navigation.PushAsync(new MemberLoginPage(""));
				}
				if (Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
				{
					foreach (Page item in Application.Current.MainPage.Navigation.NavigationStack.ToList())
					{
						if (item.GetType() == typeof(MemberPage) || item.GetType() == typeof(MemberLoginPage))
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
				await PopError("登出失敗");
			}
			finally
			{
				IsBusy = false;
			}
        }

        private async Task ChangePassword()
        {
			if (IsBusy) return;
			IsBusy = true;
			try
			{
				if (ConnectStatus == NetworkAccess.ConstrainedInternet || ConnectStatus == NetworkAccess.None)
				{
					PopError("連線異常，請檢查網路連線");
					return;
				}
				if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberChangePasswordPage))
				{
					Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
				}

				if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberChangePasswordPage))
				{
					await Application.Current.MainPage.Navigation.PushAsync(new MemberChangePasswordPage(PhoneNbr));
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

		private async Task TicketCard()
		{
			if (IsBusy) return;
			IsBusy = true;
			try
			{
				if (ConnectStatus == NetworkAccess.ConstrainedInternet || ConnectStatus == NetworkAccess.None)
				{
					PopError("連線異常，請檢查網路連線");
					return;
				}
				if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberTicketCardPage))
				{
					Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
				}

				if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberTicketCardPage))
				{
					await Application.Current.MainPage.Navigation.PushAsync(new MemberTicketCardPage(PhoneNbr, null, null));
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

		private async Task MemberNews()
		{
			if (IsBusy) return;
			IsBusy = true;
			try
			{
				if (ConnectStatus == NetworkAccess.ConstrainedInternet || ConnectStatus == NetworkAccess.None)
				{
					PopError("連線異常，請檢查網路連線");
					return;
				}

				if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberNewsPage))
				{
					Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
				}

				await ShowLoading();

				if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberNewsPage))
                {
					await Application.Current.MainPage.Navigation.PushAsync(new MemberNewsPage(PhoneNbr));
                }

				await HideLoading();
			}
			catch (Exception)
			{
				await HideLoading();
			}
			finally
			{
				IsBusy = false;
			}
		}

		private async Task MemberFans()
		{
			if (IsBusy) return;
            IsBusy = true;
			_SystemConfigServices = new SystemConfigService();
            MemberFansProjectUrl = System.Net.WebUtility.HtmlDecode(_SystemConfigServices[Strings.MemberFansProjectUrl]);
            if (!string.IsNullOrEmpty(MemberFansProjectUrl))
            {
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(MemberFansProjectUrl, false));
                }
            }
            IsBusy = false;
		}

		private async Task MemberCardLoginTeaching()
		{
			if (IsBusy) return;
			IsBusy = true;
			_SystemConfigServices = new SystemConfigService();
			MemberCardLoginTeachingUrl = System.Net.WebUtility.HtmlDecode(_SystemConfigServices[Strings.MemberCardLoginTeachingUrl]);
			if (!string.IsNullOrEmpty(MemberCardLoginTeachingUrl))
			{
				if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
				{
					await Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(MemberCardLoginTeachingUrl, false));
				}
			}
			IsBusy = false;
		}

		private async Task MemberLost()
        {
			if (IsBusy) return;
			IsBusy = true;

			MemberDataBaseService vService = new MemberDataBaseService();
			var task = vService.GetMemberLoginInfoAsync();
			var vMember = task.Result;

			if (vMember.MemberId == null)
            {
				await vService.DeleteAllAsync();

				if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLoginPage))
				{
					await Application.Current.MainPage.Navigation.PushAsync(new MemberLoginPage(""));
				}
				if (Application.Current.MainPage.Navigation.NavigationStack.Count != 0)
				{
					foreach (Page item in Application.Current.MainPage.Navigation.NavigationStack.ToList())
					{
						if (item.GetType() == typeof(MemberPage) || item.GetType() == typeof(MemberLoginPage))
						{
							if (item != Application.Current.MainPage.Navigation.NavigationStack.Last())
							{
								Application.Current.MainPage.Navigation.RemovePage(item);
							}
						}
					}
				}
			}
            else
            {
				var memberId = vMember.MemberId.Value;
				if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLostPage))
				{
					await Application.Current.MainPage.Navigation.PushAsync(new MemberLostPage(memberId, PhoneNbr));
				}
			}
			IsBusy = false;
		}
	}
}
