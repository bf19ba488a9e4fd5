namespace DrabeTia.Mvvm.ViewModels
{
    /// <summary>
    /// Tab indexes of the main window that the view models navigate to.
    /// </summary>
    public static class ViewModelList
    {
        /// <summary>个股: the quote panel tab.</summary>
        public const int SECURITY_PRIVOTEC = 1;
    }
}
