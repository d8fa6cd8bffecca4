/*
 * Holds the player's settings and progress as one serializable object, reached through a static
 * instance that is created on first use. It turns itself into bytes with BinaryFormatter and back,
 * and a nested binder limits the type names that deserialization will accept. Merge takes either
 * raw bytes or a decoded object, logs both sides, and passes the incoming data to GameUI. ToString
 * uses reflection to dump every public instance field on one line for those logs.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class GameSave
{
    public bool hasSound = true;
    public bool hasMusic = true;
	public int regionID;
	public int qualityLevel;
	public bool hasRated;
    public bool hasFirstChallenge;
    public bool beatCampaign;

    public int myOutfitID = -1;
    public int nextStoryPercent = 20;
    public int playCount;
    public int myCoin;
    public int myContinue;
    public int myLevel;
    public int btnLayoutID;
    public float btnScale;
    public float myXP;
    public int mapRndID;
    public List<string> equipListChar = new List<string>();
    /// <summary>
    /// Array lengths come from GameUI limits when a new object is built.
    /// </summary>
    public bool[] hasOutfit = new bool[GameUI.MAX_OUTFIT];
    public int[] weaponLevel = new int[GameUI.MAX_WEAPON_ID];
    public int[] charLevel = new int[GameUI.MAX_CHAR_ID];
    public int[] charStatus = new int[GameUI.MAX_CHAR_ID];
    public int[] charTryCount = new int[GameUI.MAX_CHAR_ID];
    public float[] charXP = new float[GameUI.MAX_CHAR_ID];
    public int[] unlockedStageID = new int[4];

    public bool isFullUnlock;
    public bool isAddCoin;
    public bool isSignIn;
    public bool isDaily;

    /// <summary>
    /// Stays null until the getter or setter first runs.
    /// </summary>
    private static GameSave _instance;

    public void Merge(GameSave serverData)
    {
        // A null here, which includes a failed FromBytes, returns before anything reaches GameUI.
        if (serverData == null)
        {
            return;
        }
        Debug.Log("GameSave:Merge - merging serverData:" + serverData);
        Debug.Log("GameSave:Merge - merging LocalData:" + this.ToString());
        // The incoming data is handed to GameUI before doCompare is called.
        GameUI.saveRecordToICloud(serverData);
        GameUI.doCompare();
    }

    public static GameSave instance
    {
        get
        {
            // Setting the instance to null makes the next read create a fresh default save.
            if (_instance == null)
            {
                _instance = new GameSave();
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    public override string ToString() {
		StringBuilder builder = new StringBuilder();
		builder.Append("[GameSave: ");
		
		// Only public instance fields are listed, so the static _instance is left out.
		FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Instance
		                                              | BindingFlags.Public);
		foreach (FieldInfo field in fields) {
			builder.Append(field.Name);
			builder.Append("=");
			
			// Lists and arrays are joined with "|", so charLevel {1,0,3} becomes
			// "charLevel=1|0|3".
			if (typeof(List<string>).IsAssignableFrom(field.FieldType)) {
				builder.Append(string.Join("|", (field.GetValue(this) as List<string>).ToArray()));
			} else if (typeof(int[]).IsAssignableFrom(field.FieldType)) {
				builder.Append(string.Join("|",
				                           new List<int>(field.GetValue(this) as int[])
				                           .ConvertAll<string>(delegate(int i) { return i.ToString(); })
				                           .ToArray()
				                           ));
				} else if (typeof(float[]).IsAssignableFrom(field.FieldType)) {
				builder.Append(string.Join("|",
				                           new List<float>(field.GetValue(this) as float[])
				                           .ConvertAll<string>(delegate(float i) { return i.ToString(); })
				                           .ToArray()
				                           ));
				} else if (typeof(bool[]).IsAssignableFrom(field.FieldType)) {
				builder.Append(string.Join("|",
				                           new List<bool>(field.GetValue(this) as bool[])
				                           .ConvertAll<string>(delegate(bool i) { return i.ToString(); })
				                           .ToArray()
				                           ));
			} else {
				// Scalar fields use their own ToString, so bools print as True or False.
				builder.Append(field.GetValue(this));
			}
			builder.Append(", ");
		}
		// Cuts the ", " left after the last field; the class always has public fields, so the
		// builder is never too short.
		builder.Length -= 2;
		builder.Append("]");
		return builder.ToString();
	}

    public void Merge(byte[] bytes)
    {
        Merge(FromBytes(bytes));
    }

    public static GameSave FromBytes(byte[] bytes)
    {
        // Null or empty input gives null, and Merge(byte[]) then does nothing.
        if (bytes == null || bytes.Length == 0)
        {
            Debug.LogWarning("SavedGameData:FromBytes - Serialization of zero sized array");
            return null;
        }
        using (MemoryStream stream = new MemoryStream(bytes))
		{
			
			try
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new SaveDataBinder();
				return (GameSave)bf.Deserialize(stream);
			}
			catch (Exception e)
			{
				// Any error, including a type the binder refuses, is logged and FromBytes returns
				// null.
				Debug.LogError("SavedGameData:FromBytes - Error when reading stream: " + e.Message);
			}
        }
        return null;
    }

    public byte[] ToBytes()
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (MemoryStream ms = new MemoryStream())
        {
            bf.Serialize(ms, this);
            return ms.ToArray();
        }
    }

    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matched by full type name alone; the assembly name is ignored.
            if (typeName == typeof(GameSave).FullName)
            {
                return typeof(GameSave);
            }
            // An ordinal prefix check accepts any assembly-qualified form of List<string>.
            if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[System.String,", StringComparison.Ordinal))
            {
                return typeof(List<string>);
            }
            // Every other type name is refused, and the exception is caught in FromBytes.
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }
}
