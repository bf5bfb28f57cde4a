namespace SimpleFilter
{
    /// <summary>
    /// What to do with the hosts in the host list, in the order of cbxHostAction's items
    /// </summary>
    public enum FilterActions
    {
        None,
        HideHosts,
        ShowOnlyHosts,
        FlagHosts
    }
}
