/*
 * Which side of the main-fund flow a pie slice or colour key belongs to.
 */
namespace DrabeTia.Widgets
{
    public enum FlowDirectory
    {
        In,
        Out
    }
}
