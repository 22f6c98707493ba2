// Stand-in for Android's start of the app and the device screen: what the screen shows, as text. The top
// layer only (an Android dialog, else the top popup, else the top modal page, else the navigation page's
// current page), one numbered line per element that shows something, in reading order.
using System.Text;
using CommunityToolkit.Maui.Views;
using Mopups.Services;
using ZXing.Net.Maui.Controls;
using Device = AndroidStandIn.Device;
using ShownDialog = AndroidStandIn.ShownDialog;

namespace AndroidHost;

/// <summary>A numbered line: an element, a list item (with the view made for it) or a dialog button.</summary>
sealed record Target(Element Element, object Item = null, Action Press = null, Element ItemView = null);

sealed class Screen
{
    readonly StringBuilder text = new();
    public List<Target> Targets { get; } = new();
    /// <summary>The page or view shown on top.</summary>
    public Element Top { get; private set; }

    /// <summary>Builds the screen of <paramref name="window"/> (call on the UI thread).</summary>
    public Screen(Window window)
    {
        ShownDialog dialog;
        lock (Device.Dialogs) dialog = Device.Dialogs.LastOrDefault();
        var page = window?.Page;
        if (dialog != null) ShowDialog(dialog);
        else if (MopupService.Instance.PopupStack.LastOrDefault() is { } popup) ShowPage(popup, "popup ");
        else if (page?.Navigation.ModalStack.LastOrDefault() is { } modal) ShowPage(modal, "modal ");
        else if (page != null) ShowPage(page, "");
        else text.AppendLine("== (no page)");
    }

    public override string ToString() => text.ToString().TrimEnd('\n', '\r');

    void ShowDialog(ShownDialog dialog)
    {
        var title = string.Join(": ", new[] { dialog.Title, dialog.Message }.Where(s => !string.IsNullOrEmpty(s)));
        text.AppendLine($"== dialog {(dialog.Content as Element)?.GetType().Name} {title}".Replace("  ", " ").TrimEnd());
        if (dialog.Content is Element content) { Top = content; Walk(content); }
        foreach (var (label, action) in dialog.Buttons)
            Line($"[button] {label}", new Target(null, Press: action));
    }

    void ShowPage(Page page, string layer)
    {
        var shown = page is NavigationPage nav ? nav.CurrentPage ?? page : page;
        Top = shown;
        text.AppendLine($"== {layer}{shown.GetType().Name}{(string.IsNullOrEmpty(shown.Title) ? "" : ": " + shown.Title)}");
        // The toolbar shows in the navigation bar of a navigation page's current page.
        if (shown.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(shown))
            foreach (var item in shown.ToolbarItems)
                Line(Mark($"[tool] {item.Text}", item.IsEnabled), new Target(item));
        Walk(shown);
    }

    void Line(string line, Target target)
    {
        Targets.Add(target);
        text.AppendLine($"{Targets.Count,3} {line}");
    }

    static string Mark(string line, bool enabled) => enabled ? line : line + " (disabled)";

    void Walk(Element element)
    {
        if (element is VisualElement { IsVisible: false }) return;
        var enabled = element is not VisualElement v || v.IsEnabled;
        switch (element)
        {
            case Label label:
                var s = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(x => x.Text)) : label.Text;
                if (!string.IsNullOrWhiteSpace(s)) Line(s.Replace("\t", " ").Replace("\r", "").Replace("\n", " / ").Trim(), new Target(label));
                break;
            case Entry entry:
                var value = string.IsNullOrEmpty(entry.Text) ? $"({entry.Placeholder})" : entry.IsPassword ? "***" : entry.Text;
                Line(Mark($"[entry] {value}", enabled), new Target(entry));
                break;
            case Button button:
                var name = !string.IsNullOrEmpty(button.Text) ? button.Text : (button.ImageSource as FileImageSource)?.File ?? "";
                Line(Mark($"[button] {name}", enabled), new Target(button));
                break;
            case DatePicker picker:
                Line(Mark($"[date] {picker.Date:yyyy-MM-dd}", enabled), new Target(picker));
                break;
            case Switch toggle:
                Line(Mark(toggle.IsToggled ? "[x]" : "[ ]", enabled), new Target(toggle));
                break;
            case CheckBox box:
                Line(Mark(box.IsChecked ? "[x]" : "[ ]", enabled), new Target(box));
                break;
            case ActivityIndicator busy:
                if (busy.IsRunning) Line("[busy]", new Target(busy));
                break;
            case CameraBarcodeReaderView camera:
                Line(camera.IsDetecting ? "[camera]" : "[camera off]", new Target(camera));
                break;
            case ItemsView list:
                ShowItems(list, enabled);
                break;
            case Expander expander:
                // The stand-in composes header and content into its own body.
                Walk(((ContentView)expander).Content);
                break;
            case Grid grid:
                foreach (var child in grid.Children.OfType<Element>().OrderBy(c => Grid.GetRow((BindableObject)c)).ThenBy(c => Grid.GetColumn((BindableObject)c)))
                    Walk(child);
                break;
            default:
                foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
                    Walk(child);
                break;
        }
    }

    /// <summary>One line per item: the text its template shows for it, or its ToString().</summary>
    void ShowItems(ItemsView list, bool enabled)
    {
        if (list.ItemsSource == null) return;
        foreach (var item in list.ItemsSource)
        {
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            if (template?.CreateContent() is Element view)
            {
                view.BindingContext = item;
                view.Parent = list;
                var inner = Of(view);
                var line = string.Join(" | ", inner.Lines());
                Line(Mark($"[item] {line}", enabled), new Target(list, item, ItemView: view));
            }
            else Line(Mark($"[item] {item}", enabled), new Target(list, item));
        }
    }

    Screen() { }

    /// <summary>The lines of one element (a dialog's content, a list item's view).</summary>
    public static Screen Of(Element element)
    {
        var screen = new Screen();
        screen.Walk(element);
        return screen;
    }

    IEnumerable<string> Lines() => text.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()[(l.Trim().IndexOf(' ') + 1)..]);

    /// <summary>A short one-line text of a dialog, for the notice that it opened.</summary>
    public static string DialogText(ShownDialog dialog)
    {
        var parts = new List<string> { dialog.Title, dialog.Message };
        if (dialog.Content is Element content) parts.AddRange(Of(content).Lines());
        parts.AddRange(dialog.Buttons.Select(b => $"[{b.Text}]"));
        return string.Join(" / ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
    }
}
