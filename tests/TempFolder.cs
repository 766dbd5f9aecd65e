using System;
using System.IO;
using System.Windows.Forms;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pelmefen.GardaZo.Tests
{
    /// <summary>
    /// A temporary folder with the sub-folders beta and gamma and the files alpha.txt (1536 bytes)
    /// and notes.txt; listed, they come as beta, gamma, alpha.txt, notes.txt.
    /// </summary>
    public class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gardazo-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Sub("beta"));
            Directory.CreateDirectory(Sub("gamma"));
            File.WriteAllBytes(Sub("alpha.txt"), new byte[1536]);
            File.WriteAllText(Sub("notes.txt"), "notes");
        }

        public string Sub(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }

        /// <summary>
        /// Hands a key press to the control the way the message loop does.
        /// </summary>
        public static void Press(Control control, Keys key)
        {
            Message message = Message.Create(control.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
            control.PreProcessControlMessage(ref message);
        }

        public static string[] Captions(ShellItemCollection items)
        {
            string[] captions = new string[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                captions[i] = items[i].Caption;
            }
            return captions;
        }
    }
}
