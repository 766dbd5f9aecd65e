/*
 * Checks the engine behind both controls. A failed SetPath raises ErrorMessage with PathNotFound
 * and keeps the listing. Back and forward history walks the visited folders, drops forward entries
 * when a new path is set, and keeps at most HistoryDepth back entries.
 */
using System.Collections.Generic;

using Xunit;

namespace pelmefen.GardaZo.Tests
{
    public class EngineTests
    {
        [Fact]
        public void PathThatCannotBeOpenedRaisesErrorMessage()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileListView view = new FileListView();
                view.Path = folder.Path;
                List<FileEngineMessages> errors = new List<FileEngineMessages>();
                List<string> reported = new List<string>();
                view.Engine.ErrorMessage += (sender, args) => errors.Add(args.Message);
                view.PathChanged += (sender, args) => reported.Add(args.Path);

                // alpha.txt is a file, not a folder, so SetPath fails with a single PathNotFound
                // while the four entries of the temp folder stay listed.
                Assert.False(view.Engine.SetPath(folder.Sub("alpha.txt"), true));
                Assert.Equal(FileEngineMessages.PathNotFound, Assert.Single(errors));
                Assert.Equal(4, view.FileSystemItemsCount);

                // A missing folder raises a second error; the test expects one PathChanged,
                // reported with an empty path, and a listing that holds a tmp entry.
                view.Path = folder.Sub("missing");
                Assert.Equal(2, errors.Count);
                Assert.Equal(new[] { "" }, reported);
                Assert.Contains("tmp", TempFolder.Captions(view.FileSystemItems));
            }
        }

        [Fact]
        public void GoBackAndGoForvardWalkTheVisitedPaths()
        {
            using (TempFolder folder = new TempFolder())
            {
                BaseEngine engine = new FileExplorer().Engine;
                engine.HistoryDepth = 2;
                engine.Path = folder.Path;
                engine.Path = folder.Sub("beta");
                engine.Path = folder.Sub("gamma");

                engine.GoBack();
                Assert.Equal(folder.Sub("beta"), engine.Path);
                engine.GoBack();
                Assert.Equal(folder.Path, engine.Path);
                Assert.Equal(4, engine.ItemsCount);
                engine.GoForvard();
                Assert.Equal(folder.Sub("beta"), engine.Path);
                engine.GoForvard();
                Assert.Equal(folder.Sub("gamma"), engine.Path);
                Assert.Equal(new[] { folder.Path, folder.Sub("beta") }, engine.BackHistory);

                engine.GoBack();
                engine.Path = folder.Path;
                Assert.Empty(engine.ForvardHistory);
                // Setting the temp folder pushed beta, so the back history was [temp, beta]; going
                // to gamma pushes temp, giving [temp, beta, temp], and with HistoryDepth 2 the
                // oldest falls off, leaving [beta, temp].
                engine.Path = folder.Sub("gamma");
                Assert.Equal(new[] { folder.Sub("beta"), folder.Path }, engine.BackHistory);
            }
        }
    }
}
