/*
 * Loads an AudioClip, named by mData.musicPrefabName, from an asset bundle on disk and returns it
 * through a callback, keeping the most recent clip as a one-entry cache. LoadMusic answers
 * straight from the cache when the same name is asked for again. It passes null when the bundle
 * file is missing, and otherwise runs LoadMusicAsync as a coroutine that extracts the clip,
 * updates the cache and invokes the callback.
 */
using System.IO;
using UnityEngine;


namespace AssemblyCSharp
{



public class MusicLoader : MonoBehaviour
{
    string _previousLoadedMusicName;
    AudioClip _previousLoadedMusic;
	
    public void LoadMusic(MusicLoadingData mData, CallbackInvoker.EventCallback onMusicLoaded)
    {
        if (_previousLoadedMusicName == mData.musicPrefabName)
        {
            // optimization for the loading of the scene : music is needed for bouncepad and starting, but don't need to be loaded twice
            mData.audioClip = _previousLoadedMusic;
            onMusicLoaded(mData);
        }
        else
        {
            string fileName = HypercubeUtils.AssetBundlePath("Content/Music/" + mData.musicPrefabName.ToLower() + ".unity3d");
            if (!File.Exists(FileManager.GetFilePath(fileName)))
            {
                // A missing file makes the callback receive null instead of mData, so callers must
                // handle a null argument.
                onMusicLoaded(null);
            }
            else
                StartCoroutine(LoadMusicAsync(mData, onMusicLoaded));
        }
    }

    System.Collections.IEnumerator LoadMusicAsync(MusicLoadingData mData, CallbackInvoker.EventCallback onMusicLoaded)
    {
        string fileName = HypercubeUtils.AssetBundlePath("Content/Music/" + mData.musicPrefabName.ToLower() + ".unity3d");
        string fileUrl = FileManager.GetFileUrl(fileName);
        WWW www = new WWW(fileUrl);
        yield return www;

        mData.audioClip = www.assetBundle.LoadAsset<AudioClip>(mData.musicPrefabName);

        // Unload(false) releases the bundle but leaves the loaded clip alive, so the cached clip
        // stays usable for later calls.
        www.assetBundle.Unload(false);
        www.Dispose();

        _previousLoadedMusicName = mData.musicPrefabName;
        _previousLoadedMusic = mData.audioClip;

        CallbackInvoker.Instance.InvokeCallback(onMusicLoaded, mData, null);
    }
}





}
