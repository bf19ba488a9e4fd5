/*
 * Plain data holders for a grid row of quote values. Each row pairs a Security with its columns,
 * and each column carries a Field, its display text and a Brush to paint it with. Nothing here
 * enforces consistency between them.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Glue;

using ReactiveUI;
using System.Collections.Generic;
using Avalonia.Layout;
using Avalonia.Controls.Primitives;
using Privotec.Core.Protocols;
using Avalonia.Threading;
using Avalonia.Interactivity;
using Privotec.Sdk;
using Avalonia.Xaml.Interactivity;

namespace DrabeTia.Page.Controls
{
    public class NotifyDataGridColumn
    {
        public Field Field { get; set; }

        public string FieldValue { get; set; }

        public Brush Foreground { get; set; }
    }

    public class NotifyDataGridRow
    {
        public Security Security { get; set; }

        public List<NotifyDataGridColumn> Columns { get; set; }
    }
}
