// Stand-in for the Rg.Plugins.Popup package: popup pages kept on a stack above the main page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>True: a tap on the background closes the popup.</summary>
        protected virtual bool OnBackgroundClicked() => true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }

    public class PopupNavigation : IPopupNavigation
    {
        static readonly List<PopupPage> stack = new List<PopupPage>();

        /// <summary>The open popups, top last.</summary>
        public static IReadOnlyList<PopupPage> PopupStack => stack;

        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>Opens the popup; with animate the caller goes on once it has shown (as its fade-in ends).</summary>
        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            stack.Add(page);
            page.SendAppearing();
            if (animate)
                await Task.Delay(300);
        }

        /// <summary>Closes the top popup; nothing happens when none is open.</summary>
        public Task PopAsync(bool animate = true)
        {
            if (stack.Count > 0)
            {
                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                page.SendDisappearing();
                page.Parent = null;
            }
            return Task.CompletedTask;
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                await PopAsync(animate);
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        /// <summary>The page must be a PopupPage (callers may hold it in a Page variable).</summary>
        public static Task PushPopupAsync(this INavigation navigation, Page page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync((PopupPage)page, animate);

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAllAsync(animate);
    }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    /// <summary>Fades the popup's background colour in and out.</summary>
    public class FadeBackgroundAnimation
    {
        Color color;

        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;

        public virtual void Preparing(View content, PopupPage page)
        {
            color = page.BackgroundColor;
            page.BackgroundColor = Color.Transparent;
        }

        public virtual void Disposing(View content, PopupPage page) => page.BackgroundColor = color;

        public virtual Task Appearing(View content, PopupPage page) => Fade(page, 0, 1, DurationIn, EasingIn);

        public virtual Task Disappearing(View content, PopupPage page) => Fade(page, 1, 0, DurationOut, EasingOut);

        Task Fade(Page page, double from, double to, uint length, Easing easing)
        {
            var done = new TaskCompletionSource<bool>();
            page.Animate("fade", a => page.BackgroundColor = color.MultiplyAlpha(a), from, to, 16, length, easing,
                (v, cancelled) => done.TrySetResult(cancelled));
            return done.Task;
        }

        /// <summary>How far down content must move to leave the page.</summary>
        protected double GetTopOffset(View content, Page page) => (content.Height + page.Height) / 2;

        protected void HidePage(Page page) => page.IsVisible = false;

        protected void ShowPage(Page page) => page.IsVisible = true;
    }
}
