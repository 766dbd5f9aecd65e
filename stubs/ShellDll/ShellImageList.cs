// Stand-in for the Windows shell: the system image lists, with plain placeholder pictures of a
// folder and a file at the indexes SHGetFileInfo gives.
using System.Drawing;
using System.Windows.Forms;

namespace pelmefen.ShellDll
{
    public static class ShellImageList
    {
        /// <summary>
        /// Only two images exist, at 0 and 1, unlike the system image list, which holds an icon at
        /// every index SHGetFileInfo hands out.
        /// </summary>
        internal const int FolderIndex = 0;
        internal const int FileIndex = 1;

        private static ImageList m_small;
        private static ImageList m_large;

        public static void SetSmallImageList(ListView listView)
        {
            listView.SmallImageList = m_small ?? (m_small = Create(16));
        }

        public static void SetLargeImageList(ListView listView)
        {
            listView.LargeImageList = m_large ?? (m_large = Create(32));
        }

        private static ImageList Create(int size)
        {
            ImageList list = new ImageList();
            list.ColorDepth = ColorDepth.Depth32Bit;
            list.ImageSize = new Size(size, size);
            list.Images.Add(Draw(FolderIndex, size));
            list.Images.Add(Draw(FileIndex, size));
            return list;
        }

        /// <summary>
        /// A yellow folder with a tab, or a white page with a folded corner.
        /// </summary>
        internal static Bitmap Draw(int index, int size)
        {
            Bitmap image = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(image))
            {
                int u = size / 8;
                if (index == FolderIndex)
                {
                    g.FillRectangle(Brushes.Goldenrod, u, u, 3 * u, u);
                    g.FillRectangle(Brushes.Gold, 0, 2 * u, size - 1, size - 3 * u);
                    g.DrawRectangle(Pens.DarkGoldenrod, 0, 2 * u, size - 1, size - 3 * u);
                }
                else
                {
                    Point[] page = { new Point(u, 0), new Point(size - 3 * u, 0), new Point(size - u - 1, 2 * u),
                                     new Point(size - u - 1, size - 1), new Point(u, size - 1) };
                    g.FillPolygon(Brushes.White, page);
                    g.DrawPolygon(Pens.Gray, page);
                }
            }
            return image;
        }
    }
}
