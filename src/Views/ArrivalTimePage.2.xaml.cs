using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArrivalTimePage : ContentPage
    {
        #region == Hardware Back Button Override (方法) ==
        /// <summary>
        /// 覆寫Android上硬體返回鍵事件
        /// </summary>
        /// <returns>不使用系統預設返回方式</returns>
        protected override bool OnBackButtonPressed()
        {
            // Not awaited and not animated, so the popup closes without delaying the back press;
            // with no popup open, the page still stays where it is.
            Navigation.PopPopupAsync(false);//關掉popup
            // Returning true marks the press as handled, so the page itself is never popped;
            // returning false would let the system navigate back.
            return true;//Always return false on Xamarin iOS since the Back button does not exist.
        }
        #endregion

        #region == Station Time Template (方法) ==
        /// <summary>
        /// 建立到站時間/離站時間列表的資料範本
        /// </summary>
        /// <returns>列表項目範本</returns>
        private static DataTemplate CreateStationTimeTemplate()
        {
            // The factory runs once per cell, so each row gets its own grid and labels instead of
            // sharing one view.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                // One fixed 30-unit row, with two equal star columns splitting the width evenly
                // between arrival and leave time.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var arrivalTimeLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                arrivalTimeLabel.SetBinding(Label.TextProperty, "ArrivalTime");
                // A dynamic resource, so changing "FS-15" at runtime resizes existing cells too.
                arrivalTimeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                grid.Children.Add(arrivalTimeLabel, 0, 0);

                var leaveTimeLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                leaveTimeLabel.SetBinding(Label.TextProperty, "LeaveTime");
                leaveTimeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                grid.Children.Add(leaveTimeLabel, 1, 0);

                return new ViewCell { View = grid };
            });
        }
        #endregion
    }
}
