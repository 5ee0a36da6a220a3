// Stand-in for the LethalLib helper library (LethalLib.Modules.NetworkPrefabs, Enemies, Levels).
// CreateNetworkPrefab makes an inactive template object, so nothing on it runs until the host
// spawns a copy; RegisterEnemy records each enemy with its rarity, levels and bestiary entry in
// Enemies.Registered, where the host finds what it may spawn.
using System.Collections.Generic;
using UnityEngine;

namespace LethalLib.Modules
{
    public static class NetworkPrefabs
    {
        public static GameObject CreateNetworkPrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            return prefab;
        }
    }

    public static class Levels
    {
        [System.Flags]
        public enum LevelTypes { All = -1 }
    }

    public static class Enemies
    {
        public class Registration
        {
            public EnemyType enemy;
            public int rarity;
            public Levels.LevelTypes levels;
            public TerminalNode infoNode;
            public TerminalKeyword infoKeyword;
        }

        public static readonly List<Registration> Registered = new List<Registration>();

        public static void RegisterEnemy(EnemyType enemy, int rarity, Levels.LevelTypes levelFlags, TerminalNode infoNode, TerminalKeyword infoKeyword)
        {
            Registered.Add(new Registration { enemy = enemy, rarity = rarity, levels = levelFlags, infoNode = infoNode, infoKeyword = infoKeyword });
        }
    }
}
