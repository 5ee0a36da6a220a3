/*
 * Registers the witch as a spawnable enemy when the plugin starts. Awake reads the config, stops
 * if the witch is disabled, and loads every sound clip from embedded WAV files. It then calls
 * BuildEnemy, which makes a network prefab holding the loaded model, a nav agent, three audio
 * sources, a trigger hitbox, a scan node and a WitchAI wired to all of them, and wraps the prefab
 * in an EnemyType. Awake then builds a bestiary entry and keyword in English or Korean and passes
 * everything to LethalLib. If the model fails to load, nothing is registered.
 */
using BepInEx;
using GameNetcodeStuff;
using LethalLib.Modules;
using UnityEngine;

namespace BrariNor
{
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency("evaisa.lethallib")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Identity passed to BepInPlugin; NAME also serves as the English creature name.
        /// </summary>
        public const string GUID = "BelbeZa.BrariNor";
        public const string NAME = "Witch";
        public const string VERSION = "0.0.3";

        /// <summary>
        /// Static so other classes can reach them; both are set at the start of Awake, before any
        /// loading, because ModelLoader logs through Log.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;
        internal static WitchConfig Cfg;

        void Awake()
        {
            Log = Logger;
            Cfg = new WitchConfig(Config);

            // Returning here leaves the enemy unregistered, so it never spawns; Log and Cfg are
            // still set.
            if (!Cfg.Enabled.Value)
            {
                Log.LogInfo($"Witch {VERSION}: 설정에서 꺼져 있어 등장하지 않음 (Enabled = false)");
                return;
            }

            var snd = new Sounds
            {
                rageLoop = ModelLoader.LoadWav("RageLoop.wav", "BrariNorRageLoop"),
                nearMusic = ModelLoader.LoadWav("NearMusic.wav", "BrariNorNearMusic"),
                attackStart = ModelLoader.LoadWav("AttackStart.wav", "BrariNorAttackStart"),
                preAttack = ModelLoader.LoadWav("PreAttack.wav", "BrariNorPreAttack"),
                stimStart = ModelLoader.LoadWav("StimStart.wav", "BrariNorStimStart"),
                death = ModelLoader.LoadWav("Death.wav", "BrariNorDeath"),
                hit = ModelLoader.LoadWav("Hit.wav", "BrariNorHit"),
                sobs = new AudioClip[5],
            };
            // Loads Sob1.wav to Sob5.wav; a missing file leaves a null entry instead of stopping
            // the load.
            for (int i = 0; i < 5; i++)
                snd.sobs[i] = ModelLoader.LoadWav($"Sob{i + 1}.wav", $"BrariNorSob{i + 1}");

            var witchType = BuildEnemy(snd);
            // BuildEnemy returns null only when the model fails to load, and registration is then
            // skipped.
            if (witchType == null) return;

            var infoNode = ScriptableObject.CreateInstance<TerminalNode>();
            infoNode.name = "BrariNorFile";
            infoNode.creatureName = NAME;
            infoNode.clearPreviousText = true;
            // The bestiary language follows Cfg.Korean, as do the scan label and enemy name in
            // BuildEnemy.
            infoNode.displayText = Cfg.Korean
                ? "윗치\n\n위험도: 95%\n\n시설의 어두운 구석에 웅크려 흐느끼고 있다. 가까이 다가가거나, 빛을 비추거나, 큰 소리를 내면 점점 신경이 곤두선다.\n한계에 달하면 가장 많이 건드린 직원 한 명을 끝까지 쫓아간다. 건물 밖으로 도망쳐도 소용없다.\n\n조언: 손전등을 끄고, 웅크려 조용히 지나가고, 거리를 둘 것. 울음소리가 거칠어지면 즉시 물러날 것.\n"
                : "WITCH\n\nDanger level: 95%\n\nFound crouched in dark corners of facilities, sobbing. Getting close, shining a light on it, or making loud noises makes the crying grow harsher.\nOnce provoked, it hunts down the one employee who disturbed it most and does not stop.\n\nAdvice: turn off your flashlight, move slowly, keep your distance. If the crying gets louder, back off immediately.\n";

            var keyword = ScriptableObject.CreateInstance<TerminalKeyword>();
            keyword.name = "BrariNorKeyword";
            keyword.word = "witch";

            // Registered for every level type with the configured rarity, together with the entry
            // and keyword built above.
            Enemies.RegisterEnemy(witchType, Cfg.Rarity.Value, LethalLib.Modules.Levels.LevelTypes.All, infoNode, keyword);
            Log.LogInfo($"Witch {VERSION} 로드 완료");
        }

