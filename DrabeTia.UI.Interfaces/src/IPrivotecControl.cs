namespace DrabeTia.UI.Interfaces
{
    public interface IPrivotecControl
    {
    }
}
