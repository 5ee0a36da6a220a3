/*
 * Checks plug-in loading: that one load registers exactly one enemy, with its AI, bestiary entry
 * and scan node, and that the config file (enable flag, language, version-gated rewrite) and a
 * separate internal file shape that registration. It also checks that the skeleton and sounds load
 * from the assembly. Each test gets a fresh Level, which clears the registrations and points the
 * config path at a new temporary directory. Adding Plugin to a new GameObject is what triggers a
 * load, and Level.Load writes any config text before doing that.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BrariNor;
using LethalLib.Modules;
using UnityEngine;
using Xunit;

public class PluginTests
{
    readonly Level level = new Level();

    [Fact]
    public void LoadRegistersTheWitchWithHerAIAndBestiaryEntry()
    {
        Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
        new GameObject("BepInEx_Manager").AddComponent<BrariNor.Plugin>();

        // Assert.Single returns the one registration and fails if the load registered none or
        // several.
        var reg = Assert.Single(Enemies.Registered);
        Assert.Equal(3, reg.rarity);
        Assert.Equal("witch", reg.infoKeyword.word);
        var ai = reg.enemy.enemyPrefab.GetComponent<BrariNor.WitchAI>();
        Assert.Same(reg.enemy, ai.enemyType);
        // The AI must carry one behaviour state per entry of StateNames.
        Assert.Equal(BrariNor.WitchAI.StateNames.Length, ai.enemyBehaviourStates.Length);
        Assert.NotNull(ai.poser);
        Assert.Equal("mixamorig:Head", ai.eye.name);
        Assert.Contains("ConfigVersion = 14", File.ReadAllText(Path.Combine(Paths.ConfigPath, "BelbeZa.BrariNor.cfg")));
    }

    [Fact]
    public void DisabledRegistersNothing_LanguagePicksTheTexts()
    {
        // Level.Load returns null here because SingleOrDefault finds no registration.
        Assert.Null(level.Load(Level.Current + "[General]\nEnabled = false\n"));
        Assert.Empty(Enemies.Registered);

        var reg = level.Load(Level.Current + "[General]\nLanguage = English\n");
        var scan = reg.enemy.enemyPrefab.GetComponentsInChildren<ScanNodeProperties>(true).Single();
        Assert.Equal("Witch", reg.enemy.enemyName);
        Assert.StartsWith("WITCH\n\nDanger level", reg.infoNode.displayText);
        Assert.Equal("Witch", scan.headerText);

        reg = level.Load(Level.Current + "[General]\nLanguage = French\n");
        scan = reg.enemy.enemyPrefab.GetComponentsInChildren<ScanNodeProperties>(true).Single();
        Assert.Equal("윗치", reg.enemy.enemyName);
        Assert.StartsWith("윗치\n\n위험도", reg.infoNode.displayText);
        Assert.Equal("윗치", scan.headerText);
    }

    [Fact]
    public void AnOlderConfigIsRewrittenWithDefaults_TheCurrentOneIsKept()
    {
        // Both edits sit below the version head, so the same text shows the two cases. Under
        // version 13 they are dropped for the defaults (rarity 3, HP 10) and the file is
        // rewritten. Under the current head they are kept (rarity 9, HP 4).
        const string edited = "[Witch]\nSpawnWeight = 9\nHP = 4\n";
        var reg = level.Load("[_Internal]\nConfigVersion = 13\n" + edited);
        Assert.Equal(3, reg.rarity);
        Assert.Equal(10, reg.enemy.enemyPrefab.GetComponent<WitchAI>().enemyHP);
        string text = File.ReadAllText(Path.Combine(level.ConfigDir, "BelbeZa.BrariNor.cfg"));
        Assert.Contains("ConfigVersion = 14", text);
        Assert.Contains("SpawnWeight = 3", text);

        reg = level.Load(Level.Current + edited);
        Assert.Equal(9, reg.rarity);
        Assert.Equal(4, reg.enemy.enemyPrefab.GetComponent<WitchAI>().enemyHP);
    }

    [Fact]
    public void TheInternalConfigIsReadButNeverWritten()
    {
        string path = Path.Combine(level.ConfigDir, "BelbeZa.BrariNor.internal.cfg");
        // A load without the internal file must not create it.
        level.Load();
        Assert.False(File.Exists(path));

        File.WriteAllText(path, "[Spawn]\nModelScale = 2\n");
        var ai = level.Load().enemy.enemyPrefab.GetComponent<WitchAI>();
        // With ModelScale = 2, the agent height becomes 3.4 and the model scale 2. The file text
        // must stay exactly as written.
        Assert.Equal(3.4f, ai.agent.height, 4);
        Assert.Equal(2f, ai.poser.transform.localScale.x);
        Assert.Equal("[Spawn]\nModelScale = 2\n", File.ReadAllText(path));
    }

    [Fact]
    public void TheModelAndSoundsLoadFromTheAssembly()
    {
        var ai = level.Load().enemy.enemyPrefab.GetComponent<WitchAI>();
        var bones = ai.poser.bones;
        var parents = ai.poser.parents;
        // The bone array is parent-first: the root has a negative parent index, and each later
        // bone's parent index points to an earlier bone that is also its Transform parent.
        Assert.Equal(65, bones.Length);
        Assert.Equal("mixamorig:Hips", bones[0].name);
        Assert.True(parents[0] < 0);
        for (int i = 1; i < bones.Length; i++)
        {
            Assert.InRange(parents[i], 0, i - 1);
            Assert.Same(bones[parents[i]], bones[i].parent);
        }
        Assert.Same(bones.Single(b => b.name == "mixamorig:Head"), ai.eye);

        // The hit clip must be mono and one second long.
        Assert.Equal(1, ai.hitClip.channels);
        Assert.Equal(1f, ai.hitClip.length, 4);
        Assert.All(ai.sobClips, Assert.NotNull);

        // LoadWav reports a missing resource on standard output, so output is captured here. The
        // finally block restores the real stream even when the assertion throws.
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try { Assert.Null(ModelLoader.LoadWav("Missing.wav", "Missing")); }
        finally { Console.SetOut(stdout); }
        Assert.Contains("[Error", log.ToString());
    }
}
