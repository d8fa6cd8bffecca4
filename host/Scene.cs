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
        Object fighter = Resources.Load("fighter");
        for (int i = 0; i < names.Length; i++)
        {
            map.charList[i] = (GameObject)Object.Instantiate(fighter, prefabs.transform);
            map.charList[i].name = "char" + names[i].ToLowerInvariant();
        }
        // Plain outfits for GameUI.setOutfit: 0-5 are worn on the body, 6-17 on the head.
        map.outfitList = new GameObject[GameUI.MAX_OUTFIT];
        for (int i = 0; i < map.outfitList.Length; i++)
        {
            map.outfitList[i] = new GameObject((i < 6 ? "outfitbody" : "outfithead") + i);
            map.outfitList[i].transform.SetParent(prefabs.transform);
        }
        map.weaponList = Prefabs("weaponList");
        map.fxList = Prefabs("fxList");
        map.spawnList = Prefabs("spawnList");
        map.gameObject.SetActive(true);

        PhotonMenu menu = new GameObject("PhotonMenu").AddComponent<PhotonMenu>();
        new GameObject("StartupSettings").AddComponent<StartupSettings>();
        new GameObject("GooglePlaySaveManager").AddComponent<GooglePlaySaveManager>();
        Object.Instantiate(Resources.Load("EnterReward")).name = "EnterReward";
        new GameObject("Purchaser").AddComponent<Purchaser>();

        GameObject canvas = (GameObject)Object.Instantiate(Resources.Load("Canvas"));
        canvas.name = "Canvas";
        GameUI ui = Inactive("GameUI").AddComponent<GameUI>();
        ui.uiMaskWhite = canvas.transform.Find("uiMaskWhite").gameObject;
        ui.imgsMaskWhite = ui.uiMaskWhite.GetComponent<Image>();
        ui.uiLetterBox = canvas.transform.Find("uiLetterBox").gameObject;
        ui.objLoading = canvas.transform.Find("objLoading").gameObject;
        ui.objTitle = (GameObject)Resources.Load("objTitle");
        ui.objOptions = (GameObject)Resources.Load("objOptions");
        ui.objMulti = (GameObject)Resources.Load("objMulti");
        ui.objLobbyBG = Lobby(menu);
        ui.objContinue = (GameObject)Resources.Load("objContinue");
        ui.objGameUI = (GameObject)Resources.Load("objGameUI");
        ui.objKO = (GameObject)Resources.Load("objKO");
        ui.objDialog = (GameObject)Resources.Load("objDialog");
        ui.objPause = (GameObject)Resources.Load("objPause");
        ui.objCharSelectCoin = (GameObject)Resources.Load("objCharSelectCoin");
        ui.uimessage = (GameObject)Resources.Load("uimessage");
        ui.uiPromoteIAPObj = (GameObject)Resources.Load("uipromoteIAP");
        ui.uiPromoteIAPObj2 = (GameObject)Resources.Load("uipromoteIAP2");
        // The log viewer that the title's secret taps open: not part of the game, a plain object.
        ui.reporter = Inactive("reporter");
        ui.objRewired = rewired;
        ui.uiEveryPlayObj = (GameObject)Resources.Load("uiEveryPlayObj");
        ui.gameObject.SetActive(true);
    }

    // A list view's children in order: the prefabs of one of MapManager's lists.
    static GameObject[] Prefabs(string view)
    {
        Transform list = ((GameObject)Resources.Load(view)).transform;
        GameObject[] prefabs = new GameObject[list.childCount];
        for (int i = 0; i < prefabs.Length; i++)
        {
            prefabs[i] = list.GetChild(i).gameObject;
        }
        return prefabs;
    }

    // The lobby, its buttons bound to the scene's PhotonMenu.
    static GameObject Lobby(PhotonMenu menu)
    {
        GameObject lobby = (GameObject)Resources.Load("objLobbyBG");
        Transform ui = lobby.transform.Find("uiLobby");
        Bind(ui, "btnNewGame", menu.newGame);
        Bind(ui, "btnUSA", menu.connectUS);
        Bind(ui, "btnChina", menu.connectHK);
        Bind(ui, "btnJapan", menu.connectJP);
        Bind(ui, "btnUK", menu.connectUK);
        Bind(ui, "btnBack", menu.back);
        Bind(ui, "btnName", menu.rename);
        UnityEditor.Events.UnityEventTools.AddPersistentListener(ui.Find("inputField").GetComponent<InputField>().onEndEdit, menu.EndReName);
        return lobby;
    }

    static void Bind(Transform parent, string button, UnityEngine.Events.UnityAction call)
    {
        UnityEditor.Events.UnityEventTools.AddPersistentListener(parent.Find(button).GetComponent<Button>().onClick, call);
    }

    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }
}
