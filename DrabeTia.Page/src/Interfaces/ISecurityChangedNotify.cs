/*
 * What the security lists offer their neighbours: the security the user has moved to, and the
 * moments around a list's request of its securities; and the list whose securities a page gives
 * itself instead of asking a block for them.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Page.Interfaces
{
    public delegate void SecurityChangedNotifyDelegate(object sender, Security security);

    public interface ISecurityChangedNotify
    {
        event SecurityChangedNotifyDelegate SecurityChangedNotifyEvent;
    }

    public delegate void RequestSecurityListDelegate(object args);

    public interface IRequestSecurityListEvent
    {
        event RequestSecurityListDelegate BeforeRequestSecurityListEvent;
        event RequestSecurityListDelegate AfterRequestSecurityListEvent;
    }

    public interface ILocalSecurityList
    {
        List<Security> LocalSecurities { get; set; }
    }
}
