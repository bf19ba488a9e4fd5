/*
 * Builds one string from an exception's message and stack trace, prefixed by the calling member's
 * name taken through CallerMemberName.
 */
using System;
using System.Runtime.CompilerServices;

namespace DrabeTia.Page
{
    public static class ExceptionExtension
    {
        public static string GetMessageAndStackTrace(this Exception ex, [CallerMemberName] string mothod = "")
        {
            return $"At " + mothod + $" the Message:" + ex.Message + $"\nStackTrace" + ex.StackTrace;
        }
    }
}
