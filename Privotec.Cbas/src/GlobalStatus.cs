/*
 * Pairs a status name path with a delegate; each time status data is pushed, a non-null result of
 * Func is appended to the path to name one status record.
 */
using System;
using System.Collections.Generic;
namespace Privotec.Cbas
{
   public class GlobalStatus
  {
    public Func<string> Func { get; set; } = () => string.Empty;
    public List<string> StatusNameList { get; set; } = new List<string>();
  }
}
