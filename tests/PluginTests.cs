using System.IO;
using BepInEx;
using LethalLib.Modules;
using UnityEngine;
using Xunit;

public class PluginTests
{
    [Fact]
    public void LoadRegistersTheWitchWithHerAIAndBestiaryEntry()
    {
        Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
        new GameObject("BepInEx_Manager").AddComponent<BrariNor.Plugin>();

        var reg = Assert.Single(Enemies.Registered);
        Assert.Equal(3, reg.rarity);
        Assert.Equal("witch", reg.infoKeyword.word);
        var ai = reg.enemy.enemyPrefab.GetComponent<BrariNor.WitchAI>();
        Assert.Same(reg.enemy, ai.enemyType);
        Assert.Equal(BrariNor.WitchAI.StateNames.Length, ai.enemyBehaviourStates.Length);
        Assert.NotNull(ai.poser);
        Assert.Equal("mixamorig:Head", ai.eye.name);
        Assert.Contains("ConfigVersion = 14", File.ReadAllText(Path.Combine(Paths.ConfigPath, "BelbeZa.BrariNor.cfg")));
    }
}
