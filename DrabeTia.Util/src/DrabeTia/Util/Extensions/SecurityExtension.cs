/*
 * Declares an empty internal class with no members.
 */
namespace DrabeTia.Util.Extensions
{
    class SecurityExtension
    {
    }
}
