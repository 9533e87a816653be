/*
 * Colors a view by whether the FareTime in its binding context has equal start and end station
 * site codes: a Label turns red (otherwise black) and any other view is treated as a BoxView, gold
 * (otherwise white). The handler is attached on OnAttachedTo and removed on OnDetachingFrom.
 */
using System;
using TorveNex.App.Models;
using Xamarin.Forms;

namespace TorveNex.App.Behavior
{
    internal class CurrentStationBehavior : Behavior<View>
    {
        protected override void OnAttachedTo(View view)
        {
            view.BindingContextChanged += OnChangeTextColor;
            base.OnAttachedTo(view);
        }

        private void OnChangeTextColor(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(Label))
            {
                var label = (sender as Label);
                var item = label.BindingContext as FareTime;
                // A null context or one that is not a FareTime counts as no match, so the default
                // color is set again.
                if (item != null && item.StartStationSiteCode == item.EndStationSiteCode)
                    label.TextColor = Color.Red;
                else
                    label.TextColor = Color.Black;
            }
            else
            {
                var boxView = (sender as BoxView);
                var item = boxView.BindingContext as FareTime;
                if (item != null && item.StartStationSiteCode == item.EndStationSiteCode)
                    boxView.Color = Color.Gold;
                else
                    boxView.Color = Color.White;
            }
        }

        protected override void OnDetachingFrom(View view)
        {
            view.BindingContextChanged -= OnChangeTextColor;
            base.OnDetachingFrom(view);
        }
    }
}
