using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class GameSettings
{
	/// <summary>
	/// Lazily created by the _ property; load replaces it with the deserialized copy.
	/// </summary>
	static GameSettings instance;
	/// <summary>
	/// Static, so it is not serialized and is kept when load swaps instances.
	/// </summary>
	static string filePath;
	
	//Spines motion
	public float WallsSlideDelay;
	public float WallsSlideSpeed;

	public float speed;
	public float turboSpeed;
	
	//Spines spawning
	public float SpineProbability;
	public float SpawnMinDistance;
	public int MaxSpinesInARow;
	
	public float DifficultyIncDelay;
	public float DecSlideDelay; 
	public float DecSpinesDistance;
	
	public float MinSlideDelay;
	public float MinSpinesDistance;

	public float BarrierProbability;
	public float CoinSpawnProbability;
	
	public float MovingBarrierSpeed;
	public float MovingBarrierProbability;

	/// <summary>
	/// Private, so instances come from the _ property; sets the save path under Unity's persistent
	/// data folder.
	/// </summary>
	GameSettings()
	{
		string filename = "gameplay.cfg";
		filePath = Path.Combine(Application.persistentDataPath, filename);
	}

	public static GameSettings _
	{
		get
		{
			if (instance == null) {
				instance = new GameSettings ();

			}
			return instance;
		}
	}
	
	public void save()
	{	
		IFormatter formatter = new BinaryFormatter ();
		Stream stream = new FileStream (filePath, FileMode.Create, FileAccess.Write, FileShare.None);
		// Writes the current singleton, not this, replacing any existing file.
		formatter.Serialize (stream, GameSettings._);
		stream.Close ();
	}
	/// <summary>
	/// On any failure, such as a missing file, returns false and keeps the current instance;
	/// references read from _ before a successful load still point at the old object.
	/// </summary>
	public bool load()
	{
		Stream stream = null;
		try{
		IFormatter formatter = new BinaryFormatter ();
		formatter.Binder = new SettingsBinder ();
			stream = new FileStream (filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		instance = (GameSettings)formatter.Deserialize (stream);
		stream.Close ();
		}
		catch(Exception e)
		{
			if (stream != null)
				stream.Close ();
			Debug.Log (e.Message);
			return false;
		}
		return true;

	}

	sealed class SettingsBinder : SerializationBinder
	{
		/// <summary>
		/// Binds only the GameSettings full type name, ignoring the assembly; any other type
		/// throws, which load catches and reports as false.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(GameSettings).FullName)
				return typeof(GameSettings);
			throw new SerializationException ("Unexpected type in settings file: " + typeName);
		}
	}
}