        static EnemyType BuildEnemy(Sounds snd)
        {
            // All components below are added to this one prefab before it is registered as the
            // enemy.
            var enemyObject = NetworkPrefabs.CreateNetworkPrefab("BrariNor");

            // 모델
            var model = ModelLoader.BuildModel(enemyObject.transform);
            if (model == null) return null;
            // ModelScale also sizes the agent height, hitbox and scan node below, keeping them in
            // step with the model; e.g. scale 1.2 gives a 2.04 m agent and a 1.92 m hitbox centred
            // at 0.96 m.
            model.transform.localScale = Vector3.one * Cfg.ModelScale.Value;

            // No controller is assigned here; root motion is off, so the NavMeshAgent alone moves
            // the enemy.
            var animator = model.AddComponent<Animator>();
            animator.applyRootMotion = false;

            // NavMesh
            var agent = enemyObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
            agent.speed = 3f;
            agent.angularSpeed = 400f;
            agent.acceleration = 40f;
            agent.radius = 0.40f;
            agent.height = 1.7f * Cfg.ModelScale.Value;
            // Zero stopping distance lets the agent walk all the way to its destination.
            agent.stoppingDistance = 0f;
            agent.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.LowQualityObstacleAvoidance;

            // 소리
            var voice = AddAudio(enemyObject, 30f);
            var sfx = AddAudio(enemyObject, 45f);
            var music = AddAudio(enemyObject, 30f);
            // Music is then made fully 2D, so its volume does not depend on the listener's
            // position.
            music.spatialBlend = 0f;          // 정위 없는 곡

            // 몸통 히트박스
            var hitbox = new GameObject("Hitbox");
            hitbox.transform.SetParent(enemyObject.transform, false);
            hitbox.layer = LayerMask.NameToLayer("Enemies");
            var hitCol = hitbox.AddComponent<CapsuleCollider>();
            hitCol.isTrigger = true;
            float s = Cfg.ModelScale.Value;
            hitCol.center = new Vector3(0, 0.8f * s, 0);
            hitCol.height = 1.6f * s;
            hitCol.radius = 0.45f * s;
            // A kinematic, gravity-free Rigidbody lets the trigger report contacts while the agent
            // keeps control of position.
            var rb = hitbox.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.useGravity = false;
            // Its mainScript is linked further down, once the WitchAI component exists.
            var detect = hitbox.AddComponent<EnemyAICollisionDetect>();

            // 스캔 노드
            var scanObj = new GameObject("ScanNode");
            scanObj.transform.SetParent(enemyObject.transform, false);
            scanObj.transform.localPosition = new Vector3(0, 0.8f * Cfg.ModelScale.Value, 0);
            scanObj.layer = LayerMask.NameToLayer("ScanNode");
            var scanCol = scanObj.AddComponent<BoxCollider>();
            scanCol.isTrigger = true;
            scanCol.size = Vector3.one;
            var node = scanObj.AddComponent<ScanNodeProperties>();
            node.headerText = Cfg.Korean ? "윗치" : NAME;
            node.subText = Cfg.Korean ? "건드리지 마세요" : "Do not disturb";
            node.nodeType = 1;
            node.minRange = 1;
            node.maxRange = 14;
            // The scan label shows only between 1 and 14 units away, and only with line of sight.
            node.requiresLineOfSight = true;
            node.creatureScanID = -1;

            // AI
            var ai = enemyObject.AddComponent<WitchAI>();
            detect.mainScript = ai;
            ai.agent = agent;
            ai.creatureAnimator = animator;
            ai.creatureVoice = voice;
            ai.creatureSFX = sfx;
            // The model's head bone serves as the eye; if no bone has that name, the prefab root
            // is used instead.
            ai.eye = FindDeep(model.transform, "mixamorig:Head") ?? enemyObject.transform;
            // BuildModel attached this WitchPoser to the model root.
            ai.poser = model.GetComponent<WitchPoser>();
            ai.rageLoop = snd.rageLoop;
            ai.nearMusic = snd.nearMusic;
            ai.attackStart = snd.attackStart;
            ai.hitClip = snd.hit;
            ai.preAttack = snd.preAttack;
            ai.stimStart = snd.stimStart;
            ai.deathClip = snd.death;
            ai.sobClips = snd.sobs;
            ai.musicSource = music;
            ai.enemyHP = Cfg.HP.Value;
            ai.AIIntervalTime = 0.2f;
            ai.syncMovementSpeed = 0.22f;
            ai.updatePositionThreshold = 0.25f;
            ai.exitVentAnimationTime = 0f;

            // One behaviour state per WitchAI.StateNames entry, in the same order, so state
            // indices match those names.
            ai.enemyBehaviourStates = new EnemyBehaviourState[WitchAI.StateNames.Length];
            for (int i = 0; i < WitchAI.StateNames.Length; i++)
                ai.enemyBehaviourStates[i] = new EnemyBehaviourState { name = WitchAI.StateNames[i], parameterString = "GJState" };

            // EnemyType
            var witchType = ScriptableObject.CreateInstance<EnemyType>();
            witchType.name = "BrariNor";
            witchType.enemyName = Cfg.Korean ? "윗치" : NAME;
            witchType.enemyPrefab = enemyObject;
            witchType.MaxCount = Cfg.MaxCount.Value;
            witchType.PowerLevel = Cfg.PowerLevel.Value;
            // A constant curve of 1 from time 0 to 1 keeps the spawn weight flat across the day.
            witchType.probabilityCurve = AnimationCurve.Constant(0, 1, 1);
            witchType.isOutsideEnemy = false;
            witchType.isDaytimeEnemy = false;
            witchType.canDie = true;
            witchType.destroyOnDeath = false;
            witchType.canBeStunned = true;
            witchType.stunTimeMultiplier = 1f;
            witchType.doorSpeedMultiplier = 1f;
            witchType.loudnessMultiplier = 1f;
            witchType.spawnInGroupsOf = 1;
            witchType.normalizedTimeInDayToLeave = 1f;
            // The AI and the type point at each other; the type also holds the prefab that carries
            // this AI.
            ai.enemyType = witchType;

            return witchType;
        }

        static AudioSource AddAudio(GameObject go, float maxDist)
        {
            var a = go.AddComponent<AudioSource>();
            a.playOnAwake = false;
            a.spatialBlend = 1f;
            a.rolloffMode = AudioRolloffMode.Linear;
            a.minDistance = 2f;
            a.maxDistance = maxDist;
            a.dopplerLevel = 0f;
            return a;
        }

        /// <summary>
        /// Depth-first search that returns the first transform with an exact name match, t itself
        /// included, or null when none matches.
        /// </summary>
        static Transform FindDeep(Transform t, string name)
        {
            if (t.name == name) return t;
            foreach (Transform c in t)
            {
                var r = FindDeep(c, name);
                if (r != null) return r;
            }
            return null;
        }

        /// <summary>
        /// Carries the loaded clips from Awake to BuildEnemy; any clip may be null if its WAV
        /// failed to load.
        /// </summary>
        class Sounds
        {
            public AudioClip rageLoop;
            public AudioClip nearMusic;
            public AudioClip attackStart;
            public AudioClip preAttack;
            public AudioClip stimStart;
            public AudioClip death;
            public AudioClip hit;
            public AudioClip[] sobs;
        }
    }
}
