/*
 * Keeps the push-notification preference and loads recent push records. IsCheck stores the switch
 * state as text under IsFcmPush in system config. Once IsUpdate is set, it also sends that state
 * with the device token through UserTokenService. LoadFcmPush fills FcmPushCollection from
 * FcmPushService under an IsBusy guard.
 */
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using Plugin.NFC;
using System;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using TorveNex.App.Models;
namespace TorveNex.App.ViewModels
{
    public class BroadcastViewModel : BaseViewModel
    {
        private SystemConfigService _SystemConfigServices;
        private UserTokenService _UserTokenService;
        public ObservableCollection<FcmPush> FcmPushCollection { get; set; }
        private bool _IsCheck;

        public bool IsCheck
        {
            get { return _IsCheck; }
            set
            {
                _IsCheck = value;
                _SystemConfigServices["IsFcmPush"] = _IsCheck.ToString();
                if (IsUpdate)
                {
                    UpdateIsPush();
                }
                OnPropertyChanged("IsCheck");
            }
        }
        public bool IsUpdate = false;

        /// <summary>
        /// Sends nothing when no device record or no token is stored.
        /// </summary>
        private void UpdateIsPush()
        {
            var deviceService = new DeviceDataBaseService();
            var device = deviceService.GetDevice();
            
            if (device != null && !string.IsNullOrEmpty(device.Token))
            {
                _UserTokenService.UpdateUserToken(device.Token, IsCheck);
            }
        }
        /// <summary>
        /// IsUpdate becomes true only after the stored value is applied, so restoring the setting
        /// during construction is not sent to the server, while later changes are.
        /// </summary>
        public BroadcastViewModel()
        {
            _SystemConfigServices = new SystemConfigService();
            _UserTokenService = new UserTokenService();
            IsCheck = GetMenuSystemSettingBool(_SystemConfigServices["IsFcmPush"]);
            IsUpdate = true;
        }
        /// <summary>
        /// A null result and an exception both show the same error popup, which is not awaited, and
        /// the previous FcmPushCollection stays in place.
        /// </summary>
        public void LoadFcmPush()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var pushService = new FcmPushService();
                var items = pushService.GetTop10();
                if (items != null) FcmPushCollection = new ObservableCollection<FcmPush>(items);
                else
                {
                    PopError("取得推播紀錄異常，請檢查網路連線狀況");
                }
            }
            catch (Exception)
            {
                PopError("取得推播紀錄異常，請檢查網路連線狀況");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
