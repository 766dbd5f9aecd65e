/*
 * A ListView in virtual mode that shows a LocalFilesEngine's items. The ListView stores no rows;
 * it asks for each one through RetrieveVirtualItem, which builds it from engine.Items. The
 * engine's ListChanged resets VirtualListSize and repaints. Icons come from the shell's system
 * image lists, attached once the handle exists and indexed by each item's IconIndex. Activating a
 * folder or pressing Backspace navigates through the engine and then focuses the first row; path
 * changes are passed on as this control's PathChanged.
 */
using System;

using System.Windows.Forms;
using System.ComponentModel;

using pelmefen.ShellDll;
using pelmefen.GardaZo.Events;

namespace pelmefen.GardaZo
{
    [DesignerCategory("code")]
    public class FileListView : ListView
    {

#region Fields


        //объект, управляющий работой элемента управления
        private BaseEngine engine = new LocalFilesEngine(IntPtr.Zero);

        //контейнер иконок
        private ImageList imageList = new ImageList();

        public event PathChanged PathChanged;
        #endregion

#region Public methods&props

        public FileListView()
        {
            // In virtual mode every row is requested through RetrieveVirtualItem, so that handler
            // must supply an item for each index the view asks for.
            this.VirtualMode = true;

            //подключение обработчиков событий
            engine.ListChanged += new EventHandler(EngineListChanged);
            engine.ListBeforeChanged += new EventHandler(EngineBeforeListChanged);
            engine.PathChanged += new PathChanged(EnginePathChangedMessage);
            this.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.FileSystemVirtualItemHandler);
            this.SearchForVirtualItem += new SearchForVirtualItemEventHandler(this.FileSystemSearchForVirtualItemHandler);
            // ItemActivate covers a double-click and Enter on an item.
            this.ItemActivate += new EventHandler(this.FileSystemDblClickHandler);
            // The system image lists need the window handle, so they are attached when it is
            // created.
            this.HandleCreated += new EventHandler(OnViewHandleCreated);

            // Details view fills the Size and Type subitems in the order these columns are made.
            CreateColumns();
        }

        public string Path
        {
            set { engine.Path = value; }
            get { return engine.Path; }
        }

        [Browsable(false)]
        public ShellItemCollection FileSystemItems
        {
            get { return engine.Items; }
        }

        [Browsable(false)]
        public int FileSystemItemsCount
        {
            get { return engine.Items.Count; }
        }

        [Browsable(false)]
        public ShellItem FileSystemFocusedItem
        {
            get
            {
                if (engine.FocusedIndex < 0 || engine.FocusedIndex >= FileSystemItemsCount)
                {
                    return null;
                }
                else
                {
                    return engine.Items[engine.FocusedIndex];
                }
            }
        }

        [Browsable(false)]
        public BaseEngine Engine
        {
            get { return engine; }
        }


        protected void EngineListChanged(object sender, EventArgs args)
        {
            // Tells the ListView how many rows to request from now on.
            VirtualListSize = engine.ItemsCount;
            this.Refresh();
            this.Invalidate();
        }

        protected void EngineBeforeListChanged(object sender, EventArgs args)
        {
            // This collection is emptied on each list change; rows draw their icons from the
            // system image lists instead.
            imageList.Images.Clear();
        }

        protected void EnginePathChangedMessage(object sender, FileSystemPathEventArgs args)
        {
            if (PathChanged != null)
            {
                PathChanged(this, new FileSystemPathEventArgs(args.Path));
            }
        }

#endregion

        //Метод, получающий информацию о файле (размер, имя, иконку) и заносящий её в ListView
        private void FileSystemVirtualItemHandler(object sender, RetrieveVirtualItemEventArgs e)
        {
            // When the size is stale, it is brought back in step with the engine. An empty item is
            // returned because the ListView requires e.Item to be set.
            if (VirtualListSize != engine.ItemsCount)
            {
                VirtualListSize = engine.ItemsCount;
                e.Item = new ListViewItem();
                return;
            }

            if (e.ItemIndex >= 0 && e.ItemIndex < engine.ItemsCount)
            {
                // IconIndex indexes into the system image lists attached in OnViewHandleCreated.
                e.Item = new ListViewItem(engine.Items[e.ItemIndex].Caption, engine.Items[e.ItemIndex].IconIndex);
                // Subitems are added only in Details view, in column order: size, then type.
                if (View == View.Details)
                {
                    e.Item.SubItems.Add(engine.Items[e.ItemIndex].FormatedLength);
                    e.Item.SubItems.Add(engine.Items[e.ItemIndex].Type);
                }
            }
        }

