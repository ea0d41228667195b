/*
 * Owns the player data object: it loads it at start, writes it to a binary save file, and holds
 * the currency, passcode and rating values kept in it. Awake sets the save path and copies older
 * Android files in when needed. Start loads the data, runs migrations and checks the clock before
 * setting ready, so other code should wait for IsReady. Every SavePlayer call writes the whole
 * object at once and stamps the UTC save time that PreparePlayerToSave later compares against.
 * Currency changes raise OnChangeInGameCurrency with the old and new amounts.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using CielaSpike;
using SimpleXOREncryption;



public partial class PlayerManager : Singleton<PlayerManager>
{
	#region Variables
	string saveEncryptedString;
	public string pathToPlayerJSON;
	public PlayerData player;
	private bool ready;
	private string aesPass = "AES_PASSWORD_PLACEHOLDER";
	private string json;
	private System.Action callback;
	private string fileName = string.Empty;
	bool someonCalledSave = false;
	int amountOfCallToSaveToSave = 5;
	/// <summary>
	/// Shared by the NPC house code for adventure times, messages and rewards.
	/// </summary>
	private System.Random npcRandom = new System.Random();
	public delegate void ChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null);
	public event ChangeInGameCurrency OnChangeInGameCurrency;

	#endregion

	#region CurrencyManagement

	/// <summary>
	/// Fails without any change when the currency is unknown or the balance is lower than amount,
	/// so spending never makes a balance negative.
	/// </summary>
	public bool SpendInGameCurrency(string currency, int amount)
	{
		if(!player.inGameCurrency.ContainsKey(currency)) return false;
		int oldAmount = GetInGameCurrencyAmount(currency);
		if(oldAmount >= amount)
		{
			player.inGameCurrency[currency] -= amount;
			if(OnChangeInGameCurrency!=null) OnChangeInGameCurrency(currency, oldAmount, player.inGameCurrency[currency]);
			SavePlayer( );
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks every entry first, so nothing is spent unless all currencies can be paid; only then
	/// are they spent one by one.
	/// </summary>
	public bool TransactionSpendInGameCurrency(Dictionary<string, int> currencyAmount)
	{
		var success = TransactionCheckIfEnoughCurency(currencyAmount);
		if(success)
		{
			foreach (KeyValuePair<string, int> entry in currencyAmount)
			{
				success = success && SpendInGameCurrency(entry.Key, entry.Value);
			}
		}
		return success;
	}

	public bool TransactionCheckIfEnoughCurency(Dictionary<string, int> currencyAmount)
	{
		var success = true;
		foreach (KeyValuePair<string, int> entry in currencyAmount)
		{
			success = success && CheckIfEnoughCurrency(entry.Key, entry.Value);
		}
		return success;
	}

	public int GetInGameCurrencyAmount(string currency)
	{
		if(!player.inGameCurrency.ContainsKey(currency)) return 0;
		return player.inGameCurrency[currency];
	}

	/// <summary>
	/// Unlike GiveInGameCurrency, also counts the amount toward COLLECT achievements, under the
	/// currency and under the empty-string total.
	/// </summary>
	public void CollectInGameCurrency(string currency, int amount, int maximum = 0, Vector3? worldPositionChangeOrigin = null, bool displayRightAway = true)
	{
		AddActionCounter(ActionType.COLLECT, currency, amount);
		AddActionCounter(ActionType.COLLECT, string.Empty, amount);
		GiveInGameCurrency( currency,  amount,  maximum, worldPositionChangeOrigin, displayRightAway);
	}

	/// <summary>
	/// A currency seen for the first time is created at zero and reported as new. A positive
	/// maximum caps the result: 90 plus 20 with maximum 100 stores 100 and reports a change from 90
	/// to 100. With displayRightAway false no event fires, and the caller can raise it later
	/// through TriggerOnChangeInGameCurrency.
	/// </summary>
	public void GiveInGameCurrency(string currency, int amount, int maximum = 0, Vector3? worldPositionChangeOrigin = null, bool displayRightAway = true)
	{
		bool isNewCurrency = false;
		if(!player.inGameCurrency.ContainsKey(currency))
		{
			player.inGameCurrency.Add(currency,0);
			isNewCurrency = true;
		}
		int oldAmount = player.inGameCurrency[currency];
		player.inGameCurrency[currency] += amount;
		if(maximum > 0 &&  oldAmount + amount > maximum)
		{
			player.inGameCurrency[currency] = maximum;
		}
		if(displayRightAway)TriggerOnChangeInGameCurrency(currency, oldAmount, player.inGameCurrency[currency], isNewCurrency, worldPositionChangeOrigin);
		SavePlayer( );

	}

	public void TriggerOnChangeInGameCurrency(string currency, int oldAmount, int newAmount, bool isNewCurrency, Vector3? worldPositionChangeOrigin)
	{
		if(OnChangeInGameCurrency!=null) OnChangeInGameCurrency( currency,  oldAmount,  newAmount, isNewCurrency, worldPositionChangeOrigin);
	}

	public Dictionary<string, int> GetAllInGameCurrencies()
	{
		return player.inGameCurrency;
	}

	public bool CheckIfEnoughCurrency(string currency, int amount)
	{
		if(!player.inGameCurrency.ContainsKey(currency)) return false;
		return player.inGameCurrency[currency] >= amount;
	}

	#endregion

	#region PasscodeManagement

	public List<string> GetUsedPasscodes()
	{
		return player.passcodesEarned;
	}
	
	public void AddUsedPasscode(string passcode)
	{
		player.passcodesEarned.Add(passcode);
		SavePlayer();
	}
	
	public bool IsCodeUsed(string code)
	{
		return player.passcodesEarned.Contains(code);
	}

	#endregion

	#region PlayerManagement

	/// <summary>
	/// The save file sits in persistentDataPath; when it is missing there on Android, older copies
	/// are pulled in from the internal or external files folders before Start reads it.
	/// </summary>
	void Awake()
	{
		fileName = "heolcr.srm";
		pathToPlayerJSON = Path.Combine(Application.persistentDataPath, fileName);
		if(!File.Exists(pathToPlayerJSON) && Application.platform == RuntimePlatform.Android) CheckAndFixTheFuckedUpPath();	
	}

	public bool IsReady() { return ready;}

	/// <summary>
	/// The data is loaded, migrated and checked before ready is set.
	/// </summary>
	void Start()
	{
		player = TryToDeserializePlayer();
		
		InitializePlayer();
		PreparePlayerToSave();
		ready = true;
	}



	public void DeletePlayerData()
	{
		File.Delete(pathToPlayerJSON);
	}

	/// <summary>
	/// Runs migrations, then replaces the data of a player who hasn't finished the tutorial with a
	/// fresh PlayerData, so progress made before that point is dropped on each start. The
	/// replacement isn't saved here.
	/// </summary>
	public void InitializePlayer()
	{
		if(player == null)  return;
		player = MigrationManager.RunMigrations(player);
		if(!player.tutorialDone)
		{
			player = new PlayerData();
		}
		ready = true;

	}

	public PlayerData GetPlayer()
	{
		return player;
	}

	#endregion

	#region Serialization / Deserialization
	

	/// <summary>
	/// The string is only kept in the json field; the file written is the binary form of player.
	/// </summary>
	public void SavePlayer(string json)
	{
		this.json = json;
		SavePlayer(true);
	}

	/// <summary>
	/// Writes at once on every call, whatever the value of force.
	/// </summary>
	public void SavePlayer(bool force = false)
	{
		PreparePlayerToSave();
		ActualSave();
	}
	void ActualSave()
	{
		player.LastSavedTime = DateTime.UtcNow;
		BinarySerializer.WriteToBinaryFile<PlayerData>(pathToPlayerJSON, player);
		someonCalledSave = false;
	}
	/// <summary>
	/// Sets a lasting isCheating flag when the last save time lies in the future. Example: saved at
	/// 12:00 UTC with the device clock now at 11:00 gives -3600 seconds, so the flag is set.
	/// </summary>
	void PreparePlayerToSave()
	{
		if((DateTime.UtcNow -player.LastSavedTime.ToUniversalTime()).TotalSeconds <0 && !player.isCheating)
		{
			player.isCheating = true;
		}
	}


	/// <summary>
	/// Every three seconds, when someonCalledSave is set, saves on a background thread through
	/// Ninja.JumpBack and then returns to the Unity thread. Each pass starts the next pass as a new
	/// coroutine.
	/// </summary>
	IEnumerator SaveInTime()
	{
		if(someonCalledSave)
		{
			yield return Ninja.JumpBack;
			SavePlayer(true);
			yield return Ninja.JumpToUnity;
		}
		yield return new WaitForSeconds(3);
		StartCoroutine(SaveInTime());
		yield break;
	}

	public PlayerData TryToDeserializePlayer()
	{
		 return GetDataFromJsonFile();
	}

	/// <summary>
	/// A file starting with "{" holds older JSON data; it is loaded, written back in binary form
	/// and then read like any binary file. After loading, the migration version is stamped,
	/// funNumber is redrawn from 0 to 99, and id is set to the device identifier. With no file, a
	/// fresh PlayerData is used. In both cases the result is saved before returning.
	/// </summary>
	private PlayerData GetDataFromJsonFile()
	{
		PlayerData result = new PlayerData();
		var serializer = new JsonSerializer();

		if (File.Exists(pathToPlayerJSON))
		{
			var fileContent = File.ReadAllText(pathToPlayerJSON);
			if(fileContent.StartsWith("{"))
			{
				var reader = new JsonTextReader(new StringReader(fileContent));
				player = serializer.Deserialize<PlayerData>(reader);

				SavePlayer(true);
			} 
			result = BinarySerializer.ReadFromBinaryFile<PlayerData>(pathToPlayerJSON);
			
			result.migrationVersion = MigrationManager.migrationVersion;
			System.Random random = new System.Random();
			result.funNumber = random.Next(0,100);
			result.id = SystemInfo.deviceUniqueIdentifier;
		}
		player = result;

		SavePlayer();
		return result;
	}
	

	/// <summary>
	/// XOR-decodes the text and parses it as JSON; a failure or a null result gives an empty
	/// PlayerData.
	/// </summary>
	public PlayerData DecryptString(string encrypted)
	{
		PlayerData basicEmpty = new PlayerData();
		var serializer = new JsonSerializer();
		try{
				json = SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(encrypted);
				
				var reader = new JsonTextReader(new StringReader(json));
				var deserialized = serializer.Deserialize<PlayerData>(reader);

			if(deserialized != null) 
			{
				basicEmpty = deserialized;
			}
			return basicEmpty;
		}
		catch (Exception){
			return new PlayerData();
		}
	}

	#endregion

	#region GettingClasses

	public string GetPlayerId(){return player.id;}

	#endregion

	#region FilePath - I don't recommend touching this shit IT WORKS!


	/// <summary>
	/// Asks the current Android activity for the path of its internal files folder through JNI.
	/// </summary>
	public string GetInternalPath()
	{
		var current = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = current.GetStatic <AndroidJavaObject>("currentActivity");
		return activity.Call<AndroidJavaObject>("getFilesDir").Call<String>("getPath");
	}
	public string GetExternalPath()
	{
		var current = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = current.GetStatic <AndroidJavaObject>("currentActivity");
		return activity.Call<AndroidJavaObject>("getExternalFilesDir", null).Call<String>("getPath");
	}
	//If the player earlier save file wasn't in dataPath but in some of the others above
	void CheckAndFixTheFuckedUpPath()
	{
		var internalpath =Path.Combine(GetInternalPath(),PlayerPrefs.GetString("playerProfile"));
		var externalpath = Path.Combine(GetExternalPath(),PlayerPrefs.GetString("playerProfile"));
		var internalFiles = Directory.GetFiles(GetInternalPath()).Length;
		var externalFiles = Directory.GetFiles(GetExternalPath()).Length;
		if(internalFiles > 0)
		{
			foreach (string s in Directory.GetFiles(GetInternalPath()))
			{
				if(!File.Exists(Path.Combine(Application.persistentDataPath,Path.GetFileName(s)))) File.Copy(s,Path.Combine(Application.persistentDataPath,Path.GetFileName(s)));
			}
		}
		if(externalFiles > 0)
		{
			foreach (string s in Directory.GetFiles(GetExternalPath()))
			{
				if(!File.Exists(Path.Combine(Application.persistentDataPath,Path.GetFileName(s)))) File.Copy(s,Path.Combine(Application.persistentDataPath,Path.GetFileName(s)));
			}
		}
		if(File.Exists(pathToPlayerJSON)) return;
		if(File.Exists(internalpath ))
		{
			File.Copy(internalpath,pathToPlayerJSON);
		}
		else if(File.Exists(externalpath ))
		{
			File.Copy(externalpath,pathToPlayerJSON);
		}

	}
	#endregion

	#region Rated 
	public bool userRatedUs()
	{
		return player.userRated;
	}
	public void MarkUserRatedUs()
	{
		player.userRated = true;
		SavePlayer();
	}
	#endregion
}
