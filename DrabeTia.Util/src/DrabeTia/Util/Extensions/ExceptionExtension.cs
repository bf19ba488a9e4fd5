/*
 * Turns an exception's message and stack trace into one string, either joined directly or labelled
 * with a method name.
 */
using System;

namespace DrabeTia.Util.Extensions;

public static class ExceptionExtension
{
    public static string GetMessageAndStackTrace(this Exception ex)
    {
        return ex.Message + ex.StackTrace;
    }

    public static string GetMessageAndStackTrace(this Exception ex, string method)
    {
        return $"At {method} the Message: {ex.Message} \n StackTrace {ex.StackTrace}";
    }
}
