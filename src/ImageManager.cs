/*
 * Caches textures by name with reference counts and a 40 MB estimated budget. GetTexture returns a
 * cached texture at once, or queues the callback on a LoadingImage. Only the first request for a
 * name asks FileManager to load it. When the load arrives, LoadingComplete registers a LoadedImage
 * in the name map, the texture map and the LRU list, and only then do the queued callbacks run.
 * Callers give textures back through ReleaseTexture, and once the estimated total goes over
 * budget, unreferenced images are destroyed starting from the least recently used end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImageManager {
	public delegate void ImageLoadFinishedHandler(string texName, Texture2D tex);
	private const int _memoryBudget = 40 * 1024 * 1024;
	private int _totalMemorySize = 0;
	private Dictionary<string, LoadedImage> _textures = new Dictionary<string, LoadedImage>();
	private Dictionary<string, LoadingImage> _loadingImages = new Dictionary<string, LoadingImage>();
	/// <summary>
	/// Ordered from least recently used at index 0 to most recent at the end, so eviction scans
	/// from the front.
	/// </summary>
	private List<LoadedImage> _loadedImagesLRU = new List<LoadedImage>();
	/// <summary>
	/// Reverse lookup so ReleaseTexture can find the entry from the texture alone.
	/// </summary>
	private Dictionary<Texture2D, LoadedImage> _loadedImagesByReference = new Dictionary<Texture2D, LoadedImage>();
	
	/// <summary>
	/// Holds running precachers so they stay referenced until their texture arrives.
	/// </summary>
	private HashSet<ImagePrecacher> _precachers = new HashSet<ImagePrecacher>();

	#region public interface
	public static ImageManager Instance {
		get {
			return _instance;
		}
	}

	private ImageManager() {
		//private constructor
	}

	private static ImageManager _instance = new ImageManager();

	/// <summary>
	/// Destroys every cached texture and empties the name map, the LRU list and the reverse lookup.
	/// </summary>
	public void Reset() {
		//clear textures
		for (int i = 0; i < _loadedImagesLRU.Count; ++i) {
			_loadedImagesLRU[i].DisposeTexture();
		}
		_textures.Clear();
		_loadedImagesLRU.Clear();
		_loadedImagesByReference.Clear();
		_totalMemorySize = 0;
	}
	
	public void ReleaseTexture(Texture2D texture) {
		if (texture == null) {
			return;
		}
		LoadedImage li = null;

		// Textures this manager did not load are ignored.
		if (_loadedImagesByReference.TryGetValue(texture, out li)) {
			li.Release();
		}

	}

	public void GetTexture(string texName, ImageLoadFinishedHandler onImageLoaded, bool generateMipmaps = false) {
		generateMipmaps = false;

		LoadedImage li = null;

		//check if loaded already and give it
		if (_textures.TryGetValue(texName, out li)) {
			// Each GetTexture call counts one reference, to be undone by one ReleaseTexture.
			li.AddReference();
			SetLastUsed(li);
			if (onImageLoaded != null) {
				// On a cache hit the callback runs synchronously, before GetTexture returns.
				onImageLoaded(texName, li.Texture);
			}
		}
		else {
			//do not request a url for images that we are already waiting, 
			//add them to the callback queue
			LoadingImage loadingImg = null;
			if (!_loadingImages.TryGetValue(texName, out loadingImg)) {
				loadingImg = new LoadingImage();
				loadingImg.GenerateMipmaps = generateMipmaps;
				_loadingImages[texName] = loadingImg;
				// The first request's callback is queued too, so the reference count at completion
				// equals the number of requests.
				loadingImg.DelegatesToCall.Add(onImageLoaded);
				FileManager.Instance.GetImageFileAsync(texName, delegate (string fileName, Texture2D tex) {
					//create the loadedimage
					loadingImg.OnImageLoadFinished(fileName, tex);
				});
			}
			else {
				loadingImg.DelegatesToCall.Add(onImageLoaded);
			}
		}
	}

	#endregion

	#region internal/private interface
	/// <summary>
	/// refCount is the number of queued requests, so the new entry starts at 1 or more and the
	/// cleanup below cannot evict it.
	/// </summary>
	internal void LoadingComplete(string imageKey, Texture2D texture, int refCount) {
		_loadingImages.Remove(imageKey);

		LoadedImage loadedImage = new LoadedImage(texture, refCount, imageKey);
		//storing into a dictionary for access times, and a list, for FIFO+
		_totalMemorySize += loadedImage.memorySize;
		_textures[imageKey] = loadedImage;
		_loadedImagesByReference[texture] = loadedImage;
		SetLastUsed(loadedImage);

		if (_totalMemorySize > _memoryBudget) {
			CleanupDeadReferences();
		}
	}

	public void DumpContent() {
		List<LoadedImage> dumpList = new List<LoadedImage>(_loadedImagesLRU);
		SortLoadedImages sortClas = new SortLoadedImages();

		dumpList.Sort(sortClas);
		foreach (LoadedImage li in dumpList) {
			string name = li.Key; 
			name = CleanName(name);
			Debug.Log(string.Format("{0}-{1} # " + name + " ({2}) Kb", li._refCount, _loadedImagesLRU.IndexOf(li), (li.memorySize / 1024f).ToString("0.00")));
		}
		Debug.Log("Total used :: " + (_totalMemorySize / 1024f).ToString("0.00"));
	}

	/// <summary>
	/// Returns the text after the last '/' (or, if there is none, after the last '\\'), lowercased.
	/// A name with neither separator comes back unchanged and not lowercased. Example:
	/// "UI/Icons/Coin.png" gives "coin.png".
	/// </summary>
	public string CleanName(string name) {
		string retString = name.ToLower();
		string[] values;
		if (retString.Contains("/")) {
			values = retString.Split('/');
		}
		else if (retString.Contains("\\")) {
			values = retString.Split('\\');
		}
		else {
			return name;
		}

		return values[values.Length - 1];
	}

	/// <summary>
	/// Walks from the least recently used end and destroys each entry with no references. Without
	/// aggressive, it stops once the total is within budget; this is checked after every entry,
	/// used or not. With aggressive, it removes every unused entry. Example: a total of 42 MB with
	/// a first unused entry of 3 MB drops to 39 MB, and the loop ends.
	/// </summary>
	public void CleanupDeadReferences(bool aggressive = false) {
		for (int i = 0; i < _loadedImagesLRU.Count; ++i) {
			LoadedImage li = _loadedImagesLRU[i];
			if (!li.IsUsed) {
				//remove from memory
				_totalMemorySize -= li.memorySize;
				_textures.Remove(li.Key);
				_loadedImagesByReference.Remove(li.Texture);

				//release and remove from house keeping
				_loadedImagesLRU.RemoveAt(i--);
				li.DisposeTexture();
			}
			if (_totalMemorySize <= _memoryBudget && !aggressive) {
				break;
			}
		}
	}
	#endregion
	/// <summary>
	/// Moves the entry to the end of the list, marking it most recent; IndexOf makes this linear in
	/// the list length.
	/// </summary>
	private void SetLastUsed(LoadedImage li) {
		int index = _loadedImagesLRU.IndexOf(li);
		if (index == -1) {
			_loadedImagesLRU.Add(li);
		}
		else {
			if (index != _loadedImagesLRU.Count - 1) {
				_loadedImagesLRU.RemoveAt(index);
				_loadedImagesLRU.Add(li);
			}
			else {
				//already at the end.
			}
		}
	}

	private class LoadingImage {
		public bool GenerateMipmaps = false;
		public List<ImageLoadFinishedHandler> DelegatesToCall = new List<ImageLoadFinishedHandler>();

		public void OnImageLoadFinished(string texName, Texture2D tex) {

			if (tex == null) {
				// A failed load gets the fallback texture from Resources, so callbacks still
				// receive a texture.
				tex = Resources.Load<Texture2D>("errorTex");
			}

			tex.wrapMode = TextureWrapMode.Clamp;

			// Registers the texture before callbacks run, so a callback that calls ReleaseTexture
			// right away, as ImagePrecacher does, finds it in the reverse lookup.
			ImageManager.Instance.LoadingComplete(texName, tex, DelegatesToCall.Count);
			foreach (ImageLoadFinishedHandler del in DelegatesToCall) {
				// A request with no callback is queued only for its reference.
				if (del != null) {
					del(texName, tex);
				}
			}
		}
	}

	public class LoadedImage {
		public int memorySize = 0;
		public int _refCount = 0;
		private string _key;
		private Texture2D _strongReference = null;

		public LoadedImage(Texture2D tex, int refCount, string key) {
			this.Texture = tex;
			_refCount = refCount;
			this._key = key;
		}

		public string Key {
			get {
				return _key;
			}
		}

		/// <summary>
		/// Smallest power of two that is at least size, never under 16: 100 gives 128, 5 gives 16.
		/// </summary>
		private int ToPowerOfTwo(int size) {
			int pot = 16;
			while (pot < size) {
				pot *= 2;
			}
			return pot;
		}

		public bool IsUsed {
			get {
				return _refCount > 0;
			}
		}

		public void Release() {

			_refCount--;

			// Extra releases clamp at zero rather than going negative.
			if (_refCount < 0) {
				_refCount = 0;
			}
		}

		public void AddReference() {
			_refCount++;
		}

		public Texture2D Texture {
			get {
				return _strongReference;
			}
			set {
				_strongReference = value;
				//round to powers of two
				memorySize = ToPowerOfTwo(value.width) * ToPowerOfTwo(value.height) * 4;
				if (value.mipmapCount > 1) {
					memorySize = (memorySize * 4) / 3;
				}
			}
		}

		public void DisposeTexture() {
			// The fallback texture comes from Resources and can back several keys, so it is not
			// destroyed.
			if (_strongReference.name != "errorTex") {
				UnityEngine.Object.Destroy(_strongReference);
			}

			_strongReference = null;
		}
	}

	public class SortLoadedImages : IComparer<LoadedImage> {

		/// <summary>
		/// Orders by descending reference count, so DumpContent lists the most referenced images
		/// first.
		/// </summary>
		public int Compare(LoadedImage x, LoadedImage y) {
			if (x._refCount == y._refCount) {
				return 0;
			}
			if (x._refCount < y._refCount) {
				return 1;
			}
			return -1;
		}
	}

	public void PreCache(string imagePath) {
		ImagePrecacher imgReq = new ImagePrecacher();
		imgReq.Start(imagePath, _precachers);
	}
}

/// <summary>
/// Loads one texture to warm the cache, holding a LoadingManager slot until it arrives. It then
/// releases its reference, leaving the image cached with zero references and open to eviction.
/// </summary>
public class ImagePrecacher {
	private HashSet<ImagePrecacher> _pool = null;

	public void Start(string imgPath, HashSet<ImagePrecacher> pool) {
		_pool = pool;
		pool.Add(this);
		LoadingManager.Instance.RegisterObjectToLoad(this);

		ImageManager.Instance.GetTexture(imgPath, OnPrecachedImageRecieved, false);

	}

	private void OnPrecachedImageRecieved(string texName, Texture2D tex) {
		_pool.Remove(this);
		LoadingManager.Instance.ReportObjectLoaded(this);
		ImageManager.Instance.ReleaseTexture(tex);
	}
}
