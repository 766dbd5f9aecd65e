using pelmefen.GardaZo.Events;

namespace pelmefen.GardaZo
{
    /// <summary>
    /// Handler of the PathChanged events of the engine and the controls.
    /// </summary>
    public delegate void PathChanged(object sender, FileSystemPathEventArgs args);
}
