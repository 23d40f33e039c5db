// Stands in for the phone's screen and touch: reads the page on top as a person sees it (title,
// texts, pictures, map pins, entries, buttons, list rows, toolbar) and finds what a tap or a typed text reaches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace VelraTor.Device
{
    internal sealed class Screen
    {
        public readonly List<string> Lines = new List<string>();
        private readonly List<(string[] Keys, Action Tap)> _targets = new List<(string[], Action)>();
        private readonly List<(string Name, string Hint, View View)> _inputs = new List<(string, string, View)>();
        private readonly List<(string Name, ListView List)> _lists = new List<(string, ListView)>();
        private readonly Dictionary<object, string> _names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);

        public Screen(Page top, bool modal)
        {
            if (top == null) { Lines.Add("(no page)"); return; }
            var flyout = Ancestors(top).OfType<FlyoutPage>().FirstOrDefault();
            var drawer = new List<string>();
            // The open drawer is walked before the page, so its tap targets come first and win
            // over the page's targets for the same text.
            if (flyout?.IsPresented == true) Walk(flyout.Flyout, drawer, false); // the open drawer is tapped first

            Lines.Add($"== {top.GetType().Name} \"{top.Title}\"{(modal ? " (modal)" : "")}{(top.IsBusy ? " (busy)" : "")} ==");
            if (top.Parent is TabbedPage tabs)
            {
                foreach (var child in tabs.Children) Target(new[] { child.Title }, () => tabs.CurrentPage = child);
                Lines.Add("tabs: " + string.Join(" ", tabs.Children.Select(c => $"[{c.Title}]{(c == tabs.CurrentPage ? "*" : "")}")));
            }
            Walk(top, Lines, false);

            var bar = new List<string>();
            foreach (var item in Ancestors(top).SelectMany(p => p.ToolbarItems))
            {
                bar.Add($"[{item.Text}]");
                Target(new[] { item.Text }, () => { if (item.IsEnabled) ((IMenuItemController)item).Activate(); });
            }
            if (flyout?.IsPresented == false)
            {
                bar.Add("[☰ menu]");
                Target(new[] { "☰", "menu" }, () => flyout.IsPresented = true);
            }
            if (bar.Count > 0) Lines.Add("toolbar: " + string.Join(" ", bar));
            if (drawer.Count > 0) Lines.Add("menu (open, `back` closes):");
            Lines.AddRange(drawer.Select(l => "  " + l));
        }

        public override string ToString() => string.Join(Environment.NewLine, Lines);

        // The first target showing exactly this text, else the first one containing it.
        public Action FindTap(string text)
        {
            text = Norm(text);
            return _targets.FirstOrDefault(t => t.Keys.Any(k => Norm(k).Equals(text, StringComparison.OrdinalIgnoreCase))).Tap
                ?? _targets.FirstOrDefault(t => t.Keys.Any(k => Norm(k).Contains(text, StringComparison.OrdinalIgnoreCase))).Tap;
        }

        // An entry, editor, search bar, switch or slider by x:Name, placeholder or kind.
        public View FindInput(string name) => _inputs.FirstOrDefault(i => Same(i.Name, name) || Same(i.Hint, name)).View;

        public ListView FindList(string name) => _lists.FirstOrDefault(l => name == null || Same(l.Name, name)).List;

        // Sets what a person types: text, on/off for a switch, a number for a slider.
        public static void Type(View v, string text)
        {
            switch (v)
            {
                case InputView i: i.Text = text; break;
                // Only "on", "true" or "sim" turns a switch on; any other text turns it off.
                case Switch s: s.IsToggled = text is "on" or "true" or "sim"; break;
                case Slider sl: sl.Value = double.Parse(text, CultureInfo.InvariantCulture); break;
            }
        }

        private static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        private static string Norm(string s) => string.Join(" ", (s ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        private static IEnumerable<Element> Children(Element e) => ((IElementController)e).LogicalChildren.ToList();

        private static IEnumerable<Page> Ancestors(Page page)
        {
            for (Element e = page; e != null; e = e.Parent) if (e is Page p) yield return p;
        }

        private void Target(string[] keys, Action tap) => _targets.Add((keys.Where(k => !string.IsNullOrWhiteSpace(k)).ToArray(), tap));

        private string NameOf(Element e) => _names.TryGetValue(e, out var n) ? n : e.StyleId ?? e.AutomationId;

        // x:Name gives a field in the class XAML generates: remember which element each field holds.
        private void Remember(Element e)
        {
            if (e.GetType().Assembly == typeof(Element).Assembly) return;
            foreach (var f in e.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(e) is Element v) _names.TryAdd(v, f.Name);
        }

        private static Action TapOf(Element e)
        {
            if (e is Button b) return b.SendClicked;
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                return () => tap.SendTapped(v);
            return null;
        }

        private void Walk(Element e, List<string> o, bool compact)
        {
            if (e == null || e is VisualElement ve && !ve.IsVisible) return;
            Remember(e);
            var tap = TapOf(e);
            var inner = new List<string>();
            switch (e)
            {
                case Label l:
                    var spans = l.FormattedText?.Spans;
                    foreach (var s in spans ?? Enumerable.Empty<Span>())
                        if (s.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer st)
                            Target(new[] { s.Text }, () => st.SendTapped(l));
                    var text = Norm(spans != null ? string.Concat(spans.Select(s => s.Text)) : l.Text);
                    if (text.Length == 0) return;
                    if (tap == null) { o.Add(text); return; }
                    inner.Add(text);
                    break;
                case InputView _:
                case Switch _:
                case Slider _:
                    Input((View)e, o, compact);
                    return;
                case ListView lv:
                    List(lv, o);
                    return;
                case CarouselView cv:
                    var slides = (cv.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                    // Only the slide at Position is built and read, and a position outside the
                    // items shows nothing at all.
                    if (cv.Position < 0 || cv.Position >= slides.Count) return;
                    var template = cv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(slides[cv.Position], cv) : cv.ItemTemplate;
                    var slide = template?.CreateContent() as View ?? new Label { Text = slides[cv.Position]?.ToString() };
                    slide.BindingContext = slides[cv.Position];
                    var parts = new List<string>();
                    Walk(slide, parts, true);
                    o.Add($"carousel {NameOf(cv) ?? "-"} {cv.Position + 1}/{slides.Count}: {string.Join(" | ", parts)}");
                    return;
                case WebView w:
                    // The page is not rendered: an HTML source is shown as its text with the tags
                    // stripped, a URL source as the URL itself, and either is cut to 200
                    // characters.
                    var src = w.Source is HtmlWebViewSource h
                        ? Norm(System.Text.RegularExpressions.Regex.Replace(h.Html ?? "", "<[^>]*>", " "))
                        : (w.Source as UrlWebViewSource)?.Url;
                    o.Add("web: " + (src?.Length > 200 ? src.Substring(0, 200) + "..." : src));
                    return;
                case Image img when Picture(img) is string picture:
                    if (tap == null) { o.Add(picture); return; }
                    inner.Add(picture);
                    break;
                case Xamarin.Forms.Maps.Map map:
                    // Only the pins are listed, with invariant-culture coordinates; no map is
                    // drawn.
                    foreach (var pin in map.Pins)
                        o.Add(FormattableString.Invariant($"map pin \"{pin.Label}\" ({pin.Address}) at {pin.Position.Latitude},{pin.Position.Longitude}"));
                    return;
                // The drawing callback never runs here, so only the view's name, or "drawing", is
                // shown.
                case NControl.Abstractions.NControlView _: // a drawing (the unread dot): its name
                    o.Add($"({NameOf(e) ?? "drawing"})");
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning) o.Add("(loading)");
                    return;
                case Button b:
                    inner.Add(Norm(b.Text));
                    break;
            }
            if (tap == null)
            {
                foreach (var c in Children(e)) Walk(c, o, compact);
                return;
            }
            // Something tappable: a button showing its texts, or its icon or name when it has none.
            if (inner.Count == 0) foreach (var c in Children(e)) Walk(c, inner, true);
            if (inner.Count == 0 || inner[0].Length == 0) inner = new List<string> { ImageName(e) };
            var label = string.Join(" ", inner);
            var enabled = ((VisualElement)e).IsEnabled;
            o.Add($"[{label}]{(enabled ? "" : " (disabled)")}");
            if (inner.All(t => t.StartsWith("picture "))) inner.Add(ImageName(e)); // pictures alone: tapped by name too
            Target(inner.Append(label).ToArray(), enabled ? tap : () => { });
        }

        // What an Image shows: "picture URI" or "picture FILE-NAME"; null for none (Iconize's icons, streams).
        private static string Picture(Image img) => img.Source switch
        {
            UriImageSource { Uri: not null } u => "picture " + u.Uri.OriginalString,
            FileImageSource f when !string.IsNullOrEmpty(f.File) => "picture " + Path.GetFileName(f.File),
            _ => null
        };

        private string ImageName(Element e)
        {
            var img = e as Image ?? Children(e).OfType<Image>().FirstOrDefault();
            return img?.GetType().GetProperty("Icon")?.GetValue(img) as string // Iconize's IconImage
                ?? (img == null ? null : NameOf(img)) ?? NameOf(e) ?? (img?.Source as FileImageSource)?.File ?? "image";
        }

        private void Input(View v, List<string> o, bool compact)
        {
            var kind = v.GetType().Name.ToLowerInvariant();
            var name = NameOf(v);
            var hint = (v as Entry)?.Placeholder ?? (v as Editor)?.Placeholder ?? (v as SearchBar)?.Placeholder;
            var value = v is InputView i ? $"\"{i.Text}\"" : v is Switch s ? (s.IsToggled ? "on" : "off")
                : $"{((Slider)v).Value.ToString(CultureInfo.InvariantCulture)} ({((Slider)v).Minimum}..{((Slider)v).Maximum})";
            // Inputs read in compact mode (list rows, carousel slides, contents of tappable views)
            // are shown but not registered, so FindInput cannot reach them the way a finger could
            // on a phone.
            if (!compact) _inputs.Add((name ?? kind, hint, v));
            o.Add($"{kind} {name ?? "-"}{(hint != null ? $" ({hint})" : "")} = {value}{(v.IsEnabled ? "" : " (disabled)")}");
        }

        private void List(ListView lv, List<string> o)
        {
            var name = NameOf(lv);
            _lists.Add((name, lv));
            if (lv.HeaderElement != null) Walk(lv.HeaderElement, o, false);
            ITemplatedItemsList<Cell> cells = lv.TemplatedItems;
            // Every templated row is read and made tappable, not only the rows a phone would have
            // scrolled into view.
            o.Add($"list {name ?? "-"}: {cells.Count} rows{(lv.IsRefreshing ? " (refreshing)" : "")}");
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                var parts = new List<string>();
                if (cell is ViewCell vc) Walk(vc.View, parts, true);
                else if (cell is TextCell tc) parts.AddRange(new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                var line = string.Join(" | ", parts);
                Target(parts.Append(line).ToArray(), () => lv.NotifyRowTapped(index, cell));
                o.Add("  · " + line);
            }
            if (lv.FooterElement != null) Walk(lv.FooterElement, o, false);
        }
    }
}
