/*
 * Declares an empty generic class that has no members.
 */
using Avalonia;

namespace DrabeTia.Page.Pages
{
    public class DirectProperty<T>
    {
    }
}
