namespace MelsaBex.Model;

/// <summary>Where a bet is placed on the draw's positions (E, M, D); Utils.GetEmd gives its letters.</summary>
public enum EmdType
{
    EMD_NONE,
    EMD_MIDDLE,
    EMD_LEFT,
    EMD_LEFT_RIGHT,
    EMD_LEFT_MIDDLE,
    EMD_MIDDLE_RIGHT,
    EMD_ALL
}
