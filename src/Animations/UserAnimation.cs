/*
 * Slides popup content vertically between a GetTopOffset position and its resting TranslationY
 * while the base class fades the background. Preparing hides the page and records the resting
 * offset. Appearing jumps to the offset and tweens back, and Disappearing re-records the current
 * offset and tweens away. Disposing shows the page and restores the offset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;


namespace TorveNex.App.Animations
{
    class UserAnimation : FadeBackgroundAnimation
    {
        /// <summary>
        /// Shared between the lifecycle calls: it must be set in Preparing before Appearing uses it
        /// as the tween target.
        /// </summary>
        private double _defaultTranslationY;

        public UserAnimation()
        {
            DurationIn = DurationOut = 300;
            EasingIn = Easing.CubicOut;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);

            HidePage(page);

            if (content == null)
                return;

            _defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);
            ShowPage(page);

            if (content == null)
                return;

            content.TranslationY = _defaultTranslationY;
        }

        public override async Task Appearing(View content, PopupPage page)
        {
            var list = new List<Task>
                {
                    base.Appearing(content, page)                    
                };

            if (content != null)
            {
                var top = GetTopOffset(content, page);

                // The content is placed at the offset before the page is shown, so it never
                // appears at its resting spot first; the tween then returns it to
                // _defaultTranslationY.
                content.TranslationY = top;
                list.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn, EasingIn));
            }

            ShowPage(page);

            // The slide and the base fade run concurrently, and this completes only when both
            // finish.
            await Task.WhenAll(list);
        }

        public override async Task Disappearing(View content, PopupPage page)
        {
            var list = new List<Task>
                {
                    base.Disappearing(content, page)
                };

            if (content != null)
            {
                _defaultTranslationY = (content).TranslationY;
                var top = GetTopOffset(content, page);
                list.Add(content.TranslateTo(content.TranslationX, top, DurationOut, EasingOut));
            }

            await Task.WhenAll(list);

        }

        

    }
}
