/*
 * Defines the app's fixed colour palette as read-only Color fields built from hex strings. It also
 * provides two extension methods that derive a muted or a darker variant of any Color by scaling
 * one of its HSL components. The variants are computed on every call and are not cached.
 */
namespace MelsaBex.Resources.Styles;

public static class DorsanorColors
{
  /// <summary>
  /// Scales saturation by 0.8 and leaves hue and luminosity unchanged. For example, a saturation of
  /// 0.5 becomes 0.4, and a grey with zero saturation stays grey.
  /// </summary>
  public static Color ToOffColor(this Color baseColor)
  {
    return baseColor.WithSaturation(baseColor.GetSaturation() * 0.8f); // Reduzindo a saturacao em 20%
  }

  /// <summary>
  /// Keeps 70% of the luminosity, so 0.6 becomes 0.42. Black stays black, because zero times any
  /// factor is zero.
  /// </summary>
  public static Color ToDarkColor(this Color baseColor)
  {
    var luminosity = baseColor.GetLuminosity() * 0.7f; // reducao da luminosidade para tornar o botao mais escuro
    return baseColor.WithLuminosity(luminosity);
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
	/// The eight-digit form puts alpha first: 80 is 128 of 255, about half opacity, and C0 is 192,
	/// about three quarters.
	/// </summary>
	public static readonly Color TransparentBlack50 = Color.FromArgb("#80000000");
	public static readonly Color TransparentBlack75 = Color.FromArgb("#C0000000");
}
