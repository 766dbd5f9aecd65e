/*
 * Carries the new location string to PathChanged handlers; the engine creates it, and each view
 * forwards a new instance with the same path.
 */
using System;

namespace pelmefen.GardaZo.Events
{
    public class FileSystemPathEventArgs: EventArgs
    {
        string path;

        public string Path
        {
            set { path = value; }
            get { return path; }
        }

        public FileSystemPathEventArgs(string path)
        {
            this.Path = path;
        }
    }
}
