/*
 * Shows a toast through the CommunityToolkit snackbar with bold, light text. The caller picks its
 * background from a three-member color enum and its display time from a length enum whose numeric
 * values are the seconds shown.
 */
using System;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MelsaBex.Components.Snackbars;

public enum DorsanorSnackbarColors
{
    GREY,
    GREEN,
    RED,
}

public enum DorsanorSnackbarLength
{
    /// <summary>
    /// These values are cast straight to seconds in Show, so SHORT lasts 2 seconds and LONG 4.
    /// </summary>
    SHORT = 2,
    LONG = 4,
}

public static class DorsanorSnackbar
{
    public static void Show(
        string message,
        DorsanorSnackbarColors color = DorsanorSnackbarColors.GREY,
        DorsanorSnackbarLength duration = DorsanorSnackbarLength.LONG
    )
    {
        // No action is attached and the button text is empty, so the snackbar only displays the
        // message.
        var snackbar = Snackbar.Make(
            message: message,
            action: null,
            actionButtonText: string.Empty,
            duration: TimeSpan.FromSeconds((int)duration),
            visualOptions: new SnackbarOptions
            {
                TextColor = Color.Parse("#F8F8FF"),
                BackgroundColor = BuildBackgroundColor(color),
                Font = Microsoft.Maui.Font.Default.WithAttributes(FontAttributes.Bold),
            }
        );

        snackbar.Show();
    }

    /// <summary>
    /// Maps each enum member to a fixed background. A value outside the three members, such as one
    /// made by casting an int, throws ArgumentOutOfRangeException before the snackbar is built.
    /// </summary>
    private static Color BuildBackgroundColor(DorsanorSnackbarColors color) =>
        color switch
        {
            DorsanorSnackbarColors.GREEN => Color.Parse("#008100"),
            DorsanorSnackbarColors.RED => Color.Parse("#C00000"),
            DorsanorSnackbarColors.GREY => Color.Parse("#494949"),
            _ => throw new ArgumentOutOfRangeException(nameof(color), color, null),
        };
}
