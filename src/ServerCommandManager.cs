/*
 * Sends one JSON command at a time to the backend over UnityWebRequest and turns the reply into a
 * typed object. ServerCommandManager keeps the single current ComObject. ComObject wraps the
 * account, command name, JSON-encoded parameter and a hash in CommandJSONParams, posts it, and
 * acts as its own download handler. On completion it checks the reply's error and hash,
 * deserializes the inner data and calls back. Failures, network errors and the scheduled timeout
 * all go through Abort, which clears the callback so the caller hears only once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Text;

using Newtonsoft.Json;

/// A Command to send to server
public class ServerCommandManager {

	private ComObject _curCommandObject;

	/// <summary>
	/// A new 10000-byte buffer is made for each command and given to the DownloadHandlerScript base
	/// as its preallocated buffer.
	/// </summary>
	private static byte[] _webBuffer;

	#region Singleton management
	private ServerCommandManager() {}
	private static ServerCommandManager _instance = new ServerCommandManager();
	public static ServerCommandManager Instance {
		get {
			return _instance;
		}
	}
	#endregion

	public void RunCommand(string command, object param, Type ResultType, CommandResultDelegate callback) {
		if(IsCommandRunning) {
			throw new Exception("Command "+_curCommandObject.ToString()+" already running");
		}
		_webBuffer = new byte[10000];
		_curCommandObject = new ComObject(command, param, ResultType, callback, _webBuffer);
		_curCommandObject.Run();
	}

	/// <summary>
	/// Abort reports Error through CallbackInvoker, and dropping the reference lets a new command
	/// start. With no current command this throws.
	/// </summary>
	public void AbortCurrentCommand() {
		_curCommandObject.Abort(null, RequestResultType.Error);
		_curCommandObject = null;
	}

	public bool IsCommandRunning {
		get {
			return _curCommandObject != null && _curCommandObject.IsRunning;
		}
	}
}



/// <summary>
/// Request envelope. clientTime, gameId and platform are filled when the object is built, and the
/// default "Login" is replaced by ComObject.
/// </summary>
public class CommandJSONParams {
	[JsonProperty("account")]
	public AccountData Account;
	[JsonProperty("hash")]
	public string Hash;
	[JsonProperty("clientTime")]
	public DateTime ClientTime = DateTime.UtcNow;
	[JsonProperty("cmd")]
	public string Command = "Login";
	[JsonProperty("cmdData")]
	public string Data = string.Empty;
    [JsonProperty("gameId")]
    public string GameId = HyperCubeSettings.Instance.GameId;
	[JsonProperty("platform")]
	public string Platform = Application.platform.ToString();
	
}

/// <summary>
/// Reply envelope: Data is the result as JSON text, Hash is checked against it, and a non-empty
/// Error marks a server failure.
/// </summary>
public class CommandJSONResponse {
	[JsonProperty("data")]
	public string Data = string.Empty;
	[JsonProperty("hash")]
	public string Hash = string.Empty;
	[JsonProperty("error")]
	public string Error = string.Empty;
}

#region Net Interface
/// <summary>
/// Communicate and decrypt a command with the API
/// </summary>
public class ComObject : DownloadHandlerScript {

	private bool commandCompleted = false;
	/// <summary>
	/// Call Back delegate
	/// </summary>
	private CommandResultDelegate _completeCallback;
	/// <summary>
	/// Holds the WebRequest while it is running
	/// </summary>
	private UnityWebRequest _webRequest;
	
	/// <summary>
	/// Callback For an Abort Request
	/// </summary>
	private CommandResultDelegate _abortCallback;

	private RequestResultType _abortStatus;
	
	/// <summary>
	/// The type of the Result received from the command
	/// </summary>
	private Type _resultType;
	/// <summary>
	/// Stream that will hold out answser buffer
	/// </summary>
	private MemoryStream _responseStream;

	/// <summary>
	/// gets the JSON params for debug purpose
	/// </summary>
	public CommandJSONParams JsonParams {
		get {
			return _jsonParams;
		}
	}
	protected CommandJSONParams _jsonParams;

	/// <summary>
	/// Is the command running or not
	/// </summary>
	public bool IsRunning {
		get {
			// Running means the callback has not yet been consumed by completion or abort,
			// regardless of the web request's state.
			return _completeCallback != null;
		}
	}
	
	/// <summary>
	/// Creates a new Command
	/// </summary>
	/// <param name="command">the Command name</param>
	/// <param name="param">Command parameter</param>
	/// <param name="resultType">the result type</param>
	/// <param name="callback">Method to call after getting the answer</param>
	public ComObject(string command, object param, Type resultType, CommandResultDelegate callback, byte[] buffer) : base(buffer) {
	
		_jsonParams = new CommandJSONParams();

		_jsonParams.Account = LocalRegistryManager.GetLocalRegistry().Account;

		_jsonParams.Command = command;
		// The parameter becomes a JSON string inside the JSON body, and the hash covers the
		// command, that string and the platform.
		_jsonParams.Data = HypercubeUtils.ToJson(param);
		_jsonParams.Hash = HypercubeUtils.HashSpecific(_jsonParams.Command, 
			                                           _jsonParams.Data, 
			                                           _jsonParams.Platform);
		_resultType = resultType;
		_completeCallback = callback;

		_responseStream = new System.IO.MemoryStream();
	}

	protected override byte[] GetData() { return base.GetData(); }

	protected override bool ReceiveData(byte[] data, int dataLength)
	{
		// An empty chunk aborts the command and stops the download.
		if (data == null || data.Length < 1 || dataLength < 1) {
			Abort("Data download failed with an empty received buffer" , RequestResultType.Error);
			return false;
		}
		
		_responseStream.Write (data, 0, dataLength);
		
		return true;
	}
	
	protected override void CompleteContent()
	{
		// Set before Complete runs, so a timeout firing in between is ignored.
		commandCompleted = true;
		// Only Length bytes are decoded, because GetBuffer can be longer than the written content.
		// Parsing happens later through CallbackInvoker.
		CallbackInvoker.Instance.InvokeCallback(Complete, System.Text.Encoding.UTF8.GetString(_responseStream.GetBuffer(), 0, (int)_responseStream.Length), "Complete-ComObject");
	}
	

	public override string ToString () {
		if (_jsonParams == null) {
			return "N/A";
		}
		return _jsonParams.Command;
	}

	
	/// <summary>
	/// Runs the command by building a HTTP request
	/// </summary>
	public void Run() {
		commandCompleted = false;

		if(_webRequest != null) {
			throw new Exception("Command "+ToString()+" is already running");
		}

		var ser = HypercubeUtils.GetSerializer();
		var wr = new StringWriter();
		ser.Serialize(wr, JsonParams);

		var uploader = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(wr.ToString()));
		uploader.contentType = "application/json";

		_webRequest = new UnityWebRequest(HyperCubeSettings.Instance.BackendURL ,UnityWebRequest.kHttpVerbPOST);
		_webRequest.uploadHandler = uploader;
		_webRequest.SetRequestHeader("Content-Type", "application/json");

		// With this object as the handler, ReceiveData and CompleteContent receive the body.
		_webRequest.downloadHandler = this;

		// Launch Networking request
		_webRequest.Send();

		float timeOut = LocalRegistryManager.GetLocalRegistry().Config.BackendRequestTimeout;
		// The timeout is at least 8 seconds, e.g. a configured 5 becomes 8 and 12 stays 12.
		if (timeOut < 8.0f) timeOut = 8.0f;
		
		// The timeout is always scheduled. After completion it does nothing, because
		// OnTimeOutCallback checks commandCompleted and Abort checks the callback.
		CallbackInvoker.Instance.InvokeCallback(OnTimeOutCallback, null, timeOut, "OnTimeOutCallback-ComObject");
	}
	
	/// <summary>
	/// Executes the WebResquest as a Coroutine
	/// </summary>
	/// <returns>the coroutine</returns>
	IEnumerator ExecuteWebRequest() {
		var ser = HypercubeUtils.GetSerializer();
		var wr = new StringWriter();
		ser.Serialize(wr, JsonParams);
		bool requestCompleted = false;
		using(UnityWebRequest www = new UnityWebRequest(HyperCubeSettings.Instance.BackendURL ,UnityWebRequest.kHttpVerbPOST)) {
			var uploader = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(wr.ToString()));
			uploader.contentType = "application/json";
			www.uploadHandler = uploader;
			
			www.downloadHandler = new DownloadHandlerBuffer();
			
			yield return www.Send();
			
			if (!www.isError) {
				Complete(System.Text.Encoding.UTF8.GetString(www.downloadHandler.data, 0, (int)www.downloadedBytes));
			}
			else {
				Complete(null);
			}
			
			requestCompleted = true;
		}
		if(!requestCompleted) {
			Abort("113: Critical Error", RequestResultType.Error);
		}
	}
	
	/// <summary>
	/// Aborts the command with support message
	/// </summary>
	/// <param name="message">Message explaining Abortion</param>
	public void Abort(string message = null           , RequestResultType status = RequestResultType.Error) {
		// The lock and callback check make only the first abort or completion reach the caller.
		// IsRunning turns false at once, while the caller is notified later.
		lock(this) {
			if(_completeCallback != null) {
				_abortCallback = _completeCallback;
				_completeCallback = null;

				_abortStatus = status;
				
				CallbackInvoker.Instance.InvokeCallback(AbortCallback,message);
			}
		}
	}
	/// <summary>
	/// Callback For Abort action
	/// </summary>
	/// <param name="obj">message containing error</param>
	private void AbortCallback(object message) {
		// An aborted command's request and its handlers are released, as a finished one's.
		if(_webRequest != null) {
			_webRequest.Dispose();
		}
		if(_abortCallback != null) {
			Debug.Log(ToString() + " aborted - " + ((message as string) ?? "No reason"));
			_abortCallback(null, _abortStatus , message as string ?? "Command Aborted");
			_abortCallback = null;
		}
	}
	
	/// <summary>
	/// Error codes: 112 no data, 102 server error, 103 hash mismatch, 106 any exception, including
	/// a failed parse.
	/// </summary>
	private void Complete(object responseRawData) {
		// The request is over, so it and its handlers are released.
		if(_webRequest != null) {
			_webRequest.Dispose();
		}
		try {
			if (responseRawData == null) {
				Abort("112: Networking error");
				return;
			}
			var ser = HypercubeUtils.GetSerializer();
			var reader = new StringReader(responseRawData as string);

			var result = ser.Deserialize(reader, typeof(CommandJSONResponse)) as CommandJSONResponse;

			if(!string.IsNullOrEmpty (result.Error)) {
				Abort(FormatError(102 , result.Error));
				return;
			}
			
			// The reply's hash is computed over the data alone, unlike the request's.
			string hashTest = HypercubeUtils.HashSpecific(result.Data);

			if( hashTest != result.Hash) {
				Abort("103:Access Forbidden");
				return;
			}
			var reader2 = new StringReader(result.Data);
			var commandResult = ser.Deserialize(reader2, _resultType);
			CompleteCallback(commandResult);
		}
		catch(Exception ex) {
			Abort(FormatError(106 , ex.Message));
		}
	}
	
	private void CompleteCallback(object result) {
		lock(this) {
			if(_completeCallback != null) {
				commandCompleted = true;
				// The callback is cleared before it is invoked, so the caller may start a new
				// command from inside it.
				var temp = _completeCallback;
				_completeCallback = null;
				temp(result, RequestResultType.Success, null);
			}
		}
	}
	void OnTimeOutCallback(object obj) {
		if (commandCompleted) {
			return;
		}
		string commandName = _jsonParams == null ? "N/A" : _jsonParams.Command;
		Abort(FormatError(105, "Timeout on " + commandName), RequestResultType.Error);
	}
	/// <summary>
	/// Strips "Error: " and every colon, then prefixes the code, e.g. (102, "Error: bad: x") gives
	/// "102:bad x". A null msg gives null, and AbortCallback then reports "Command Aborted".
	/// </summary>
	private static string FormatError(int code, string msg) {
		if (msg == null) {
			return null;
		}
		msg = msg.Replace("Error: ", string.Empty).Replace(":", string.Empty);
		return code.ToString() + ":" + msg;
	}
}
#endregion
