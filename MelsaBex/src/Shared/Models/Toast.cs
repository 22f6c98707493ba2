/*
 * Position and duration choices for one IUserDialogs.SnackbarShow overload; each enum holds one
 * value.
 */
namespace MelsaBex.Shared.Models;

public enum ToastPosition
{
    Bottom
}

public enum ToastDuration
{
    Long
}
