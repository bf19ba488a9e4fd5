namespace DrabeTia.Page.Helpers
{
    /// <summary>The days of the week, Monday first, by the names the chart's cross-line tip shows.</summary>
    public enum EnumDayOfWeek
    {
        一 = 1,
        二,
        三,
        四,
        五,
        六,
        日,
    }
}
