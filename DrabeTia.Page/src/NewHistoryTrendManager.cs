/*
 * The history-trend window's title and date keys (the rest of NewHistoryTrendManager is in
 * WorkSpace.cs): the title names the security and the day played, and PageUp / PageDown step the
 * day through the dates the window was given, stopping at either end.
 */
using DrabeTia.Widgets;

namespace DrabeTia.Page
{
    public partial class NewHistoryTrendManager
    {
        private void RefreshTitleContent()
        {
            if (NewHistoryTrendWindow != null && NewHistoryTrendWidget?.DataContext is NewHistoryTrendViewModel model)
                NewHistoryTrendWindow.Title = $"历史分时 {model.Security.DisplayString} {model.PlayDate:yyyy-MM-dd}";
        }

        /// <summary>Plays the day before the current one in the window's dates, or the day after.</summary>
        private void ChangeDate(bool previous)
        {
            if (NewHistoryTrendWidget?.DataContext is not NewHistoryTrendViewModel { AllDates: { Count: > 0 } dates, PlayDate: { } day } model)
                return;
            var index = dates.FindIndex(d => d.Date == day.Date);
            var next = index + (previous ? -1 : 1);
            if (index < 0 || next < 0 || next >= dates.Count)
                return;
            model.PlayDate = dates[next];
            RefreshTitleContent();
        }
    }
}
