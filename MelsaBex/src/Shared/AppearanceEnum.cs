namespace MelsaBex.Shared;

/// <summary>Snackbar appearance: a warning (grey) or an error (red).</summary>
public enum AppearanceEnum
{
    Warning,
    Error
}
