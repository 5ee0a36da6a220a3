// Shared by the tests: a fresh level as the host builds it (round, network and HUD managers, two
// players inside), the plug-in loaded as the mod loader does, the registered Witch spawned, and
// frames run. The tests share static state, so they never run in parallel.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BrariNor;
using GameNetcodeStuff;
using LethalLib.Modules;
using Unity.Netcode;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

class Level
{
    public const float Dt = 0.05f;
    /// <summary>The head of a config file at the current version.</summary>
    public const string Current = "[_Internal]\nConfigVersion = 14\n";
    public readonly PlayerControllerB Alice, Bob;
    public readonly string ConfigDir = Directory.CreateTempSubdirectory().FullName;

    public Level()
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t != null && t.parent == null) UnityEngine.Object.Destroy(t.gameObject);
        Enemies.Registered.Clear();
        HelpMarker.ShowMarker = false;
        WitchAI.TiltApplied = false;
        Paths.ConfigPath = ConfigDir;

        var level = new GameObject("Level");
        var round = level.AddComponent<StartOfRound>();
        level.AddComponent<GameNetworkManager>();
        level.AddComponent<HUDManager>();
        round.ship3DAudio = level.AddComponent<AudioSource>();
        round.collidersAndRoomMaskAndDefault = 1;
        Alice = Player("Alice", 0, new Vector3(0, 0, 12));
        Bob = Player("Bob", 1, new Vector3(40, 0, 0));
        round.allPlayerScripts = new[] { Alice, Bob };
        BecomeClient(Alice);
    }

    static PlayerControllerB Player(string name, ulong id, Vector3 at)
    {
        var p = new GameObject(name).AddComponent<PlayerControllerB>();
        p.playerUsername = name;
        p.actualClientId = p.playerClientId = id;
        p.isInsideFactory = true;
        p.transform.position = at;
        return p;
    }

    /// <summary>Loads the plug-in with this config file text, if any; null when nothing registers.</summary>
    public Enemies.Registration Load(string cfg = null)
    {
        if (cfg != null) File.WriteAllText(Path.Combine(ConfigDir, "BelbeZa.BrariNor.cfg"), cfg);
        Enemies.Registered.Clear();
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        return Enemies.Registered.SingleOrDefault();
    }

    /// <summary>Spawns the registered Witch at the origin, as the host does.</summary>
    public WitchAI Spawn()
    {
        var obj = UnityEngine.Object.Instantiate(Load().enemy.enemyPrefab, Vector3.zero, Quaternion.identity);
        obj.SetActive(true);
        return obj.GetComponent<WitchAI>();
    }

    /// <summary>Spawns the Witch and runs her through settling to sitting calm.</summary>
    public WitchAI SpawnSitting()
    {
        var w = Spawn();
        RunUntil(() => State(w) == "SitCalm", 4f);
        return w;
    }

    /// <summary>From now on this process plays that player's client.</summary>
    public static void BecomeClient(PlayerControllerB p)
    {
        NetworkManager.Singleton.LocalClientId = p.actualClientId;
        GameNetworkManager.Instance.localPlayerController = p;
        StartOfRound.Instance.activeCamera = p.gameplayCamera;
    }

    public static void Run(float seconds, Action eachFrame = null) => RunUntil(() => false, seconds, eachFrame);

    /// <summary>Runs frames until done holds or the time is up; returns the seconds run.</summary>
    public static float RunUntil(Func<bool> done, float seconds, Action eachFrame = null)
    {
        float t = 0f;
        for (; t < seconds - 1e-4f && !done(); t += Dt)
        {
            eachFrame?.Invoke();
            Engine.Frame(Dt);
        }
        return t;
    }

    public static string State(WitchAI w) => w.enemyBehaviourStates[w.currentBehaviourStateIndex].name;
}
