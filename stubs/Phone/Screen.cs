// Stand-in for the phone (platform head): what its renderers do for the visible page (platform
// enabled, Appearing and Disappearing as pages come and go, alerts and action sheets), the screen
// printed as text, and the user's commands on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    sealed class Screen
    {
        const int MaxRows = 30;

        /// <summary>Pages shown now, containers before what they hold.</summary>
        List<Page> _shown = new List<Page>();
        readonly List<object> _dialogs = new List<object>();
        readonly List<(Element Element, Action Tap)> _items = new List<(Element, Action)>();
        readonly List<string> _lines = new List<string>();
        int _rowDepth;

        public void Listen()
        {
            // Alerts and action sheets are only queued and printed by Print, whereas Android shows
            // a native dialog.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _dialogs.Add(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => _dialogs.Add(sheet));
        }

        /// <summary>The top modal page, else the main page.</summary>
        static Page Top()
        {
            var app = Application.Current;
            var modals = app?.NavigationProxy.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;
        }

        /// <summary>
        /// Follows the app's page changes (main page, modal pages, Detail, pushes and pops, tabs):
        /// pages no longer shown disappear, new ones are platform-enabled and appear.
        /// </summary>
        public void Reconcile()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var now = new List<Page>();
                AddShown(Top(), now);
                if (now.SequenceEqual(_shown))
                {
                    return;
                }
                var before = _shown;
                _shown = now;
                foreach (var page in before.Where(p => !now.Contains(p)).Reverse())
                {
                    ((IPageController)page).SendDisappearing();
                }
                now.ForEach(p => ((IVisualElementController)p).IsPlatformEnabled = true);
                foreach (var page in now.Where(p => !before.Contains(p)))
                {
                    ((IPageController)page).SendAppearing();
                }
            }
        }

        static void AddShown(Page page, List<Page> shown)
        {
            if (page != null)
            {
                shown.Add(page);
                if (page is FlyoutPage flyout)
                {
                    AddShown(flyout.Flyout, shown);
                }
                AddShown(page is FlyoutPage withDetail ? withDetail.Detail : (page as IPageContainer<Page>)?.CurrentPage, shown);
            }
        }

        public void Run(string line)
        {
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (_dialogs.Count > 0 && parts[0] != "show")
                {
                    Answer(parts);
                }
                else if (parts[0] == "menu" && Application.Current.MainPage is FlyoutPage menuHolder)
                {
                    menuHolder.IsPresented = true;
                }
                else if (parts[0] == "back")
                {
                    Back();
                }
                else if (parts[0] == "tap" || parts[0] == "type" || parts[0] == "toggle" || parts[0] == "pick")
                {
                    if (parts.Length < 2 || !int.TryParse(parts[1], out var n) || n < 1 || n > _items.Count)
                    {
                        Console.WriteLine("? pas d'élément " + (parts.Length < 2 ? "" : parts[1]));
                        return;
                    }
                    Use(parts[0], _items[n - 1], parts.Length > 2 ? parts[2] : "");
                }
                else if (parts[0] == "ok" || parts[0] == "cancel")
                {
                    Console.WriteLine("? aucune alerte à laquelle répondre");
                }
                else if (parts[0] != "show")
                {
                    Console.WriteLine("? commande inconnue : " + parts[0]);
                }
            }
            catch (Exception e)
            {
                MainLoop.Report(e);
            }
        }

        /// <summary>Android's back key: closes the menu, else the page and its navigation handle it.</summary>
        static void Back()
        {
            var app = Application.Current;
            if (app.MainPage is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
            }
            else if (!Top().SendBackButtonPressed() && app.NavigationProxy.ModalStack.Count > 0)
            {
                // When nothing handles back and no modal page is open, nothing happens here.
                // Android would leave the activity instead.
                app.MainPage.Navigation.PopModalAsync();
            }
        }

        /// <summary>An alert takes ok or cancel (back cancels); an action sheet tap N or cancel.</summary>
        void Answer(string[] parts)
        {
            var command = parts[0] == "back" ? "cancel" : parts[0];
            if (_dialogs[0] is AlertArguments alert && (command == "ok" || command == "cancel"))
            {
                _dialogs.RemoveAt(0);
                alert.SetResult(command == "ok" && alert.Accept != null);
            }
            else if (_dialogs[0] is ActionSheetArguments sheet && command == "cancel")
            {
                _dialogs.RemoveAt(0);
                sheet.SetResult(sheet.Cancel);
            }
            else if (_dialogs[0] is ActionSheetArguments choice && command == "tap" && parts.Length > 1
                && int.TryParse(parts[1], out var n) && n >= 1 && n <= SheetButtons(choice).Count)
            {
                _dialogs.RemoveAt(0);
                choice.SetResult(SheetButtons(choice)[n - 1]);
            }
            else
            {
                Console.WriteLine(_dialogs[0] is AlertArguments ? "? une alerte attend : ok ou cancel" : "? un choix attend : tap N ou cancel");
            }
        }

        static List<string> SheetButtons(ActionSheetArguments sheet)
        {
            return (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction }).Where(b => b != null).ToList();
        }

        static void Use(string command, (Element Element, Action Tap) item, string value)
        {
            switch (command, item.Element)
            {
                case ("tap", _) when item.Tap != null:
                    item.Tap();
                    break;
                case ("type", Entry entry):
                    // The whole text is set at once and Completed is raised immediately. A
                    // keyboard changes Text key by key and raises Completed only on the return
                    // key.
                    entry.Text = value;
                    ((IEntryController)entry).SendCompleted();
                    break;
                case ("type", Editor editor):
                    editor.Text = value;
                    ((IEditorController)editor).SendCompleted();
                    break;
                case ("toggle", Switch toggle):
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case ("toggle", CheckBox check):
                    check.IsChecked = !check.IsChecked;
                    break;
                case ("toggle", RadioButton radio):
                    radio.IsChecked = true;
                    break;
                case ("pick", Picker picker) when picker.Items.Contains(value):
                    picker.SelectedIndex = picker.Items.IndexOf(value);
                    break;
                case ("pick", DatePicker datePicker):
                    // Only dd/MM/yyyy is accepted. Other text throws a FormatException, which Run
                    // reports.
                    datePicker.Date = DateTime.ParseExact(value, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    break;
                case ("pick", TimePicker timePicker):
                    timePicker.Time = TimeSpan.ParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture);
                    break;
                default:
                    Console.WriteLine("? " + command + " ne s'applique pas à cet élément" + (value.Length > 0 ? " avec «" + value + "»" : ""));
                    break;
            }
        }

        /// <summary>Prints the screen: title, toolbar, tabs, the page's elements, then any dialog.</summary>
        public void Print()
        {
            _items.Clear();
            _lines.Clear();
            var page = Top();
            string title = null;
            var chain = new List<Page>();
            var tabs = new List<TabbedPage>();
            while (page is FlyoutPage || page is NavigationPage || page is TabbedPage)
            {
                chain.Add(page);
                if (page is TabbedPage tabbed)
                {
                    tabs.Add(tabbed);
                }
                page = page is FlyoutPage flyout ? (flyout.IsPresented ? flyout.Flyout : flyout.Detail) : ((IPageContainer<Page>)page).CurrentPage;
                title = chain[chain.Count - 1] is NavigationPage ? page?.Title : title;
            }
            chain.Add(page);
            foreach (var tool in chain.Where(p => p != null).SelectMany(p => p.ToolbarItems))
            {
                var name = string.IsNullOrEmpty(tool.Text) ? ImageName(tool.IconImageSource) : tool.Text;
                Number(tool, "outil «" + name + "»", () => ((IMenuItemController)tool).Activate());
            }
            foreach (var tabbed in tabs)
            {
                foreach (var tab in tabbed.Children)
                {
                    Number(tabbed, "onglet «" + Text(tab.Title) + "»" + (tab == tabbed.CurrentPage ? " (actif)" : ""), () => tabbed.CurrentPage = tab);
                }
            }
            Walk((page as ContentPage)?.Content);
            Console.WriteLine("===== " + (page == null && title == null ? "(aucune page)" : Text(title ?? page.Title)) + " =====");
            _lines.ForEach(Console.WriteLine);
            if (_dialogs.Count > 0 && _dialogs[0] is AlertArguments alert)
            {
                Console.WriteLine("ALERTE: " + Text(alert.Title) + " / " + Text(alert.Message) + " /"
                    + (alert.Accept != null ? " [ok: " + alert.Accept + "]" : "") + (alert.Cancel != null ? " [cancel: " + alert.Cancel + "]" : ""));
            }
            else if (_dialogs.Count > 0 && _dialogs[0] is ActionSheetArguments sheet)
            {
                var buttons = SheetButtons(sheet);
                Console.WriteLine("ACTIONS: " + Text(sheet.Title) + string.Concat(buttons.Select((b, i) => " / (" + (i + 1) + ") " + b))
                    + (sheet.Cancel != null ? " / [cancel: " + sheet.Cancel + "]" : ""));
            }
            Console.WriteLine("===== fin =====");
        }

        void Line(string text) => _lines.Add(new string(' ', 2 * _rowDepth) + text);

        void Number(Element element, string text, Action tap = null)
        {
            _items.Add((element, tap));
            Line("[" + _items.Count + "] " + text);
        }

        void Walk(View view, bool asRow = false)
        {
            // Only the first TapGestureRecognizer is used, whereas a platform fires each tap
            // recognizer on the view.
            var gesture = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (view == null || !view.IsVisible)
            {
                return;
            }
            // A Button with a tap recognizer is listed as a button, and tapping it raises Clicked,
            // not the gesture.
            if (!asRow && gesture != null && !(view is Button))
            {
                Row(view, () => gesture.SendTapped(view));
                return;
            }
            switch (view)
            {
                case SfListView list:
                    WalkList(list);
                    break;
                case ListView list:
                    WalkList(list);
                    break;
                // Inside a row, labels appear only in the row's own line, not again below it.
                case Label label when _rowDepth == 0 && LabelText(label).Length > 0:
                    Line(LabelText(label));
                    break;
                case Button button:
                    var text = string.IsNullOrEmpty(button.Text) ? ImageName(button.ImageSource) : Text(button.Text);
                    Number(button, "bouton «" + text + "»" + (button.IsEnabled ? "" : " (inactif)"), button.IsEnabled ? () => ((IButtonController)button).SendClicked() : null);
                    break;
                case ImageButton imageButton:
                    Number(imageButton, "bouton «" + ImageName(imageButton.Source) + "»", () => ((IButtonController)imageButton).SendClicked());
                    break;
                case Entry entry:
                    Number(entry, "saisie «" + Text(entry.Text) + "»" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : " (" + entry.Placeholder + ")"));
                    break;
                case Editor editor:
                    Number(editor, "éditeur «" + Text(editor.Text) + "»");
                    break;
                case Switch toggle:
                    Number(toggle, "interrupteur " + (toggle.IsToggled ? "oui" : "non"));
                    break;
                case CheckBox check:
                    Number(check, "case " + (check.IsChecked ? "oui" : "non"));
                    break;
                case RadioButton radio:
                    Number(radio, "radio " + (radio.IsChecked ? "oui" : "non") + (radio.Content is string caption ? " «" + caption + "»" : ""));
                    break;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    Number(picker, "choix «" + selected + "» {" + string.Join(" | ", picker.Items) + "}");
                    break;
                case DatePicker datePicker:
                    Number(datePicker, "date " + datePicker.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                    break;
                case TimePicker timePicker:
                    Number(timePicker, "heure " + timePicker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture));
                    break;
                case Image image when _rowDepth == 0 && ImageName(image.Source).Length > 0:
                    Line("image: " + ImageName(image.Source));
                    break;
                case WebView web:
                    Line("web: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source != null ? "(html)" : ""));
                    break;
                case Label _:
                case Image _:
                    break;
                default:
                    // Layouts, ContentView, Frame, ScrollView and the like: what they hold, in order.
                    foreach (var child in ((IElementController)view).LogicalChildren.OfType<View>())
                    {
                        Walk(child);
                    }
                    break;
            }
        }

        /// <summary>A tappable row: its labels (or else its images) on one line, then the controls it holds, indented.</summary>
        void Row(View view, Action tap)
        {
            var texts = Find<Label>(view).Select(LabelText).Where(t => t.Length > 0).ToList();
            if (texts.Count == 0)
            {
                texts = Find<Image>(view).Select(i => ImageName(i.Source)).Where(n => n.Length > 0).Select(n => "image: " + n).ToList();
            }
            Number(view, "ligne: " + string.Join(" | ", texts), tap);
            _rowDepth++;
            Walk(view, true);
            _rowDepth--;
        }

        /// <summary>The visible elements of type T in a view, in order.</summary>
        static IEnumerable<T> Find<T>(View view) where T : View
        {
            if (view == null || !view.IsVisible)
            {
                return Enumerable.Empty<T>();
            }
            return view is T found ? new[] { found } : ((IElementController)view).LogicalChildren.OfType<View>().SelectMany(Find<T>);
        }

        /// <summary>The SfListView stand-in: group headers, then its rows, the first 30 of them.</summary>
        void WalkList(SfListView list)
        {
            int rows = 0;
            foreach (var child in (list.Content as Layout<View>)?.Children.Where(c => c.IsVisible) ?? Enumerable.Empty<View>())
            {
                var gesture = child.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                // Only the first 30 rows are printed and numbered. Later rows are counted by More
                // but cannot be tapped, whereas a scrolling list reaches them all.
                if (gesture == null && rows < MaxRows)
                {
                    Line("--- " + string.Join(" | ", Find<Label>(child).Select(LabelText)) + " ---");
                }
                else if (gesture != null && rows++ < MaxRows)
                {
                    Row(child, () => gesture.SendTapped(child));
                }
            }
            More(rows);
        }

        /// <summary>A Xamarin.Forms ListView: rows realised from its templates, tapped as a platform does.</summary>
        void WalkList(ListView list)
        {
            var controller = (IListViewController)list;
            ITemplatedItemsList<Cell> items = list.TemplatedItems;
            int rows = 0;
            for (int g = 0; g < (list.IsGroupingEnabled ? items.Count : 1); g++)
            {
                var group = list.IsGroupingEnabled ? items.GetGroup(g) : items;
                if (list.IsGroupingEnabled && rows < MaxRows)
                {
                    Line("--- " + string.Join(" | ", CellTexts(group.HeaderContent)) + " ---");
                }
                for (int i = 0; i < group.Count; i++)
                {
                    if (rows++ < MaxRows)
                    {
                        int groupIndex = g, index = i;
                        var cell = group[i];
                        Action tap = () => controller.NotifyRowTapped(groupIndex, index, cell);
                        if (cell is ViewCell viewCell)
                        {
                            Row(viewCell.View, tap);
                        }
                        else
                        {
                            Number(cell, "ligne: " + string.Join(" | ", CellTexts(cell)), tap);
                        }
                    }
                }
            }
            More(rows);
        }

        static IEnumerable<string> CellTexts(Cell cell)
        {
            if (cell is ViewCell viewCell)
            {
                return Find<Label>(viewCell.View).Select(LabelText);
            }
            return cell is TextCell text ? new[] { Text(text.Text), Text(text.Detail) }.Where(t => t.Length > 0) : Enumerable.Empty<string>();
        }

        void More(int rows)
        {
            if (rows > MaxRows)
            {
                Line("… et " + (rows - MaxRows) + " de plus");
            }
        }

        static string LabelText(Label label)
            => Text(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File ?? "";
                case UriImageSource uri:
                    return uri.Uri?.ToString() ?? "";
                case StreamImageSource stream:
                    return ResourceName(stream.Stream) ?? "(image)";
                default:
                    return "";
            }
        }

        /// <summary>ImageSource.FromResource keeps the resource name in its stream's closures.</summary>
        static string ResourceName(Delegate stream)
        {
            var values = stream?.Target?.GetType().GetFields().Select(f => f.GetValue(stream.Target)).ToList() ?? new List<object>();
            return values.OfType<string>().FirstOrDefault() ?? values.OfType<Delegate>().Select(ResourceName).FirstOrDefault(n => n != null);
        }

        /// <summary>One line of text: trimmed, its line breaks shown as " / ".</summary>
        static string Text(string text) => string.Join(" / ", (text ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
    }
}
