namespace pelmefen.GardaZo
{
    /// <summary>
    /// Order asked of ShellItemCollection.Sort.
    /// </summary>
    public enum SortBy
    {
        Name
    }
}
