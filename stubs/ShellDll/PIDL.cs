// Stand-in for the Windows shell: an ID list over the local file system. Each item is a 2-byte
// byte count (counting itself) followed by one path segment in UTF-8; a zero count ends the list.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace pelmefen.ShellDll
{
    public class PIDL
    {
        private IntPtr m_pidl;

        public PIDL(IntPtr pidl, bool clone)
        {
            m_pidl = clone ? Create(GetNames(pidl)) : pidl;
        }

        public PIDL(PIDL pidl, bool clone) : this(pidl.Ptr, clone)
        {
        }

        public IntPtr Ptr
        {
            get { return m_pidl; }
        }

        public void Append(IntPtr items)
        {
            List<string> names = GetNames(m_pidl);
            names.AddRange(GetNames(items));
            m_pidl = Create(names);
        }

        /// <summary>
        /// False for the root; else the list without its last item and that last item.
        /// </summary>
        public static bool SplitPidl(IntPtr pidl, out IntPtr parent, out IntPtr last)
        {
            List<string> names = GetNames(pidl);
            if (names.Count == 0)
            {
                parent = IntPtr.Zero;
                last = IntPtr.Zero;
                return false;
            }
            last = Create(names.GetRange(names.Count - 1, 1));
            names.RemoveAt(names.Count - 1);
            parent = Create(names);
            return true;
        }

        internal static List<string> GetNames(IntPtr pidl)
        {
            List<string> names = new List<string>();
            if (pidl == IntPtr.Zero)
            {
                return names;
            }
            int offset = 0;
            int size;
            while ((size = (ushort)Marshal.ReadInt16(pidl, offset)) != 0)
            {
                byte[] name = new byte[size - 2];
                Marshal.Copy(pidl + offset + 2, name, 0, name.Length);
                names.Add(Encoding.UTF8.GetString(name));
                offset += size;
            }
            return names;
        }

        internal static IntPtr Create(IList<string> names)
        {
            List<byte> bytes = new List<byte>();
            foreach (string name in names)
            {
                byte[] item = Encoding.UTF8.GetBytes(name);
                bytes.AddRange(BitConverter.GetBytes((ushort)(item.Length + 2)));
                bytes.AddRange(item);
            }
            bytes.Add(0);
            bytes.Add(0);
            IntPtr pidl = Marshal.AllocCoTaskMem(bytes.Count);
            Marshal.Copy(bytes.ToArray(), 0, pidl, bytes.Count);
            return pidl;
        }

        internal static string GetPath(IntPtr pidl)
        {
            return "/" + String.Join("/", GetNames(pidl));
        }
    }
}
