/*
 * A custom-drawn file list that places items in columns, filling each column top to bottom and
 * scrolling only sideways. Each index maps to a column index / rowsCount and a row index %
 * rowsCount. Painting, mouse hit testing, arrow keys and MakeVisible all use that mapping. Focus
 * and hover indices live in the engine and selection lives in each item's Selected flag. Single
 * items are redrawn at once through a Graphics taken from the window handle. Engine events drive
 * layout: ListBeforeChanged shrinks the scroll area, and ListChanged recomputes the column width
 * and scroll extent and repaints.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

using pelmefen.GardaZo.Events;

namespace pelmefen.GardaZo
{
    [DesignerCategory("code")]
    public class FileExplorer : UserControl
    {
#region Fields

        //объект, управляющий работой элемента управления
        private BaseEngine engine = new LocalFilesEngine(IntPtr.Zero);
        //фиксированная ширина колонки выделения (наведения) элемента управления в пикселях
        private int columnWidth = 40;
        //число элементов, помещающихся на странице
        private int rowsCount;
        //высота строки элемента управления
        private int rowHeight;

        public event PathChanged PathChanged;

#endregion

#region Public methods&props

        public FileExplorer()
        {
            this.InitializeComponent();

            // Reading Handle creates the window handle if needed, so the constructor can measure
            // text before the control is shown.
            using (Graphics g = Graphics.FromHwnd(this.Handle))
            {
                // The cast truncates before the padding is added: a height of 15.3 gives 15 + 4 =
                // 19.
                rowHeight = (int)g.MeasureString("Q", this.Font).Height + 4;
            }
            
            //подключение обработчиков событий
            engine.ListChanged += new EventHandler(EngineListChanged);
            engine.ListBeforeChanged += new EventHandler(EngineBeforeListChanged);
            engine.PathChanged += new PathChanged(EnginePathChangedMessage);
        }

        public string Path
        {
            get { return engine.Path; }
            // Goes through the engine's SetPath with history clearing; LocalFilesEngine then
            // parses the path and refills the list, which raises the events handled below.
            set { engine.Path = value; }
        }

        /// <summary>
        /// Hides the base Font so that setting it also remeasures rowHeight; rowsCount is still
        /// recomputed only in OnResize.
        /// </summary>
        public new Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                using (Graphics g = Graphics.FromHwnd(this.Handle))
                {
                    rowHeight = (int)g.MeasureString("Q", this.Font).Height + 4;
                }
            }
        }

        public ShellItemCollection FileSystemItems
        {
            get { return engine.Items; }
        }

        public int FileSystemItemsCount
        {
            get { return engine.Items.Count; }
        }

        public ShellItem FileSystemFocusedItem
        {
            get
            {
                // Gives null instead of throwing when nothing is focused or the index is past the
                // current list.
                if (engine.FocusedIndex < 0 || engine.FocusedIndex >= FileSystemItemsCount)
                {
                    return null;
                }
                else
                {
                    return this.FileSystemItems[engine.FocusedIndex];
                }
            }
        }

        public BaseEngine Engine
        {
            get { return engine; }
        }

        public void OneLevelUp()
        {
            engine.OneLevelUp();
        }

        public void ReadList()
        {
            this.engine.UpdateFileList();
        }

        //Сделать пункт меню выбранным и видимым
        public void MakeVisible(int index)
        {
            // Example: rowsCount 10, columnWidth 120, index 25 gives column 2 and position 240.
            // The view scrolls when that column starts left of the visible area or ends past its
            // right edge.
            int position = (index / rowsCount) * columnWidth;
            //Сдвиг картинки по горизонтали
            if ( position < Math.Abs(AutoScrollPosition.X)
                ||
                 (position + columnWidth) > Math.Abs(AutoScrollPosition.X) + this.Width )
            {
                // AutoScrollPosition is assigned positive values but reads back negative, which is
                // why the test above uses Math.Abs.
                this.AutoScrollPosition = new Point(position, AutoScrollPosition.Y);
            }
        }
#endregion

#region Private methods&members

#region Визуализация

        //Метод отрисовки одного пункта
        private void PaintItem(int index, bool isFocused, bool isHovered)
        {
            // Example: rowsCount 10, rowHeight 19, columnWidth 120. Index 23 lands in column 2 and
            // row 3, so i = 240 and j = 57 before the scroll offset moves them to client
            // coordinates.
            int i = (index / rowsCount) * columnWidth;
            int j = (index % rowsCount) * rowHeight;

            i += this.AutoScrollPosition.X;
            j += this.AutoScrollPosition.Y;

            // Draws outside the paint cycle, so hover and focus changes show at once without a
            // full Invalidate.
            using (Graphics g = Graphics.FromHwnd(this.Handle))
            {
                PaintItem(g, i, j, rowHeight, index, isFocused, isHovered);
            }
        }

        /// <summary>
        /// left and top are client coordinates, and size is the padded row height.
        /// </summary>
        void PaintItem(Graphics g, int left, int top, int size, int itemNum, bool isFocused, bool isHovered)
        {
            Brush background, color;

            // Hover takes precedence over selection, but both use the same vertical gradient;
            // other items get the plain window background.
            if (isHovered)
            {
                background = new LinearGradientBrush(new Rectangle(0, 0, columnWidth, size),
                    Color.FromArgb(232, 246, 249), Color.FromArgb(217, 238, 242), 90f);
                color = SystemBrushes.WindowText;
            }
            else if (this.FileSystemItems[itemNum].Selected)
            {
                background = new LinearGradientBrush(new Rectangle(0, 0, columnWidth, size),
                    Color.FromArgb(232, 246, 249), Color.FromArgb(217, 238, 242), 90f);
                color = SystemBrushes.WindowText;
            }
            else
            {
                background = SystemBrushes.Window;
                color = SystemBrushes.WindowText;
            }

            g.FillRectangle(background, new Rectangle(left, top, columnWidth, size));
            // The gradient is made for this item alone; the system brush is shared.
            if (background is LinearGradientBrush)
            {
                // Disposed here because the gradient brush was created for this one item.
                background.Dispose();
            }

            // The dotted frame is one pixel smaller in each dimension, so it stays inside the
            // filled rectangle.
            if (isFocused)
            {
                using (Pen pen = new Pen(SystemColors.ControlDarkDark))
                {
                    pen.DashStyle = DashStyle.Dot;
                    g.DrawRectangle(pen, new Rectangle(left, top, columnWidth - 1, size - 1));
                }
            }

            System.Drawing.Icon icon = engine.GetItemIcon(itemNum);
	        // The icon takes a 16 by 16 box at the left edge; null icons and zero-width icons are
	        // skipped.
	        if(icon!=null && icon.Width!=0)	g.DrawIcon(icon, new Rectangle(left+1, top+1, 16, 16));

            // The caption starts 18 pixels in, past the icon; CalculateColumnWidth adds the same
            // 18.
            g.DrawString(engine[itemNum].Caption, this.Font, color, new PointF(left + 18, top + 2));
        }

        //Метод установки ширины колонки в зависимости от шириный ListViewItem'ов
        private void CalculateColumnWidth()
        {
            // The column width is the widest caption between 50 and 300 pixels, exclusive;
            // captions 300 or wider are not counted. Captions measuring 80, 140 and 350 give 140,
            // plus 18, so 158.
            columnWidth = 50;

            using (Graphics g = Graphics.FromHwnd(this.Handle))
            {
                for (int i = 0; i < engine.ItemsCount; i++)
                {
                    int itemWidth = (int)g.MeasureString(engine[i].Caption, this.Font).Width;
                    if (itemWidth > columnWidth && itemWidth < 300)
                    {
                        columnWidth = itemWidth;
                    }
                }
            }
            columnWidth += 18;
        }

#endregion
#region Events

        //Переопределение обработчика события изменения размера окна
        protected override void OnResize(EventArgs e)
        {
            using (Graphics g = Graphics.FromHwnd(this.Handle))
            {
                // Whole rows that fit: a height of 200 and a padded row of 19.3 give 10 rows.
                rowsCount = (int)(this.Height / (g.MeasureString("Q", this.Font).Height + 4));
            }
        }

        //Переопределение обработчика события перерисовки окна
        protected override void OnPaint(PaintEventArgs e)
        {
            int x = this.AutoScrollPosition.X;
            int y = this.AutoScrollPosition.Y;

            // Bare text height; every use below adds 4, giving the same padded value as the field.
            int rowHeight = (int)e.Graphics.MeasureString("Q", this.Font).Height;

            //Вычисление начальной точки вывода файлов
            int columnNum = Math.Abs(this.AutoScrollPosition.X) / columnWidth;
            x = this.AutoScrollPosition.X + columnWidth * columnNum;
            int i = columnNum * rowsCount;

            for (; i < this.engine.ItemsCount; i++)
            {
                //Вывод элемента
                PaintItem(e.Graphics, x, y, rowHeight + 4, i, i == engine.FocusedIndex, i == engine.HoveredIndex);

                y += rowHeight + 4;
                // Moves to the next column after rowsCount rows, the layout that PaintItem, the
                // keys and the mouse use.
                if (y + rowHeight > rowsCount * (rowHeight + 4))
                {
                    y = 0;
                    x += columnWidth;
                }

                // Stops once drawing has moved past the right or bottom edge.
                if (x > this.Width || y > this.Height)
                {
                    return;
                }
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // The Control key on its own isn't treated as an input key.
            if (keyData == Keys.Control)
            {
                return false;
            }
            
            if (
                (keyData == Keys.Left)
                || (keyData == Keys.Right)
                || (keyData == Keys.Up)
                || (keyData == Keys.Down)
               )
            {
                // A plain arrow clears the selection before moving. With Ctrl held, the selection
                // stays, and FocusItem then moves focus without selecting.
                if (Control.ModifierKeys != Keys.Control)    UnselectAll();
            }

            // Each key's action runs here rather than in a key-down handler, so the method must be
            // asked only once per key press.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Return:
                    // Enter opens the focused folder the same way a double-click does.
                    OnDoubleClick(null);
                    return true;

                case Keys.Back:
                    engine.OneLevelUp();
                    return true;

                case Keys.Left:
                    // Left jumps one column back, clamped to 0: with rowsCount 10, focus 14 goes
                    // to 4 and focus 4 goes to 0.
                    FocusItem(engine.FocusedIndex - rowsCount >= 0 ? engine.FocusedIndex - rowsCount : 0, true);
                    return true;

                case Keys.Right:
                    //Если при нажтии на "Right" ни одни из объектов не имел фокус - несмотря на логику работы этого массива
                    //с клавишей "Right" - устанавливаем фокус на первый объект
                    if (engine.FocusedIndex == -1 && FileSystemItemsCount > 0)
                    {
                        FocusItem(0, true);
                        return true;
                    }
                    // Right jumps one column forward, clamped to the last item: with 25 items and
                    // rowsCount 10, focus 18 goes to 24.
                    FocusItem(engine.FocusedIndex + rowsCount < FileSystemItemsCount - 1
                        ? engine.FocusedIndex + rowsCount : FileSystemItemsCount - 1, true);
                    return true;

                case Keys.Up:
                    // When nothing is focused (-1), Up lands on item 0.
                    FocusItem(engine.FocusedIndex > 0 ? engine.FocusedIndex - 1 : 0, true);
                    return true;

                case Keys.Down:
                    // When nothing is focused, Down goes to 0. On an empty list the target is -1,
                    // and FocusItem ignores it.
                    FocusItem(engine.FocusedIndex < engine.ItemsCount - 1
                        ? engine.FocusedIndex + 1 : engine.ItemsCount - 1, true);
                    return true;

                case Keys.End:
                    if (engine.ItemsCount > 0)
                    {
                        FocusItem(engine.ItemsCount - 1, true);
                    }
                    return true;

                case Keys.Home:
                    if (engine.ItemsCount > 0)
                    {
                        FocusItem(0, true);
                    }
                    return true;
            }

            return base.IsInputKey(keyData);
        }

        // Mono asks IsInputKey twice for one key press (from PreProcessMessage and again after
        // it), which would act on the key twice; answered here, it is asked once.
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            e.IsInputKey = IsInputKey(e.KeyData);
            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Converts the pointer position into content coordinates by adding the horizontal and
            // vertical scroll distance.
            int x = e.X + Math.Abs(AutoScrollPosition.X);
            int y = e.Y + Math.Abs(AutoScrollPosition.Y);

            // Below the last full row there is no item, so hover is cleared. With 10 rows of 19
            // pixels, that means y of 190 or more.
            if (y > rowHeight * rowsCount - 1)
            {
                if (engine.HoveredIndex >= 0)
                {
                    PaintItem(engine.HoveredIndex, engine.HoveredIndex == engine.FocusedIndex, false);
                }
                engine.HoveredIndex = -1;

                return;
            }

            // Example: x 250, y 40, columnWidth 120, rowsCount 10, rowHeight 19. That is column 2
            // and row 2, so item 22.
            int itemNum = (x / columnWidth) * rowsCount + y / rowHeight;

            if (itemNum == engine.HoveredIndex) //Выполняем только для нового Item'а
            {
                return;
            }
            if (engine.HoveredIndex >= 0)//Делаем неактивным предыдущий
            {
                PaintItem(engine.HoveredIndex, engine.HoveredIndex == engine.FocusedIndex, false);
            }

            // Positions past the last item in the final column clear the hover.
            if (itemNum < engine.ItemsCount)
            {
                engine.HoveredIndex = itemNum;
                PaintItem(itemNum, itemNum == engine.FocusedIndex, true);
            }
            else
            {
                engine.HoveredIndex = -1;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (engine.HoveredIndex >= 0)
            {
                PaintItem(engine.HoveredIndex, engine.HoveredIndex == engine.FocusedIndex, false);
                engine.HoveredIndex = -1;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Ctrl-click toggles one item and Shift-click selects a range. Both act on
            // HoveredIndex, which OnMouseMove keeps current, not on the click coordinates.
            if (Control.ModifierKeys == Keys.Control)
            {
                if (engine.HoveredIndex == -1)
                {
                    return;
                }

                ChangeItemSelection(engine.HoveredIndex);
                return;
            }
            else if (Control.ModifierKeys == Keys.Shift)
            {
                if (engine.HoveredIndex == -1)
                {
                    return;
                }

                SelectFilesTo(engine.HoveredIndex);
                return;
            }

            // A plain click clears the selection, then focuses and selects the hovered item;
            // clicking empty space drops the focus.
            UnselectAll();

            if (engine.HoveredIndex >= 0)
            {
                engine.FocusedIndex = engine.HoveredIndex;
                this.FileSystemItems[engine.HoveredIndex].Selected = true;
                PaintItem(engine.HoveredIndex, true, true);
            }
            else if (engine.FocusedIndex >= 0)
            {
                this.FileSystemItems[engine.FocusedIndex].Selected = false;
                PaintItem(engine.FocusedIndex, false, false);
                engine.FocusedIndex = -1;
            }

            base.OnMouseClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            if (engine.FocusedIndex < 0 || engine.FocusedIndex >= FileSystemItemsCount)
            {
                return;
            }

            if (this.engine[engine.FocusedIndex].IsFolder)
            {
                // Scroll is reset before the engine refills the list with the folder's contents.
                this.AutoScrollPosition = new Point(0, 0);
                ((LocalFilesEngine)engine).OneLevelDown(engine.FocusedIndex);
                this.Refresh();
            }

            base.OnDoubleClick(e);
        }

#endregion
#region Состояния Item'ов

        //Метод выделения/снятия выделения с Item'а
        private void ChangeItemSelection(int index)
        {
            if (engine.FocusedIndex >= 0)
            {
                // The previous focus is repainted without its frame before the focus moves.
                PaintItem(engine.FocusedIndex, false, engine.FocusedIndex == engine.HoveredIndex);
            }

            if (FileSystemItems[index].Selected)
            {
                FileSystemItems[index].Selected = false;
                // Deselecting the item also leaves nothing focused.
                engine.FocusedIndex = -1;
            }
            else
            {
                engine.FocusedIndex = index;
                FileSystemItems[index].Selected = true;
            }

            // Painted as hovered because this is only reached from a click on the hovered item.
            PaintItem(index, FileSystemItems[index].Selected, true);
        }

        //Метод выделения из нескольких Item'ов
        private void SelectFilesTo(int index)
        {
            // Selects every item between the focus and index, inclusive, and leaves the focus
            // where it is. Focus 3 and index 7 select 3 to 7. With no focus (-1), _min becomes 0,
            // so index 5 selects 0 to 5.
            UnselectAll();

            int _min, _max;
            if (index > engine.FocusedIndex)
            {
                _min = engine.FocusedIndex;
                _max = index;
            }
            else
            {
                _min = index;
                _max = engine.FocusedIndex;
            }

            if (_min < 0)
            {
                _min = 0;
            }

            for (int i = _min; i <= _max; i++)
            {
                FileSystemItems[i].Selected = true;
                PaintItem(i, i == engine.FocusedIndex, false);
            }
        }

        //Делает элемент активным, при необходимости - видимым
        private void FocusItem(int itemNum, bool scroll)
        {
            // Empty lists and negative indices are ignored; key handlers clamp their targets
            // before calling.
            if (itemNum > FileSystemItemsCount || FileSystemItemsCount == 0 || itemNum < 0)
            {
                return;
            }

            if (engine.FocusedIndex >= 0)
            {
                PaintItem(engine.FocusedIndex, false, itemNum == engine.HoveredIndex);
            }

            engine.FocusedIndex = itemNum;

            // With Ctrl held, focus moves without selecting, so Ctrl+arrows can walk past items
            // without changing the selection.
            if (Control.ModifierKeys != Keys.Control)
            {
                FileSystemItems[itemNum].Selected = true;
            }
            
            PaintItem(engine.FocusedIndex, true, itemNum == engine.HoveredIndex);
            
            if (scroll)
            {
                MakeVisible(engine.FocusedIndex);
            }
        }

        //Снимает выделения со всех Item'ов
        public void UnselectAll()
        {
            // Only items that were selected are repainted.
            for (int i = 0; i < FileSystemItemsCount; i++)
            {
                if (FileSystemItems[i].Selected)
                {
                    FileSystemItems[i].Selected = false;
                    PaintItem(i, false, false);
                }
            }
        }
#endregion

#region Engine communication

        protected void EngineListChanged(object sender, EventArgs args)
        {
            // The column width comes first because the scroll extent below is built from it.
            CalculateColumnWidth();
            // Avoids dividing by zero before the first OnResize has set rowsCount.
            if (rowsCount == 0) return;

            // Width is columnWidth times the column count, plus one spare column: 25 items, 10
            // rows and width 158 give 158 * 3 = 474. Height 1 together with the hidden vertical
            // bar keeps scrolling horizontal.
            this.AutoScrollMinSize = new Size(columnWidth * (engine.ItemsCount / rowsCount + 1), 1);
            this.AutoScrollPosition = new Point(0, 0);
            this.VerticalScroll.Visible = false;
            this.Refresh();
            this.Invalidate();
        }

        protected void EngineBeforeListChanged(object sender, EventArgs args)
        {
            // Drops the old scroll extent while the engine clears and refills the items.
            this.AutoScrollMinSize = new Size(1, 1);
        }

        protected void EnginePathChangedMessage(object sender, FileSystemPathEventArgs args)
        {
            if (PathChanged != null)
            {
                // Re-raised with this control as the sender.
                PathChanged(this, new FileSystemPathEventArgs(args.Path));
            }
        }

#endregion

#region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Disposes the designer container, then the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.BackColor = SystemColors.Window;
        }
#endregion

#endregion

    }

}
