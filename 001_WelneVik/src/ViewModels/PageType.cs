namespace WelneVik.ViewModels
{
    /// <summary>
    /// How a menu entry's page is shown.
    /// </summary>
    public enum PageType
    {
        Root,
        MASTER_DETAIL
    }
}
