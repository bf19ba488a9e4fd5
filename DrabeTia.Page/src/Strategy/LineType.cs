namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 分时图第二条线的类型：无、均价线、领先线
    /// </summary>
    public enum LineType
    {
        None,
        Average,
        Lead,
    }
}
