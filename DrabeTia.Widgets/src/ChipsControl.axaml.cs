/*
 * Looks up the named radio buttons, chart panel, cost-info strip and distribution box after the
 * XAML is loaded and stores them in fields. Passing false skips loading and only repeats the
 * lookups, which yield null when there is no name scope.
 */
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Privotec.Core;
using DrabeTia.Glue;
using Avalonia;
using DrabeTia.Util.Extensions;
using System.Reactive.Linq;
using Avalonia.Input;
using Avalonia.Media;

namespace DrabeTia.Widgets;

public partial class ChipsControl
{
    internal UI.Avalonia.Controls.IconRadioButton radioChips;
    internal UI.Avalonia.Controls.IconRadioButton radioFlame;
    internal UI.Avalonia.Controls.IconRadioButton radioActivity;
    internal Chips.ChipsPanel panel;
    internal Chips.CycleCostInfo costInfo;
    internal Chips.ChipsDistributionInfo distribution;

    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        radioChips = this.FindNameScope()?.Find<UI.Avalonia.Controls.IconRadioButton>(nameof(radioChips));
        radioFlame = this.FindNameScope()?.Find<UI.Avalonia.Controls.IconRadioButton>(nameof(radioFlame));
        radioActivity = this.FindNameScope()?.Find<UI.Avalonia.Controls.IconRadioButton>(nameof(radioActivity));
        panel = this.FindNameScope()?.Find<Chips.ChipsPanel>(nameof(panel));
        costInfo = this.FindNameScope()?.Find<Chips.CycleCostInfo>(nameof(costInfo));
        distribution = this.FindNameScope()?.Find<Chips.ChipsDistributionInfo>(nameof(distribution));
    }
}
