/*
 * Per-platform routines for display scale, opening links, shell commands and file permissions.
 */
namespace DrabeTia.Util.Platform;

public interface IFormulas
{
    double GetDpiScale();

    void OpenUrl(string url);

    string[] ExecuteCommand(string pmCommand);

    void AddAccess777Rule(string path);
}
