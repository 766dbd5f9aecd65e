/*
 * Wraps one shell namespace item, built from its parent folder's ID list plus its own item ID, and
 * reports its caption, type name, path, icon and file size through Win32 shell calls. The
 * constructor reads the path and display name at once. The icon, icon index and size are read on
 * first use and cached, with -1 or null marking a value not yet loaded. The icon handle is kept so
 * the finalizer can free it.
 */
using System;
using System.Text;
using System.Drawing;
using pelmefen.ShellDll;

namespace pelmefen.GardaZo
{
    public class ShellItem : IComparable
    {
        /// <summary>
        /// Native icon handle from the last icon fetch; Icon.FromHandle does not take ownership of
        /// it, so the finalizer destroys it.
        /// </summary>
        private IntPtr            m_hIcon            = IntPtr.Zero;
        private StringBuilder     m_path             = new StringBuilder(256);
        private PIDL              m_pidl             = null;
        private string            m_caption          = "";
        private Icon              m_icon             = null;
        private int               m_iconIndex        = -1;
        private string            m_type             = "";
        private bool              m_isFolder         = false;
        /// <summary>
        /// -1 means the size has not been read. It stays -1 for folders and for files whose size
        /// could not be read, so those reads are retried on every access.
        /// </summary>
        private long              m_length           = -1;
        private string            m_formattedLength  = null;
        private string[]          m_sizeSuffixes     = new string[] { "B", "KB", "MB", "GB" };
        private IntPtr            m_folderPidl       = IntPtr.Zero;
        private IntPtr            m_itemPidl         = IntPtr.Zero;
        private bool              m_selected         = false;

        public ShellItem(PIDL pidl, IntPtr folderPidl, IntPtr itemPidl)
        {
            //Append our Item PIDL to our end of the folder PIDL.
            m_pidl = new PIDL(pidl, true);
            m_pidl.Append(itemPidl);

            ShellAPI.SHGetPathFromIDList(m_pidl.Ptr, m_path);

            // An item counts as a folder whenever its path is not an existing file, which also
            // covers items that have no file-system path.
            if (System.IO.File.Exists(this.Path))
                this.IsFolder = false;
            else
                this.IsFolder = true;

            this.FolderPidl = folderPidl;
            this.ItemPidl = itemPidl;
            this.m_caption = "";
            this.m_type = "";
            this.m_iconIndex = -1;
            this.Selected = false;
            // Set through the field rather than the Length setter, so the file size is not read
            // until something asks for it.
            this.m_length = -1;

            RetrieveDisplayName();
        }


        ~ShellItem()
        {
            if (m_hIcon != IntPtr.Zero)
                ShellAPI.DestroyIcon(m_hIcon);
        }


        public PIDL Pidl
        {
            get { return m_pidl; }
        }

        public string Caption
        {
            get { return m_caption; }
        }

        public string Path
        {
            get { return m_path.ToString(); }
        }

        public int IconIndex
        {
            get
            {
                // Loaded lazily; RetrieveSmallIcon also fills this index, so reading Icon first
                // saves this call.
                if (m_iconIndex == -1)
                    RetrieveSmallIconInfo();
                return m_iconIndex;
            }
        }

        public Icon Icon
        {
            get
            {
                // If the shell returns no icon handle, m_icon stays null and the next read asks
                // the shell again.
                if (m_icon == null)
                    RetrieveSmallIcon();

                return m_icon;
            }
        }

        public string Type
        {
            get { return m_type; }
        }

        public IntPtr FolderPidl
        {
            get { return m_folderPidl; }
            set { m_folderPidl = value; }
        }

        public IntPtr ItemPidl
        {
            get { return m_itemPidl; }
            set { m_itemPidl = value; }
        }

        public bool IsFolder
        {
            get { return m_isFolder; }
            set { m_isFolder = value; }
        }

        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        public long Length
        {
            get { return m_length; }
            set
            {
                m_length = value;
                // Assigning -1 forces a fresh read; RetrieveFileSizeInfo then assigns the real
                // size, which is never -1, so the setter does not run the read a second time.
                if (m_length == -1)
                    RetrieveFileSizeInfo();
            }
        }

