/*
 * Downloads a URL into a local file through UnityWebRequest, resuming a partial file by requesting
 * only the bytes past its current length and appending them. DownloadFileAsync installs a
 * StreamDownloader as the request's download handler. That handler writes chunks to the file and
 * calls back into this class for throttled progress and for completion. Progress goes through
 * CallbackInvoker before DownloadProgressChanged is raised, while completion raises
 * DownloadFileCompleted directly from the handler's callback unless CancelAsync has run.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

public class HTTPDownloader : IDisposable
{
    private long _contentLength;
    /// <summary>
    /// Set by CancelAsync and read when the handler reports completion.
    /// </summary>
    private volatile bool _canceled;
    private UnityWebRequest _downloadRequest;
    public delegate void ProgressChangedHandler(object sender, long currentLength, long totalLength);
    public event ProgressChangedHandler DownloadProgressChanged;
    public event HypercubeUtils.CallbackHandler DownloadFileCompleted;
    private StreamDownloader _downloadStream;
    /// <summary>
    /// Bytes already on disk when the download started, added to both current and total progress so
    /// a resumed download reports against the whole file.
    /// </summary>
    private long _backgroundReadByte;
    private Thread _backgroundReadThread;
    /// <summary>
    /// Minimum seconds between progress reports, read when a download starts, so changes take
    /// effect only on the next StartDownloadAsync.
    /// </summary>
    public float ProgressionReportFrequency = 0.1f;


    public HTTPDownloader()
    {
    }

    public void StartDownloadAsync(string url, string outpoutFile, int parallelDownloads = 1)
    {
        // Reset so that a downloader reused after CancelAsync reports completion again.
        _canceled = false;
        this.DownloadFileAsync(url, outpoutFile);
    }

    private void DownloadFileAsync(string url, string outPutFilePath)
    {
        FrameRateController.Instance.DeclareActivity(1f);

        _downloadRequest = new UnityWebRequest(url);

        System.IO.FileStream outputStream;
        FileInfo fileInfo = new FileInfo(outPutFilePath);
        _backgroundReadByte = 0;
        if (fileInfo.Exists)
        {
            // Resumes from the current file length: a 400-byte partial file sends "bytes=400-",
            // and Append mode places the new data after it.
            _downloadRequest.SetRequestHeader("Range", String.Format("bytes={0}-", fileInfo.Length));
            _backgroundReadByte = fileInfo.Length;
            outputStream = new FileStream(outPutFilePath, System.IO.FileMode.Append);
        }
        else
        {
            outputStream = new FileStream(outPutFilePath, System.IO.FileMode.Create);
        }
        _downloadStream = new StreamDownloader(outputStream, new EventHandler(FileDownloadComplete));
        _downloadStream.SetUpdateCallback(new EventHandler(FileDownloadProgressCallback), ProgressionReportFrequency);
        _downloadRequest.downloadHandler = _downloadStream;
        _downloadRequest.Send();
    }

    void FileDownloadProgressCallback(object sender, EventArgs e)
    {
        if (CallbackInvoker.Instance != null)
        {
            // When no CallbackInvoker instance exists, this progress report is dropped.
            CallbackInvoker.Instance.InvokeCallback(ReportProgress, null);
        }
    }

    private void FileDownloadComplete(object sender, EventArgs e)
    {
        if (!_canceled)
        {
            DownloadCompleted();
        }
        else
        {
            Dispose();
        }
    }

    public long ContentLength
    {
        get
        {
            // Only a positive length is cached, so a missing or zero header is read again on the
            // next call.
            if (_contentLength > 0)
            {
                return _contentLength;
            }

            string sLength = _downloadRequest.GetResponseHeader("Content-Length");
            long length = 0;

            // A missing header leaves length at 0, and an unparsable one returns 0 without
            // touching the cache.
            if (!String.IsNullOrEmpty(sLength) && !long.TryParse(sLength, out length))
                return 0;

            _contentLength = length;

            return _contentLength;
        }
    }

    private void ReportCompleted(System.Object context)
    {
        DownloadCompleted();
    }

    private void ReportProgress(System.Object progress)
    {
        ProgressChange();
    }

    private void DownloadCompleted()
    {
        if (DownloadFileCompleted != null)
        {
            DownloadFileCompleted(this);
        }
        
    }

    private void ProgressChange()
    {
        // Without a known length no progress is raised, so listeners never receive a zero total.
        if (ContentLength == 0)
            return;

        if (DownloadProgressChanged != null)
            DownloadProgressChanged(this, _backgroundReadByte + (long)_downloadRequest.downloadedBytes, _backgroundReadByte+ContentLength);
    }

    /// <summary>
    /// Aborts the download process if it's still ongoing.
    /// </summary>
    public void CancelAsync()
    {
        lock (this)
        {
            // The flag is set before the stream is cancelled, so FileDownloadComplete will not
            // raise DownloadFileCompleted for this download.
            _canceled = true;
            _downloadStream.CancelDownload();
        }
    }

    public void Dispose()
    {
        // Null until a download starts, in which case Dispose does nothing.
        if (_downloadStream != null)
        {
            _downloadStream.CancelDownload();
        }
    }
}
