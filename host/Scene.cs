// The scene Unity would load: the game's root objects made with its own classes, and the inspector
// references its code reads, set from the views in Resources. The host and the tests both start
// the game through Build().
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scene
{
    // The hosts the game fetches from stay on this machine unless GAME_HOSTS says otherwise.
    const string LocalHosts = "config.example=127.0.0.1,www.hko.gov.hk=127.0.0.1";

    public static void Build()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HOSTS")))
        {
            Environment.SetEnvironmentVariable("GAME_HOSTS", LocalHosts);
        }
        // Holds the prefabs the inspector would point at; inactive, so they never wake.
        GameObject prefabs = Inactive("Prefabs");

        new GameObject("Common").AddComponent<Common>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject rewired = new GameObject("Rewired Input Manager");
        rewired.AddComponent<Rewired.InputManager>();

        MyCamera myCamera = new GameObject("MyCamera").AddComponent<MyCamera>();
        myCamera.camera = new GameObject("Camera");
        myCamera.camera.AddComponent<Camera>();
        myCamera.camera.transform.SetParent(myCamera.transform);
        myCamera.wallPaper = new GameObject[0];

        MapManager map = Inactive("MapManager").AddComponent<MapManager>();
        string[] names = Enum.GetNames(typeof(Character.CharNames));
        map.charList = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            map.charList[i] = new GameObject("char" + names[i].ToLowerInvariant());
            map.charList[i].transform.SetParent(prefabs.transform);
        }
        map.gameObject.SetActive(true);

        new GameObject("PhotonMenu").AddComponent<PhotonMenu>();
        new GameObject("StartupSettings").AddComponent<StartupSettings>();
        new GameObject("GooglePlaySaveManager").AddComponent<GooglePlaySaveManager>();
        new GameObject("EnterReward").AddComponent<EnterReward>();

        GameObject canvas = (GameObject)Object.Instantiate(Resources.Load("Canvas"));
        canvas.name = "Canvas";
        GameUI ui = Inactive("GameUI").AddComponent<GameUI>();
        ui.uiMaskWhite = canvas.transform.Find("uiMaskWhite").gameObject;
        ui.imgsMaskWhite = ui.uiMaskWhite.GetComponent<Image>();
        ui.uiLetterBox = canvas.transform.Find("uiLetterBox").gameObject;
        ui.objLoading = canvas.transform.Find("objLoading").gameObject;
        ui.objTitle = (GameObject)Resources.Load("objTitle");
        ui.objRewired = rewired;
        ui.uiEveryPlayObj = (GameObject)Resources.Load("uiEveryPlayObj");
        ui.gameObject.SetActive(true);
    }

    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }
}
