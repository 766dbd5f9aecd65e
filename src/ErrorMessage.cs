using pelmefen.GardaZo.Events;

namespace pelmefen.GardaZo
{
    /// <summary>
    /// Handler of the engine ErrorMessage event.
    /// </summary>
    public delegate void ErrorMessage(object sender, FileSystemErrorEventArgs args);
}
