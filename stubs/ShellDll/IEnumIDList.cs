// Stand-in for the Windows shell: the enumerator of a folder's items.
using System;

namespace pelmefen.ShellDll
{
    public interface IEnumIDList
    {
        /// <summary>
        /// 0, the next item and 1; at the end 1 and 0.
        /// </summary>
        int Next(int celt, out IntPtr rgelt, out int pceltFetched);
    }
}
