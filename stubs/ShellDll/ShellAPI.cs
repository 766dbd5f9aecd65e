// Stand-in for the Windows shell: the shell functions the library calls, over the local file
// system. The desktop is the root "/", and ID lists are those of PIDL.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace pelmefen.ShellDll
{
    public static class ShellAPI
    {
        internal const int E_FAIL = unchecked((int)0x80004005);

        // Not readonly: callers pass it by ref.
        public static Guid IID_IShellFolder = typeof(IShellFolder).GUID;

        public static int cbFileInfo = Marshal.SizeOf(typeof(SHFILEINFO));

        [Flags]
        public enum SHCONTF
        {
            FOLDERS = 0x20,
            NONFOLDERS = 0x40
        }

        [Flags]
        public enum SHGFI
        {
            SMALLICON = 0x1,
            PIDL = 0x8,
            ICON = 0x100,
            DISPLAYNAME = 0x200,
            TYPENAME = 0x400,
            SYSICONINDEX = 0x4000
        }

        [Flags]
        public enum FILE_ATTRIBUTE
        {
        }

        /// <summary>
        /// Lacks the dwAttributes field that the shell's structure has between iIcon and
        /// szDisplayName.
        /// </summary>
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public string szDisplayName;
            public string szTypeName;
        }

        public static int SHGetDesktopFolder(out IntPtr ppshf)
        {
            ppshf = Marshal.GetIUnknownForObject(new FileSystemFolder("/"));
            return 0;
        }

        public static int SHParseDisplayName(string pszName, IntPtr pbc, out IntPtr ppidl, uint sfgaoIn, out uint psfgaoOut)
        {
            psfgaoOut = 0;
            ppidl = IntPtr.Zero;
            if (String.IsNullOrEmpty(pszName) || !(Directory.Exists(pszName) || File.Exists(pszName)))
            {
                return E_FAIL;
            }
            // Ignores pbc and sfgaoIn and leaves psfgaoOut 0, where the shell fills in the
            // attributes asked for.
            ppidl = PIDL.Create(System.IO.Path.GetFullPath(pszName).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            return 0;
        }

        /// <summary>
        /// Always succeeds; the shell returns false when the list names no file-system item.
        /// </summary>
        public static bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath)
        {
            pszPath.Length = 0;
            pszPath.Append(PIDL.GetPath(pidl));
            return true;
        }

        /// <summary>
        /// Reads pszPath as an absolute ID list (SHGFI.PIDL).
        /// </summary>
        public static IntPtr SHGetFileInfo(IntPtr pszPath, FILE_ATTRIBUTE dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags)
        {
            List<string> names = PIDL.GetNames(pszPath);
            string path = PIDL.GetPath(pszPath);
            bool isFolder = Directory.Exists(path);

            if ((uFlags & SHGFI.DISPLAYNAME) != 0)
            {
                psfi.szDisplayName = names.Count == 0 ? "/" : names[names.Count - 1];
            }
            if ((uFlags & SHGFI.TYPENAME) != 0)
            {
                string extension = System.IO.Path.GetExtension(path).TrimStart('.').ToUpperInvariant();
                psfi.szTypeName = isFolder ? "File folder" : (extension.Length == 0 ? "File" : extension + " File");
            }
            if ((uFlags & SHGFI.SYSICONINDEX) != 0)
            {
                psfi.iIcon = isFolder ? ShellImageList.FolderIndex : ShellImageList.FileIndex;
            }
            if ((uFlags & SHGFI.ICON) != 0)
            {
                int size = (uFlags & SHGFI.SMALLICON) != 0 ? 16 : 32;
                using (Bitmap image = ShellImageList.Draw(isFolder ? ShellImageList.FolderIndex : ShellImageList.FileIndex, size))
                {
                    psfi.hIcon = image.GetHicon();
                }
            }
            // A fixed 1, where the shell returns the system image list's handle when SYSICONINDEX
            // is asked.
            return new IntPtr(1);
        }

        /// <summary>
        /// Under Mono an icon handle from Bitmap.GetHicon is a GDI+ image of libgdiplus.
        /// </summary>
        public static bool DestroyIcon(IntPtr hIcon)
        {
            return GdipDisposeImage(hIcon) == 0;
        }

        [DllImport("gdiplus")]
        private static extern int GdipDisposeImage(IntPtr image);
    }
}
