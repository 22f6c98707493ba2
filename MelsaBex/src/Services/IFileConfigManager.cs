namespace MelsaBex.Services;

public interface IFileConfigManager
{
    Stream GetFileConfig();
    string GetLastPoule();
    void SavePoule(string jsonText);
    /// <summary>
    /// The menu's "atualizarapp" entry awaits this task.
    /// </summary>
    Task UpdateApp();
    string IsLastVersionInstalled();
    Task HideNativeKeyboard();
}
