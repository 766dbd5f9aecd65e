/*
 * Backs the engine with Windows shell folders through COM. It keeps the desktop IShellFolder for
 * binding PIDLs that start at the desktop, plus the current folder's IShellFolder and its PIDL.
 * Each navigation updates currFolder and currPidl and reports the path through PathChangedTo:
 * SetPath parses a path string, OneLevelDown enters an item and OneLevelUp splits the PIDL.
 * UpdateFileList then enumerates the folder's children into items between StartUpdate and
 * EndUpdate, so views reset before the refill and lay out after it. Items are sorted by name after
 * every enumeration.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

using pelmefen.ShellDll;

namespace pelmefen.GardaZo
{
    class LocalFilesEngine : BaseEngine
    {
        private IntPtr MainWnd
        {
            get
            {
                return mainWnd;
            }
            set
            {
                mainWnd = value;
            }
        }

        /// <summary>
        /// The desktop folder; PIDLs from SHParseDisplayName and from SplitPidl's head are bound
        /// through it.
        /// </summary>
        private IShellFolder mainFolder;
        private IShellFolder currFolder;
        private IntPtr currFolderPtr;
        private PIDL currPidl;
        /// <summary>
        /// Owner window passed to EnumObjects; only the constructor sets it, and it sets
        /// IntPtr.Zero.
        /// </summary>
        private IntPtr mainWnd;

        public unsafe LocalFilesEngine(IntPtr shellFolderPtr)
        {
            MainWnd = IntPtr.Zero;

            IntPtr desktop;
            //Desktop folder - extract Ptr to IShellFolder Interface
            ShellAPI.SHGetDesktopFolder(out desktop);
            // GetObjectForIUnknown wraps the raw COM pointer in a managed interface.
            mainFolder = (IShellFolder)Marshal.GetObjectForIUnknown(desktop);
            // A zero pointer means the desktop; any other value is used as an IShellFolder
            // pointer.
            if (shellFolderPtr == IntPtr.Zero)
            {
                ShellAPI.SHGetDesktopFolder(out currFolderPtr);
            }
            else
            {
                currFolderPtr = shellFolderPtr;
            }
            currFolder = (IShellFolder)Marshal.GetObjectForIUnknown(currFolderPtr);
            // A zero PIDL stands for the desktop; OneLevelUp uses the same value when it falls
            // back to the desktop.
            currPidl = new PIDL(IntPtr.Zero, false);
        }


        public override void UpdateFileList()
        {
            // StartUpdate lets views reset before items are cleared: FileExplorer shrinks its
            // scroll area and FileListView clears its image list.
            StartUpdate();
            EnumFiles();
            EndUpdate();
        }

        public void OneLevelDown(int focusedIndex)
        {
            if (focusedIndex < 0 || focusedIndex > ItemsCount)
            {
                throw new Exception("Item out of range");
            }

            // The item's FolderPidl is treated as an IShellFolder pointer; zero falls back to the
            // desktop.
            IntPtr shellFolder = this[focusedIndex].FolderPidl;
            PIDL pidl = this[focusedIndex].Pidl;

            if (shellFolder == IntPtr.Zero)
            {
                ShellAPI.SHGetDesktopFolder(out currFolderPtr);
            }
            else
            {
                currFolderPtr = shellFolder;
            }
            currFolder = (IShellFolder)Marshal.GetObjectForIUnknown(currFolderPtr);
            currPidl = pidl;

            // Must come before UpdatePath: history pushes currentPath, which still holds the path
            // being left until PathChangedTo replaces it.
            base.SavePathToHistory(true);
            UpdatePath();
            this.UpdateFileList();
        }

        public override void OneLevelUp()
        {
            IntPtr head, tail;
            // When SplitPidl yields a head, that head becomes the current PIDL and is bound
            // through the desktop folder. If the binding fails, currFolder keeps its previous
            // value.
            if (PIDL.SplitPidl(currPidl.Ptr, out head, out tail))
            {
                currPidl = new PIDL(head, true);
                IntPtr ppv;
                if (mainFolder.BindToObject(head, IntPtr.Zero, ref ShellAPI.IID_IShellFolder, out ppv) == 0)
                {
                    currFolder = (IShellFolder)Marshal.GetObjectForIUnknown(ppv);
                }
            }
            else
            {
                // When no split is possible, the engine falls back to the desktop.
                ShellAPI.SHGetDesktopFolder(out currFolderPtr);
                currFolder = (IShellFolder)Marshal.GetObjectForIUnknown(currFolderPtr);
                currPidl = new PIDL(IntPtr.Zero, false);
            }

            // Going up records no history.
            UpdatePath();
            this.UpdateFileList();
        }

        public override bool SetPath(string sPath, bool clearHystory)
        {
            // History is saved and currentPath set before parsing, so the path is recorded on both
            // the success and the failure branch.
            base.SetPath(sPath, clearHystory);

            // SHParseDisplayName returns 0 (S_OK) on success, with a PIDL from the COM task
            // allocator that is freed with FreeCoTaskMem.
            IntPtr pidl;
            uint eaten;

            //Переводим строку пути в pidl
	        if (ShellAPI.SHParseDisplayName(sPath, IntPtr.Zero, out pidl, 0, out eaten) == 0)
	        {
                IntPtr ppv;
                // Bound through the desktop folder, since the parsed PIDL starts at the desktop.
                if (mainFolder.BindToObject(pidl, IntPtr.Zero, ref ShellAPI.IID_IShellFolder, out ppv) == 0)
                {
                    currFolder = (IShellFolder)Marshal.GetObjectForIUnknown(ppv);
                }
                else
                {
                    // A path that parses but can't be bound as a folder leaves currFolder,
                    // currPidl and the list as they were, and reports PathNotFound.
                    RaiseMessage(FileEngineMessages.PathNotFound);
                    Marshal.FreeCoTaskMem(pidl);
                    return false;
                }

                currPidl = new PIDL(pidl, true);
                Marshal.FreeCoTaskMem(pidl);
                PathChangedTo(sPath);
            }
	        else
	        {
                // A path that can't be parsed sends the view to the desktop, with an empty path
                // string, and the list is refreshed.
                RaiseMessage(FileEngineMessages.PathNotFound);

                ShellAPI.SHGetDesktopFolder(out currFolderPtr);
                currFolder = (IShellFolder)Marshal.GetObjectForIUnknown(currFolderPtr);
                currPidl = new PIDL(IntPtr.Zero, false);
                PathChangedTo("");
                UpdateFileList();
                return false;
	        }

            UpdateFileList();
            return true;
        }

        private void UpdatePath()
        {
            StringBuilder path = new StringBuilder(256);
            // The 256-character buffer receives the file system path of currPidl, which
            // PathChangedTo then stores and announces.
            ShellAPI.SHGetPathFromIDList(currPidl.Ptr, path);

            PathChangedTo(path.ToString());
        }

        public override Icon GetItemIcon(int index)
        {
            // Returns the item's own icon; FileExplorer draws it when it isn't null.
            return items[index].Icon;
        }

        private void EnumFiles()
        {
            // Enumerate the item's PIDLs and insert items to the list
	        ShellAPI.SHCONTF grfFlags = ShellAPI.SHCONTF.FOLDERS | ShellAPI.SHCONTF.NONFOLDERS;
            IntPtr ppenumIDList = IntPtr.Zero;

            // Focus and hover are reset with the list, so no view keeps indices into the old
            // items.
            items.Clear();
            focusedIndex = -1;
            hoveredIndex = -1;

            // The AppStarting cursor shows during enumeration, and the finally block restores the
            // default cursor even when an exception escapes.
            Cursor.Current = Cursors.AppStarting;

            try
            {
                // EnumObjects returns 0 on success; any other result leaves the list empty.
                if (currFolder.EnumObjects(MainWnd, grfFlags, out ppenumIDList) == 0)
                {
                    IEnumIDList idList = (IEnumIDList)Marshal.GetObjectForIUnknown(ppenumIDList);
                    // The managed wrapper holds its own reference, so the raw pointer returned by
                    // EnumObjects is released here.
                    Marshal.Release(ppenumIDList);

                    IntPtr item;
                    Int32 num;
                    // Fetches one PIDL per call and stops when Next returns non-zero or delivers
                    // fewer than one item.
                    while (idList.Next(1, out item, out num) == 0 && num == 1)
                    {
                        // An exception for one child skips only that child; enumeration goes on.
                        try {
                            IntPtr pcFolder;
                            if (currFolder.BindToObject(item, IntPtr.Zero, ref ShellAPI.IID_IShellFolder, out pcFolder) == 0)
                            {
                                items.Add(new ShellItem(currPidl, pcFolder, item));
                            }
                            else
                            {
                                items.Add(new ShellItem(currPidl, pcFolder, item));
                            }
                        }
                        catch (Exception){}
                    }
                }
            }
            catch(InvalidOperationException)
            {
                // Items added before the failure stay in the list and are still sorted below.
                MessageBox.Show("Can't load contents");                
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Sorted after enumeration, so the indices views use follow name order.
            items.Sort(SortBy.Name);
        }
    }
}
