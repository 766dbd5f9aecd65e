/*
 * Carries a FileEngineMessages value to ErrorMessage handlers; BaseEngine.RaiseMessage creates one
 * for each reported condition.
 */
namespace pelmefen.GardaZo.Events
{
    public class FileSystemErrorEventArgs
    {
        FileEngineMessages message;

        public FileEngineMessages Message
        {
            set { message = value; }
            get { return message; }
        }

        public FileSystemErrorEventArgs(FileEngineMessages message)
        {
            this.Message = message;
        }
    }
}
