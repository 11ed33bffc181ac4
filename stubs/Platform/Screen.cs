// Stand-in for the phone's display: the visible page as text, each element that takes input numbered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    sealed class Input
    {
        readonly Action tap;
        readonly Func<string, Action> enter;
        readonly bool enabled;

        public Input(string line, Action tap, Func<string, Action> enter, bool enabled) =>
            (Line, this.tap, this.enter, this.enabled) = (line, tap, enter, enabled);

        public string Line { get; }
        public Action Tap() => Usable(tap) ?? throw new ArgumentException($"'{Line}' cannot be tapped.");
        public Action Enter(string text) => Usable(enter)?.Invoke(text.Trim()) ?? throw new ArgumentException($"'{Line}' takes no text.");
        T Usable<T>(T action) => enabled || action == null ? action : throw new ArgumentException($"'{Line}' is disabled.");
    }

    sealed class Screen
    {
        static readonly Regex privateUse = new(@"[\uE000-\uF8FF]|[\uDB80-\uDBFF][\uDC00-\uDFFF]");
        static readonly Regex spaces = new(@"\s*[\r\n]+\s*");
        readonly StringBuilder text = new();
        readonly List<Input> inputs = new();
        readonly Dictionary<string, string> glyphKeys = new();

        public string Text => text.ToString();
        public TabbedPage Tabs { get; }
        public List<AlertArguments> Alerts { get; }

        public Screen(Page root, List<AlertArguments> alerts, Action<AlertArguments, bool> answer)
        {
            Alerts = alerts;
            if (Application.Current != null) CollectGlyphKeys(Application.Current.Resources);
            if (root == null) Line(0, "(no page)");
            var pages = Pages(root);
            var title = pages.FirstOrDefault(p => p is not NavigationPage && !string.IsNullOrEmpty(Clean(p.Title)))?.Title;
            if (title != null) Line(0, $"== {Clean(title)} ==");
            Tabs = pages.OfType<TabbedPage>().LastOrDefault();
            if (Tabs != null)
                Line(0, "tabs: " + string.Join(" | ", Tabs.Children.Select((p, i) =>
                    $"{i + 1} {Clean(p.Title)}{(p == Tabs.CurrentPage ? " [selected]" : "")}")));
            // Every toolbar item gets a numbered line alike, where Android puts Secondary items in
            // an overflow menu.
            foreach (var item in pages.SelectMany(p => p.ToolbarItems).Distinct())
            {
                var name = Clean(item.Text);
                if (name.Length == 0 && item.IconImageSource is FontImageSource icon) name = Clean(icon.Glyph);
                Add(0, $"toolbar: {(name.Length > 0 ? name : "item")}", () => ((IMenuItemController)item).Activate(), null, item.IsEnabled);
            }
            if (pages.Count > 0) Walk(pages[^1] is ContentPage c ? c.Content : pages[^1], 0, false);
            foreach (var alert in alerts)
            {
                Line(0, $"-- alert: {Clean(alert.Title)} --");
                Line(1, Clean(alert.Message));
                if (alert.Accept != null) Add(1, $"alert: {Clean(alert.Accept)}", () => answer(alert, true), null);
                if (alert.Cancel != null) Add(1, $"alert: {Clean(alert.Cancel)}", () => answer(alert, false), null);
            }
        }

        /// <summary>The pages in view, from the main (or top modal) page down to the innermost one.</summary>
        public static List<Page> Pages(Page root)
        {
            var pages = new List<Page>();
            // Follows only CurrentPage and Detail, so a FlyoutPage's flyout pane never shows here
            // even when it is presented.
            for (var page = root?.Navigation.ModalStack.LastOrDefault() ?? root; page != null;)
            {
                pages.Add(page);
                page = page switch
                {
                    NavigationPage n => n.CurrentPage,
                    TabbedPage t => t.CurrentPage,
                    FlyoutPage f => f.Detail,
                    _ => null,
                };
            }
            return pages;
        }

        public Input Input(int n) => n >= 1 && n <= inputs.Count ? inputs[n - 1] : throw new ArgumentException($"No input [{n}] on this screen.");

        public Input Find(string part) =>
            inputs.FirstOrDefault(i => i.Line.Contains(part, StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException($"No input showing '{part}' on this screen.");

        void Line(int depth, string line)
        {
            if (line.Trim().Length > 0) text.Append(' ', depth * 2).AppendLine(line);
        }

        void Add(int depth, string line, Action tap, Func<string, Action> enter, bool enabled = true)
        {
            // An open alert is modal: the page under it takes no input until it is answered.
            if (Alerts.Count > 0 && !line.StartsWith("alert:")) enabled = false;
            if (!enabled) line += " (disabled)";
            inputs.Add(new Input(line, tap, enter, enabled));
            Line(depth, $"[{inputs.Count}] {line}");
        }

        // Icon glyphs show as their resource key in braces, e.g. {Cancel}; unknown ones are dropped.
        string Clean(string s) => s == null ? "" : spaces.Replace(privateUse.Replace(s, m => glyphKeys.TryGetValue(m.Value, out var key) ? "{" + key + "}" : ""), " ").Trim();
        static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
        static bool Visible(Element e) => e is not VisualElement v || v.IsVisible;
        // Children in screen order (a grid's by row, then column).
        static IEnumerable<Element> Children(Element e) => e is Grid
            ? ((IElementController)e).LogicalChildren.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn)
            : ((IElementController)e).LogicalChildren;

        static TapGestureRecognizer Tapper(Element e) =>
            (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().OrderBy(t => t.NumberOfTapsRequired).FirstOrDefault();

        static bool TakesInput(Element e) =>
            e is Button or Entry or Editor or Switch or CheckBox or TimePicker or DatePicker or Picker or Stepper
            || Tapper(e) != null;

        // Icon glyphs by their resource key; merged dictionaries (also those loaded from a Source) included.
        static readonly System.Reflection.PropertyInfo mergedResources =
            typeof(ResourceDictionary).GetProperty("MergedResources", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        void CollectGlyphKeys(ResourceDictionary resources)
        {
            var merged = mergedResources?.GetValue(resources) as IEnumerable<KeyValuePair<string, object>> ?? Enumerable.Empty<KeyValuePair<string, object>>();
            foreach (var pair in resources.Concat(merged))
                if (pair.Value is string s && privateUse.IsMatch(s)) glyphKeys.TryAdd(s, pair.Key);
        }

        string GlyphName(string glyph) => glyph != null && glyphKeys.TryGetValue(glyph, out var key) ? key : "";

        // Prints the visible tree; labels inside a tappable view are printed on its line (labelsShown).
        void Walk(Element e, int depth, bool labelsShown)
        {
            // Only IsVisible decides what prints: content scrolled away or clipped is listed too,
            // where a device shows only what fits on screen.
            if (e == null || !Visible(e)) return;
            var on = e is not VisualElement ve || ve.IsEnabled;
            switch (e)
            {
                case Button b:
                    Add(depth, $"button: {Clean(b.Text)}", () => ((IButtonController)b).SendClicked(), null, on);
                    return;
                case Entry en:
                    // The whole text is set in one step and Completed fires right after, where
                    // typing on a device raises TextChanged once per keystroke.
                    Add(depth, $"entry: {(string.IsNullOrEmpty(en.Text) ? $"({Clean(en.Placeholder)})" : Clean(en.Text))}", null,
                        s => () => { en.Text = s; ((IEntryController)en).SendCompleted(); }, on);
                    return;
                case Editor ed:
                    Add(depth, $"editor: {(string.IsNullOrEmpty(ed.Text) ? $"({Clean(ed.Placeholder)})" : Clean(ed.Text))}", null,
                        s => () => { ed.Text = s; ed.SendCompleted(); }, on);
                    return;
                case Switch sw:
                    Add(depth, $"switch: {(sw.IsToggled ? "on" : "off")}", () => sw.IsToggled = !sw.IsToggled,
                        s => { var value = OnOff(s); return () => sw.IsToggled = value; }, on);
                    return;
                case CheckBox cb:
                    Add(depth, $"checkbox: {(cb.IsChecked ? "on" : "off")}", () => cb.IsChecked = !cb.IsChecked,
                        s => { var value = OnOff(s); return () => cb.IsChecked = value; }, on);
                    return;
                case TimePicker tp:
                    Add(depth, $"time: {tp.Time:hh\\:mm}", null, s => { var t = Parse(s, "H:mm").TimeOfDay; return () => tp.Time = t; }, on);
                    return;
                case DatePicker dp:
                    Add(depth, $"date: {dp.Date:yyyy-MM-dd}", null, s => { var d = Parse(s, "yyyy-MM-dd"); return () => dp.Date = d; }, on);
                    return;
                case Picker pk:
                    // A choice is entered as its 1-based number or its text, matched without case,
                    // instead of being picked from an opened list.
                    Add(depth, $"picker: {Clean(pk.SelectedIndex >= 0 ? pk.Items[pk.SelectedIndex] : $"({pk.Title})")}", null, s =>
                    {
                        var items = pk.Items.ToList();
                        var i = int.TryParse(s, out var n) ? n - 1 : items.FindIndex(x => string.Equals(x, s, StringComparison.OrdinalIgnoreCase));
                        if (i < 0 || i >= items.Count) throw new ArgumentException($"No choice '{s}'.");
                        return () => pk.SelectedIndex = i;
                    }, on);
                    return;
                case Stepper st:
                    Add(depth, $"stepper: {st.Value.ToString(CultureInfo.InvariantCulture)}", null, s => { var v = Number(s); return () => st.Value = v; }, on);
                    return;
            }
            // A tap always fires the recognizer needing the fewest taps, so a view that only has a
            // double-tap recognizer still responds to one tap here.
            var tapper = Tapper(e);
            if (tapper != null)
            {
                var texts = new List<string>();
                var glyphs = new List<string>();
                Labels(e, texts, glyphs);
                var line = texts.Count > 0 ? string.Join(" | ", texts) : glyphs.Count > 0 ? string.Join(" ", glyphs) : "(item)";
                Add(depth, $"tap: {line}", () => tapper.SendTapped((View)e), null, on);
                foreach (var child in Children(e)) Walk(child, depth + 1, true);
                return;
            }
            if (e is Label label)
            {
                if (!labelsShown) Line(depth, Clean(LabelText(label)));
                return;
            }
            foreach (var child in Children(e)) Walk(child, depth, labelsShown);
        }

        // The visible labels of a tappable view, not counting those inside nested inputs.
        void Labels(Element e, List<string> texts, List<string> glyphs)
        {
            if (!Visible(e)) return;
            if (e is Label l)
            {
                var raw = LabelText(l);
                var s = Clean(raw);
                if (s.Length > 0) texts.Add(s);
                else if (GlyphName(raw?.Trim()) is { Length: > 0 } key) glyphs.Add(key);
                return;
            }
            foreach (var child in Children(e))
                if (!TakesInput(child)) Labels(child, texts, glyphs);
        }

        static bool OnOff(string s) => s.ToLowerInvariant() switch
        {
            "on" or "true" or "yes" or "1" => true,
            "off" or "false" or "no" or "0" => false,
            _ => throw new ArgumentException($"Expected on or off, not '{s}'."),
        };

        static DateTime Parse(string s, string format) =>
            DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : throw new ArgumentException($"Expected {format}, not '{s}'.");

        static double Number(string s) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : throw new ArgumentException($"Expected a number, not '{s}'.");
    }
}