        //Обработка событий, требующие быстрого выбора (поиска) элементов (например, по первой букве)
        private void FileSystemSearchForVirtualItemHandler(object sender, SearchForVirtualItemEventArgs e)
        {
            // From StartIndex to the end, then from the top; e.Index stays as it is when nothing
            // matches.
            for (int n = 0; n < engine.ItemsCount; n++)
            {
                // Wraps around: with 5 items and StartIndex 3 it checks 3, 4, 0, 1, 2. An empty
                // list skips the loop, so there is no modulo by zero.
                int i = (e.StartIndex + n) % engine.ItemsCount;
                string caption = engine.Items[i].Caption;
                // Matching ignores case and is ordinal; prefix matching is used for typing ahead.
                if (e.IsPrefixSearch ? caption.StartsWith(e.Text, StringComparison.OrdinalIgnoreCase)
                                     : String.Equals(caption, e.Text, StringComparison.OrdinalIgnoreCase))
                {
                    e.Index = i;
                    return;
                }
            }
        }

        //Назначение системного контейнера иконок управляемым контейнерам иконок ListView
        private void OnViewHandleCreated(object o, EventArgs e)
        {
            ShellImageList.SetSmallImageList(this);
            ShellImageList.SetLargeImageList(this);
        }

        //Снимает выделение и устанавливает первый пункт активным и при необходимости - видимым
        private void MakeFirstActiveItem()
        {
            this.SelectedIndices.Clear();
            if (engine.Items.Count > 0)
            {
                // In virtual mode, Items[0] is produced by RetrieveVirtualItem.
                this.FocusedItem = this.Items[0];
                if ( !(View == View.LargeIcon)
                   & !(View == View.SmallIcon)
                   & !(View == View.Tile) )
                {
                    // TopItem can't be set in LargeIcon, SmallIcon or Tile views, so it is set
                    // only in the other views.
                    this.TopItem = this.Items[0];
                }
            }
        }

        //Создает колонки для элемента просмотра
        private void CreateColumns()
        {
            this.Columns.Clear();

            ColumnHeader column = new ColumnHeader();
            column.Text = "File name";
            column.Width = 250;
            this.Columns.Add(column);

            column = new ColumnHeader();
            column.Text = "Size";
            column.Width = 100;
            this.Columns.Add(column);

            column = new ColumnHeader();
            column.Text = "Type";
            column.Width = 100;
            this.Columns.Add(column);
        }

        //Обработчик события двойного клика на ListView.Item'е
        private void FileSystemDblClickHandler(object sender, EventArgs e)
        {
            if (FocusedItem.Index < 0 || FocusedItem.Index >= FileSystemItemsCount)
            {
                return;
            }

            // The engine field is always a LocalFilesEngine here, so the cast holds.
            if ( engine[FocusedItem.Index].IsFolder)
            {
                ((LocalFilesEngine)engine).OneLevelDown(FocusedItem.Index);
                MakeFirstActiveItem();
                this.Refresh();
            }
        }
        protected override bool IsInputKey(Keys keyData)
        {
            Keys pureKeyCode = keyData & Keys.KeyCode;

            // Backspace goes up a level and resets the selection, and returns true so the key
            // isn't processed further. Other keys keep the default behaviour.
            if (pureKeyCode == Keys.Back)
            {
                engine.OneLevelUp();
                MakeFirstActiveItem();
                return true;
            }
            else
            {
                return base.IsInputKey(keyData);
            }
        }

        // Mono asks IsInputKey twice for one key press (from PreProcessMessage and again after
        // it), which would act on the key twice; answered here, it is asked once.
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            e.IsInputKey = IsInputKey(e.KeyData);
            base.OnPreviewKeyDown(e);
        }

        public void OneLevelUp()
        {
            // Unlike Backspace, this doesn't move the focus back to the first row.
            this.engine.OneLevelUp();
        }

    }


}
