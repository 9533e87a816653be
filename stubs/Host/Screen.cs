// Stands in for the Android head's drawing and touch: the top of the screen as text, and taps, typing and picks on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Platform;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Host
{
    /// <summary>What the user sees and does. Each call runs on the main thread.</summary>
    public static class Screen
    {
        /// <summary>The top of the screen: the open alert, else the top popup, else the top page; two spaces a level.</summary>
        public static string Render() => Phone.Invoke(() =>
            string.Join("\n", new Look().Lines.Select(l => new string(' ', 2 * l.D) + l.T)));

        /// <summary>Taps the alert button, Button, tappable element, list row, switch or check box showing text.</summary>
        public static bool Tap(string text) => Phone.Invoke(() => Best(new Look().Taps, text)?.Act(null) == true);

        /// <summary>Types text into the Entry found by its placeholder, its value or the label before it.</summary>
        public static bool Type(string field, string text) => Phone.Invoke(() => Best(new Look().Fields, field)?.Act(text) == true);

        /// <summary>Selects the item shown as item in the Picker found by its title, its item or the label before it.</summary>
        public static bool Pick(string picker, string item) => Phone.Invoke(() => Best(new Look().Pickers, picker)?.Act(item) == true);

        /// <summary>The back key: cancels the alert, else closes the top popup, else goes to the main page as on Android.</summary>
        public static void Back() => Phone.Invoke(() =>
        {
            var alert = Phone.PendingAlerts.LastOrDefault();
            if (alert != null) alert.Answer(alert.Buttons.Last());
            else if (PopupNavigation.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync();
            else Application.Current?.MainPage?.SendBackButtonPressed();
        });

        /// <summary>The page on top of the main page (inside navigation and tabs).</summary>
        public static Page TopPage()
        {
            var page = Application.Current?.MainPage;
            while (true)
            {
                if (page is NavigationPage n) page = n.CurrentPage;
                else if (page is TabbedPage t) page = t.CurrentPage;
                else if (page is CarouselPage c) page = c.CurrentPage;
                else return page;
            }
        }

        // Exact names first, else the shortest name containing the text (the innermost element).
        static Target Best(List<Target> all, string text)
        {
            text = text.Trim();
            return all.FirstOrDefault(t => t.Names.Contains(text)) ?? all.Where(t => t.Names.Any(n => n.Contains(text)))
                .OrderBy(t => t.Names.Where(n => n.Contains(text)).Min(n => n.Length)).FirstOrDefault();
        }

        static int Find(IList<string> items, string text) =>
            items.IndexOf(text) is var i && i >= 0 ? i : items.ToList().FindIndex(s => s != null && s.Contains(text));

        sealed class Target
        {
            public string[] Names;
            public Func<string, bool> Act;
            public Target(Func<string, bool> act, params string[] names)
            {
                Act = act;
                Names = names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).ToArray();
            }
        }

        // Rows made from the templates of CollectionView/CarouselView, kept per list so they stay bound.
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> rows = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>One look at the screen: its lines and what can be tapped, typed into and picked.</summary>
        sealed class Look
        {
            public readonly List<(int D, string T)> Lines = new List<(int D, string T)>();
            public readonly List<Target> Taps = new List<Target>(), Fields = new List<Target>(), Pickers = new List<Target>();
            string hint = ""; // the last label text seen: names the field after it

            public Look()
            {
                var alert = Phone.PendingAlerts.LastOrDefault();
                if (alert != null)
                {
                    Lines.Add((0, "! " + alert.Title));
                    Add(Lines, alert.Message, 1);
                    foreach (var b in alert.Buttons)
                    {
                        Lines.Add((1, "[" + b + "]"));
                        Taps.Add(new Target(_ => { alert.Answer(b); return true; }, b));
                    }
                    return;
                }
                var page = PopupNavigation.PopupStack.LastOrDefault() ?? TopPage();
                if (page == null) return;
                Lines.Add((0, string.IsNullOrEmpty(page.Title) ? "(" + page.GetType().Name + ")" : page.Title));
                foreach (var l in Visit(NavigationPage.GetTitleView(page), true).Concat(Visit(page, true)))
                    Lines.Add((l.D + 1, l.T));
            }

            static void Add(List<(int D, string T)> lines, string text, int depth = 0)
            {
                foreach (var s in (text ?? "").Split('\n').Select(s => s.Trim()).Where(s => s != ""))
                    lines.Add((depth, s));
            }

            static string Join(List<(int D, string T)> lines) => string.Join(" ", lines.Select(l => l.T));

            static string LabelText(Label l)
            {
                if (l.FormattedText != null) return string.Concat(l.FormattedText.Spans.Select(s => s.Text));
                if (l.TextType != TextType.Html || l.Text == null) return l.Text;
                var text = Regex.Replace(l.Text, @"<br\s*/?>|</p>|</div>|</li>", "\n", RegexOptions.IgnoreCase);
                return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            }

            // A tappable thing without text is named as a screen reader names it, else by its image, else by its command.
            static string IconName(View v, ICommand command)
            {
                var name = AutomationProperties.GetName(v);
                if (!string.IsNullOrEmpty(name)) return name;
                var source = (v as ImageButton)?.Source ?? (v as Image)?.Source ?? Below(v).OfType<Image>().FirstOrDefault()?.Source;
                if (source is FileImageSource file) return Path.GetFileNameWithoutExtension(file.File);
                for (Element e = v; e != null && command != null; e = e.Parent)
                {
                    var property = e.BindingContext?.GetType().GetProperties().FirstOrDefault(p =>
                        typeof(ICommand).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0 && p.GetValue(e.BindingContext) == command);
                    if (property != null) return property.Name.Replace("Command", "");
                }
                return "?";
            }

            static IEnumerable<Element> Below(Element e) =>
                ((IElementController)e).LogicalChildren.SelectMany(k => new[] { k }.Concat(Below(k)));

            static bool HasTap(IEnumerable<IGestureRecognizer> g) => g.OfType<TapGestureRecognizer>().Any();

            static bool SendTapped(IEnumerable<IGestureRecognizer> g, View sender)
            {
                foreach (var t in g.OfType<TapGestureRecognizer>().ToList()) t.SendTapped(sender);
                return true;
            }

            /// <summary>The lines of e and what is under it, depth relative to e. A container with one
            /// showing child adds no level; with more, its children go one level in (not under a root).</summary>
            List<(int D, string T)> Visit(Element e, bool root = false)
            {
                var lines = new List<(int D, string T)>();
                if (e == null || e is VisualElement v && !v.IsVisible) return lines;
                switch (e)
                {
                    case Label l:
                        Add(lines, LabelText(l));
                        if (lines.Count > 0) hint = Join(lines);
                        foreach (var s in l.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                            if (HasTap(s.GestureRecognizers)) Taps.Add(new Target(_ => SendTapped(s.GestureRecognizers, l), s.Text));
                        break;
                    case Button b when !string.IsNullOrEmpty(b.Text):
                        lines.Add((0, "[" + b.Text + "]"));
                        if (b.IsEnabled) Taps.Add(new Target(_ => { b.SendClicked(); return true; }, b.Text));
                        break;
                    case ImageButton ib:
                        var icon = IconName(ib, ib.Command);
                        lines.Add((0, "[" + icon + "]"));
                        if (ib.IsEnabled) Taps.Add(new Target(_ => { ib.SendClicked(); return true; }, icon));
                        break;
                    case Entry en:
                        var value = en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text;
                        lines.Add((0, "{" + (string.IsNullOrEmpty(en.Placeholder) ? "" : en.Placeholder + ": ") + value + "}"));
                        Fields.Add(new Target(t => { en.Text = t; return true; }, en.Placeholder, en.Text, hint));
                        break;
                    case Switch sw:
                        lines.Add((0, sw.IsToggled ? "(on)" : "(off)"));
                        break;
                    case CheckBox cb:
                        lines.Add((0, cb.IsChecked ? "(x)" : "( )"));
                        break;
                    case Picker p:
                        var item = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "";
                        lines.Add((0, "<" + (string.IsNullOrEmpty(p.Title) ? "" : p.Title + ": ") + item + ">"));
                        Pickers.Add(new Target(t =>
                        {
                            int i = Find(p.Items, t);
                            if (i >= 0) p.SelectedIndex = i;
                            return i >= 0;
                        }, p.Title, item, hint));
                        break;
                    case ListView lv:
                        var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                        if (!lv.IsGroupingEnabled)
                            for (int i = 0; i < cells.Count; i++) ListRow(lines, lv, cells, -1, i);
                        else
                            for (int g = 0; g < cells.Count; g++)
                            {
                                var group = cells.GetGroup(g);
                                lines.AddRange(CellLines(group.HeaderContent));
                                for (int i = 0; i < group.Count; i++) ListRow(lines, lv, group, g, i);
                            }
                        break;
                    case ItemsView iv:
                        var made = rows.GetValue(iv, _ => new Dictionary<object, View>());
                        View Make(object o)
                        {
                            if (made.TryGetValue(o, out var view)) return view;
                            var t = iv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(o, iv) : iv.ItemTemplate;
                            view = t?.CreateContent() as View ?? new Label { Text = o.ToString() };
                            view.Parent = iv;
                            view.BindingContext = o;
                            return made[o] = view;
                        }
                        void ItemRow(object o, int index)
                        {
                            int mark = Taps.Count;
                            var select = iv is SelectableItemsView s && s.SelectionMode != SelectionMode.None
                                ? _ => { s.SelectedItem = o; return true; } : (Func<string, bool>)null;
                            Row(lines, Visit(Make(o), true), select);
                            if (iv is CarouselView cv) // a tap in an item acts on the item shown
                                foreach (var t in Taps.Skip(mark)) { var act = t.Act; t.Act = a => { cv.Position = index; return act(a); }; }
                        }
                        int n = 0;
                        foreach (var o in (iv.ItemsSource ?? new object[0]).Cast<object>().Where(o => o != null).ToList())
                            ItemRow(o, n++);
                        break;
                    default:
                        var kids = ((IElementController)e).LogicalChildren.AsEnumerable();
                        if (e is Grid) kids = kids.OrderBy(k => Grid.GetRow(k)).ThenBy(k => Grid.GetColumn(k));
                        var parts = kids.Select(k => Visit(k)).Where(p => p.Count > 0).ToList();
                        int indent = parts.Count > 1 && !root ? 1 : 0;
                        foreach (var l in parts.SelectMany(p => p)) lines.Add((l.D + indent, l.T));
                        int min = root && lines.Count > 0 ? lines.Min(l => l.D) : 0; // the root's first level that shows anything
                        lines = lines.Select(l => (l.D - min, l.T)).ToList();
                        foreach (var k in kids) // a switch or check box is named by the row it sits in
                            if (k is Switch toggle && toggle.IsVisible)
                                Taps.Add(new Target(_ => { toggle.IsToggled = !toggle.IsToggled; return true; }, Join(lines)));
                            else if (k is CheckBox check && check.IsVisible)
                                Taps.Add(new Target(_ => { check.IsChecked = !check.IsChecked; return true; }, Join(lines)));
                        break;
                }
                if (e is View tapped && HasTap(tapped.GestureRecognizers))
                {
                    var name = lines.Count > 0 ? Join(lines) : IconName(tapped, tapped.GestureRecognizers.OfType<TapGestureRecognizer>().First().Command);
                    if (lines.Count == 0) lines.Add((0, "[" + name + "]"));
                    Taps.Add(new Target(_ => SendTapped(tapped.GestureRecognizers, tapped), name));
                }
                return lines;
            }

            void ListRow(List<(int D, string T)> lines, ListView lv, ITemplatedItemsList<Cell> items, int g, int i)
            {
                var cell = items[i];
                Row(lines, CellLines(cell), _ =>
                {
                    if (g < 0) lv.NotifyRowTapped(i, cell); else lv.NotifyRowTapped(g, i, cell);
                    return true;
                });
            }

            List<(int D, string T)> CellLines(Cell c)
            {
                var lines = new List<(int D, string T)>();
                if (c is ViewCell vc) return Visit(vc.View, true);
                if (c is TextCell tc) { Add(lines, tc.Text); Add(lines, tc.Detail); }
                return lines;
            }

            // A list row, one level into the list: "- " before its first line, its other lines under it.
            void Row(List<(int D, string T)> lines, List<(int D, string T)> row, Func<string, bool> tap)
            {
                for (int k = 0; k < row.Count; k++)
                    lines.Add(k == 0 ? (row[k].D + 1, "- " + row[k].T) : (row[k].D + 2, row[k].T));
                if (tap != null && row.Count > 0) Taps.Add(new Target(tap, Join(row)));
            }
        }
    }
}
