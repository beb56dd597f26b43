// Stand-in for the Android screen and touch input of the Xamarin.Forms Android platform: after each
// input it prints the visible page of Application.Current.MainPage as text, and it reads typed
// commands (tap TEXT, type FIELD TEXT, back, wait SECONDS, camera FILE, quit). Alerts and action
// sheets are shown as text and answered with tap.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Run keeps the main thread turning. A background reader thread queues each typed line and
    /// posts an empty action so that a waiting RunOne returns at once. The loop then either runs
    /// one queued piece of work or executes the next line, and after each line it settles and
    /// prints. Alerts and action sheets arrive through MessagingCenter and are posted to the loop,
    /// so the dialog list and the page list change only on the main thread. Screen walks the top
    /// modal page, else the main page, into Items, and tap and type look up their targets in that
    /// list, with the newest dialog taking precedence.
    /// </summary>
    public static class TextScreen
    {
        private static readonly object _subscriber = new object();
        private static readonly List<Dialog> _dialogs = new List<Dialog>();
        private static bool _subscribed;
        private static List<Page> _visiblePages = new List<Page>();
        private static readonly ConditionalWeakTable<WebView, Tuple<string, List<string>>> _loaded = new ConditionalWeakTable<WebView, Tuple<string, List<string>>>();

        /// <summary>The image file the camera stand-in takes its frames from (set by "camera FILE").</summary>
        public static string CameraFile
        {
            get => global::Android.Hardware.Camera.FrameFile;
            set => global::Android.Hardware.Camera.FrameFile = value;
        }

        /// <summary>
        /// The hardware back key: the activity sets its OnBackPressed here. Without one, the
        /// platform's own handling runs, and a back that no page takes leaves the app.
        /// </summary>
        public static Action BackPressed { get; set; }

        /// <summary>Runs the main thread's work and the typed commands until "quit", the app quits or the input ends. Call it on the thread that installed the platform.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            var loop = HeadlessPlatform.Loop;
            if (loop == null || !loop.IsUiThread)
            {
                throw new InvalidOperationException("TextScreen.Run must be called on the thread that ran HeadlessPlatform.Install().");
            }
            ListenForDialogs();

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    lines.Add(line);
                    loop.Post(() => { });
                }
                lines.CompleteAdding();
                loop.Post(() => { });
            });
            reader.IsBackground = true;
            reader.Start();

            Settle();
            Print(output);
            while (!HeadlessPlatform.QuitRequested)
            {
                if (!lines.TryTake(out var line))
                {
                    if (lines.IsCompleted)
                    {
                        return;
                    }
                    loop.RunOne(TimeSpan.FromMilliseconds(100));
                    continue;
                }
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                Execute(line.Trim(), output);
                if (HeadlessPlatform.QuitRequested)
                {
                    return;
                }
                Settle();
                Print(output);
            }
        }

        private static void ListenForDialogs()
        {
            if (_subscribed)
            {
                return;
            }
            _subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(_subscriber, Page.AlertSignalName, (page, args) =>
                HeadlessPlatform.Loop.Post(() => _dialogs.Add(new Dialog(args))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_subscriber, Page.ActionSheetSignalName, (page, args) =>
                HeadlessPlatform.Loop.Post(() => _dialogs.Add(new Dialog(args))));
        }

        /// <summary>
        /// Runs queued work until none has come for a moment (at most a few seconds, as timers and
        /// camera frames keep coming), showing the pages that came or left after each piece of work,
        /// as navigation does.
        /// </summary>
        private static void Settle()
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(3) && !HeadlessPlatform.QuitRequested)
            {
                var ran = HeadlessPlatform.Loop.RunOne(TimeSpan.FromMilliseconds(150));
                // Settle ends when a 150 ms wait brought no work and no page came or left;
                // otherwise it goes on, stopping after 3 seconds in all, so a timer ticking every
                // 100 ms holds it for the full 3 seconds.
                if (!ShowVisiblePages() && !ran)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Does what attaching and detaching page renderers does: pages that left the screen get
        /// disappearing, pages that came on it get appearing and are marked platform-enabled,
        /// which lets the alerts they queued go out. False when nothing changed.
        /// </summary>
        private static bool ShowVisiblePages()
        {
            var main = Application.Current?.MainPage;
            var pages = VisiblePages(main == null ? null : main.Navigation.ModalStack.LastOrDefault() ?? main).ToList();
            // Android renders the main page under its modals too, so the alerts it is asked for
            // go out while a modal (the sign-in page) covers it.
            if (main != null)
            {
                ((IVisualElementController)main).IsPlatformEnabled = true;
            }
            // Pages are listed outermost first, so leaving pages get Disappearing innermost first
            // and arriving pages get Appearing outermost first.
            var gone = _visiblePages.Where(p => !pages.Contains(p)).Reverse().ToList();
            var come = pages.Where(p => !_visiblePages.Contains(p)).ToList();
            _visiblePages = pages;
            foreach (var page in gone)
            {
                page.SendDisappearing();
            }
            foreach (var page in come)
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
            return gone.Count > 0 || come.Count > 0;
        }

        private static IEnumerable<Page> VisiblePages(Page page)
        {
            if (page == null)
            {
                yield break;
            }
            yield return page;
            var inner = page is FlyoutPage flyout ? new[] { flyout.Flyout, flyout.Detail }
                : page is NavigationPage navigation ? new[] { navigation.CurrentPage }
                : page is TabbedPage tabbed ? new Page[] { tabbed.CurrentPage }
                : page is CarouselPage carousel ? new Page[] { carousel.CurrentPage }
                : new Page[0];
            foreach (var child in inner.SelectMany(VisiblePages))
            {
                yield return child;
            }
        }

        private static void Execute(string line, TextWriter output)
        {
            var space = line.IndexOf(' ');
            var command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "tap":
                    Tap(rest, output);
                    break;
                case "type":
                    Type(rest, output);
                    break;
                case "back":
                    Back();
                    break;
                case "wait":
                    Wait(rest, output);
                    break;
                case "camera":
                    CameraFile = Path.GetFullPath(rest);
                    output.WriteLine("camera: " + CameraFile + (File.Exists(CameraFile) ? string.Empty : " (no such file)"));
                    break;
                case "quit":
                    HeadlessPlatform.QuitRequested = true;
                    break;
                default:
                    output.WriteLine("commands: tap TEXT | type FIELD TEXT | back | wait SECONDS | camera FILE | quit");
                    break;
            }
        }

        private static void Wait(string seconds, TextWriter output)
        {
            if (!double.TryParse(seconds, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value))
            {
                output.WriteLine("wait SECONDS");
                return;
            }
            var until = DateTime.UtcNow.AddSeconds(value);
            while (DateTime.UtcNow < until && !HeadlessPlatform.QuitRequested)
            {
                var left = until - DateTime.UtcNow;
                // Queued work runs until the time is up, each RunOne waiting at most for what is
                // left; a zero or negative count returns at once.
                HeadlessPlatform.Loop.RunOne(left > TimeSpan.Zero ? left : TimeSpan.Zero);
            }
        }

        private static void Tap(string text, TextWriter output)
        {
            var dialog = _dialogs.LastOrDefault();
            if (dialog != null)
            {
                var choice = Match(dialog.Choices, c => c, text);
                if (choice == null)
                {
                    output.WriteLine("no choice \"" + text + "\" in the dialog");
                    return;
                }
                _dialogs.Remove(dialog);
                dialog.Answer(choice);
                return;
            }

            var tappable = Screen().Where(i => i.Tap != null).ToList();
            // Shown text is tried before names, and contained text counts, so "tap ok" hits a
            // button reading "Looking" before one whose AutomationId is ok.
            var target = Match(tappable, i => i.Text, text) ?? tappable.FirstOrDefault(i => Named(i.Element, text));
            if (target == null)
            {
                output.WriteLine("nothing to tap called \"" + text + "\"");
                return;
            }
            if (!target.Enabled)
            {
                output.WriteLine("\"" + target.Text + "\" is disabled");
                return;
            }
            target.Tap();
        }

        private static void Type(string rest, TextWriter output)
        {
            var fields = Screen().Where(i => i.Field != null).ToList();
            // The field's name may hold spaces: the longest leading words that name a field win.
            var words = rest.Split(' ');
            // For "type User name bob smith" it tries all four words as a name, then "User name
            // bob", then "User name"; once that names a field by placeholder or by name, the field
            // gets "bob smith".
            for (var count = words.Length; count > 0; count--)
            {
                var name = string.Join(" ", words.Take(count));
                var field = fields.FirstOrDefault(i => Same(i.Field.Placeholder, name) || Named(i.Field, name));
                if (field != null)
                {
                    if (!field.Enabled || field.Field.IsReadOnly)
                    {
                        output.WriteLine("\"" + name + "\" does not take input");
                        return;
                    }
                    // As a finger does: the field takes the focus, takes the text, and gives the focus up.
                    var controller = (IElementController)field.Field;
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    field.Field.Text = string.Join(" ", words.Skip(count));
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return;
                }
            }
            output.WriteLine("no field called \"" + rest + "\"");
        }

        private static void Back()
        {
            var dialog = _dialogs.LastOrDefault();
            if (dialog != null)
            {
                _dialogs.Remove(dialog);
                dialog.Dismiss();
                return;
            }
            if (BackPressed != null)
            {
                BackPressed();
            }
            else if (!SendBackButtonPressed())
            {
                // With no BackPressed handler, a back that no page takes ends Run, as leaving the
                // app would.
                HeadlessPlatform.QuitRequested = true;
            }
        }

        /// <summary>What the platform does with the back key: the top modal page, else the main page, may take it; a modal page that does not is popped. False when nothing took it.</summary>
        public static bool SendBackButtonPressed()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return false;
            }
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    main.Navigation.PopModalAsync();
                }
                return true;
            }
            return main.SendBackButtonPressed();
        }

        private static bool Same(string a, string b)
        {
            return a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The first whose text is the given text, else the first whose text holds it (case aside).</summary>
        private static T Match<T>(IEnumerable<T> items, Func<T, string> textOf, string text) where T : class
        {
            var list = items.Where(i => !string.IsNullOrEmpty(textOf(i))).ToList();
            // For "sign" among "Sign in" and "SIGN", the exact "SIGN" wins although it comes
            // later; with only "Sign in" present, the containing match is taken. Items without
            // text are never matched.
            return list.FirstOrDefault(i => Same(textOf(i), text))
                ?? list.FirstOrDefault(i => textOf(i).IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static void Print(TextWriter output)
        {
            output.WriteLine(new string('-', 60));
            var items = Screen();
            if (items.Count == 0)
            {
                output.WriteLine("(no page)");
            }
            foreach (var item in items)
            {
                output.WriteLine(item.Line);
            }
            var dialog = _dialogs.LastOrDefault();
            if (dialog != null)
            {
                output.WriteLine("+--- " + dialog.Title + " ---");
                if (!string.IsNullOrEmpty(dialog.Message))
                {
                    output.WriteLine("| " + dialog.Message);
                }
                output.WriteLine("| " + string.Join("  ", dialog.Choices.Select(c => "[ " + c + " ]")));
                output.WriteLine("+---");
            }
            output.WriteLine(new string('-', 60));
            output.Flush();
        }

        /// <summary>The visible page: the top modal page, else the main page, walked down to what shows.</summary>
        private static List<Item> Screen()
        {
            var items = new List<Item>();
            var main = Application.Current?.MainPage;
            if (main != null)
            {
                AddPage(main.Navigation.ModalStack.LastOrDefault() ?? main, items);
            }
            return items;
        }

        private static void AddPage(Page page, List<Item> items)
        {
            switch (page)
            {
                case null:
                    return;
                case FlyoutPage flyout:
                    items.Add(new Item("~~ menu" + (flyout.IsPresented ? " (open)" : string.Empty) + " ~~"));
                    AddPage(flyout.Flyout, items);
                    items.Add(new Item("~~ detail ~~"));
                    AddPage(flyout.Detail, items);
                    return;
                case NavigationPage navigation:
                    AddPage(navigation.CurrentPage, items);
                    return;
                case TabbedPage tabbed:
                    AddTitle(tabbed, items);
                    AddTabs(tabbed.Children, tabbed.CurrentPage, p => tabbed.CurrentPage = p, items);
                    AddPage(tabbed.CurrentPage, items);
                    return;
                case CarouselPage carousel:
                    AddTitle(carousel, items);
                    AddTabs(carousel.Children, carousel.CurrentPage, p => carousel.CurrentPage = (ContentPage)p, items);
                    AddPage(carousel.CurrentPage, items);
                    return;
            }

            AddTitle(page, items);
            foreach (var toolbarItem in page.ToolbarItems)
            {
                var menuItem = (IMenuItemController)toolbarItem;
                items.Add(new Item("  < " + toolbarItem.Text + " >", toolbarItem.Text, toolbarItem, menuItem.IsEnabled, menuItem.Activate));
            }
            if (page is ContentPage content)
            {
                AddView(content.Content, null, items);
            }
        }

        private static void AddTitle(Page page, List<Item> items)
        {
            items.Add(new Item("== " + page.Title + " ==" + (page.IsBusy ? " (busy)" : string.Empty)));
        }

        private static void AddTabs(IEnumerable<Page> pages, Page current, Action<Page> select, List<Item> items)
        {
            foreach (var page in pages)
            {
                var selected = page == current;
                items.Add(new Item((selected ? "  |*" : "  | ") + page.Title + (selected ? "*|" : " |"), page.Title, null, true, () => select(page)));
            }
        }

        /// <summary>Adds what a view shows; tap is the nearest tap gesture of the view or a parent.</summary>
        private static void AddView(Element element, Action tap, List<Item> items)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is View view)
            {
                var gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(g => g.NumberOfTapsRequired == 1);
                if (gesture != null)
                {
                    tap = () => gesture.SendTapped(view);
                }
            }
            var id = element?.AutomationId;
            switch (element)
            {
                case null:
                    return;
                case Label label:
                    var text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        items.Add(new Item("  " + text + (tap != null ? "  (tap)" : string.Empty), text, label, label.IsEnabled, tap));
                    }
                    return;
                case Button button:
                    items.Add(new Item("  [ " + button.Text + " ]", button.Text, button, button.IsEnabled, () => Press(button)));
                    return;
                case ImageButton imageButton:
                    items.Add(new Item("  [ " + (id ?? "image") + " ]", null, imageButton, imageButton.IsEnabled, () => Press(imageButton)));
                    return;
                case InputView input:
                    var shown = input is Entry entry && entry.IsPassword && !string.IsNullOrEmpty(input.Text) ? new string('*', input.Text.Length) : input.Text;
                    items.Add(new Item("  " + (input.Placeholder ?? id ?? "field") + ": [" + shown + "]", null, input, input.IsEnabled) { Field = input });
                    return;
                case ListView list:
                    AddListItems(list, items);
                    return;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                    {
                        foreach (var line in HtmlLines(html.Html))
                        {
                            items.Add(new Item("  " + line, line, web));
                        }
                    }
                    else if (web.Source is UrlWebViewSource url)
                    {
                        var loaded = Load(web, url.Url);
                        foreach (var line in loaded ?? new List<string> { "<" + url.Url + ">" })
                        {
                            items.Add(new Item("  " + line, loaded == null ? url.Url : line, web));
                        }
                    }
                    return;
            }
            if (tap != null && element is View && !element.LogicalChildren.Any())
            {
                items.Add(new Item("  ( " + (id ?? "tap") + " )", null, element, ((View)element).IsEnabled, tap));
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                AddView(child, tap, items);
            }
        }

        /// <summary>The lines of the page a web view loads from its address (a GET, once per address); null when the load failed.</summary>
        private static List<string> Load(WebView web, string url)
        {
            // A failed load is cached as null too, so it is not retried until the view's address
            // changes; the GET blocks the main thread for up to 10 seconds.
            if (!_loaded.TryGetValue(web, out var page) || page.Item1 != url)
            {
                List<string> lines;
                try
                {
                    using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                    lines = HtmlLines(HeadlessPlatformServices.Http.GetStringAsync(url, timeout.Token).GetAwaiter().GetResult()).ToList();
                }
                catch (Exception)
                {
                    lines = null;
                }
                page = Tuple.Create(url, lines);
                _loaded.AddOrUpdate(web, page);
            }
            return page.Item2;
        }

        /// <summary>The text a web view shows of its HTML: a line for each block, without the head and tags.</summary>
        private static IEnumerable<string> HtmlLines(string html)
        {
            // For "<p>a&amp;  b</p><p>c</p>" this gives the lines "a& b" and "c": head, script and
            // style go with their contents, block ends become line breaks, remaining tags are
            // dropped, entities are decoded and runs of whitespace collapse.
            var body = Regex.Replace(html ?? string.Empty, "<(head|script|style)[^>]*>.*?</\\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            body = Regex.Replace(body, "<(br|/p|/h[1-6]|/li|/div|/tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            body = System.Net.WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]*>", string.Empty));
            return body.Split('\n').Select(l => Regex.Replace(l, "\\s+", " ").Trim()).Where(l => l.Length > 0);
        }

        private static void Press(IButtonController button)
        {
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
        }

        private static void AddListItems(ListView list, List<Item> items)
        {
            var templated = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var group = 0; group < templated.Count; group++)
                {
                    var groupItems = ((ITemplatedItemsList<Cell>)templated).GetGroup(group);
                    if (!string.IsNullOrEmpty(groupItems.Name))
                    {
                        items.Add(new Item("  # " + groupItems.Name));
                    }
                    for (var index = 0; index < groupItems.Count; index++)
                    {
                        var groupIndex = group;
                        var inGroupIndex = index;
                        var cell = groupItems[index];
                        AddCell(cell, list, () => list.NotifyRowTapped(groupIndex, inGroupIndex, cell), items);
                    }
                }
                return;
            }
            for (var index = 0; index < templated.Count; index++)
            {
                var rowIndex = index;
                var cell = templated[index];
                AddCell(cell, list, () => list.NotifyRowTapped(rowIndex, cell), items);
            }
        }

        private static void AddCell(Cell cell, ListView list, Action tap, List<Item> items)
        {
            string text;
            switch (cell)
            {
                case TextCell textCell:
                    text = string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " / " + textCell.Detail;
                    break;
                case SwitchCell switchCell:
                    text = switchCell.Text + (switchCell.On ? " (on)" : " (off)");
                    break;
                case EntryCell entryCell:
                    text = entryCell.Label + ": " + entryCell.Text;
                    break;
                case ViewCell viewCell:
                    var inner = new List<Item>();
                    AddView(viewCell.View, null, inner);
                    text = string.Join(" | ", inner.Select(i => i.Text ?? i.Line.Trim()));
                    break;
                default:
                    text = cell.BindingContext?.ToString();
                    break;
            }
            items.Add(new Item("  - " + text, text, null, cell.IsEnabled && list.IsEnabled, tap));
        }

        /// <summary>Whether the element is the one named so (AutomationId or x:Name).</summary>
        private static bool Named(Element element, string name)
        {
            if (element == null)
            {
                return false;
            }
            if (Same(element.AutomationId, name))
            {
                return true;
            }
            for (var parent = element; parent != null; parent = parent.Parent)
            {
                var scope = NameScope.GetNameScope(parent);
                if (scope != null)
                {
                    // Only the nearest name scope up the parent chain is searched, so a name
                    // defined only in an outer scope is not found.
                    return scope.FindByName(name.Trim()) == element;
                }
            }
            return false;
        }

        private sealed class Item
        {
            public Item(string line, string text = null, Element element = null, bool enabled = true, Action tap = null)
            {
                Line = line;
                Text = text;
                Element = element;
                Enabled = enabled;
                Tap = tap;
            }

            public string Line { get; }

            public string Text { get; }

            public Element Element { get; }

            public bool Enabled { get; }

            public Action Tap { get; }

            public InputView Field { get; set; }
        }

        private sealed class Dialog
        {
            private readonly AlertArguments _alert;
            private readonly ActionSheetArguments _sheet;

            public Dialog(AlertArguments alert)
            {
                _alert = alert;
                Title = alert.Title;
                Message = alert.Message;
                Choices = new[] { alert.Accept, alert.Cancel }.Where(c => c != null).ToList();
            }

            public Dialog(ActionSheetArguments sheet)
            {
                _sheet = sheet;
                Title = sheet.Title;
                // Choices run destruction, then the other buttons, then cancel, with missing ones
                // left out.
                Choices = new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Cancel })
                    .Where(c => c != null).ToList();
            }

            public string Title { get; }

            public string Message { get; }

            public List<string> Choices { get; }

            public void Answer(string choice)
            {
                if (_alert != null)
                {
                    _alert.SetResult(choice == _alert.Accept);
                }
                else
                {
                    _sheet.SetResult(choice);
                }
            }

            /// <summary>Back dismisses the dialog: an alert answers no, an action sheet nothing.</summary>
            public void Dismiss()
            {
                if (_alert != null)
                {
                    _alert.SetResult(false);
                }
                else
                {
                    _sheet.SetResult(null);
                }
            }
        }
    }
}
