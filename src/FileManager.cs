/*
 * Resolves file names to local paths or URLs, and reads and writes text, JSON, images and asset
 * bundles. Files ending in .txt, .xml or .json are looked up first as a .wtf twin, with persistent
 * data checked before streaming assets. They are always saved encrypted to persistent data, so a
 * saved copy shadows the shipped one. Both directions use the Rijndael cipher built by GetCipher
 * from one key string. Async loaders run as coroutines on the instance set in Awake, fetch through
 * WWW and report through ContentRecievedDelegate, while the synchronous readers go through
 * GetFileStream.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class FileManager : MonoBehaviour
{
	/// <summary>
	/// Set only in Awake, so it is null until a FileManager has awoken, and the last one to awake
	/// replaces any earlier one.
	/// </summary>
	private static FileManager _instance;
	public static FileManager Instance
	{
		get { return _instance; }
	}
	/// <summary>
	/// GetCipher derives both key and IV from this string, so saving and loading must use the same
	/// value or .wtf files will not decrypt.
	/// </summary>
	private string _secretKey = "<secret-key>";
	private void Awake()
	{
		_instance = this;
	}
	/// <summary>
	/// Returns a URL for WWW by checking, in order, the persistent .wtf twin, the persistent file,
	/// the streaming-assets .wtf twin and the streaming-assets file, and returns null if none
	/// exists. For example, "Content/items.json" with only persistent items.wtf present yields
	/// PersistentDataUrl + "/Content/items.wtf". The extension test is case-sensitive, so ".JSON"
	/// never gets the .wtf lookup.
	/// </summary>
	public static string GetFileUrl(string fileName)
	{
		string extension = Path.GetExtension(fileName);
		string encryptedFileName = Path.ChangeExtension(fileName, "wtf");		
		string filePath = String.Format("{0}/{1}", Application.persistentDataPath, fileName);		
		bool mayBeEncrypted = extension == ".txt" || extension == ".xml" || extension == ".json";
		if (mayBeEncrypted)
		{
			string encryptedFilePath = Path.ChangeExtension(filePath, "wtf");
			if (File.Exists(encryptedFilePath))
			{
				return string.Format("{0}/{1}", HypercubeUtils.PersistentDataUrl, encryptedFileName);
			}
		}
		if (File.Exists(filePath))
		{
			return string.Format("{0}/{1}", HypercubeUtils.PersistentDataUrl, fileName);
		}
		filePath = String.Format("{0}/{1}", Application.streamingAssetsPath, fileName);
		if (mayBeEncrypted)
		{
			string encryptedFilePath = Path.ChangeExtension(filePath, "wtf");
			if (File.Exists(encryptedFilePath))
			{
				return string.Format("{0}/{1}", HypercubeUtils.StreamingAssetsUrl, encryptedFileName);
			}
		}
		if (File.Exists(filePath))
		{
			return string.Format("{0}/{1}", HypercubeUtils.StreamingAssetsUrl, fileName);
		}
		return null;		
	}
	public static string GetStreamedFileURL(string fileName)
	{
		return "jar:file://" + Application.dataPath + "!/assets/" + fileName.Substring(1);
	}
    /// <summary>
    /// Uses the same lookup order as GetFileUrl but returns file system paths. A result ending in
    /// .wtf is what makes GetFileStream decrypt.
    /// </summary>
    public static string GetFilePath(string fileName)
    {
        string extension = Path.GetExtension(fileName);

        string filePath = String.Format("{0}/{1}", Application.persistentDataPath, fileName);
        bool mayBeEncrypted = extension == ".txt" || extension == ".xml" || extension == ".json";
        if (mayBeEncrypted)
        {
            string encryptedFilePath = Path.ChangeExtension(filePath, "wtf");
            if (File.Exists(encryptedFilePath))
            {
                return encryptedFilePath;
            }
        }
        if (File.Exists(filePath))
        {
            return filePath;
        }
        filePath = String.Format("{0}/{1}", Application.streamingAssetsPath, fileName);
        if (mayBeEncrypted)
        {
            string encryptedFilePath = Path.ChangeExtension(filePath, "wtf");
            if (File.Exists(encryptedFilePath))
            {
                return encryptedFilePath;
            }
        }
        if (File.Exists(filePath))
        {
            return filePath;
        }
        return null;
    }

	/// <summary>
	/// Derives key and IV with PBKDF2, using the secret's UTF-8 bytes as salt, so every call yields
	/// the same cipher and older files still decrypt. The key is taken before the IV from one byte
	/// stream, and swapping the two GetBytes calls would change both. With default sizes this gives
	/// 32 key bytes and 16 IV bytes.
	/// </summary>
	private RijndaelManaged GetCipher(string secretKey)
	{
		byte[] keyArray = Encoding.UTF8.GetBytes(secretKey);
		Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(secretKey, keyArray);
		RijndaelManaged rij = new RijndaelManaged();
		rij.Key = pdb.GetBytes(rij.KeySize / 8);
		rij.IV = pdb.GetBytes(rij.BlockSize / 8);
		rij.Padding = PaddingMode.ANSIX923;
		return rij;
	}
	/// <summary>
	/// A leading "@" means inside the application archive, an http: or https: name is used as is,
	/// and anything else is looked up under Content/. The callback gets null when nothing is found
	/// or the request fails, and otherwise the decoded texture.
	/// </summary>
	private IEnumerator GetImageFileCoroutine(string fileName, ContentRecievedDelegate<Texture2D> func)
	{
        string url;
	    if (fileName.StartsWith("@"))
	    {
	        url = GetStreamedFileURL(fileName);
	    }
	    else if (fileName.StartsWith("http:") || fileName.StartsWith("https:"))
	    {
	        url = fileName;
	    }
	    else
	    {
	        url = GetFileUrl("Content/" + fileName);
	    }
	    // No request is made here, but the callback still fires with null so a waiting caller
	    // hears back.
	    if (url == null)
	    {
	        if (func != null)
	        {
	            func(fileName, null);
	        }
	        yield break;
	    }
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("error of load : " + www.error);
		}
		if (func != null)
		{
			func(fileName, string.IsNullOrEmpty(www.error) ? www.texture : null);
		}
		www.Dispose();
	}

	/// <summary>
	/// Works like the image loader but only for Content/ names, and it hands null to the callback
	/// on a missing file or a request error without logging.
	/// </summary>
	private static IEnumerator GetAssetBundleFileCoroutine(string fileName, ContentRecievedDelegate<AssetBundle> func)
	{
		string fileUrl = FileManager.GetFileUrl("Content/" + fileName);
		if (fileUrl == null)
		{
			if (func != null)
			{
				func(fileName, null);
			}
			yield break;
		}
		WWW www = new WWW(fileUrl);
		yield return www;
		if (func != null)
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				func(fileName, null);
			}
			else {
				func(fileName, www.assetBundle);
			}
		}
		www.Dispose();
	}
	

	public void GetAssetBundleFileAsync(string fileName, ContentRecievedDelegate<AssetBundle> func)
	{
		StartCoroutine(GetAssetBundleFileCoroutine(fileName, func));
	}
	
	/// <summary>
	/// Synchronous counterpart that resolves the name as given, without the Content/ prefix the
	/// async version adds.
	/// </summary>
	public static AssetBundle GetAssetBundleFile(string fileName)
	{
		return AssetBundle.LoadFromFile(FileManager.GetFilePath(fileName));
    }

	public void GetImageFileAsync(string fileName, ContentRecievedDelegate<Texture2D> func)
	{
		StartCoroutine(GetImageFileCoroutine(fileName, func));
	}

	public delegate void VersionReceivedHandler(int version, bool upToDate);
	
	/// <summary>
	/// Returns null when GetFilePath finds nothing, and wraps a .wtf file in a decrypting
	/// CryptoStream. The caller owns the result, and disposing the CryptoStream also closes the
	/// FileStream under it.
	/// </summary>
	private Stream GetFileStream(string file)
	{
		string filePath = GetFilePath(file);
		if (filePath == null)
		{
			return null;
		}
		bool needDecryption = Path.GetExtension(filePath) == ".wtf";
		FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
		
		if (needDecryption)
		{
			RijndaelManaged rij = GetCipher(_secretKey);
			ICryptoTransform decryptor = rij.CreateDecryptor();
			CryptoStream cryptoStream = new CryptoStream(fileStream, decryptor, CryptoStreamMode.Read);
            return cryptoStream;
		}
        else
        {
            return fileStream;
        }
    }

    /// <summary>
    /// For .xml, .json and .txt it swaps the extension to .wtf and sets needEncryption, so
    /// "save.json" opens persistent/save.wtf. FileMode.Create truncates an existing file, and any
    /// plain file of the same name stays but is shadowed by the .wtf in later lookups.
    /// </summary>
    private FileStream CreateFileStream(string file, out bool needEncryption, bool noBackup = false)
    {
        string path = Application.persistentDataPath + "/" + file;
        string extension = Path.GetExtension(file);
        bool mayBeEncrypted = extension == ".xml" || extension == ".json" || extension == ".txt";
        needEncryption = false;
        if (mayBeEncrypted)
        {
            needEncryption = true;
            path = Path.ChangeExtension(path, "wtf");
        }
        FileStream fileStream = File.Open(path, FileMode.Create, FileAccess.Write);
        return fileStream;
    }

    public string GetTextFile(string fileName, bool content = true)
	{
		if (content)
		{
			fileName = "Content/" + fileName;
		}
		using (Stream fileStream = GetFileStream(fileName))
		{
			using (StreamReader reader = new StreamReader(fileStream, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}
	}

    /// <summary>
    /// Encrypts the whole text in one TransformFinalBlock. BinaryWriter.Write(byte[]) adds no
    /// length prefix, so the file holds only ciphertext that GetFileStream can decrypt directly.
    /// </summary>
    public void SaveTextFile(string fileName, string text, bool noBackup = false)
    {
        bool needEncryption;
        using (FileStream fileStream = CreateFileStream(fileName, out needEncryption))
        {
            if (needEncryption)
            {
                using (BinaryWriter writer = new BinaryWriter(fileStream, Encoding.UTF8))
                {
                    RijndaelManaged rij = GetCipher(_secretKey);
                    ICryptoTransform encryptor = rij.CreateEncryptor();
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    byte[] dt = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                    writer.Write(dt);
                    writer.Close();
                }
            }
            else
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.UTF8))
                {
                    streamWriter.Write(text);
                    streamWriter.Close();
                }
            }
            fileStream.Close();
        }
    }

    /// <summary>
    /// This converter list must stay identical to the ones in GetJSONObject and
    /// GetJSONObjectCoroutine, or saved values such as enums written as names may not read back.
    /// </summary>
    public void SaveJSONObject<T>(string fileName, T content, bool noBackup = false)
    {
        bool needEncryption;
        using (Stream fileStream = CreateFileStream(fileName, out needEncryption))
        {
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings());
            serializer.Converters.Add(new StringEnumConverter());
            serializer.Converters.Add(new SecureValueConverter<int>());
            serializer.Converters.Add(new SecureValueConverter<float>());
            serializer.Converters.Add(new SecureValueConverter<string>());
            serializer.Converters.Add(new SecureValueConverter<long>());
            if (needEncryption)
            {
                RijndaelManaged rij = GetCipher(_secretKey);
                ICryptoTransform encryptor = rij.CreateEncryptor();
                CryptoStream cryptoStream = new CryptoStream(fileStream, encryptor, CryptoStreamMode.Write);
                StreamWriter writer = new StreamWriter(cryptoStream, Encoding.UTF8);
                serializer.Serialize(writer, content);
                // Flushing the writer first pushes all buffered text through the encryptor.
                // FlushFinalBlock then pads and writes the last block, after which the stream
                // takes no more data.
                writer.Flush();           
                cryptoStream.FlushFinalBlock();
                writer.Close();
            }
            else
            {
                StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8);
                serializer.Serialize(writer, content);
                writer.Flush();
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Every failure, whether a missing file, bad ciphertext or bad JSON, is logged and returns
    /// default(T). mayBeMissing only decides whether a missing file returns quietly or throws
    /// FileNotFoundException, which the catch then logs and turns into default(T) too.
    /// </summary>
    public T GetJSONObject<T>(string fileName, bool content = true, bool mayBeMissing = false)
	{
		if (content)
		{
			fileName = "Content/" + fileName;
		}
		try
		{
			using (Stream _stream = GetFileStream(fileName))
            {
                if (_stream == null)
                {
                    if (mayBeMissing)
                    {
                        return default(T);
                    }
                    else
                    {
                        throw new FileNotFoundException("File :" + fileName + " not found by GetJSONObject", fileName);
                    }
                }
				using (StreamReader reader = new StreamReader(_stream, Encoding.UTF8))
				{
					JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings());
					serializer.Converters.Add(new StringEnumConverter());
					serializer.Converters.Add(new SecureValueConverter<int>());
					serializer.Converters.Add(new SecureValueConverter<float>());
					serializer.Converters.Add(new SecureValueConverter<string>());
					serializer.Converters.Add(new SecureValueConverter<long>());
					T result = (T)serializer.Deserialize(reader, typeof(T));
					return result;
				}
			}
		}
		catch (Exception e)
		{
		    Debug.LogException(e);
            return default(T);
		}
	}

    /// <summary>
    /// Resolves through GetFileUrl, so there is no "@" or http handling. Decryption is chosen by
    /// the URL ending in .wtf. The callback gets default(T) on a missing file or a request error.
    /// </summary>
    private IEnumerator GetJSONObjectCoroutine<T>(string fileName, ContentRecievedDelegate<T> func, bool content = true)
	{
		string fileUrl;
		if (content)
		{
			fileUrl = FileManager.GetFileUrl("Content/" + fileName);
		}
		else {
			fileUrl = FileManager.GetFileUrl(fileName);
		}
		
		if (fileUrl == null)
		{
			if (func != null)
			{
				func(fileName, default(T));
			}
			yield break;
		}
		
		WWW www = new WWW(fileUrl);
		yield return www;
		
		RijndaelManaged rij = GetCipher(_secretKey);
        ICryptoTransform decryptor = rij.CreateDecryptor();
		if (func != null)
		{
			JsonSerializer ser = JsonSerializer.Create(new JsonSerializerSettings());
					ser.Converters.Add(new StringEnumConverter());
					ser.Converters.Add(new SecureValueConverter<int>());
					ser.Converters.Add(new SecureValueConverter<float>());
					ser.Converters.Add(new SecureValueConverter<string>());
					ser.Converters.Add(new SecureValueConverter<long>());
			if (!string.IsNullOrEmpty(www.error))
			{
				func(fileName, default(T));
			}
			else if (fileUrl.EndsWith(".wtf"))
			{
				using (MemoryStream ms = new MemoryStream(www.bytes))
				{
				    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        T result = (T)ser.Deserialize(new StreamReader(cs, Encoding.UTF8), typeof(T));
                        cs.Close();
                        
                        func(fileName, result);
					}
				}
			}
			else{
				using (MemoryStream ms = new MemoryStream(www.bytes))
				{


				    T result = (T)ser.Deserialize(new StreamReader(ms,Encoding.UTF8), typeof(T));
					ms.Close();
				    func(fileName, result);
				}
			}
		}
		www.Dispose();
		
	}
    public void GetJSONObjectAsync<T>(string fileName, ContentRecievedDelegate<T> func, bool content = true)
    {
        StartCoroutine(GetJSONObjectCoroutine(fileName, func, content));
    }

    /// <summary>
    /// GetFilePath has already checked existence, so this filters by resolved extension. An
    /// encrypted "a.xml" resolves to a.wtf and counts, while a plain a.xml returns false.
    /// </summary>
    public static bool ContentFileExist(string fileName)
    {
        string path = FileManager.GetFilePath("Content/" + fileName);
        if (path != null)
        {
            if (path.EndsWith(".wtf") || path.EndsWith(".json") || path.EndsWith(".txt"))
            {
                return File.Exists(path);
            }
        }
        return false;
    }

    /// <summary>
    /// Receives the name the caller passed, before any Content/ prefix, and null or default(T) when
    /// loading failed.
    /// </summary>
    public delegate void ContentRecievedDelegate<T>(string fileName, T fileContent);
 
}
