// Part of the host stand-in: what a person's touches do to the shown page objects (typing in an
// entry, a button's click, a tap gesture, a list or picker selection, a toolbar item), for the
// start command's input and for the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WelneVik.FormsHost
{
    public static class Driver
    {
        /// <summary>
        /// One command line: answer TEXT | type NAME TEXT | click NAME-OR-TEXT | tap NAME-OR-TEXT |
        /// select LIST [GROUP] INDEX | pick PICKER INDEX | refresh LIST | toggle SWITCH | show.
        /// </summary>
        public static void Do(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var rest = parts.Length > 1 ? parts[1] : "";
            var args = rest.Split(' ');
            switch (parts[0])
            {
                case "answer": Host.Answers.Enqueue(rest); break;
                case "type": Type(args[0], rest.Substring(args[0].Length).TrimStart()); break;
                case "click": Click(rest); break;
                case "tap": Tap(rest); break;
                case "select":
                    if (args.Length > 2) Select(args[0], int.Parse(args[2]), int.Parse(args[1]));
                    else Select(args[0], int.Parse(args[1]));
                    break;
                case "pick": Pick(args[0], int.Parse(args[1])); break;
                case "refresh": Refresh(rest); break;
                case "toggle": Toggle(rest); break;
                case "show": Host.Log(Show()); break;
                case "": break;
                default: Host.Log("[?] answer | type | click | tap | select | pick | refresh | toggle | show"); break;
            }
        }

        /// <summary>The shown pages, top first (or only the top page and its parents), each with the elements in its tree.</summary>
        static IEnumerable<Element> Elements(bool all = true)
        {
            var pages = Host.Run(() => Host.Shown == null ? new List<Page>() : all ? Host.ShownPages.Reverse().ToList() : Chain(Host.Shown));
            foreach (var page in pages)
            {
                foreach (var e in Tree(page))
                    yield return e;
                foreach (var item in page.ToolbarItems)
                    yield return item;
            }
        }

        static List<Page> Chain(Page page)
        {
            var list = new List<Page>();
            for (Element e = page; e != null; e = e.Parent)
                if (e is Page p)
                    list.Add(p);
            return list;
        }

        /// <summary>The element and what it holds, less what is hidden.</summary>
        static IEnumerable<Element> Tree(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ListView list)
                children = children.Concat(Cells(list).Select(c => c.Item2));
            foreach (var child in children.ToList())
            {
                if (child is Page)
                    continue;
                foreach (var e in Tree(child))
                    yield return e;
            }
        }

        /// <summary>The list's cells as its renderer would make them: (group, index) and cell.</summary>
        static IEnumerable<Tuple<int, Cell>> Cells(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (int i = 0; i < items.Count; i++)
                    yield return Tuple.Create(-1, items[i]);
                yield break;
            }
            var groups = list.ItemsSource?.Cast<object>().Count() ?? 0;
            for (int g = 0; g < groups; g++)
            {
                var group = items.GetGroup(g);
                for (int i = 0; i < group.Count; i++)
                    yield return Tuple.Create(g, group[i]);
            }
        }

        static string Text(Element e)
        {
            switch (e)
            {
                case Button b: return b.Text;
                case Label l: return l.Text;
                case MenuItem m: return m.Text;
                case InputView i: return i.Text;
                case TextCell c: return c.Text;
                default: return null;
            }
        }

        /// <summary>
        /// The element with that x:Name, else the first with that text or of that type, on the shown
        /// pages; "NAME#n" takes the nth of those with that name, text or type.
        /// </summary>
        public static T Find<T>(string nameOrText) where T : class
        {
            var nth = 1;
            var hash = nameOrText.LastIndexOf('#');
            if (hash > 0 && int.TryParse(nameOrText.Substring(hash + 1), out nth))
                nameOrText = nameOrText.Substring(0, hash);
            else
                nth = 1;
            return Host.Run(() =>
            {
                var all = Elements().ToList();
                var found = nth == 1 ? all.OfType<Page>().Select(p => p.FindByName<object>(nameOrText)).OfType<T>().FirstOrDefault() : null;
                found = found ?? all.OfType<T>().Where(e => e is Element el && (el.StyleId == nameOrText || Text(el) == nameOrText || (!(e is Page) && e.GetType().Name == nameOrText))).Skip(nth - 1).FirstOrDefault();
                if (found == null)
                    throw new InvalidOperationException("No " + typeof(T).Name + " \"" + nameOrText + "\" on " + Host.Shown?.GetType().Name);
                return found;
            });
        }

        public static void Type(string name, string text)
        {
            var input = Find<Element>(name);
            Host.Run(() =>
            {
                if (input is InputView view) view.Text = text;
                else throw new InvalidOperationException(name + " takes no text");
            });
        }

        public static void Click(string nameOrText)
        {
            var element = Find<Element>(nameOrText);
            Host.Run(() =>
            {
                if (element is IButtonController button) button.SendClicked();
                else if (element is MenuItem item) ((IMenuItemController)item).Activate();
                else Tap(element);
            });
        }

        public static void Tap(string nameOrText) => Tap(Find<Element>(nameOrText));

        /// <summary>Fires the tap gestures of the element or of the nearest parent that has one.</summary>
        public static void Tap(Element element)
        {
            Host.Run(() =>
            {
                for (var e = element; e != null; e = e.Parent)
                {
                    var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps != null && taps.Count > 0)
                    {
                        foreach (var tap in taps)
                            tap.SendTapped((View)e);
                        return;
                    }
                }
                throw new InvalidOperationException("Nothing to tap at " + element);
            });
        }

        /// <summary>Taps a list's row, as a touch on a device does: selection and ItemTapped.</summary>
        public static void Select(string listName, int index, int group = -1)
        {
            var list = Find<ListView>(listName);
            Host.Run(() =>
            {
                var cell = Cells(list).Where(c => c.Item1 == group).Select(c => c.Item2).ElementAt(index);
                if (group >= 0) list.NotifyRowTapped(group, index, cell);
                else list.NotifyRowTapped(index, cell);
            });
        }

        public static void Toggle(string switchName)
        {
            var toggle = Find<Switch>(switchName);
            Host.Run(() => toggle.IsToggled = !toggle.IsToggled);
        }

        /// <summary>Pulls a list down to refresh it.</summary>
        public static void Refresh(string listName)
        {
            var list = Find<ListView>(listName);
            Host.Run(() => ((IListViewController)list).SendRefreshing());
        }

        public static void Pick(string pickerName, int index)
        {
            var picker = Find<Picker>(pickerName);
            Host.Run(() => picker.SelectedIndex = index);
        }

        /// <summary>The shown page's texts, entries, buttons and list rows, one a line.</summary>
        public static string Show()
        {
            return Host.Run(() =>
            {
                var lines = new List<string> { "[shown] " + Host.Shown?.GetType().Name };
                foreach (var e in Elements(false))
                {
                    var name = string.IsNullOrEmpty(e.StyleId) ? "" : e.StyleId + ": ";
                    if (e is Picker p)
                        lines.Add("  picker " + name + (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "") + " of " + string.Join(", ", p.Items));
                    else if (e is ListView l)
                        lines.Add("  list " + name + Cells(l).Count() + " rows");
                    else if (!string.IsNullOrWhiteSpace(Text(e)))
                        lines.Add("  " + e.GetType().Name.ToLower() + " " + name + Text(e));
                }
                return string.Join(Environment.NewLine, lines);
            });
        }
    }
}
