// Stand-in for Android's start of the app and the device screen: a console where the screen is printed as
// text and each input line is a touch. Usage: AndroidHost [--data DIR] [--update-url URL] < commands
using AndroidHost;

var data = "./data";
var updateUrl = AndroidDevice.DefaultUpdateUrl;
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--data") data = args[++i];
    else if (args[i] == "--update-url") updateUrl = args[++i];
}

using var device = new AndroidDevice(data, updateUrl);
Console.WriteLine(device.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith('#')) continue;
    if (line == "quit") break;
    Console.WriteLine();
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    Console.WriteLine(device.Input(line));
}
