using System.Text.RegularExpressions;
using AndroidHost;

namespace MelsaBex.Tests;

/// <summary>The device's screen as a person uses it: elements found by what they show.</summary>
static class DeviceScreen
{
    /// <summary>The number of the first element showing exactly this text, e.g. "[button] OK".</summary>
    public static int Number(string screen, string element)
    {
        foreach (Match m in Regex.Matches(screen, @"^\s*(\d+) (.*?)( \(disabled\))?\r?$", RegexOptions.Multiline))
            if (m.Groups[2].Value == element)
                return int.Parse(m.Groups[1].Value);
        throw new Xunit.Sdk.XunitException($"no {element} on the screen:\n{screen}");
    }

    public static string Tap(this AndroidDevice device, string element) =>
        device.Input($"tap {Number(device.Screen(), element)}");

    /// <summary>Types digits on the page's keypad and presses OK.</summary>
    public static string KeyIn(this AndroidDevice device, string digits)
    {
        foreach (var d in digits)
            device.Tap($"[button] {d}");
        return device.Tap("[button] OK");
    }

    /// <summary>A terminal set up with the shipped initial code against the running LotteryHost.</summary>
    public static AndroidDevice SetUp(string dataDir)
    {
        var device = new AndroidDevice(dataDir);
        var screen = device.KeyIn("123456");
        for (var i = 0; i < 60 && !screen.Contains("== PasswordKeyboardPage"); i++)
            screen = device.Input("wait 0.5");
        return device;
    }

    /// <summary>A terminal set up and logged in, with the ESC/POS printer (the bonded MPT-II) paired, on the main menu.</summary>
    public static AndroidDevice WithPrinter(string dataDir)
    {
        var device = SetUp(dataDir);
        device.KeyIn("1234");
        device.Tap("[button] MANUTENCAO");
        device.Tap("[button] IMPRESSORA");
        device.Tap("[item] Escpos (Golink, Sunmi, Gertec e outros POS)");
        Assert.Contains("== MainMenu", device.Tap("[item] MPT-II | 00:11:22:33:44:55"));
        return device;
    }
}
