/*
 * Shows a loading page that turns each non-empty line of the given text into a bold label stacked
 * in stackLoad, optionally marking every line with an "OK" suffix.
 */
using MelsaBex.Resources.Styles;

namespace MelsaBex.View;

public partial class LoadingIndicatorPage : ContentPage
{
	public LoadingIndicatorPage(string text, bool isMultipleLines = false)
	{
		InitializeComponent();
		// Blank lines are dropped, so "A\n\nB" yields two labels and empty text yields none.
		string[] lines = text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            Label label = new();
            FormattedString formattedString = new()
            {
                Spans =
                {
                    new Span()
                    {
                        // The trailing tabs separate the line from the optional "OK" span.
                        Text = line + "\t\t",
                        TextColor = DorsanorColors.White.ToOffColor(),
                        FontAttributes = FontAttributes.Bold
                    }
                }
            };
            // When set, every line gets "OK", not only the last.
            if(isMultipleLines)
            {
                formattedString.Spans.Add(new()
                {
                    Text = "OK",
                    TextColor = DorsanorColors.Confirm,
                    FontAttributes = FontAttributes.Bold
                });
            }
            label.FormattedText = formattedString;
            stackLoad.Add(label);
        }
	}
}
