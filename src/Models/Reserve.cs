/*
 * Holds one service reservation: start and end sites, service time, contact details, device,
 * declaration, status and audit fields. Setting ReserverStates also sets IsShowCancelButton, so
 * the button flag follows the status unless it is written afterward.
 */
using System;

namespace TorveNex.App.Models
{
    public class Reserve
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public DateTime ServiceDateTime { get; set; }
        public string StartSitesid { get; set; }
        public string StartSitesName { get; set; }
        public string EndSitesid { get; set; }
        public string EndSitesName { get; set; }
        public string UserName { get; set; }
        public string UserMobile { get; set; }
        public string UserMail { get; set; }
        
        private string _ReserverStates;
        private bool _IsShowCancelButton = false;

        public string ReserverStates
        {
            get { return _ReserverStates; }
            set
            {
                _ReserverStates = value;
                // Only these two exact status strings turn the flag on; any other value, including
                // null or an empty string, turns it off.
                if (_ReserverStates == "申請中" || _ReserverStates == "預約成功")
                {
                    _IsShowCancelButton = true;
                }
                else
                {
                    _IsShowCancelButton = false;
                }
            }
        }
        /// <summary>
        /// The flag starts false and can be set directly, but any later ReserverStates assignment
        /// overwrites it.
        /// </summary>
        public bool IsShowCancelButton {
            get { return _IsShowCancelButton; }
            set { _IsShowCancelButton = value;
            }
        }

        public bool? CancelService { get; set; }
        public string DeviceId { get; set; }
        public string Declaration { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreateTime { get; set; }
        public string Creator { get; set; }
        public DateTime? ModifyTime { get; set; }
        public string Modifier { get; set; }
    }
}