        /// <summary>
        /// Stays null for folders, since size is only read for files, and while a file's size
        /// can't be read.
        /// </summary>
        public string FormatedLength
        {
            get
            {
                if (m_length == -1) RetrieveFileSizeInfo();
                return m_formattedLength;
            }
        }


        private void RetrieveDisplayName()
        {
            ShellAPI.SHFILEINFO fi = new ShellAPI.SHFILEINFO();
            // The PIDL flag makes the shell treat the first argument as an ID list rather than a
            // path string; one call returns both the display name and the type name.
            ShellAPI.SHGetFileInfo(m_pidl.Ptr,
                                   0,
                                   ref fi,
                                   ShellAPI.cbFileInfo,
                                   ShellAPI.SHGFI.DISPLAYNAME | ShellAPI.SHGFI.PIDL | ShellAPI.SHGFI.TYPENAME);

            m_caption = fi.szDisplayName;
            m_type = fi.szTypeName;
        }


        private void RetrieveFileSizeInfo()
        {
            if (!IsFolder)
            {
                // Any I/O failure, such as a missing file or denied access, is swallowed and
                // leaves the length at -1 and the formatted text null.
                try
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(this.Path);
                    this.Length = fi.Length;
                    FormatFileSize();
                }
                catch (System.Exception)
                {
                }
            }
        }


        private void FormatFileSize()
        {
            double formattedSize = m_length;
            int suffixIdx = 0;
            // Divides by 1024 until the value is below 1024 or the last suffix is reached; for
            // example, 1536 bytes becomes 1.5 and prints as "1.5 KB", while 5 TB stops at "5120
            // GB".
            while (formattedSize >= 1024.0 && suffixIdx + 1 < m_sizeSuffixes.Length)
            {
                suffixIdx++;
                formattedSize /= 1024.0;
            }
            // Keeps at most two decimals and drops trailing zeros, so 1024 bytes prints as "1 KB";
            // the decimal separator follows the current culture.
            m_formattedLength = String.Format("{0:0.##} {1}", formattedSize, m_sizeSuffixes[suffixIdx]);
        }


        private void RetrieveSmallIconInfo()
        {
            ShellAPI.SHGFI flags = ShellAPI.SHGFI.PIDL | ShellAPI.SHGFI.SYSICONINDEX;
            ShellAPI.SHFILEINFO fi = new ShellAPI.SHFILEINFO();
            ShellAPI.SHGetFileInfo(m_pidl.Ptr,
                                   0,
                                   ref fi,
                                   ShellAPI.cbFileInfo,
                                   flags);

            m_iconIndex = fi.iIcon;
        }

        private void RetrieveSmallIcon()
        {
            ShellAPI.SHGFI flags = ShellAPI.SHGFI.PIDL | ShellAPI.SHGFI.SYSICONINDEX;
            ShellAPI.SHFILEINFO fi = new ShellAPI.SHFILEINFO();
            ShellAPI.SHGetFileInfo(m_pidl.Ptr,
                                   0,
                                   ref fi,
                                   ShellAPI.cbFileInfo,
                                   flags | ShellAPI.SHGFI.SMALLICON | ShellAPI.SHGFI.ICON);

            m_iconIndex = fi.iIcon;
            if (fi.hIcon != IntPtr.Zero)
            {
                m_icon = Icon.FromHandle(fi.hIcon);

            }
            m_hIcon = fi.hIcon;

        }


        #region IComparable Members

        public int CompareTo(object o)
        {
            if (!(o is ShellItem))
                throw new Exception("The object bust be a ShellItem");

            ShellItem i2 = (ShellItem)o;

            // Two items of the same kind sort by caption using culture-aware string comparison,
            // and a folder always sorts before a file.
            if (this.IsFolder && i2.IsFolder)
                return this.Caption.CompareTo(i2.Caption);

            if (!this.IsFolder && !i2.IsFolder)
                return this.Caption.CompareTo(i2.Caption);

            if (this.IsFolder)
                return -1;

            if (i2.IsFolder)
                return 1;

            return 0;
        }

        #endregion
    }
}
