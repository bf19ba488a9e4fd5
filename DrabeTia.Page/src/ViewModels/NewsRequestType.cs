namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 资讯列表的请求方式：首次加载、加载更多、刷新
    /// </summary>
    public enum NewsRequestType
    {
        Normal,
        Load_More,
        Loading,
    }
}
