/*
 * A menu entry whose check state and unread count notify bound views when they change.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace TorveNex.App.Models
{
    /// <summary>
    /// 功能選單項目
    /// </summary>
    public class FunctionMenu : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string FunctionCode { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string IconSource { get; set; }
        /// <summary>
        /// The code, texts, icon and command are plain auto-properties that raise no change event,
        /// so they should be set before the item is bound.
        /// </summary>
        public ICommand TapCommand { get; set; }

        /// <summary>
        /// IsCheck stores its value here and raises a change event whenever it is set.
        /// </summary>
        private bool _IsCheck;

        /// <summary>
        /// 是否顯示於首頁
        /// </summary>
        public bool IsCheck
        {
            get { return _IsCheck; }
            set { _IsCheck = value; OnPropertyChanged("IsCheck"); }
        }

        private int _NotReadCount;

        /// <summary>
        /// 未讀數量
        /// </summary>
        public int NotReadCount
        {
            get { return _NotReadCount; }
            // RedPointShow has no setter, so it is announced from here as well; without that, the
            // red dot would not update when the count changes from 0 to 3.
            set { _NotReadCount = value; OnPropertyChanged("NotReadCount"); OnPropertyChanged("RedPointShow"); }
        }

        /// <summary>
        /// 有未讀時顯示紅點
        /// </summary>
        public bool RedPointShow => NotReadCount > 0;

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional skips the call when no view has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
