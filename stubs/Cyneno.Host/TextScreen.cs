// Stand-in for the phone platform: shows the page as text and delivers taps, typing and gestures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cyneno.Host
{
    /// <summary>
    /// Renders the visible element tree, one element a line, indented by nesting; each element that
    /// takes input gets a number [N] that the next command refers to. List and collection rows are
    /// made from their templates (kept per item between renders, re-bound to their item).
    /// </summary>
    public class TextScreen
    {
        private class Target
        {
            public View View;
            public ListView List;
            public Cell Cell;
            public int Group = -1;
            public int Index;
            public SelectableItemsView Items;
            public object Item;
            public Span Span;
        }

        private readonly List<Target> _targets = new List<Target>();
        private readonly ConditionalWeakTable<Element, Dictionary<object, (DataTemplate, Element)>> _rows =
            new ConditionalWeakTable<Element, Dictionary<object, (DataTemplate, Element)>>();
        private readonly ConditionalWeakTable<Element, Dictionary<object, (DataTemplate, Element)>> _headers =
            new ConditionalWeakTable<Element, Dictionary<object, (DataTemplate, Element)>>();
        private StringBuilder _sb;

        public string Render(Page page)
        {
            _targets.Clear();
            _sb = new StringBuilder();
            Walk(page, 0, false);
            return _sb.ToString();
        }

        /// <summary>
        /// Sets IsPlatformEnabled on e and its logical descendants, as a platform does when it makes
        /// their native views; layouts place their children only when all of them are enabled.
        /// </summary>
        public static void Enable(Element e)
        {
            if (e is VisualElement v && !v.IsPlatformEnabled)
            {
                v.IsPlatformEnabled = true;
            }
            foreach (var child in e.LogicalChildren)
            {
                Enable(child);
            }
            if (e is ViewCell cell && cell.View != null)
            {
                Enable(cell.View);
            }
        }

        public static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return label.UpdateFormsText(text, label.TextTransform);
        }

        public static string Describe(Element e)
        {
            switch (e)
            {
                case Label l: return Clean(LabelText(l));
                case Button b: return Clean(string.Join(" ", Clean(b.Text), ImageName(b.ImageSource)));
                case ImageButton ib: return ImageName(ib.Source);
                case Image i: return ImageName(i.Source);
                case Entry en: return InputText(en.Text, en.Placeholder, en.IsPassword);
                case Editor ed: return InputText(ed.Text, ed.Placeholder, false);
                case Switch s: return s.IsToggled ? "on" : "off";
                case CheckBox c: return c.IsChecked ? "on" : "off";
                case Picker p:
                    var selected = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(" + p.Title + ")";
                    return selected + " [" + string.Join(" | ", p.Items) + "]";
                case DatePicker d: return d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case TimePicker t: return t.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                case ActivityIndicator a: return a.IsRunning ? "running" : null;
                case ProgressBar pb: return Math.Round(pb.Progress * 100) + "%";
                case TextCell tc: return Clean(string.Join(" ", tc.Text, tc.Detail));
                default: return null;
            }
        }

        private static string Clean(string text) =>
            string.IsNullOrWhiteSpace(text) ? null : text.Replace("\r\n", " ").Replace('\n', ' ').Trim();

        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource f: return Clean(f.File);
                case UriImageSource u: return u.Uri?.ToString();
                case null: return null;
                default: return source.GetType().Name;
            }
        }

        private static string InputText(string text, string placeholder, bool password) =>
            !string.IsNullOrEmpty(text) ? "\"" + (password ? new string('*', text.Length) : text) + "\""
            : "(" + placeholder + ")";

        private static bool IsInput(Element e) =>
            e is Button || e is ImageButton || e is Entry || e is Editor || e is Switch || e is CheckBox ||
            e is Picker || e is DatePicker || e is TimePicker || Gestures(e) != null;

        /// <summary>
        /// The gestures e takes, e.g. "{tap, swipe Left}", or null.
        /// </summary>
        private static string Gestures(Element e)
        {
            if (!(e is View v))
            {
                return null;
            }
            var names = new List<string>();
            foreach (var g in v.GestureRecognizers)
            {
                switch (g)
                {
                    case TapGestureRecognizer _: names.Add("tap"); break;
                    case SwipeGestureRecognizer s: names.Add("swipe " + s.Direction); break;
                    case DragGestureRecognizer d when d.CanDrag: names.Add("drag"); break;
                    case DropGestureRecognizer d when d.AllowDrop: names.Add("drop"); break;
                }
            }
            return names.Count == 0 ? null : "{" + string.Join(", ", names.Distinct()) + "}";
        }

        private static string Name(Element e)
        {
            var name = e.GetType().Name;
            var tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        private static bool Hidden(Element e) =>
            e is VisualElement v && (!v.IsVisible || v.Opacity == 0 && v.InputTransparent);

        /// <summary>
        /// Writes e and its subtree; a container without anything to show is dropped again.
        /// inRow: e is the root view of a row, whose number is the row's.
        /// </summary>
        private void Walk(Element e, int depth, bool inRow)
        {
            if (e == null || Hidden(e))
            {
                return;
            }
            if (e is VisualElement ve && !ve.IsPlatformEnabled)
            {
                ve.IsPlatformEnabled = true;
            }
            var mark = _sb.Length;
            var text = Describe(e);
            var input = !inRow && IsInput(e);
            _sb.Append(' ', depth * 2);
            if (input)
            {
                Number(new Target { View = (View)e });
            }
            Line(e, text, !inRow);
            if (e is Label label && label.FormattedText != null)
            {
                // A span with its own tap (a link inside a text) takes taps of its own.
                foreach (var span in label.FormattedText.Spans.Where(sp => sp.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                {
                    _sb.Append(' ', (depth + 1) * 2);
                    Number(new Target { View = label, Span = span });
                    _sb.Append("Span: ").Append(Clean(span.Text)).AppendLine(" {tap}");
                }
            }
            var childMark = _sb.Length;
            Children(e, depth + 1);
            if (!input && text == null && _sb.Length == childMark)
            {
                _sb.Length = mark;
            }
        }

        private void Number(Target target)
        {
            _targets.Add(target);
            _sb.Append('[').Append(_targets.Count).Append("] ");
        }

        private void Line(Element e, string text, bool gestures = true)
        {
            _sb.Append(Name(e));
            if (text != null)
            {
                _sb.Append(": ").Append(text);
            }
            var names = gestures ? Gestures(e is ViewCell cell ? cell.View : e) : null;
            if (names != null)
            {
                _sb.Append(' ').Append(names);
            }
            if (e is VisualElement v && !v.IsEnabled)
            {
                _sb.Append(" (disabled)");
            }
            _sb.AppendLine();
        }

        private void Children(Element e, int depth)
        {
            switch (e)
            {
                case ListView list:
                    ListRows(list, depth);
                    break;
                case ItemsView items:
                    ItemRows(items, depth);
                    break;
                case ContentPage page:
                    Walk(page.Content, depth, false);
                    break;
                case NavigationPage navigation:
                    Walk(navigation.CurrentPage, depth, false);
                    break;
                case Page _:
                case Layout _:
                    foreach (var child in e.LogicalChildren.ToList())
                    {
                        Walk(child, depth, false);
                    }
                    break;
            }
        }

        private void ListRows(ListView list, int depth)
        {
            HeaderOrFooter(list, list.Header, list.HeaderTemplate, depth);
            var old = _rows.GetValue(list, _ => new Dictionary<object, (DataTemplate, Element)>());
            var made = new Dictionary<object, (DataTemplate, Element)>();
            var groups = list.IsGroupingEnabled ? list.ItemsSource?.Cast<object>().ToList() : new List<object> { list.ItemsSource };
            for (var g = 0; g < (groups?.Count ?? 0); g++)
            {
                if (list.IsGroupingEnabled)
                {
                    var header = list.GroupHeaderTemplate != null
                        ? (Cell)Make(list, list.GroupHeaderTemplate, groups[g], "header", old, made)
                        : new TextCell { Text = list.GetDisplayTextFromGroup(groups[g]) };
                    Row(list, header, null, depth);
                }
                var i = 0;
                foreach (var item in groups[g] as IEnumerable ?? new object[0])
                {
                    var cell = (Cell)Make(list, list.ItemTemplate, item, null, old, made);
                    var target = new Target { List = list, Cell = cell, Group = list.IsGroupingEnabled ? g : -1, Index = i++, Item = item };
                    Row(list, cell, target, depth);
                }
            }
            foreach (var gone in old.Values.Select(r => r.Item2).Except(made.Values.Select(r => r.Item2)))
            {
                list.SendCellDisappearing((Cell)gone);
            }
            _rows.AddOrUpdate(list, made);
            HeaderOrFooter(list, list.Footer, list.FooterTemplate, depth);
        }

        private void ItemRows(ItemsView items, int depth)
        {
            var structured = items as StructuredItemsView;
            HeaderOrFooter(items, structured?.Header, structured?.HeaderTemplate, depth);
            var old = _rows.GetValue(items, _ => new Dictionary<object, (DataTemplate, Element)>());
            var made = new Dictionary<object, (DataTemplate, Element)>();
            var grouped = (items as GroupableItemsView)?.IsGrouped == true;
            var groups = grouped ? items.ItemsSource?.Cast<object>().ToList() : new List<object> { items.ItemsSource };
            var any = false;
            foreach (var group in groups ?? new List<object>())
            {
                if (grouped && ((GroupableItemsView)items).GroupHeaderTemplate != null)
                {
                    Row(items, Make(items, ((GroupableItemsView)items).GroupHeaderTemplate, group, "header", old, made), null, depth);
                }
                foreach (var item in group as IEnumerable ?? new object[0])
                {
                    any = true;
                    var view = Make(items, items.ItemTemplate, item, null, old, made);
                    Row(items, view, new Target { Items = items as SelectableItemsView, Item = item }, depth);
                }
            }
            foreach (var gone in old.Values.Select(r => r.Item2).Except(made.Values.Select(r => r.Item2)))
            {
                items.RemoveLogicalChild(gone);
            }
            _rows.AddOrUpdate(items, made);
            if (!any)
            {
                HeaderOrFooter(items, items.EmptyView, items.EmptyViewTemplate, depth);
            }
            HeaderOrFooter(items, structured?.Footer, structured?.FooterTemplate, depth);
        }

        /// <summary>
        /// A list's header, footer or empty view: a View, a template bound to content, or text.
        /// </summary>
        private void HeaderOrFooter(Element owner, object content, DataTemplate template, int depth)
        {
            if (content == null)
            {
                return;
            }
            if (template != null)
            {
                var made = _headers.GetValue(owner, _ => new Dictionary<object, (DataTemplate, Element)>());
                content = Make(owner, template, content, template, made, made);
            }
            if (content is View view)
            {
                if (view.Parent == null && owner is ItemsView items)
                {
                    items.AddLogicalChild(view);
                }
                Row(owner, view, null, depth);
            }
            else if (content is Cell cell)
            {
                Row(owner, cell, null, depth);
            }
            else
            {
                _sb.Append(' ', depth * 2).Append("Label: ").AppendLine(Clean(content.ToString()));
            }
        }

        /// <summary>
        /// The cell or view for item, kept from the last render when its template is the same.
        /// </summary>
        private static Element Make(Element owner, DataTemplate template, object item, object kind,
            Dictionary<object, (DataTemplate, Element)> old, Dictionary<object, (DataTemplate, Element)> made)
        {
            template = template?.SelectDataTemplate(item, owner);
            var key = (kind, item);
            if (made.TryGetValue(key, out var row) || old.TryGetValue(key, out row) && row.Item1 == template)
            {
                made[key] = row;
                if (!Equals(row.Item2.BindingContext, item))
                {
                    row.Item2.BindingContext = item;
                }
                return row.Item2;
            }
            var content = template?.CreateContent() as Element;
            if (owner is ListView list)
            {
                var cell = content as Cell ?? new TextCell { Text = item?.ToString() };
                cell.BindingContext = item;
                cell.Parent = list;
                list.SendCellAppearing(cell);
                content = cell;
            }
            else
            {
                content = content as View ?? new Label { Text = item?.ToString() };
                ((ItemsView)owner).AddLogicalChild(content);
                content.BindingContext = item;
            }
            made[key] = (template, content);
            return content;
        }

        /// <summary>
        /// Lays out a row at the list's width and writes it: numbered when it is a target.
        /// </summary>
        private void Row(Element owner, Element content, Target target, int depth)
        {
            var view = content is ViewCell cell ? cell.View : content as View;
            if (view != null && Hidden(view))
            {
                return;
            }
            // A list that has no width yet is laid out at a fixed 360, and a row that measures no
            // height gets a fixed 44, whereas a device lays rows out at the list's measured size.
            var width = owner is VisualElement o && o.Width > 0 ? o.Width : 360;
            if (view != null)
            {
                Enable(view);
                var height = (content as Cell)?.Height > 0 ? ((Cell)content).Height
                    : owner is ListView list && !list.HasUnevenRows && list.RowHeight > 0 ? list.RowHeight
                    : view.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
                var bounds = new Rectangle(0, 0, width, height > 0 ? height : 44);
                if (view.Bounds != bounds)
                {
                    view.Layout(bounds);
                }
            }
            if (target == null)
            {
                if (content is View)
                {
                    Walk(content, depth, false);
                    return;
                }
                _sb.Append(' ', depth * 2);
            }
            else
            {
                target.View = view;
                _sb.Append(' ', depth * 2);
                Number(target);
            }
            Line(content, Describe(content));
            if (view != null && view != content)
            {
                Walk(view, depth + 1, target != null);
            }
            else if (view != null)
            {
                Children(view, depth + 1);
            }
        }

        /// <summary>
        /// Runs a command on target N of the last render; returns null, or why nothing happened.
        /// </summary>
        public string Act(string verb, string args)
        {
            var parts = (args ?? "").Trim().Split(new[] { ' ' }, 2);
            if (!int.TryParse(parts[0], out var n) || n < 1 || n > _targets.Count)
            {
                return "no element [" + parts[0] + "] on the screen";
            }
            var target = _targets[n - 1];
            var rest = parts.Length > 1 ? parts[1] : "";
            if (target.View != null && !target.View.IsEnabled)
            {
                return "[" + n + "] is disabled";
            }
            switch (verb)
            {
                case "tap": return Tap(target);
                case "type": return Type(target.View, rest);
                case "toggle": return Toggle(target.View);
                case "pick": return Pick(target.View, rest.Trim());
                case "swipe": return Swipe(target.View, rest.Trim());
                case "drag":
                    return int.TryParse(rest.Trim(), out var m) && m >= 1 && m <= _targets.Count
                        ? Drag(target.View, _targets[m - 1].View) : "no element [" + rest.Trim() + "] on the screen";
                default: return "unknown command " + verb;
            }
        }

        private static string Tap(Target target)
        {
            var view = target.View;
            var recognizers = target.Span != null ? target.Span.GestureRecognizers : view?.GestureRecognizers;
            var taps = recognizers?.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            if (taps.Count > 0)
            {
                // When the view has no single-tap recognizer, one tap command fires every
                // recognizer it has, even those that need two or more taps, unlike a device, where
                // such a recognizer fires only after that many taps in a row.
                foreach (var tap in taps.Any(t => t.NumberOfTapsRequired == 1) ? taps.Where(t => t.NumberOfTapsRequired == 1) : taps)
                {
                    tap.SendTapped(view);
                }
                return null;
            }
            if (target.List != null)
            {
                if (target.Group >= 0)
                {
                    target.List.NotifyRowTapped(target.Group, target.Index, target.Cell);
                }
                else
                {
                    target.List.NotifyRowTapped(target.Index, target.Cell);
                }
                return null;
            }
            if (target.Items != null)
            {
                switch (target.Items.SelectionMode)
                {
                    case SelectionMode.Single:
                        target.Items.SelectedItem = target.Item;
                        return null;
                    case SelectionMode.Multiple:
                        var selected = target.Items.SelectedItems;
                        if (!selected.Remove(target.Item))
                        {
                            selected.Add(target.Item);
                        }
                        return null;
                    default:
                        return "the row takes no tap";
                }
            }
            switch (view)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    return null;
                case Switch _:
                case CheckBox _:
                    return Toggle(view);
                default:
                    return view is InputView || view is Picker || view is DatePicker || view is TimePicker
                        ? "use type or pick for " + Name(view) : "it takes no tap";
            }
        }

        private static string Type(View view, string text)
        {
            if (!(view is InputView input))
            {
                return "not a text field";
            }
            input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            // The whole text is set in one step, so at most one text change is raised, with the
            // final text, unlike typing on a device, which changes the text key by key and raises
            // a change for each key.
            input.SetValueFromRenderer(InputView.TextProperty, text);
            // Completed is raised after every type command, unlike a device, where an Entry raises
            // it only when the user confirms with the return key.
            if (input is Entry entry)
            {
                entry.SendCompleted();
            }
            // An Editor's Completed is raised here while the editor is still focused, before focus
            // is set back to false, whereas on a device it comes with the editor losing focus.
            if (input is Editor editor)
            {
                editor.SendCompleted();
            }
            input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            return null;
        }

        private static string Toggle(View view)
        {
            switch (view)
            {
                case Switch s:
                    s.SetValueFromRenderer(Switch.IsToggledProperty, !s.IsToggled);
                    return null;
                case CheckBox c:
                    c.SetValueFromRenderer(CheckBox.IsCheckedProperty, !c.IsChecked);
                    return null;
                default:
                    return "not a switch or check box";
            }
        }

        private static string Pick(View view, string value)
        {
            switch (view)
            {
                case Picker picker:
                    var index = picker.Items.ToList().FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 && (!int.TryParse(value, out index) || index < 0 || index >= picker.Items.Count))
                    {
                        return "no item " + value;
                    }
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    return null;
                case DatePicker datePicker when DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date):
                    datePicker.SetValueFromRenderer(DatePicker.DateProperty, date);
                    return null;
                case TimePicker timePicker when TimeSpan.TryParseExact(value, @"h\:mm", CultureInfo.InvariantCulture, out var time):
                    timePicker.SetValueFromRenderer(TimePicker.TimeProperty, time);
                    return null;
                default:
                    return "cannot pick " + value + " there";
            }
        }

        /// <summary>
        /// The first recognizer of type T on view or its ancestors that matches.
        /// </summary>
        private static (T, View) FindUp<T>(Element from, Func<T, bool> match) where T : class, IGestureRecognizer
        {
            for (var e = from; e != null; e = e.Parent)
            {
                var found = (e as View)?.GestureRecognizers.OfType<T>().FirstOrDefault(match);
                if (found != null)
                {
                    return (found, (View)e);
                }
            }
            return (null, null);
        }

        private static string Swipe(View view, string direction)
        {
            if (!Enum.TryParse<SwipeDirection>(direction, true, out var dir))
            {
                return "direction is left, right, up or down";
            }
            var (swipe, owner) = FindUp<SwipeGestureRecognizer>(view, s => s.Direction.HasFlag(dir));
            if (swipe == null)
            {
                return "it takes no swipe " + dir;
            }
            swipe.SendSwiped(owner, dir);
            return null;
        }

        private static string Drag(View from, View to)
        {
            var (drag, source) = FindUp<DragGestureRecognizer>(from, d => d.CanDrag);
            var (drop, _) = FindUp<DropGestureRecognizer>(to, d => d.AllowDrop);
            if (drag == null || drop == null)
            {
                return drag == null ? "it cannot be dragged" : "nothing can be dropped there";
            }
            var starting = drag.SendDragStarting(source);
            if (starting.Cancel)
            {
                return "the drag was cancelled";
            }
            // DragOver is sent once, whereas a device sends it again and again while the pointer
            // moves over the target.
            drop.SendDragOver(new DragEventArgs(starting.Data));
            drop.SendDrop(new DropEventArgs(starting.Data.View)).ContinueWith(
                _ => drag.SendDropCompleted(new DropCompletedEventArgs()), TaskScheduler.FromCurrentSynchronizationContext());
            return null;
        }
    }
}
