/*
 * Keeps game save data in sync with Google Play saved-game snapshots through the Prime31
 * GPGManager plugin. Typed static getters and setters read and write public fields of
 * GameSave.instance by reflection, using the field name as the key. By default each setter then
 * calls SaveOnline. Successful sign-in triggers a snapshot load, which is merged into GameSave and
 * announced through loadOnlineCompletedEvent. SaveOnline does nothing until sign-in and throttles
 * uploads to one per five seconds, folding bursts into a single delayed save; its state lives in
 * static fields shared by all callers.
 */
using Prime31;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GooglePlaySaveManager : MonoBehaviour
{

    //use this static variable in your scripts if you haven't sign in
    public static bool isSignedIn;

    /// <summary>
    /// Defaults to true, so an instance built by the instance getter logs snapshot and save
    /// details.
    /// </summary>
    [SerializeField]
    bool _debugMode = true;

    /// <summary>
    /// Raised after a loaded snapshot has been merged into GameSave. It stays null until something
    /// subscribes, which is why it is null-checked before being raised.
    /// </summary>
    public static event System.Action loadOnlineCompletedEvent;

    static GooglePlaySaveManager _instance;	//singleton
    /// <summary>
    /// Lazy singleton: the first access without an instance builds a GameObject, and AddComponent
    /// runs Awake immediately, which subscribes the handlers and starts sign-in.
    /// </summary>
    public static GooglePlaySaveManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GameSaveManager");
                _instance = go.AddComponent<GooglePlaySaveManager>();

                // Keeps the manager, its handlers and any pending delayed save alive across scene
                // loads.
                GameObject.DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    /// <summary>
    /// These GPGManager events drive the sign-in state, merging the cloud data and logging the save
    /// result.
    /// Sign-in is asked for once they are subscribed.
    /// </summary>
    void Awake()
    {
        // Also claims the singleton for a manager placed in a scene, so the getter returns that
        // one instead of building another.
        _instance = this;

        GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
        GPGManager.loadSnapshotSucceededEvent += OnLoadSnapshotSucceeded;
        GPGManager.saveSnapshotSucceededEvent += OnSaveSnapshotSucceeded;
        GPGManager.saveSnapshotFailedEvent += OnSaveSnapshotFailed;
        // Sign-in is requested only after every handler is attached, so any result event it raises
        // has a listener.
        GPGManager.authenticate();
    }

    #region Get/Set methods

    //Bool
    public static bool GetBool(string key, bool defaultValue = false)
    {
        try
        {
            // GetField finds a public instance field named key on GameSave. An unknown name yields
            // null, and a field of another type fails the cast. Either exception is caught and
            // becomes defaultValue.
            return (bool)typeof(GameSave).GetField(key).GetValue(GameSave.instance);
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:GetBool - Cannot find key={0}, error={1}", key, err));

            return defaultValue;
        }
    }

    public static void SetBool(string key, bool value, bool syncOnline = true)
    {
        try
        {
            // SetValue throws ArgumentException when value does not fit the field's type. The same
            // catch also receives any exception from SaveOnline and logs it under the missing-key
            // message.
            typeof(GameSave).GetField(key).SetValue(GameSave.instance, value);

            if (syncOnline)
            {
                SaveOnline();
            }
        }
        catch (Exception err)
        {
            Debug.Log(string.Format("GameSaveManager:SetBool - Cannot find key={0}, error={1}", key, err));
        }
    }

    //Int
    public static int GetInt(string key, int defaultValue = 0)
    {
        try
        {
            return (int)typeof(GameSave).GetField(key).GetValue(GameSave.instance);
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:GetInt - Cannot find key={0}, error={1}", key, err));

            return defaultValue;
        }
    }

    public static void SetInt(string key, int value, bool syncOnline = true)
    {
        try
        {
            typeof(GameSave).GetField(key).SetValue(GameSave.instance, value);

            if (syncOnline)
            {
                SaveOnline();
            }
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:SetInt - Cannot find key={0}, error={1}", key, err));
        }
    }

    //String
    public static string GetString(string key, string defaultValue = "")
    {
        try
        {
            return (string)typeof(GameSave).GetField(key).GetValue(GameSave.instance);
        }
        catch (Exception)
        {
            Debug.Log(string.Format("GameSaveManager:SetString - Cannot find key={0}", key));
            return defaultValue;
        }
    }

    public static void SetString(string key, string value, bool syncOnline = true)
    {
        try
        {
            typeof(GameSave).GetField(key).SetValue(GameSave.instance, value);

            if (syncOnline)
            {
                SaveOnline();
            }
        }
        catch (Exception)
        {
            Debug.LogWarning(string.Format("GameSaveManager:SetString - Cannot find key={0}", key));
        }
    }

    //DateTime
    public static DateTime GetDateTime(string key, DateTime defaultValue = default(DateTime))
    {
        try
        {
            return (DateTime)typeof(GameSave).GetField(key).GetValue(GameSave.instance);
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:GetDateTime - Cannot find key={0}, error={1}", key, err));

            return defaultValue;
        }
    }

    public static void SetDateTime(string key, DateTime value, bool syncOnline = true)
    {
        try
        {
            typeof(GameSave).GetField(key).SetValue(GameSave.instance, value);

            if (syncOnline)
            {
                SaveOnline();
            }
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:SetDateTime - Cannot find key={0}, error={1}", key, err));
        }
    }

    //List<int>
    public static List<int> GetIntList(string key, List<int> defaultValue = null)
    {
        try
        {
            // Returns the field's own List object, not a copy, so edits a caller makes to it
            // change GameSave directly, even before any Set call.
            return (List<int>)typeof(GameSave).GetField(key).GetValue(GameSave.instance);
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:GetIntList - Cannot find key={0}, error={1}", key, err));
            // When no default is given, a failed lookup returns a fresh list, so callers can add
            // to it without a null check.
            return defaultValue ?? new List<int>();
        }
    }

    public static void SetIntList(string key, List<int> value, bool syncOnline = true)
    {
        try
        {
            typeof(GameSave).GetField(key).SetValue(GameSave.instance, value);

            if (syncOnline)
            {
                SaveOnline();
            }
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:SetIntList - Cannot find key={0}, error={1}", key, err));
        }
    }

    /// <summary>
    /// Appends to the stored list in place, then writes the same list back so the sync runs; for
    /// example, a key holding [3] plus value 5 ends as [3, 5]. With an unknown key GameSave is
    /// unchanged: the append lands on a throwaway list and the set fails.
    /// </summary>
    public static void AddIntList(string key, int value, bool syncOnline = true)
    {
        try
        {
            List<int> valueList = GetIntList(key);

            valueList.Add(value);

            SetIntList(key, valueList, syncOnline);
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:AddIntList - Cannot find key={0}, error={1}", key, err));
        }
    }

    public static void RemoveIntList(string key, int value, bool syncOnline = true)
    {
        try
        {
            List<int> valueList = GetIntList(key);

            // List.Remove drops only the first match, so [4, 4] minus 4 leaves [4]. An absent
            // value changes nothing, but the list is still written back and synced.
            valueList.Remove(value);

            SetIntList(key, valueList, syncOnline);
        }
        catch (Exception err)
        {
            Debug.LogWarning(string.Format("GameSaveManager:RemoveIntList - Cannot find key={0}, error={1}", key, err));
        }
    }
    #endregion

    void OnAuthenticationSucceeded(string param)
    {
        Debug.Log("GameSaveManager:OnAuthenticationSucceeded()");

        Debug.Log("GameSaveManager:loadSnapshot");
        // The load is requested right after sign-in. The loading indicator shown below is hidden
        // again by OnLoadSnapshotSucceeded.
        GPGManager.loadSnapshot();

        // From here on SaveOnline uploads. Before this point it returns early, although setters
        // still update GameSave in memory.
        isSignedIn = true;
        GameUI.showLoadingGamedata();
    }

    void OnLoadSnapshotSucceeded(GPGSnapshot snapshot)
    {
        if (instance._debugMode)
        {
            Debug.Log("GameSaveManager:OnLoadSnapshotSucceeded()");
            Utils.logObject(snapshot);
        }

        // The downloaded bytes are merged into the in-memory values before listeners hear that the
        // load completed.
        GameSave.instance.Merge(snapshot.snapshotData);

        GameUI.hideLoadingGamedata();

        if (loadOnlineCompletedEvent != null)
        {
            loadOnlineCompletedEvent();
        }

    }

    private static void DoSaveOnline()
    {
        if (instance._debugMode)
        {
            Debug.Log("GameSaveManager:DoSaveOnline()");
        }
        // GameSave is serialized at the moment of upload, so a delayed save carries the latest
        // values rather than those present when it was requested.
        GPGManager.saveSnapshot(GameSave.instance.ToBytes());
    }

    void OnSaveSnapshotSucceeded()
    {
        if (instance._debugMode)
        {
            Debug.Log("GameSaveManager:OnSaveSnapshotSucceeded");
        }
    }

    void OnSaveSnapshotFailed(string error)
    {
        if (instance._debugMode)
        {
            Debug.Log("GameSaveManager:OnSaveSnapshotFailed: " + error);
        }
    }

    /// <summary>
    /// Starts at -10 so that the first SaveOnline, with Time.unscaledTime at 0 or more, sees a gap
    /// of at least 10 seconds and uploads at once.
    /// </summary>
    static float lastSaveOnlineTime = -10;
    /// <summary>
    /// Holds the single pending delayed save. Each throttled call replaces it, so a burst of calls
    /// ends in one upload.
    /// </summary>
    static IEnumerator waitAndSaveOnlineCoroutine;

    IEnumerator WaitAndSaveOnlineCoroutine()
    {
        // After the wait it re-enters SaveOnline, which checks the throttle again instead of
        // uploading directly.
        yield return new WaitForSeconds(5);

        SaveOnline();
    }

    public static void SaveOnline()
    {
        Debug.Log("SaveOnline");

        if (!isSignedIn)
        {
            Debug.Log("SaveOnline: Not signed in Google Play return");
            return;
        }

        if (instance._debugMode)
        {
            Debug.Log(GameSave.instance.ToString());
        }

        // Cancels any earlier pending save first, so at most one is queued.
        if (waitAndSaveOnlineCoroutine != null)
        {
            instance.StopCoroutine(waitAndSaveOnlineCoroutine);
        }

        // Trace: after an upload at t=100, calls at 102 and 104 each queue a save; the 104 call
        // stops the 102 wait and leaves one wait ending at 109. At 109 the gap is 9 seconds, so
        // the upload goes ahead. Unscaled time keeps the window independent of Time.timeScale.
        if (Time.unscaledTime - lastSaveOnlineTime < 5)
        {
            waitAndSaveOnlineCoroutine = instance.WaitAndSaveOnlineCoroutine();
            instance.StartCoroutine(waitAndSaveOnlineCoroutine);
        }
        else
        {
            DoSaveOnline();
            // The timestamp is recorded only when an upload is actually sent, so waits are
            // measured from the last real save.
            lastSaveOnlineTime = Time.unscaledTime;
        }
    }
}
