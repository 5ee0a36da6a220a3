// The host's part: loads the plug-in as the mod loader does, spawns the registered Witch in a
// tiny level with two stand-in players, drives its frames and prints what happens.
using System;
using System.IO;
using BepInEx;
using GameNetcodeStuff;
using LethalLib.Modules;
using UnityEngine;

/// <summary>
/// Builds a one-room level with the three managers, four AI nodes and two players, lets the plug-in
/// register its enemy, spawns it at the origin and runs 900 frames of 0.05 s (45 s) with a scripted
/// noise, flashlight approach and final hit, printing each state change and each loss of Alice's
/// health. The managers come first so their Awake fills the static Instance fields read later,
/// Paths.ConfigPath is set before the plug-in's constructor reads it, and the enemy is spawned only
/// after registration.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        Paths.ConfigPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "brarinor-config");
        var level = new GameObject("Level");
        var round = level.AddComponent<StartOfRound>();
        level.AddComponent<GameNetworkManager>();
        level.AddComponent<HUDManager>();
        round.ship3DAudio = level.AddComponent<AudioSource>();
        round.collidersAndRoomMaskAndDefault = 1;
        // Nodes sit at x = 0, 10, 20 and 30, z = -10; EnemyAI.Start collects them because an enemy
        // that is not outside looks up the AINode tag.
        for (int i = 0; i < 4; i++)
            new GameObject("AINode" + i) { tag = "AINode" }.transform.position = new Vector3(10 * i, 0, -10);

        var alice = Player("Alice", 0, new Vector3(0, 0, 12));
        var bob = Player("Bob", 1, new Vector3(40, 0, 0));
        round.allPlayerScripts = new[] { alice, bob };
        round.activeCamera = alice.gameplayCamera;
        GameNetworkManager.Instance.localPlayerController = alice;

        new GameObject("BepInEx_Manager").AddComponent<BrariNor.Plugin>();
        if (Enemies.Registered.Count == 0) return;
        var reg = Enemies.Registered[0];
        Console.WriteLine($"[host] registered enemy '{reg.enemy.enemyName}', rarity {reg.rarity}, keyword '{reg.infoKeyword.word}'");
        // The registered prefab is an inactive template and the copy keeps that flag, so the
        // copy's Awake runs only when SetActive(true) activates it.
        var witchObj = UnityEngine.Object.Instantiate(reg.enemy.enemyPrefab, Vector3.zero, Quaternion.identity);
        witchObj.SetActive(true);
        var witch = witchObj.GetComponent<EnemyAI>();

        var light = new GameObject("Flashlight").AddComponent<FlashlightItem>();
        // lastState starts at -1, so whatever state the enemy begins in is printed after the first
        // frame.
        int lastState = -1, lastHp = alice.health;
        const float dt = 0.05f;
        for (int frame = 0; frame < 900; frame++)
        {
            float t = frame * dt;
            if (frame == 100) { Console.WriteLine("[host] Alice drops an item: loud noise"); witch.DetectNoise(alice.transform.position, 0.8f); }
            // From t = 10 s Alice, with a lit flashlight in hand, walks toward the enemy at 1.5
            // units per second until within 3 units and keeps her camera aimed at its eye.
            if (t >= 10f && !alice.isPlayerDead)
            {
                alice.currentlyHeldObjectServer = light;
                light.isBeingUsed = true;
                Vector3 to = witch.transform.position - alice.transform.position;
                if (to.magnitude > 3f) alice.transform.position += to.normalized * 1.5f * dt;
                alice.gameplayCamera.transform.rotation = Quaternion.LookRotation(witch.eye.position - alice.gameplayCamera.transform.position);
            }
            if (frame == 850) { Console.WriteLine("[host] a landmine hits the Witch"); witch.HitEnemy(10); }
            // The scripted events are applied before the frame runs, so they are in place when
            // this frame's Update runs.
            Engine.Frame(dt);
            if (witch.currentBehaviourStateIndex != lastState)
            {
                lastState = witch.currentBehaviourStateIndex;
                Console.WriteLine($"[{t,5:0.00}s] state -> {witch.enemyBehaviourStates[lastState].name}");
            }
            if (alice.health != lastHp)
            {
                Console.WriteLine($"[{t,5:0.00}s] Alice takes {lastHp - alice.health} damage, health {alice.health}{(alice.isPlayerDead ? $", dead ({alice.causeOfDeath})" : "")}");
                lastHp = alice.health;
            }
        }
        Console.WriteLine($"[host] Witch dead: {witch.isEnemyDead}; Alice's corpse shows {Array.FindAll(alice.deadBody?.bodyBloodDecals ?? new GameObject[0], d => d.activeSelf).Length} blood marks");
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
}
