// Stands in for the Android display and touchscreen: prints the top page as text, and a notification when it is posted, and takes touches as commands from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xamarin.Forms.Internals;
using Activity = Android.App.Activity;
using Looper = Android.OS.Looper;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// After each command the main thread runs until it is quiet, then the screen prints the top page: popup, else
    /// modal page, else the flyout when presented, else the detail page. Every element gets a number the commands use:
    /// tap N, type N TEXT, pick N ITEM, row N I, hold N I, swipe N I, scan CODE, answer TEXT, back, menu, show, quit.
    /// </summary>
    sealed class Screen
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        static readonly List<string> notices = new List<string>();
        static int activeRequests;
        static readonly MeterListener requests = CountRequests();

        readonly FormsAppCompatActivity activity;
        readonly Application app;
        readonly List<object> dialogs = new List<object>();
        readonly List<object> targets = new List<object>();
        readonly ConditionalWeakTable<Element, Dictionary<object, Element>> rowViews = new ConditionalWeakTable<Element, Dictionary<object, Element>>();
        readonly HashSet<(Element list, int row)> swiped = new HashSet<(Element, int)>();
        List<Page> shown = new List<Page>();
        StringBuilder text;
        string loading;
        Page peek;
        volatile bool closed;

        sealed class Row
        {
            public string Header;
            public object Item;
            public int Group = -1, Index;
        }

        sealed class ListTarget
        {
            public Element Control;
            public List<Row> Rows;
        }

        sealed class Tab
        {
            public MultiPage<Page> Owner;
            public Page Page;
        }

        sealed class Refused : Exception
        {
            public Refused(string message) : base(message) { }
        }

        public Screen(FormsAppCompatActivity activity, Application app)
        {
            this.activity = activity;
            this.app = app;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<object, string>(this, "Screen.Toast", (sender, message) => Notice(message));
            MessagingCenter.Subscribe<object, string>(this, "Screen.Loading", (sender, title) => loading = title);
            Activity.Unresolved += intent => Notice($"intent {intent}");
            global::Android.App.NotificationManager.Posted += (title, body) => Console.WriteLine($"   notification {Quote(title)} {Quote(body)}");
            new Thread(Run) { IsBackground = true, Name = "Screen" }.Start();
        }

        public static void Notice(string message)
        {
            lock (notices) notices.Add(message);
        }

        public void Close()
        {
            closed = true;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            MessagingCenter.Unsubscribe<object, string>(this, "Screen.Toast");
            MessagingCenter.Unsubscribe<object, string>(this, "Screen.Loading");
        }

        static MeterListener CountRequests()
        {
            var listener = new MeterListener
            {
                InstrumentPublished = (instrument, l) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                        l.EnableMeasurementEvents(instrument);
                }
            };
            listener.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref activeRequests, (int)value));
            listener.Start();
            return listener;
        }

        void Run()
        {
            Show();
            while (!closed)
            {
                var line = Console.In.ReadLine()?.Trim() ?? "quit";
                if (line.Length == 0) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    OnMain(() => { foreach (var a in Activity.Stack.ToList()) a.Finish(); });
                    return;
                }
                OnMain(() => Execute(line));
                Show();
            }
        }

        void Show()
        {
            Settle();
            OnMain(Print);
        }

        /// <summary>Runs on the main thread and waits for it; a main thread blocked for a minute ends the app, as Android does.</summary>
        void OnMain(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Looper.MainLooper.Post(() =>
                {
                    try { action(); }
                    catch (Refused refused) { Console.WriteLine("? " + refused.Message); }
                    finally { done.Set(); }
                });
                for (int waited = 0; !done.Wait(100) && !closed; waited += 100)
                {
                    if (waited < 60000) continue;
                    Console.WriteLine("The app is not responding: its main thread is blocked.");
                    // Android reports such a hang of input handling after about five seconds and
                    // asks the user whether to wait or close the app; here the process ends with
                    // exit code 2 after about sixty seconds of waiting, with no choice offered.
                    Environment.Exit(2);
                }
            }
        }

        /// <summary>Waits until the main thread has had nothing to do for a while and no request or queued work is pending,
        /// then lets the pages that came on the screen appear (which may start more work).</summary>
        void Settle()
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!closed && DateTime.UtcNow < until)
            {
                if (Looper.MainLooper.QuietFor < Quiet || Volatile.Read(ref activeRequests) > 0 || ThreadPool.PendingWorkItemCount > 0)
                {
                    Thread.Sleep(20);
                    continue;
                }
                bool changed = false;
                // Appearing and Disappearing are sent only here, after the main thread has been
                // quiet for 300 ms with no HTTP request or thread pool work pending, so they can
                // come later than on Android, where they follow the page being displayed whatever
                // the network is doing.
                OnMain(() => changed = UpdateAppearing());
                if (!changed) return;
            }
        }

        bool UpdateAppearing()
        {
            var now = new List<Page>();
            var modal = app.MainPage?.Navigation.ModalStack.LastOrDefault();
            AddShown(modal ?? app.MainPage, now);
            foreach (var popup in Popups()) AddShown(popup, now);
            var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !shown.Contains(p)).ToList();
            shown = now;
            foreach (var page in gone) page.SendDisappearing();
            foreach (var page in come)
            {
                if (page is INavigationPageController navigation) navigation.PopRequested += (s, e) => { shown.Remove(e.Page); e.Page.SendDisappearing(); };
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            return gone.Count + come.Count > 0;
        }

        static void AddShown(Page page, List<Page> pages)
        {
            if (page == null) return;
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                AddShown(flyout.Flyout, pages);
                AddShown(flyout.Detail, pages);
            }
            else if (page is IPageContainer<Page> container) AddShown(container.CurrentPage, pages);
        }

        static IEnumerable<Page> Popups()
        {
            var navigation = Type.GetType("Rg.Plugins.Popup.Services.PopupNavigation, Rg.Plugins.Popup")?.GetProperty("Instance");
            var instance = navigation?.GetValue(null);
            var stack = navigation?.PropertyType.GetProperty("PopupStack") ?? instance?.GetType().GetProperty("PopupStack");
            return (stack?.GetValue(instance) as IEnumerable)?.OfType<Page>() ?? Enumerable.Empty<Page>();
        }

        /// <summary>The page on top and the pages that hold it, outermost first.</summary>
        List<Page> TopPages()
        {
            var chain = new List<Page>();
            var popup = Popups().LastOrDefault();
            var page = peek ?? popup ?? app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page != null)
            {
                chain.Add(page);
                if (page is FlyoutPage flyout) page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                else page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        void Print()
        {
            targets.Clear();
            text = new StringBuilder();
            var chain = TopPages();
            peek = null;
            var top = chain.LastOrDefault();
            if (top == null)
            {
                Console.WriteLine("== (no page) ==");
                return;
            }
            var place = Popups().Contains(chain[0]) ? " (popup)" : app.MainPage?.Navigation.ModalStack.Contains(chain[0]) == true ? " (modal)"
                : chain.OfType<FlyoutPage>().Any(f => f.IsPresented) ? " (menu)" : "";
            text.AppendLine($"== {top.GetType().Name}: {top.Title}{place} ==");
            if (chain.Any(p => p.IsBusy) || loading != null) text.AppendLine($"   loading {Quote(loading ?? "")}");
            foreach (var page in chain)
            {
                foreach (var item in page.ToolbarItems)
                    Add(item, $"toolbar {Quote(item.Text ?? Source(item.IconImageSource))}{(item.IsEnabled ? "" : " (disabled)")}");
                if (page is MultiPage<Page> tabs)
                    foreach (var tab in tabs.Children)
                        Add(new Tab { Owner = tabs, Page = tab }, $"tab {Quote(tab.Title)}{(tab == tabs.CurrentPage ? " (current)" : "")}");
            }
            Walk(top, "");
            foreach (var dialog in dialogs) text.AppendLine("   " + DescribeDialog(dialog));
            lock (notices)
            {
                foreach (var notice in notices) text.AppendLine($"   toast {Quote(notice)}");
                notices.Clear();
            }
            Console.Write(text.ToString());
            Console.Out.Flush();
        }

        int Add(object target, string line, string indent = "")
        {
            targets.Add(target);
            text.AppendLine($"{indent}[{targets.Count}] {line}");
            return targets.Count;
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\n", " ") + "\"";

        static string Name(Element e) => string.IsNullOrEmpty(e.StyleId) ? "" : " #" + e.StyleId;

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case FontImageSource font: return "glyph " + font.Glyph;
                case null: return null;
                default: return source.GetType().Name;
            }
        }

        static string DescribeDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments a:
                    return $"alert {Quote(a.Title)} {Quote(a.Message)} answers: {string.Join(" | ", new[] { a.Accept, a.Cancel }.Where(b => b != null))}";
                case ActionSheetArguments s:
                    return $"action sheet {Quote(s.Title)} answers: {string.Join(" | ", ActionSheetAnswers(s))}";
                case PromptArguments p:
                    return $"prompt {Quote(p.Title)} {Quote(p.Message)} placeholder {Quote(p.Placeholder)} text {Quote(p.InitialValue)} answers: TEXT | {p.Cancel}";
            }
            return null;
        }

        static IEnumerable<string> ActionSheetAnswers(ActionSheetArguments s) =>
            new[] { s.Destruction }.Concat(s.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { s.Cancel }).Where(b => b != null);

        void Walk(Element element, string indent, bool inRow = false)
        {
            if (element is VisualElement visual && !visual.IsVisible || element is MenuItem) return;
            if (ListRows(element) != null)
            {
                if (!inRow) PrintList(element, indent);
                return;
            }
            var line = Describe(element);
            if (line != null && (!inRow || Interactive(element)))
                Add(element, line + (element is VisualElement v && !v.IsEnabled ? " (disabled)" : "") + (element is Button || TapOf(element) == null ? "" : " (tap)"), indent);
            if (line != null) return;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, indent, inRow);
        }

        static bool Interactive(Element e) =>
            e is Button || e is ImageButton || e is InputView || e is Picker || e is Switch || e is CheckBox || e is RadioButton || e is Stepper
            || e is DatePicker || e is TimePicker || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string Describe(Element e)
        {
            switch (e)
            {
                case Label l:
                    var s = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(span => span.Text)) : l.Text;
                    return string.IsNullOrEmpty(s) ? null : $"label{Name(l)} {Quote(s)}";
                case Button b:
                    return $"button{Name(b)} {Quote(string.IsNullOrEmpty(b.Text) ? Source(b.ImageSource) : b.Text)}";
                case ImageButton ib:
                    return $"button{Name(ib)} image {Source(ib.Source)}";
                case SearchBar sb:
                    return $"search{Name(sb)} placeholder {Quote(sb.Placeholder)} text {Quote(sb.Text)}";
                case Entry en:
                    return $"entry{Name(en)} placeholder {Quote(en.Placeholder)} text {Quote(en.IsPassword ? new string('•', en.Text?.Length ?? 0) : en.Text)}";
                case Editor ed:
                    return $"editor{Name(ed)} placeholder {Quote(ed.Placeholder)} text {Quote(ed.Text)}";
                case Picker p:
                    var items = p.Items.Take(30).Select(Quote).Concat(p.Items.Count > 30 ? new[] { $"... {p.Items.Count - 30} more" } : new string[0]);
                    var selected = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "";
                    return $"picker{Name(p)} {Quote(p.Title)} = {Quote(selected)} items: {string.Join(" | ", items)}";
                case DatePicker dp:
                    return $"date{Name(dp)} {dp.Date.ToString(dp.Format)}";
                case TimePicker tp:
                    return $"time{Name(tp)} {DateTime.Today.Add(tp.Time).ToString(tp.Format)}";
                case Switch sw:
                    return $"switch{Name(sw)} {(sw.IsToggled ? "on" : "off")}";
                case CheckBox cb:
                    return $"checkbox{Name(cb)} [{(cb.IsChecked ? "x" : " ")}]";
                case RadioButton rb:
                    return $"radio{Name(rb)} ({(rb.IsChecked ? "x" : " ")}) {Quote(rb.Content as string ?? string.Join(" ", Texts(rb.Content as Element)))}";
                case Stepper st:
                    return $"stepper{Name(st)} {st.Value}";
                case Slider sl:
                    return $"slider{Name(sl)} {sl.Value}";
                case ActivityIndicator ai:
                    return ai.IsRunning ? "busy" : null;
                case ProgressBar pb:
                    return $"progress {pb.Progress:P0}";
                case Image i:
                    return i.Source == null ? null : $"image{Name(i)} {Source(i.Source)}";
                case View v when !(v is Layout) && v.GetType().GetProperty("Source")?.GetValue(v) is ImageSource source:
                    return $"image{Name(v)} {Source(source)}";
            }
            return null;
        }

        /// <summary>The texts a row or a cell shows, in tree order.</summary>
        static List<string> Texts(Element root)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e == null || e is VisualElement v && !v.IsVisible) return;
                switch (e)
                {
                    case TextCell tc: texts.Add(tc.Text); texts.Add(tc.Detail); return;
                    case SwitchCell sc: texts.Add($"{sc.Text} {(sc.On ? "on" : "off")}"); return;
                    case EntryCell ec: texts.Add($"{ec.Label} {ec.Text}"); return;
                    case ViewCell vc: Collect(vc.View); return;
                    case Label l: texts.Add(l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text); return;
                    case Button b: texts.Add(b.Text); return;
                    case Entry en: texts.Add(en.Text); return;
                    case Picker p: texts.Add(p.SelectedItem?.ToString()); return;
                }
                foreach (var child in ((IElementController)e).LogicalChildren) Collect(child);
            }
            Collect(root);
            return texts.Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
        }

        /// <summary>The rows of a list control: Xamarin.Forms' ListView and ItemsView, or a control with ScreenTapRow
        /// (its Rows, else ItemsSource); null for other elements.</summary>
        static List<Row> ListRows(Element list)
        {
            IEnumerable source;
            bool grouped = false;
            switch (list)
            {
                case var _ when list.GetType().GetMethod("ScreenTapRow") != null:
                    source = (list.GetType().GetProperty("Rows") ?? list.GetType().GetProperty("ItemsSource")).GetValue(list) as IEnumerable;
                    break;
                case ListView lv:
                    source = lv.ItemsSource;
                    grouped = lv.IsGroupingEnabled;
                    break;
                case GroupableItemsView gv:
                    source = gv.ItemsSource;
                    grouped = gv.IsGrouped;
                    break;
                case ItemsView iv:
                    source = iv.ItemsSource;
                    break;
                default:
                    return null;
            }
            var rows = new List<Row>();
            int g = 0;
            foreach (var item in source ?? new object[0])
            {
                if (!grouped)
                {
                    rows.Add(new Row { Item = item, Index = rows.Count });
                    continue;
                }
                int i = 0;
                foreach (var child in (IEnumerable)item)
                    rows.Add(new Row { Item = child, Group = g, Index = i++, Header = i == 1 ? GroupHeader(list, g, item) : null });
                g++;
            }
            return rows;
        }

        static string GroupHeader(Element list, int group, object item)
        {
            if (list is ListView lv)
                return string.Join(" | ", Texts(((ITemplatedItemsView<Cell>)lv).TemplatedItems.GetGroup(group).HeaderContent));
            return item.ToString();
        }

        /// <summary>The cell of a ListView row; for other lists the item template's content bound to the item, kept per item.</summary>
        Element RowView(Element list, Row row)
        {
            if (list is ListView lv)
            {
                var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                return row.Group < 0 ? items[row.Index] : items.GetGroup(row.Group)[row.Index];
            }
            var views = rowViews.GetOrCreateValue(list);
            Element view = null;
            if (row.Item == null || views.TryGetValue(row.Item, out view)) return view;
            var template = list.GetType().GetProperty("ItemTemplate")?.GetValue(list) as DataTemplate;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(row.Item, list);
            view = template?.CreateContent() as Element;
            if (view == null) return null;
            view.BindingContext = row.Item;
            view.Parent = list;
            return views[row.Item] = view;
        }

        void PrintList(Element list, string indent)
        {
            var rows = ListRows(list);
            int n = Add(new ListTarget { Control = list, Rows = rows }, $"list{Name(list)} {rows.Count} rows", indent);
            foreach (var row in rows.Take(40))
            {
                if (row.Header != null) text.AppendLine($"{indent}     -- {row.Header} --");
                int number = rows.IndexOf(row);
                try
                {
                    var view = RowView(list, row);
                    var texts = view == null ? new List<string> { row.Item?.ToString() } : Texts(view);
                    text.AppendLine($"{indent}     {n}.{number}  {string.Join(" | ", texts)}{(IsSelected(list, row.Item) ? " (selected)" : "")}");
                    var content = view is ViewCell cell ? cell.View : view;
                    if (content != null) Walk(content, indent + "       ", inRow: true);
                    if (swiped.Contains((list, number))) PrintSwipeItems(view, indent + "       ");
                }
                catch (Exception e) when (!(e is Refused))
                {
                    text.AppendLine($"{indent}     {n}.{number}  (row fails: {e.GetBaseException().Message})");
                }
            }
            if (rows.Count > 40) text.AppendLine($"{indent}     ... {rows.Count - 40} more rows");
            if (!(list is ListView) && !(list is ItemsView))
                foreach (var child in ((IElementController)list).LogicalChildren.ToList()) Walk(child, indent);
        }

        void PrintSwipeItems(Element row, string indent)
        {
            IEnumerable<MenuItem> items = (row as Cell)?.ContextActions;
            if (items == null && row != null)
                items = new[] { row }.Concat(((IElementController)row).Descendants()).OfType<SwipeView>()
                    .SelectMany(s => s.RightItems.Concat(s.LeftItems)).OfType<MenuItem>();
            foreach (var item in items ?? Enumerable.Empty<MenuItem>())
                Add(item, $"swipe item {Quote(item.Text)}", indent);
        }

        static bool IsSelected(Element list, object item)
        {
            switch (list)
            {
                case ListView lv: return item != null && Equals(lv.SelectedItem, item);
                case SelectableItemsView sv: return item != null && (Equals(sv.SelectedItem, item) || sv.SelectedItems?.Contains(item) == true);
            }
            return false;
        }

        static TapGestureRecognizer TapOf(Element e, Element stop = null)
        {
            for (; e != null && e != stop && !(e is Page); e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    return tap;
            return null;
        }

        static View TapOwner(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return v;
            return null;
        }

        T Target<T>(string number) where T : class
        {
            if (!int.TryParse(number, out var n) || n < 1 || n > targets.Count) throw new Refused($"no element {number}");
            return targets[n - 1] as T ?? throw new Refused($"{number} is no {typeof(T).Name.ToLowerInvariant().Replace("target", "")}");
        }

        void Execute(string line)
        {
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => parts.Length > i ? parts[i] : throw new Refused($"{parts[0]} needs {(i == 1 ? "a number" : "a text")}");
            string Rest(int i) => string.Join(" ", parts.Skip(i));
            if (parts[0] != "answer" && parts[0] != "back" && parts[0] != "show" && dialogs.Count > 0)
                throw new Refused("a dialog is open: answer it");
            switch (parts[0])
            {
                case "show": return;
                case "tap": Tap(Target<object>(Arg(1))); return;
                case "type": TypeText(Target<VisualElement>(Arg(1)), Rest(2)); return;
                case "pick": Pick(Target<Picker>(Arg(1)), Arg(2)); return;
                case "row": TapRow(Target<ListTarget>(Arg(1)), Arg(2)); return;
                case "hold": HoldRow(Target<ListTarget>(Arg(1)), Arg(2)); return;
                case "swipe": Swipe(Target<ListTarget>(Arg(1)), Arg(2)); return;
                case "scan": MessagingCenter.Send<object, string>(this, "Screen.Scan", Rest(1)); return;
                case "answer": Answer(line.Length > 7 ? line.Substring(7) : ""); return;
                case "back": Back(); return;
                case "menu": Menu(); return;
            }
            throw new Refused("commands: tap N, type N TEXT, pick N ITEM, row N I, swipe N I, scan CODE, answer TEXT, back, menu, show, quit");
        }

        static void SetFocus(VisualElement element, bool focused)
        {
            var key = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ((IElementController)element).SetValueFromRenderer(key, focused);
        }

        void Tap(object target)
        {
            switch (target)
            {
                case MenuItem item when !item.IsEnabled:
                    throw new Refused("disabled");
                case SwipeItem swipeItem:
                    swipeItem.OnInvoked();
                    swiped.Clear();
                    return;
                case MenuItem item:
                    ((IMenuItemController)item).Activate();
                    swiped.Clear();
                    return;
                case Tab tab:
                    tab.Owner.CurrentPage = tab.Page;
                    return;
                // A disabled control refuses the command with a message; on Android a tap on a
                // disabled control simply does nothing.
                case VisualElement element when !element.IsEnabled:
                    throw new Refused("disabled");
                case IButtonController button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return;
                case Switch sw:
                    ((IElementController)sw).SetValueFromRenderer(Switch.IsToggledProperty, !sw.IsToggled);
                    return;
                case CheckBox cb:
                    ((IElementController)cb).SetValueFromRenderer(CheckBox.IsCheckedProperty, !cb.IsChecked);
                    return;
                case RadioButton rb:
                    ((IElementController)rb).SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
                    return;
                case Element e when TapOwner(e) is View owner:
                    TapOf(owner).SendTapped(owner);
                    return;
                case InputView _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    SetFocus((VisualElement)target, true);
                    return;
            }
            throw new Refused("nothing happens on a tap there");
        }

        /// <summary>Typing as on the soft keyboard: focus, the text, Done (focus leaves, Completed or Search).</summary>
        void TypeText(VisualElement element, string value)
        {
            if (!element.IsEnabled) throw new Refused("disabled");
            var controller = (IElementController)element;
            switch (element)
            {
                case InputView input when input.IsReadOnly:
                    throw new Refused("read only");
                case InputView input:
                    SetFocus(element, true);
                    if (input.MaxLength >= 0 && value.Length > input.MaxLength) value = value.Substring(0, input.MaxLength);
                    // The whole text is set in one step, so TextChanged fires once with the full
                    // value; an Android keyboard changes the text as each key or suggestion is
                    // committed, raising it many times.
                    controller.SetValueFromRenderer(InputView.TextProperty, value);
                    SetFocus(element, false);
                    if (input is Entry entry) ((IEntryController)entry).SendCompleted();
                    else if (input is Editor editor) ((IEditorController)editor).SendCompleted();
                    else if (input is SearchBar search) ((ISearchBarController)search).OnSearchButtonPressed();
                    return;
                case DatePicker date:
                    // Dates, times and numbers are typed and parsed with the current culture; on
                    // Android the date and time come from a picker dialog, and a stepper or slider
                    // changes only through its buttons or thumb.
                    controller.SetValueFromRenderer(DatePicker.DateProperty, Parse(() => DateTime.Parse(value).Date));
                    return;
                case TimePicker time:
                    controller.SetValueFromRenderer(TimePicker.TimeProperty, Parse(() => TimeSpan.Parse(value)));
                    return;
                case Stepper stepper:
                    controller.SetValueFromRenderer(Stepper.ValueProperty, Parse(() => double.Parse(value)));
                    return;
                case Slider slider:
                    controller.SetValueFromRenderer(Slider.ValueProperty, Parse(() => double.Parse(value)));
                    return;
            }
            throw new Refused("no text goes there");
        }

        static T Parse<T>(Func<T> parse)
        {
            try { return parse(); }
            catch (FormatException e) { throw new Refused(e.Message); }
        }

        void Pick(Picker picker, string item)
        {
            if (!picker.IsEnabled) throw new Refused("disabled");
            int index = picker.Items.IndexOf(item);
            if (index < 0) index = picker.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.CurrentCultureIgnoreCase));
            if (index < 0) throw new Refused($"no item {Quote(item)}");
            SetFocus(picker, true);
            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
            SetFocus(picker, false);
        }

        Row RowOf(ListTarget list, string number)
        {
            if (!int.TryParse(number, out var i) || i < 0 || i >= list.Rows.Count) throw new Refused($"no row {number}");
            if (list.Control is VisualElement v && !v.IsEnabled) throw new Refused("disabled");
            return list.Rows[i];
        }

        void TapRow(ListTarget list, string number)
        {
            var row = RowOf(list, number);
            swiped.Clear();
            var control = list.Control;
            if (control.GetType().GetMethod("ScreenTapRow") is MethodInfo tapRow)
            {
                tapRow.Invoke(control, new object[] { int.Parse(number) });
                return;
            }
            var view = RowView(control, row);
            switch (control)
            {
                case ListView lv when row.Group < 0:
                    lv.NotifyRowTapped(row.Index, (Cell)view);
                    return;
                case ListView lv:
                    lv.NotifyRowTapped(row.Group, row.Index, (Cell)view);
                    return;
            }
            if (view is View rowView && rowView.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                tap.SendTapped(rowView);
                return;
            }
            switch (control)
            {
                case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Single:
                    sv.SelectedItem = row.Item;
                    return;
                case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Multiple:
                    if (!sv.SelectedItems.Remove(row.Item)) sv.SelectedItems.Add(row.Item);
                    return;
            }
            throw new Refused("nothing happens on a tap there");
        }

        void HoldRow(ListTarget list, string number)
        {
            RowOf(list, number);
            swiped.Clear();
            // On Android a long press on a Xamarin.Forms ListView row shows its context actions;
            // here only a control with ScreenHoldRow takes a long press, and context actions
            // appear after a swipe instead.
            var hold = list.Control.GetType().GetMethod("ScreenHoldRow") ?? throw new Refused("nothing happens on a long press there");
            hold.Invoke(list.Control, new object[] { int.Parse(number) });
        }

        void Swipe(ListTarget list, string number)
        {
            RowOf(list, number);
            var control = list.Control;
            swiped.Clear();
            if (control.GetType().GetMethod("ScreenSwipe") is MethodInfo swipe)
            {
                swipe.Invoke(control, new object[] { int.Parse(number) });
                return;
            }
            // Only marks the row so that the next print lists its swipe items; no SwipeView is
            // opened, so none of the SwipeStarted, SwipeChanging or SwipeEnded events that a real
            // swipe raises are sent.
            swiped.Add((control, int.Parse(number)));
        }

        void Answer(string answer)
        {
            var dialog = dialogs.LastOrDefault() ?? throw new Refused("no dialog is open");
            bool Is(string option) => option != null && string.Equals(option, answer, StringComparison.CurrentCultureIgnoreCase);
            switch (dialog)
            {
                case AlertArguments alert when Is(alert.Accept) || Is(alert.Cancel):
                    dialogs.Remove(dialog);
                    alert.SetResult(Is(alert.Accept));
                    return;
                case ActionSheetArguments sheet when ActionSheetAnswers(sheet).FirstOrDefault(Is) is string option:
                    dialogs.Remove(dialog);
                    sheet.SetResult(option);
                    return;
                case PromptArguments prompt:
                    dialogs.Remove(dialog);
                    prompt.SetResult(Is(prompt.Cancel) ? null : prompt.MaxLength >= 0 && answer.Length > prompt.MaxLength ? answer.Substring(0, prompt.MaxLength) : answer);
                    return;
            }
            throw new Refused("answer with one of the answers shown");
        }

        /// <summary>Back closes an open dialog; else the activity handles it.</summary>
        void Back()
        {
            swiped.Clear();
            switch (dialogs.LastOrDefault())
            {
                case AlertArguments alert: dialogs.Remove(alert); alert.SetResult(false); return;
                case ActionSheetArguments sheet: dialogs.Remove(sheet); sheet.SetResult(null); return;
                case PromptArguments prompt: dialogs.Remove(prompt); prompt.SetResult(null); return;
            }
            activity.OnBackPressed();
        }

        void Menu()
        {
            var flyout = TopPages().OfType<FlyoutPage>().LastOrDefault();
            if (flyout == null && app.MainPage is FlyoutPage under) peek = flyout = under;
            if (flyout == null) throw new Refused("this page has no menu");
            ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, true);
        }

        /// <summary>What the activity's Back does with pages: the top modal page handles it or is popped; else the main page handles it.</summary>
        public bool SendBackButtonPressed()
        {
            var navigation = app.MainPage?.Navigation;
            var modal = navigation?.ModalStack.LastOrDefault();
            if (modal == null) return app.MainPage?.SendBackButtonPressed() ?? false;
            if (!modal.SendBackButtonPressed()) navigation.PopModalAsync();
            return true;
        }
    }
}
