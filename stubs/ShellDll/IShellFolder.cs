// Stand-in for the Windows shell: the folder interface the library binds and enumerates through.
using System;

namespace pelmefen.ShellDll
{
    public interface IShellFolder
    {
        /// <summary>
        /// Binds a list relative to this folder: 0 and that folder for a directory, else non-zero.
        /// </summary>
        int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

        /// <summary>
        /// An IEnumIDList of one-item lists; non-zero when the folder can't be read.
        /// </summary>
        int EnumObjects(IntPtr hwnd, ShellAPI.SHCONTF grfFlags, out IntPtr ppenumIDList);
    }
}
