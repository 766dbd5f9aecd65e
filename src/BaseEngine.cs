/*
 * Keeps the state of a file browser: the item list, the focused and hovered indices, the current
 * path, and back and forward history. Views subscribe to its events. Derived engines override
 * UpdateFileList, GetItemIcon, OneLevelUp and SetPath. They call StartUpdate before refilling
 * items, EndUpdate after it, and PathChangedTo once the location changes. SetPath pushes the path
 * being left onto the back list, and GoBack and GoForvard shuffle entries between the two lists,
 * calling SetPath with clearHystory false so the forward list is kept.
 */
using System;
using System.Collections.Generic;

using pelmefen.GardaZo.Events;


namespace pelmefen.GardaZo
{
    public class BaseEngine
    {
#region Fields

        /// <summary>
        /// Shared with derived engines, which fill it; views read it through Items and the indexer.
        /// </summary>
        protected ShellItemCollection items = new ShellItemCollection();
        /// <summary>
        /// -1 means no item is hovered; focusedIndex uses the same rule, and a derived engine
        /// resets both to -1 when it refills the list.
        /// </summary>
        protected int hoveredIndex = -1;
        protected int focusedIndex = -1;

        /// <summary>
        /// Both lists keep the newest entry last. GoBack and GoForvard take from the end of the
        /// list.
        /// </summary>
        private List<string> back = new List<string>();
        private List<string> forvard = new List<string>();
        
        private string currentPath;        
        /// <summary>
        /// Caps the length of the back list; the constructor sets it to 20.
        /// </summary>
        private int depthOfHistory;

        public event EventHandler ListChanged;
        public event EventHandler ListBeforeChanged;
        public event PathChanged PathChanged;
        public event ErrorMessage ErrorMessage;
#endregion
#region Public methods&props
        //Конструктор
        public BaseEngine()
        {
            HistoryDepth = 20;
        }

        //Часть "внутренней" кухни
        public ShellItemCollection Items
        {
            get { return items; }
        }

        public string Path
        {
            // Clears forward history, so assigning a path starts a new branch of navigation.
            set { SetPath(value, true); }
            get { return currentPath; }
        }

        public int HistoryDepth
        {
            get { return depthOfHistory; }
            set { depthOfHistory = value; }
        }

        public int ItemsCount
        {
            get { return items.Count; }
        }

        public ShellItem this[int index]
        {
            get
            {
                // Valid indices run from 0 to Count-1; with 3 items, index 3 throws.
                if (index >= items.Count || index < 0)
                {
                    throw new Exception("Index is out of range");
                }
                return items[index];
            }
        }

        public int FocusedIndex
        {
            get { return focusedIndex; }
            set { focusedIndex = value; }
        }

        public int HoveredIndex
        {
            get { return hoveredIndex; }
            set { hoveredIndex = value; }
        }

        /// <summary>
        /// Returns the list itself, so a caller that edits it changes what GoBack will do.
        /// </summary>
        public List<string> BackHistory
        {
            get { return back; }
        }

        public List<string> ForvardHistory
        {
            get { return forvard; }
        }


        //Логика работы либы
        virtual public void UpdateFileList()
        {
        }

        virtual public System.Drawing.Icon GetItemIcon(int index)
        {
            // The base engine has no icons; FileExplorer skips drawing an icon when it gets null.
            return null;
        }

        //Для замены строки пути
        virtual public void OneLevelUp()
        {
        }

        virtual public bool SetPath(string sPath, bool clearHystory)
        {
            // History is saved before currentPath is replaced, so the path being left is what gets
            // pushed.
            SavePathToHistory(clearHystory);
            currentPath = sPath;
            return true;
        }

        public void GoBack()
        {
            // Example: back [A, B], current C. B is taken, so back is [A] and forvard is [C].
            // SetPath(B) pushes C, giving back [A, C], and the last RemoveAt brings back to [A]
            // with B current.
            if (back.Count > 0)
            {
                // The target leaves back first; SetPath then pushes the current path onto back,
                // and that entry is dropped, since the current path goes onto forvard instead.
                string target = back[back.Count - 1];
                back.RemoveAt(back.Count - 1);
                forvard.Add(this.Path);
                SetPath(target, false);
                back.RemoveAt(back.Count - 1);
            }
        }

        public void GoForvard()
        {
            if (forvard.Count > 0)
            {
                // SetPath pushes the path being left onto back.
                SetPath(forvard[forvard.Count - 1], false);
                forvard.RemoveAt(forvard.Count - 1);
            }
        }
#endregion
#region Helper methods
        protected void SavePathToHistory(bool clearHystory)
        {
            // On the first navigation currentPath is null; there is no place to go back to.
            if (currentPath != null)
            {
                back.Add(currentPath);
            }

            // At most one entry is added per call, so one removal keeps the limit. With depth 20,
            // the 21st push drops the oldest path.
            if (back.Count > HistoryDepth)
            {
                back.RemoveAt(0);
            }

            // A navigation that isn't a back or forward step discards the paths that could have
            // been gone forward to.
            if (clearHystory)
            {
                forvard.Clear();
            }
        }

        //Методы, извещающие класс-представитель о событиях
        protected void StartUpdate()
        {
            // An event is null while no handler is attached, so it is checked before raising; the
            // same holds below.
            if (ListBeforeChanged != null)
            {
                ListBeforeChanged(this, new EventArgs());
            }
        }
        protected void EndUpdate()
        {
            if (ListChanged != null)
            {
                ListChanged(this, new EventArgs());
            }
        }
        protected void PathChangedTo(string sPath)
        {
            // Sets the path without touching history; callers save history themselves before
            // navigating.
            this.currentPath = sPath;
            if (PathChanged != null)
            {
                PathChanged(this, new FileSystemPathEventArgs(sPath));
            }
        }
        protected void RaiseMessage(FileEngineMessages message)
        {
            if (ErrorMessage != null)
            {
                ErrorMessage(this, new FileSystemErrorEventArgs(message));
            }
        }
#endregion
    }
}
