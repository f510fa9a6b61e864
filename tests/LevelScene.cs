using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The few objects of a level's scene that a level rule needs (a level's scenes, actor prefabs
/// and minigame objects are not in this repository), built as a level scene holds them under its
/// root, and level 1_1 played on them.
/// </summary>
internal sealed class LevelScene : IDisposable
{
    private readonly string _profile;
    private readonly GameObject _oldFlying;
    private readonly GameObject _oldStar;
    private readonly List<Component> _icons = new List<Component>();
    private UnityEngine.UI.Button[] _closeButtons;
    private readonly Dictionary<string, object> _balance = new Dictionary<string, object>();

    public readonly GameObject root;
    private readonly GameObject _graph;

    public LevelScene()
    {
        BootedGame.ToMainMenu();
        M.PP.Save();
        _profile = PlayerPrefs.GetString("PlayerProfile" + Slot);
        root = new GameObject("01_village", typeof(Root.Root));
        _graph = Add(null, "graph");
        // The flying canvas's prefab: a FlyingObject and its image, kept out of the scene.
        GameObject prefabs = Add(null, "prefabs");
        prefabs.SetActive(false);
        GameObject flying = Add(prefabs, "flyingObject");
        GameObject image = Add(flying, "image", typeof(UnityEngine.UI.Image));
        BootedGame.SetField(flying.AddComponent<FlyingObject>(), "_image", image.GetComponent<UnityEngine.UI.Image>());
        _oldFlying = (GameObject)BootedGame.SetField(M.UI.flyingCanvas, "_prefab", flying);
        _oldStar = (GameObject)BootedGame.SetField(M.UI.flyingCanvas, "starPrefab", flying);
    }

    private static int Slot
    {
        get { return Array.IndexOf(M.PP.GetSlotsNames(), M.PP.GetCurrentName()); }
    }

    /// <summary>
    /// An object under the level's root (or under parent) with those components.
    /// </summary>
    public GameObject Add(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent((parent ?? root).transform, false);
        foreach (Type component in components)
        {
            go.AddComponent(component);
        }
        return go;
    }

    public T Add<T>(string name) where T : Component
    {
        return Add(null, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// A value of the first scene's BalanceManager, as the scene sets it, for this level.
    /// </summary>
    public void Balance(string field, float value)
    {
        _balance[field] = BootedGame.SetField(M.BM, field, value);
    }

    /// <summary>
    /// A node of the level's walk graph.
    /// </summary>
    public Node Node(string name)
    {
        return Add(_graph, name, typeof(Node)).GetComponent<Node>();
    }

    /// <summary>
    /// The objectives panel's icon and plate images, as the first scene holds them, for a side
    /// objective to show; they go with the level.
    /// </summary>
    public void ObjectiveIcons()
    {
        _icons.Add(M.UI.gamePlayMenu.objectives.iconObjective.AddComponent<UnityEngine.UI.Image>());
        _icons.Add(M.UI.gamePlayMenu.objectives.iconBackgroundProgress.AddComponent<UnityEngine.UI.Image>());
    }

    /// <summary>
    /// The first scene's 500x500 story popup, which popup minigames share, with a close button and
    /// not pausing the game (a minigame on it waits on game time); both go with the level.
    /// </summary>
    public StoryPopup StoryPopup()
    {
        StoryPopup popup = M.UI.storyPopup500x500;
        _closeButtons = popup.closeButton;
        popup.closeButton = new[] { Add(null, "closeButton", typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>() };
        popup.pauseGame = false;
        return popup;
    }

    /// <summary>
    /// A customer as an ORDER event brings one in, with an order of those items for each list.
    /// </summary>
    public Customer Customer(params string[] orders)
    {
        Customer customer = Add<Customer>("woman");
        customer.Init(3f);
        foreach (string items in orders)
        {
            customer.order = new Order { customer = customer };
            customer.order.Populate(new Queue<string>(items.Split(' ')));
            customer.orders.Add(customer.order);
        }
        return customer;
    }

    /// <summary>
    /// Level 1_1 from its gameplay timeline, as a replay of its gameplay starts it: the level
    /// takes up the objects built, and the chef becomes the main operative. The timeline then
    /// waits at its first ORDER for the customers' prefabs, which are not here.
    /// </summary>
    public Operative PlayGameplay()
    {
        Add<SpawnPoint>("Spawn_chef").spawn = Node("spawn");
        GameObject chef = Add(null, "chef", typeof(Actor));
        M.LM.targetTimelineType = LevelManager.TimelineType.Gameplay;
        M.MM.PlayLevel("1_1", LevelManager.TimelineType.Summary);
        Assert.True(BootedGame.RunUntil(() => !M.MM.IsLoadingScene && M.LM.gameplayStarted));
        // The chef on the scene, as an earlier event leaves it (its prefab is not here): INIT_PC
        // makes it the main operative.
        M.LM.spawnedActors["chef"] = chef;
        Assert.True(BootedGame.RunUntil(() => M.LM.GetMainOperative() != null));
        return M.LM.GetMainOperative();
    }

    /// <summary>
    /// Back to the main menu (which ends the level) without the objects, orders and profile
    /// changes.
    /// </summary>
    public void Dispose()
    {
        UnityEngine.Object.Destroy(root);
        _icons.ForEach(icon => UnityEngine.Object.Destroy(icon));
        if (_closeButtons != null)
        {
            M.UI.storyPopup500x500.closeButton = _closeButtons;
            M.UI.storyPopup500x500.pauseGame = true;
        }
        BootedGame.ToMainMenu();
        M.GM.currentSideObjective = null;
        foreach (KeyValuePair<string, object> value in _balance)
        {
            BootedGame.SetField(M.BM, value.Key, value.Value);
        }
        BootedGame.SetField(M.UI.flyingCanvas, "_prefab", _oldFlying);
        BootedGame.SetField(M.UI.flyingCanvas, "starPrefab", _oldStar);
        M.OM.Init();
        PlayerPrefs.SetString("PlayerProfile" + Slot, _profile);
        M.PP.SelectSlot(Slot);
    }
}
