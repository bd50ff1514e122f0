/*
 * Sends named game commands to the backend through the ServerCommandManager singleton and hands
 * the typed payload to a caller's callback. RunGameCommand asks for a GameCommandResult<T>
 * envelope. OnGameCommandAnswerRecieved first applies any config that came with the reply, which
 * may prompt an update, and then passes on only the inner response. HyperCubeServerManager builds
 * the initialize and sync commands on this and keeps one pending completion callback in
 * _backendCallback. The classes at the end are the JSON shapes those replies decode into.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class GameCommandManager {
	
	private static DateTime                  _lastTimeOut = DateTime.MinValue;

	/// <summary>
	/// Carries the caller's choice from RunGameCommand to the reply handler, which has no parameter
	/// for it. It is cleared only when a reply brings a config.
	/// </summary>
	private static bool _disableUpdateCheck = false;

	/// <summary>
	/// T is the type of the reply's "response" field. A second call while a command is running
	/// throws rather than queueing, so callers must wait for their callback first.
	/// </summary>
	public static void RunGameCommand<T>(string command , object param, CommandResultDelegate callback, bool disableUpdateCheck = false) {
		_disableUpdateCheck = disableUpdateCheck;
		// With no network, the callback runs at once with TimeOut and default(T), and no request
		// is sent.
		if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) {
			callback(default(T), RequestResultType.TimeOut, "Network unavailable");
			return;
		}

		if (ServerCommandManager.Instance.IsCommandRunning) {
			throw new Exception("Command already running");
		}

		// The lambda captures command and param so the reply handler can name the failing command
		// in its log.
		ServerCommandManager.Instance.RunCommand(command, param, typeof(GameCommandResult<T>), (response,status,error) => {
			OnGameCommandAnswerRecieved<T>(response, status, error, callback, command, param);
		});
	}

	/// <summary>
	/// Any status other than Success is forwarded with default(T), but only Error is logged. On
	/// success the response must be the GameCommandResult&lt;T&gt; that was requested.
	/// </summary>
	private static void OnGameCommandAnswerRecieved<T>(object response, RequestResultType status, string error, CommandResultDelegate callback, string command, object param) {
		if (status == RequestResultType.Error) {
			Debug.LogError("The command : "+command+" failed with error : "+error);
		}

		if (status != RequestResultType.Success) {
			callback(default(T), status, error);
		}
		else {
			// This is a direct cast, so a response of another type throws InvalidCastException,
			// while null passes on to the check below.
			var commandResult = (GameCommandResult<T>)response;
			if (commandResult == null) {
				callback(default(T), RequestResultType.Error ,"Missing Response");
				return;
			}
			// The registry config is replaced before the deprecation check, so the check reads the
			// values just received.
			if (commandResult.Config != null) {
				Debug.Log("Backend request returned a config");
				LocalRegistryManager.UpdateConfig(commandResult.Config);
				if (!_disableUpdateCheck) {
					bool forced = false;
					// forced comes back from IsVersionDepricated and tells the canvas whether the
					// update prompt is mandatory.
					if (LocalRegistryManager.GetLocalRegistry().Config.IsVersionDepricated(out forced)) {
						Debug.Log("Config indicates that there is an update and it will be forced ? "+forced);
						HyperCubeCanvas.Instance.DisplayGameNeedUpdate(forced);
					}
				}
				_disableUpdateCheck = false;
			}
			// Only the inner payload reaches the caller; channel is not passed on.
			callback(commandResult.response, status, error);
		}
	}
}


/// <summary>
/// Envelope for every game command reply: response holds the payload, and Config is filled only
/// when the server sends a "config" object.
/// </summary>
internal class GameCommandResult<T> {
	public T response;
	public int channel;

	[JsonProperty("config")]
	public GameConfig Config;

	/// <summary>
	/// Parameterless constructor used when the JSON deserializer creates the envelope.
	/// </summary>
	public GameCommandResult() {}
}

/// Class to call game server commands
public class HyperCubeServerManager{

	private HyperCubeServerManager() {}
	private static HyperCubeServerManager _instance = new HyperCubeServerManager();
	public static HyperCubeServerManager Instance {
		get {
			return _instance;
		}
	}
	/// <summary>
	/// Pending completion callback for the current initialize or sync. Each callback path invokes
	/// it with null and then clears it, so it fires once.
	/// </summary>
	private CallbackInvoker.EventCallback _backendCallback;
	public void InitializeBackend(CallbackInvoker.EventCallback initCallback) {
		_backendCallback = initCallback;
		var reg = LocalRegistryManager.GetLocalRegistry();

		// The save's Stamp and RDCStamp are sent along with the device name and model.
		var param = new Dictionary<string, object>() { 
            {"deviceName", SystemInfo.deviceName},
			{"deviceModel", SystemInfo.deviceModel},
            {"stamp", HyperCubeSaveManager.Instance.GameSaveContainer.Stamp},
			{"rdcs", HyperCubeSaveManager.Instance.GameSaveContainer.RDCStamp},
		};

		GameCommandManager.RunGameCommand<BackendInitializationResponseData>("Initialize", param, InitializationCallback);
	}

	/// <summary>
	/// Errors are only logged. The registry is saved and the completion callback fires whatever the
	/// status.
	/// </summary>
	private void InitializationCallback(object response, RequestResultType status, string error) {
		if (!string.IsNullOrEmpty(error)) {
			Debug.Log("Backend init finished with an error : "+error);
		}

		if (status == RequestResultType.Success) {
			var backendInit = response as BackendInitializationResponseData;
			if (backendInit != null) {
				if (backendInit.Account != null) {
					LocalRegistryManager.UpdateAccountData(backendInit.Account);
				}
				if (backendInit.GameSave != null) {
					HyperCubeSaveManager.Instance.UpdateGameSave(backendInit.GameSave);
				}
				// A coupon replaces the local RDCStamp and adds its value to currency, e.g.
				// CurrencyAmount 100 with couponValue 25 gives 125.
				if (backendInit.Coupon != null) {
					var cont = HyperCubeSaveManager.Instance.GameSaveContainer;
					cont.RDCStamp = backendInit.Coupon.RDCStamp;
					cont.CurrencyAmount = cont.CurrencyAmount + backendInit.Coupon.couponValue;
				}

			}

			// GameCommandManager has already applied any config from this reply, so cross-promo
			// and in-app offers use the latest values.
			var reg = LocalRegistryManager.GetLocalRegistry();
			if (reg.Config != null) {
				HyperCubeCanvas.Instance.InitCrossPromo(reg.Config.CrossPromoImageUrl, reg.Config.CrossPromoLinkUrl);
				InAppManager.Instance.Initialize(reg.Config.Offers, InAppInitializationComplete);
			}
			
		}
		LocalRegistryManager.SaveLocalRegistry();

		if (_backendCallback != null) {
			_backendCallback(null);
			_backendCallback = null;
		}
	}

	/// <summary>
	/// param is cast to bool, so any other value would throw here.
	/// </summary>
	private void InAppInitializationComplete(object param) {
		Debug.Log("InAppManager complete init successfully ? : "+(bool)param);
	}

	/// <summary>
	/// The notification token, language and UTC offset are stamped onto the live save container,
	/// which is then sent whole as the Sync command's data.
	/// </summary>
	public void SaveGameToBackend(CallbackInvoker.EventCallback saveCallback = null) {
		_backendCallback = saveCallback;
		var gameSave = HyperCubeSaveManager.Instance.GameSaveContainer;
		gameSave.NotifId = NativeFeaturesManager.Instance.GetNotificationToken();
		gameSave.LanguageCode = LocalizationManager.Instance.LanguageCodeSuffix; 
		// The offset is in fractional hours, e.g. UTC+5:30 gives 5.5.
		gameSave.TimeZone = (float)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
		GameCommandManager.RunGameCommand<HyperCubeGameSaveContainer>("Sync", gameSave, GameSaveSyncCallback);
	}

	/// <summary>
	/// A non-empty error wins even when the status is Success. Only a clean success copies the
	/// server's Stamp, and the save is written to disk after the completion callback in every case.
	/// </summary>
	private void GameSaveSyncCallback(object response, RequestResultType status, string error) 
	{
		if (!string.IsNullOrEmpty(error)) {
			Debug.Log("GameSave sync finished with an error : "+error);
		}
		else if(status == RequestResultType.Success) {
            
			var syncResult = response as HyperCubeGameSaveContainer;
			Debug.Log("Save request answered with status success");
			if (syncResult != null){
				HyperCubeSaveManager.Instance.GameSaveContainer.Stamp = syncResult.Stamp;
			}
		}

		if( _backendCallback != null ) {
			_backendCallback(null);
			_backendCallback = null;
		}

		HyperCubeSaveManager.Instance.SaveToDisk();
	}

	private void SyncCallback(object response, RequestResultType status, string error) {
		throw new MissingMethodException();
	}
}

//Server responses are decoded into the following classes
//--------------------------------------------------
public class BackendInitializationResponseData {
	/// <summary>
	/// Each of the three parts may be missing, and InitializationCallback applies only the non-null
	/// ones.
	/// </summary>
	[JsonProperty("account")]
	public AccountData Account;
	
	[JsonProperty("gameSave")]
	public HyperCubeGameSaveContainer GameSave;
	
	[JsonProperty("coupon")]
	public Coupon Coupon;
}
//--------------------------------------------------
public class Coupon {
	/// <summary>
	/// The -1 defaults are built through the implicit conversion from long, and they remain when
	/// the JSON omits a field.
	/// </summary>
	[JsonProperty("rdcStamp")]
	public SecureValue<long> RDCStamp = -1;

	[JsonProperty("couponValue")]
	public SecureValue<long> couponValue = -1;
}
