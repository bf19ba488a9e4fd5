namespace Privotec.Glue
{
    /// <summary>
    /// 面板的显示状态（保存在用户配置中，按名称读写）
    /// </summary>
    public enum EnumShowOrHide
    {
        None,
        Default,
        Show,
        Hide,
        Open,
        Close,
        Left_Open,
        ShowContent,
    }
}
