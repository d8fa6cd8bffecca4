/*
 * Loads remote ad and purchase-popup settings into static fields. It reads cached values first,
 * with the field initialisers as defaults. It downloads and parses JSON only once the cache is
 * older than UPDATE_INTERVEL seconds. After a successful parse it saves every value and the fetch
 * time.
 */
using UnityEngine;
using System.Collections;

public class StartupSettings : MonoBehaviour
{
    static string url = "https://config.example/game_startup_settings_v2.json";

    public static int UPDATE_INTERVEL = 3600;
    public static int ADSRATIO_UNITY = 10;
    public static int ADSRATIO_APPLOVIN = 10;

    public static int IAP_POPUP_STAGE = 6;
    public static int IAP_POPUP_CHANCE = 3;

    void Start()
    {
        StartCoroutine (load());  
    }

    IEnumerator load ()
    {
        UPDATE_INTERVEL = ZPlayerPrefs.GetInt("SS_UPDATE_INTERVEL", UPDATE_INTERVEL, true);
        ADSRATIO_UNITY = ZPlayerPrefs.GetInt("SS_ADSRATIO_UNITY", ADSRATIO_UNITY, true);
        ADSRATIO_APPLOVIN = ZPlayerPrefs.GetInt("SS_ADSRATIO_APPLOVIN", ADSRATIO_APPLOVIN, true);

        IAP_POPUP_STAGE = ZPlayerPrefs.GetInt("SS_IAP_POPUP_STAGE", IAP_POPUP_STAGE, true);
        IAP_POPUP_CHANCE = ZPlayerPrefs.GetInt("SS_IAP_POPUP_CHANCE", IAP_POPUP_CHANCE, true);

        // With an interval of 3600 and a last fetch at 1000, cached values are used until the time
        // passes 4600.
        if (Common.getTimeSec() <= ZPlayerPrefs.GetDouble("SS_LASTTIME") + UPDATE_INTERVEL)
        {
            Debug.Log("use cached server settings");
            yield break;
        }

        WWW www = new WWW(url);
        yield return www;
        
        // A failed request leaves SS_LASTTIME as it was, so the next start tries again.
        if (!string.IsNullOrEmpty(www.error))
        {
            print(www.error);
        }
        else if (www.isDone)
        {
            try
            {
                var node = I2.Loc.SimpleJSON.JSON.Parse(www.text);

                Debug.Log("Setver Settings Updated");

                // Expects UPDATE_INTERVEL, IAP_POPUP_STAGE and IAP_POPUP_CHANCE at the top level,
                // with the two ad ratios under an "ADSRATIO" object.
                UPDATE_INTERVEL = node["UPDATE_INTERVEL"].AsInt;
                ADSRATIO_UNITY = node["ADSRATIO"]["UNITY"].AsInt;
                ADSRATIO_APPLOVIN = node["ADSRATIO"]["APPLOVIN"].AsInt;


                IAP_POPUP_STAGE = node["IAP_POPUP_STAGE"].AsInt;
                IAP_POPUP_CHANCE = node["IAP_POPUP_CHANCE"].AsInt;

                ZPlayerPrefs.SetInt("SS_UPDATE_INTERVEL", UPDATE_INTERVEL);
                ZPlayerPrefs.SetInt("SS_ADSRATIO_UNITY", ADSRATIO_UNITY);
                ZPlayerPrefs.SetInt("SS_ADSRATIO_APPLOVIN", ADSRATIO_APPLOVIN);
                ZPlayerPrefs.SetInt("SS_IAP_POPUP_STAGE", IAP_POPUP_STAGE);
                ZPlayerPrefs.SetInt("SS_IAP_POPUP_CHANCE", IAP_POPUP_CHANCE);

                // Written only after every value has parsed and been saved, so a parse exception
                // causes a new fetch next time.
                ZPlayerPrefs.SetDouble("SS_LASTTIME", Common.getTimeSec());

            }catch(System.Exception e)
            {
                // Fields assigned before the exception keep their new values for this session but
                // are not saved.
                Debug.LogError("StartupSettings parse error" + e.ToString());
            }
        }
        print("ADSRATIO_APPLOVIN" + ADSRATIO_APPLOVIN);
        print("ADSRATIO_UNITY" + ADSRATIO_UNITY);

        
    }
}
