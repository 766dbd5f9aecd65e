/*
 * Drives FileExplorer on a TempFolder by setting Path, pressing keys through TempFolder.Press and
 * clicking through a subclass, then checks captions, icons, drawn pixels, focus, selection and
 * reported paths. Items fill a column top to bottom before the next column starts, so the height
 * each test picks decides how many rows a column holds, and the arrow and drawing checks rely on
 * that.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Xunit;

namespace pelmefen.GardaZo.Tests
{
    public class FileExplorerTests
    {
        /// <summary>
        /// Exposes the protected mouse handlers so a test can click at a point; the move comes
        /// first, as a real pointer reaches a spot before clicking there.
        /// </summary>
        private class MouseExplorer : FileExplorer
        {
            public void ClickAt(int x, int y)
            {
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                OnMouseMove(e);
                OnMouseClick(e);
            }
        }

        [Fact]
        public void PathListsFoldersFirstWithIconsAndReadListReadsAgain()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileExplorer explorer = new FileExplorer();
                // Two whole rows and a part of a third: alpha.txt heads the second column.
                explorer.Size = new Size(300, 50);
                explorer.Path = folder.Path;

                // Folders come before files, and each group is in name order.
                Assert.Equal(new[] { "beta", "gamma", "alpha.txt", "notes.txt" }, TempFolder.Captions(explorer.FileSystemItems));
                // Index 0 is a folder and 2 a file; both give 16-pixel icons.
                Assert.All(new[] { 0, 2 }, i => Assert.Equal(16, explorer.Engine.GetItemIcon(i).Width));
                using (Bitmap shot = new Bitmap(300, 50))
                {
                    explorer.DrawToBitmap(shot, new Rectangle(0, 0, 300, 50));
                    // Taking 18-pixel rows from y 1, 37 is where a third row of the first column
                    // would start; it stays blank because alpha.txt heads the second column
                    // instead.
                    Assert.Equal(new[] { true, false }, new[] { Drawn(shot, 1), Drawn(shot, 37) });
                }

                File.WriteAllText(folder.Sub("delta.txt"), "");
                // ReadList picks up delta.txt, which sorts between alpha.txt and notes.txt and so
                // lands at index 3.
                explorer.ReadList();
                Assert.Equal("delta.txt", explorer.FileSystemItems[3].Caption);
            }
        }

        [Fact]
        public void ClickFocusesAndSelectsOneItemAndClickOnEmptySpaceClears()
        {
            using (TempFolder folder = new TempFolder())
            {
                MouseExplorer explorer = new MouseExplorer();
                explorer.Size = new Size(300, 200);
                explorer.Path = folder.Path;
                // End first moves focus to the last item, so the click has to move focus and
                // selection back to beta.
                TempFolder.Press(explorer, Keys.End);

                explorer.ClickAt(1, 1);
                Assert.Equal("beta", explorer.FileSystemFocusedItem.Caption);
                Assert.Equal(new[] { true, false, false, false }, Selection(explorer));

                // y 199 lies below the four rows of the 200-pixel column, on empty space.
                explorer.ClickAt(1, 199);
                Assert.Null(explorer.FileSystemFocusedItem);
                Assert.Equal(new[] { false, false, false, false }, Selection(explorer));
            }
        }

        [Fact]
        public void ArrowsHomeAndEndMoveFocusAndSelection()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileExplorer explorer = new FileExplorer();
                // Two rows a column.
                explorer.Size = new Size(300, 45);
                explorer.Path = folder.Path;

                TempFolder.Press(explorer, Keys.Down);
                TempFolder.Press(explorer, Keys.Down);
                Assert.Equal("gamma", explorer.FileSystemFocusedItem.Caption);
                Assert.Equal(new[] { false, true, false, false }, Selection(explorer));

                // Right keeps the row: gamma is row two of column one, so focus goes to notes.txt,
                // row two of column two.
                TempFolder.Press(explorer, Keys.Right);
                Assert.Equal("notes.txt", explorer.FileSystemFocusedItem.Caption);
                TempFolder.Press(explorer, Keys.Left);
                Assert.Equal("gamma", explorer.FileSystemFocusedItem.Caption);
                Assert.Equal(new[] { false, true, false, false }, Selection(explorer));

                TempFolder.Press(explorer, Keys.Home);
                Assert.Equal("beta", explorer.FileSystemFocusedItem.Caption);
                TempFolder.Press(explorer, Keys.End);
                Assert.Equal("notes.txt", explorer.FileSystemFocusedItem.Caption);
            }
        }

        [Fact]
        public void EnterOpensTheFocusedFolderAndBackspaceGoesUp()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileExplorer explorer = new FileExplorer();
                explorer.Size = new Size(300, 200);
                explorer.Path = folder.Path;
                List<string> reported = new List<string>();
                explorer.PathChanged += (sender, args) => reported.Add(args.Path);

                TempFolder.Press(explorer, Keys.Down);
                // The first Down focused beta, the first item, and Enter opens it.
                TempFolder.Press(explorer, Keys.Enter);
                Assert.Equal(folder.Sub("beta"), explorer.Path);

                TempFolder.Press(explorer, Keys.Back);
                Assert.Equal(folder.Path, explorer.Path);
                // Both the Enter and the Backspace raise PathChanged.
                Assert.Equal(new[] { folder.Sub("beta"), folder.Path }, reported);
                Assert.Equal(4, explorer.FileSystemItemsCount);
            }
        }

        // Whether the icon place of the first column's row at top holds more than the background.
        private static bool Drawn(Bitmap shot, int top)
        {
            // Scans a 16 by 13 patch from x 1 and y top, stopping at the bitmap's bottom so
            // GetPixel is never asked for a row outside the image; any pixel not of the window
            // colour counts as drawn.
            for (int y = top; y < Math.Min(top + 13, shot.Height); y++)
            {
                for (int x = 1; x < 17; x++)
                {
                    if (shot.GetPixel(x, y).ToArgb() != SystemColors.Window.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool[] Selection(FileExplorer explorer)
        {
            // One flag per listed item in list order, so the asserted arrays line up with beta,
            // gamma, alpha.txt, notes.txt.
            bool[] selected = new bool[explorer.FileSystemItemsCount];
            for (int i = 0; i < selected.Length; i++)
            {
                selected[i] = explorer.FileSystemItems[i].Selected;
            }
            return selected;
        }
    }
}
