// Stand-in for the Windows shell: a folder of the local file system and its enumerator, handed
// out as COM pointers made with Marshal.GetIUnknownForObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace pelmefen.ShellDll
{
    internal class FileSystemFolder : IShellFolder
    {
        private string m_path;

        public FileSystemFolder(string path)
        {
            m_path = path;
        }

        /// <summary>
        /// Ignores pbc and riid and always hands back a folder, whereas the shell returns the
        /// interface riid asks for.
        /// </summary>
        public int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv)
        {
            string path = m_path;
            foreach (string name in PIDL.GetNames(pidl))
            {
                path = System.IO.Path.Combine(path, name);
            }
            if (!Directory.Exists(path))
            {
                ppv = IntPtr.Zero;
                return ShellAPI.E_FAIL;
            }
            ppv = Marshal.GetIUnknownForObject(new FileSystemFolder(path));
            return 0;
        }

        public int EnumObjects(IntPtr hwnd, ShellAPI.SHCONTF grfFlags, out IntPtr ppenumIDList)
        {
            List<string> entries = new List<string>();
            try
            {
                if ((grfFlags & ShellAPI.SHCONTF.FOLDERS) != 0)
                {
                    entries.AddRange(Directory.GetDirectories(m_path));
                }
                if ((grfFlags & ShellAPI.SHCONTF.NONFOLDERS) != 0)
                {
                    entries.AddRange(Directory.GetFiles(m_path));
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                ppenumIDList = IntPtr.Zero;
                return ShellAPI.E_FAIL;
            }
            ppenumIDList = Marshal.GetIUnknownForObject(new FileSystemEnum(entries.ConvertAll(System.IO.Path.GetFileName)));
            return 0;
        }
    }

    internal class FileSystemEnum : IEnumIDList
    {
        private List<string> m_names;
        private int m_next;

        public FileSystemEnum(List<string> names)
        {
            m_names = names;
        }

        /// <summary>
        /// Fetches at most one item whatever celt asks; the shell's enumerator fills up to celt
        /// items.
        /// </summary>
        public int Next(int celt, out IntPtr rgelt, out int pceltFetched)
        {
            if (m_next >= m_names.Count)
            {
                rgelt = IntPtr.Zero;
                pceltFetched = 0;
                return 1;
            }
            rgelt = PIDL.Create(m_names.GetRange(m_next++, 1));
            pceltFetched = 1;
            return 0;
        }
    }
}
