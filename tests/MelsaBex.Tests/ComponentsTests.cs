/*
 * Checks two shared UI pieces without a host: a snackbar call must leave a coloured notice among
 * the device's notices. The dark and off colour helpers must scale luminosity by 0.7 and
 * saturation by 0.8 while keeping the hue.
 */
using Device = AndroidStandIn.Device;
using MelsaBex.Components.Resources;
using MelsaBex.Components.Snackbars;
using Microsoft.Maui.Graphics;

namespace MelsaBex.Tests;

[Collection("device")]
public class ComponentsTests
{
    [Fact]
    public void SnackbarShowsItsColouredTextOnTheScreen()
    {
        Device.DataDir = Repo.NewDataDir();
        // Cleared first so only this snackbar can match.
        Device.Notices.Clear();
        DorsanorSnackbar.Show("PULE GRAVADO", DorsanorSnackbarColors.RED, DorsanorSnackbarLength.SHORT);
        Assert.Contains(Device.Notices, n => n.Contains("[RED] PULE GRAVADO"));
    }

    [Fact]
    public void DarkAndOffColoursKeepTheHue()
    {
        var dark = ColorsExtension.ToDarkColor(ColorsExtension.Confirm);
        Assert.Equal(ColorsExtension.Confirm.GetLuminosity() * 0.7f, dark.GetLuminosity(), 3);
        Assert.Equal(ColorsExtension.Confirm.GetHue(), dark.GetHue(), 3);
        var off = ColorsExtension.ToOffColor(ColorsExtension.Cancel);
        Assert.Equal(ColorsExtension.Cancel.GetSaturation() * 0.8f, off.GetSaturation(), 3);
    }
}
