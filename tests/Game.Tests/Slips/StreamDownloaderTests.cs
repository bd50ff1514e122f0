using System.IO;
using Xunit;

namespace Game.Tests.Slips
{
    public class StreamDownloaderTests
    {
        // Cancelling a download closes its file and does not throw (HTTPDownloader.CancelAsync cancels this way).
        [Fact]
        public void CancelClosesTheFile()
        {
            FileStream file = new FileStream(Path.GetTempFileName(), FileMode.Create);
            StreamDownloader downloader = new StreamDownloader(file, null);

            downloader.CancelDownload();

            Assert.False(file.CanWrite);
        }
    }
}
