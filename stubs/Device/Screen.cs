/*
 * Device stand-in for the phone/platform project: its screen, as text. It writes the page that is
 * shown (the top popup, else the current page) with a number before each element a user can act on,
 * and keeps what each number stands for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CrossPlatform.UI.Effects;
using QuizJeFit.View.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SegmentedControl.FormsPlugin.Abstractions;
using Xamarin.Forms;

namespace Device
{
    public class Screen
    {
        // what a number stands for, besides the elements themselves
        public class Row { public ListView List; public int Index; public Cell Cell; }
        public class Tab { public TabbedPageExt.TabbedPageExt Host; public TabbedPageExt.TabPage TabPage; }
        public class Gesture { public View View; public TapGestureRecognizer Recognizer; }
        public class Pin { public QuizJeFit.ViewModel.LocationViewModel Location; }
        public class Background { public PopupPage Popup; }

        private readonly List<object> _targets = new List<object>();
        private readonly StringBuilder _text = new StringBuilder();
        private readonly Browser _browser;

        public Screen(Browser browser)
        {
            _browser = browser;
        }

        public object Target(int number)
        {
            return number >= 1 && number <= _targets.Count ? _targets[number - 1] : null;
        }

        /// <summary>
        /// The pages on screen, outer to inner, then the open popups (a popup leaves the page below it shown).
        /// </summary>
        public static List<Page> ShownPages(Application app)
        {
            var pages = new List<Page>();
            for (var page = app.MainPage; page != null; page = Inner(page))
                pages.Add(page);
            pages.AddRange(PopupNavigation.PopupStack);
            return pages;
        }

        public static IEnumerable<T> Find<T>(Element root) where T : Element
        {
            if (root is T found)
                yield return found;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var inner in Find<T>(child))
                    yield return inner;
        }

        private static Page Inner(Page page)
        {
            return page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
        }

        public string Render(Application app)
        {
            _targets.Clear();
            _text.Clear();
            var popups = PopupNavigation.PopupStack;
            if (popups.Count > 0)
            {
                var popup = popups[popups.Count - 1];
                Line(0, "-- popup --");
                Number(0, new Background { Popup = popup }, "achtergrond (tik om te sluiten)");
                RenderPage(popup);
            }
            else
                RenderPage(app.MainPage);
            return _text.ToString();
        }

        private void RenderPage(Page page)
        {
            if (!string.IsNullOrEmpty(page.Title) && !(page is NavigationPage))
                Line(0, "== " + page.Title + " ==");
            foreach (var item in page.ToolbarItems)
                Number(0, item, "menu: " + item.Text + ImageText(item.IconImageSource));
            switch (page)
            {
                case NavigationPage navigation:
                    RenderPage(navigation.CurrentPage);
                    break;
                case FlyoutPage flyout:
                    RenderPage(flyout.Detail);
                    break;
                case TabbedPageExt.TabbedPageExt tabbed:
                    // a tab of the "more" list shows the "more" tab (the last) as chosen
                    var tabs = tabbed.ShownTabPages;
                    var chosen = tabbed.SelectedTabPage == null || tabs.Contains(tabbed.SelectedTabPage) ? tabbed.SelectedTabPage : tabs.Last();
                    foreach (var tab in tabs)
                        Number(0, new Tab { Host = tabbed, TabPage = tab }, "tab: " + tab.Title + (tab == chosen ? " (gekozen)" : ""));
                    if (tabbed.CurrentPage != null)
                        RenderPage(tabbed.CurrentPage);
                    break;
                case ContentPage content:
                    if (content.Content != null)
                        Walk(content.Content, 0);
                    break;
            }
        }

        private void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var view = element as View;
            // Only the first TapGestureRecognizer gets a number, and its NumberOfTapsRequired is
            // not looked at, whereas a tap on a phone reaches every recognizer whose tap count it
            // matches.
            var tap = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                Number(depth, new Gesture { View = view, Recognizer = tap }, "tik:");
                depth++;
            }
            switch (element)
            {
                case ActivityMap map:
                    RenderMap(map, depth);
                    return;
                case WebView web:
                    Line(depth, "webpagina: " + _browser.Address(web));
                    foreach (var line in _browser.Text(web).Split('\n'))
                        Line(depth + 1, line);
                    return;
                case ListView list:
                    RenderList(list, depth);
                    return;
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    if (!string.IsNullOrWhiteSpace(text))
                        Line(depth, text);
                    return;
                case Button button:
                    Number(depth, button, "knop: " + button.Text + ImageText(button.ImageSource) + (button.IsEnabled ? "" : " (uit)"));
                    return;
                case Entry entry:
                    Number(depth, entry, "invoer \"" + entry.Placeholder + "\": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text));
                    return;
                case Editor editor:
                    Number(depth, editor, "tekstvak \"" + editor.Placeholder + "\": " + editor.Text);
                    return;
                case SearchBar search:
                    Number(depth, search, "zoeken \"" + search.Placeholder + "\": " + search.Text);
                    return;
                case Switch toggle:
                    Number(depth, toggle, "schakelaar: " + (toggle.IsToggled ? "aan" : "uit"));
                    return;
                case Picker picker:
                    Number(depth, picker, "keuzelijst " + picker.Title + ": " + picker.SelectedItem);
                    // Every choice is listed under the picker, whereas a phone lists them only
                    // once the picker is opened.
                    for (int i = 0; i < picker.Items.Count; i++)
                        Line(depth + 1, i + ": " + picker.Items[i]);
                    return;
                case SegmentedControl.FormsPlugin.Abstractions.SegmentedControl segments:
                    Number(depth, segments, "segmenten: " + string.Join(" | ", segments.Children.Select((option, i) => (i == segments.SelectedSegment ? "[" + option.Text + "]" : option.Text))));
                    for (int i = 0; i < segments.Children.Count; i++)
                        Line(depth + 1, i + ": " + segments.Children[i].Text);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Line(depth, "(bezig...)");
                    return;
                case Image image:
                    if (Touch.EffectOf(image) != null)
                        Number(depth, image, "knop:" + ImageText(image.Source));
                    else if (image.Source != null)
                        Line(depth, "afbeelding:" + ImageText(image.Source));
                    return;
            }
            if (Touch.EffectOf(element) != null)
            {
                Number(depth, element, "knop:");
                depth++;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, depth);
        }

        private void RenderList(ListView list, int depth)
        {
            var items = list.TemplatedItems;
            // Every row gets a line and a number, whereas a phone's list shows only the rows that
            // fit on the screen until it is scrolled.
            for (int i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                Number(depth, new Row { List = list, Index = i, Cell = cell }, "rij:" + (cell is TextCell textCell ? " " + textCell.Text + " " + textCell.Detail : ""));
                if (cell is ViewCell viewCell && viewCell.View != null)
                    Walk(viewCell.View, depth + 1);
            }
        }

        private void RenderMap(ActivityMap map, int depth)
        {
            var vm = map.ViewModel;
            Line(depth, "kaart");
            var me = vm.GeoPosition;
            Line(depth + 1, me == null ? "jij: (geen positie)" : string.Format("jij: {0:0.000000}, {1:0.000000}", me.Latitude, me.Longitude));
            foreach (var location in vm.LocationViewModels)
            {
                var place = location.Location;
                Number(depth + 1, new Pin { Location = location }, string.Format("plaats {0}: {1} ({2:0.000000}, {3:0.000000}){4}",
                    place.SeqNr + 1, place.Name, place.Coordinate[1], place.Coordinate[0], location.IsWithinReach ? " binnen bereik" : ""));
            }
        }

        private static string ImageText(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return " [" + file.File + "]";
                case UriImageSource uri: return " [" + uri.Uri + "]";
                case null: return "";
                default: return " [afbeelding]";
            }
        }

        private void Number(int depth, object target, string text)
        {
            _targets.Add(target);
            Line(depth, "[" + _targets.Count + "] " + text);
        }

        private void Line(int depth, string text)
        {
            _text.Append(' ', depth * 2).AppendLine(text);
        }
    }
}
