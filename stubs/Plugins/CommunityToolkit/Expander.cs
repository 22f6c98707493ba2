// Stand-in for CommunityToolkit.Maui's Expander: a header that toggles IsExpanded when tapped, and content shown only when expanded.
namespace CommunityToolkit.Maui.Views;

[ContentProperty(nameof(Content))]
public class Expander : ContentView
{
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
        propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o, (View)n));

    public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
        propertyChanged: (b, o, n) => ((Expander)b).Compose());

    public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander),
        false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Compose());

    // What is on screen: the header, then the content while expanded.
    readonly VerticalStackLayout body = new();
    readonly TapGestureRecognizer headerTap;

    public Expander()
    {
        // Tapping only flips IsExpanded; the toolkit's Expander also runs its Command and raises
        // ExpandedChanged.
        headerTap = new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) };
        base.Content = body;
    }

    public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

    void OnHeaderChanged(View oldHeader, View newHeader)
    {
        oldHeader?.GestureRecognizers.Remove(headerTap);
        newHeader?.GestureRecognizers.Add(headerTap);
        Compose();
    }

    void Compose()
    {
        body.Children.Clear();
        if (Header != null) body.Children.Add(Header);
        // The content always goes below the header, with no Direction setting as in the toolkit.
        if (IsExpanded && Content != null) body.Children.Add(Content);
    }
}
