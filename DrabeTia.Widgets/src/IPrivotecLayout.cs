/*
 * A container that builds its child widgets from the component descriptions of a page layout;
 * PrivotecControlFactory hands each created layout its children and the hide predicate.
 */
using System;
using System.Collections.Generic;
using DrabeTia.Glue;
using Privotec.Core.Protocols;

namespace DrabeTia.Widgets;

public interface IPrivotecLayout
{
    void LoadPrivotecComponents(IList<ComponentInfo> components, Func<HideStatus, bool> func);
}
