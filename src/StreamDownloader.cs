/*
 * Writes a UnityWebRequest body straight to a stream as chunks arrive. It signals progress at a
 * limited rate and, unless cancelled, signals completion through EventHandler callbacks.
 * ReceiveData and CancelDownload lock the same instance, so the writer is never closed while a
 * chunk is being written.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class StreamDownloader : DownloadHandlerScript, IDisposable
{
    /// <summary>
    /// Static array given to each new instance as its preallocated receive buffer. It is replaced
    /// after completion or disposal, so the next instance gets a different array.
    /// </summary>
    public static byte[] Buffer = new byte[50000];
    EventHandler _complitionCallback;
    EventHandler _updateCallback;
    float _updateFrequency;
    bool _completed;
    public bool Completed { get { return _completed; } }
    bool _downloadCancelled;
    BinaryWriter _binaryWriter;
    System.DateTime _lastUpdateDate = DateTime.Now;

    public StreamDownloader(Stream stream, EventHandler completeCallback)
        : base(Buffer)
    {
        _downloadCancelled = false;
        _complitionCallback = completeCallback;
        _completed = false;
        _binaryWriter = new BinaryWriter(stream);
    }

    public void SetUpdateCallback(EventHandler updateCallback, float updateFrequency = 1f)
    {
        _updateFrequency = updateFrequency;
        _updateCallback = updateCallback;
    }

    
    protected override bool ReceiveData(byte[] data, int dataLength)
    {
        lock (this)
        {
            // Returning false makes UnityWebRequest stop the download, which happens on an empty
            // chunk or after CancelDownload.
            if (data == null || data.Length < 1 || dataLength < 1 || _downloadCancelled)
            {
                return false;
            }
            _binaryWriter.Write(data, 0, dataLength);
        }

        if (_updateCallback != null)
        {
            // Reports only when more than _updateFrequency seconds have passed since the last
            // report, or since construction. With 0.1, chunks arriving within 0.1 s of a report
            // raise no callback, and the callback runs outside the lock.
            if ((DateTime.Now - _lastUpdateDate).TotalSeconds > _updateFrequency)
            {
                _lastUpdateDate = DateTime.Now;
                _updateCallback(this,null);
            }
        }

        return true;
    }

    protected override void CompleteContent()
    {
        // The writer is closed either way, before completion is signalled (only when not cancelled), so the
        // callback finds the whole file.
        if (_binaryWriter != null)
        {
            _binaryWriter.Flush();
            _binaryWriter.Close();
            _binaryWriter = null;
        }
        if(!_downloadCancelled)
        {
            _completed = true;
            if(_complitionCallback != null)
            {
                _complitionCallback(this, null);
            }
        }
        Buffer = new byte[50000];
    }

    public void CancelDownload()
    {
        lock (this)
        {
            // Closing the BinaryWriter also closes the output stream, and later ReceiveData calls
            // return false.
            _downloadCancelled = true;
            if (_binaryWriter != null) {
                _binaryWriter.Flush();
                _binaryWriter.Close();
                _binaryWriter = null;
            }
        }
    }

    public void Dispose()
    {
        CancelDownload();
        // The handler is cancelled first, so the file is flushed and closed before the base
        // handler is released.
        base.Dispose();
        Buffer = new byte[50000]; 
    }
}
