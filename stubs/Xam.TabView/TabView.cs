// Stand-in for the Xam.TabView package: a row of tab headers above the selected tab's content.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xam.TabView;
using Xamarin.Forms;

namespace Xam.TabView
{
    [ContentProperty("Content")]
    public class XFTabPage
    {
        internal TapGestureRecognizer Tap;

        public View Header { get; set; }
        public View Content { get; set; }
    }

    public class XFTabHeader : Frame
    {
    }

    public class OnTabClickedEventArgs : EventArgs
    {
        public int SelectedIndex { get; set; }
    }
}

namespace Xam.TabView.Control
{
    [ContentProperty("XFTabPages")]
    public class XFTabControl : Frame
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(XFTabControl), 0,
            propertyChanged: (b, o, n) => ((XFTabControl)b).Show());

        readonly ObservableCollection<XFTabPage> pages = new ObservableCollection<XFTabPage>();
        readonly StackLayout headers = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly StackLayout body = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };

        public XFTabControl()
        {
            Padding = 0;
            Content = new StackLayout { Spacing = 0, Children = { headers, body } };
            pages.CollectionChanged += (s, e) => Build();
        }

        public Color HeaderColor { get; set; }
        public Color SelectionColor { get; set; }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public IList<XFTabPage> XFTabPages => pages;

        public event EventHandler<OnTabClickedEventArgs> TabClicked;

        void Build()
        {
            headers.Children.Clear();
            body.Children.Clear();
            foreach (var page in pages)
            {
                if (page.Tap == null)
                {
                    page.Tap = new TapGestureRecognizer();
                    page.Tap.Tapped += (s, e) => Click(pages.IndexOf(page));
                    page.Header.GestureRecognizers.Add(page.Tap);
                }
                page.Header.HorizontalOptions = LayoutOptions.FillAndExpand;
                headers.Children.Add(page.Header);
                body.Children.Add(page.Content);
            }
            Show();
        }

        void Click(int index)
        {
            SelectedIndex = index;
            TabClicked?.Invoke(this, new OnTabClickedEventArgs { SelectedIndex = index });
        }

        /// <summary>Shows only the selected page's content and marks its header.</summary>
        void Show()
        {
            headers.BackgroundColor = HeaderColor;
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].Header.BackgroundColor = i == SelectedIndex ? SelectionColor : HeaderColor;
                pages[i].Content.IsVisible = i == SelectedIndex;
            }
        }
    }
}
