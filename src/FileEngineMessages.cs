namespace pelmefen.GardaZo
{
    /// <summary>
    /// Codes the engine sends with its ErrorMessage event.
    /// </summary>
    public enum FileEngineMessages
    {
        PathNotFound
    }
}
