/*
 * A ranking list of the market panorama (rise, DDE, minute increase, turnover): the security grid
 * over a ranked SecurityGridViewModel.
 */
namespace DrabeTia.Widgets;

public class RankSecurityGridWidget : SecurityGridWidget
{
}
