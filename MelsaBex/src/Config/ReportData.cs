namespace MelsaBex.Config;

/// <summary>
/// The dates, NSU and segment that the report chosen on the reports page sends.
/// </summary>
public static class ReportData
{
    public static DateTime date14 { get; set; } = DateTime.Today;
    public static DateTime initDate { get; set; } = DateTime.Today;
    public static DateTime finalDate { get; set; } = DateTime.Today;
    public static DateTime codDateWinners { get; set; } = DateTime.Today;
    public static string codNsuWinners { get; set; }
    public static string codSegField { get; set; }
    public static string codSegWinners { get; set; }
}
