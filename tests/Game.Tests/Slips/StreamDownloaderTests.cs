using System;
using System.IO;
using Xunit;

namespace Game.Tests.Slips
{
    public class StreamDownloaderTests
    {
        // Hands the downloader its data and its end, as the web request does.
        private class Fed : StreamDownloader
        {
            public Fed(Stream stream, EventHandler completeCallback) : base(stream, completeCallback) { }

            public void Download(byte[] data)
            {
                ReceiveData(data, data.Length);
                CompleteContent();
            }
        }

        // Cancelling a download closes its file and does not throw (HTTPDownloader.CancelAsync cancels this way).
        [Fact]
        public void CancelClosesTheFile()
        {
            FileStream file = new FileStream(Path.GetTempFileName(), FileMode.Create);
            StreamDownloader downloader = new StreamDownloader(file, null);

            downloader.CancelDownload();

            Assert.False(file.CanWrite);
        }

        // The completion callback finds the whole file (HTTPDownloader's DownloadFileCompleted listener reads it then).
        [Fact]
        public void CompletionFindsTheWholeFile()
        {
            string path = Path.GetTempFileName();
            byte[] read = null;
            Fed downloader = new Fed(new FileStream(path, FileMode.Create), (sender, e) => read = File.ReadAllBytes(path));

            downloader.Download(new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, read);
        }
    }
}
