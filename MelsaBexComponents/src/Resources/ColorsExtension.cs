/*
 * Holds a fixed palette of MAUI colors as static readonly fields, each parsed once from a hex
 * string when the class is first used. It also has two helpers that derive a variant of any color
 * by scaling one of its HSL components.
 */
using Microsoft.Maui.Graphics;

namespace MelsaBex.Components.Resources;

public static class ColorsExtension
{
    /// <summary>
    /// Scales saturation to 80% of its current value while keeping hue and luminosity, so a fully
    /// saturated color (1.0) becomes 0.8 and a gray (0) stays gray.
    /// </summary>
    public static Color ToOffColor(Color color)
    {
        return color.WithSaturation(color.GetSaturation() * 0.8f);
    }

    /// <summary>
    /// Scales luminosity to 70% of its current value: 0.5 becomes 0.35, and black (0) stays black.
    /// </summary>
    public static Color ToDarkColor(Color color)
    {
        return color.WithLuminosity(color.GetLuminosity() * 0.7f);
    }

    public static readonly Color Primary = Color.FromArgb("#8ACFF9");
    public static readonly Color PrimaryDarkText = Color.FromArgb("#242424");
    public static readonly Color Secondary = Color.FromArgb("#152833");
    public static readonly Color Tertiary = Color.FromArgb("#05F2DB");
    public static readonly Color White = Color.FromArgb("#FFFFFF");
    public static readonly Color Black = Color.FromArgb("#000000");
    public static readonly Color Loteria = Color.FromArgb("#25d366");
    public static readonly Color Print = Color.FromArgb("#CED7F2");
    public static readonly Color Confirm = Color.FromArgb("#228B22");
    public static readonly Color Cancel = Color.FromArgb("#E50000");
    public static readonly Color Erase = Color.FromArgb("#FFD700");
    public static readonly Color Gray100 = Color.FromArgb("#E1E1E1");
    public static readonly Color Gray200 = Color.FromArgb("#C8C8C8");
    public static readonly Color Gray300 = Color.FromArgb("#ACACAC");
    public static readonly Color Gray400 = Color.FromArgb("#919191");
    public static readonly Color Gray500 = Color.FromArgb("#6E6E6E");
    public static readonly Color Gray600 = Color.FromArgb("#404040");
    public static readonly Color Gray900 = Color.FromArgb("#212121");
    public static readonly Color Gray950 = Color.FromArgb("#141414");
    /// <summary>
    /// Eight-digit strings put alpha first, so 80 (128 of 255) gives about 50% opaque black and C0
    /// (192 of 255) about 75%.
    /// </summary>
    public static readonly Color TransparentBlack50 = Color.FromArgb("#80000000");
    public static readonly Color TransparentBlack75 = Color.FromArgb("#C0000000");
}
