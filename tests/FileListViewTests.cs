/*
 * Checks FileListView on a TempFolder: the details columns and icons it shows, opening folders by
 * item activation and going up with Backspace, and the prefix search of FindItemWithText.
 * ActivatingListView reaches the protected activation handler so a test can activate a chosen
 * item.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Xunit;

namespace pelmefen.GardaZo.Tests
{
    public class FileListViewTests
    {
        private class ActivatingListView : FileListView
        {
            public void Activate(int index)
            {
                // OnItemActivate carries no item, so the item to activate is made the focused one
                // first.
                FocusedItem = Items[index];
                OnItemActivate(System.EventArgs.Empty);
            }
        }

        [Fact]
        public void PathListsEntriesWithIconsSizeAndType()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileListView view = new FileListView();
                view.View = View.Details;
                view.CreateControl();
                view.Path = folder.Path;

                Assert.Equal(new[] { "beta", "gamma", "alpha.txt", "notes.txt" }, TempFolder.Captions(view.FileSystemItems));
                Assert.Equal(4, view.VirtualListSize);
                ListViewItem row = view.Items[2];
                // The size column shows 1536 bytes as 1536 / 1024 = 1.5 KB.
                Assert.Equal(new[] { "alpha.txt", "1.5 KB", "TXT File" }, new[] { row.SubItems[0].Text, row.SubItems[1].Text, row.SubItems[2].Text });
                // beta, a folder, and alpha.txt, a file, get different image indexes.
                Assert.NotEqual(view.Items[0].ImageIndex, row.ImageIndex);
                Assert.Equal(2, view.SmallImageList.Images.Count);
            }
        }

        [Fact]
        public void ActivatingAFolderOpensItAndBackspaceGoesUp()
        {
            using (TempFolder folder = new TempFolder())
            {
                ActivatingListView view = new ActivatingListView();
                view.CreateControl();
                view.Path = folder.Path;
                List<string> reported = new List<string>();
                view.PathChanged += (sender, args) => reported.Add(args.Path);

                // Index 2 is alpha.txt, a file: activating it leaves the path as it was and raises
                // no PathChanged.
                view.Activate(2);
                Assert.Equal(folder.Path, view.Path);

                view.Activate(1);
                Assert.Equal(folder.Sub("gamma"), view.Path);
                // gamma is empty, so the list has no items.
                Assert.Equal(0, view.FileSystemItemsCount);

                TempFolder.Press(view, Keys.Back);
                Assert.Equal(folder.Path, view.Path);
                Assert.Equal(new[] { folder.Sub("gamma"), folder.Path }, reported);
            }
        }

        [Fact]
        public void FindItemWithTextFindsTheFirstCaptionWithThatStart()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileListView view = new FileListView();
                view.Path = folder.Path;

                Assert.Equal("notes.txt", view.FindItemWithText("no").Text);
                // From index 1 no caption starts with b, so finding beta at index 0 means the
                // search wraps to the start and ignores case.
                Assert.Equal("beta", view.FindItemWithText("B", false, 1).Text);
                Assert.Null(view.FindItemWithText("x"));
            }
        }
    }
}
