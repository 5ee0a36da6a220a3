// Stand-in for the host game's own types that src/ uses: the enemy base class EnemyAI and its
// EnemyType, behaviour states, hitbox link and scan node; the bestiary's TerminalNode and
// TerminalKeyword; the player (GameNetcodeStuff.PlayerControllerB), the held items, the corpse
// and the entrances; and the managers StartOfRound, GameNetworkManager and HUDManager. Each does
// the small part of the game's work that src/ relies on: the AI clock, stun timer and movement of
// an enemy, and the health, death and blood of a player.
using System;
using System.Linq;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Imitates the host game's enemy, player, bestiary and manager types, keeping only the state each
/// call changes: there is no network sync, sound or animation, so calls such as a behaviour-state
/// switch or an ownership change just set a field where the game does more.
/// </summary>
public enum CauseOfDeath { Mauling }
public enum ScreenShakeType { Big }

public class EnemyType : ScriptableObject
{
    public string enemyName;
    public GameObject enemyPrefab;
    public AnimationCurve probabilityCurve;
    public int MaxCount = 1, spawnInGroupsOf = 1;
    public float PowerLevel = 1f, stunTimeMultiplier = 1f, doorSpeedMultiplier = 1f, loudnessMultiplier = 1f, normalizedTimeInDayToLeave = 1f;
    public bool isOutsideEnemy, isDaytimeEnemy, canDie = true, destroyOnDeath = true, canBeStunned = true;
}

[Serializable]
public class EnemyBehaviourState
{
    public string name, parameterString;
}

/// <summary>Links an enemy's hitbox to its AI.</summary>
public class EnemyAICollisionDetect : MonoBehaviour
{
    public EnemyAI mainScript;
}

public class ScanNodeProperties : MonoBehaviour
{
    public string headerText, subText;
    public int nodeType, minRange, maxRange, creatureScanID;
    public bool requiresLineOfSight;
}

public class TerminalNode : ScriptableObject
{
    public string creatureName, displayText;
    public bool clearPreviousText;
}

public class TerminalKeyword : ScriptableObject
{
    public string word;
}

public abstract class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public EnemyBehaviourState[] enemyBehaviourStates;
    public int currentBehaviourStateIndex;
    public NavMeshAgent agent;
    public Animator creatureAnimator;
    public AudioSource creatureVoice, creatureSFX;
    public Transform eye;
    public int enemyHP = 3;
    public float AIIntervalTime = 0.2f, syncMovementSpeed, updatePositionThreshold, exitVentAnimationTime;
    public bool isEnemyDead, isOutside, moveTowardsDestination, movingTowardsTargetPlayer;
    public float stunNormalizedTimer;
    public PlayerControllerB targetPlayer, stunnedByPlayer;
    public Vector3 destination;
    public GameObject[] allAINodes;
    float updateDestinationInterval;

    public virtual void Start()
    {
        if (agent == null) agent = GetComponent<NavMeshAgent>();
        isOutside = enemyType.isOutsideEnemy;
        allAINodes = GameObject.FindGameObjectsWithTag(isOutside ? "OutsideAINode" : "AINode");
    }

    /// <summary>Counts the stun down, and on the owner runs DoAIInterval every AIIntervalTime seconds.</summary>
    public virtual void Update()
    {
        if (isEnemyDead) return;
        if (stunNormalizedTimer > 0f) stunNormalizedTimer = Mathf.Max(0f, stunNormalizedTimer - Time.deltaTime);
        if (!IsOwner) return;
        if (movingTowardsTargetPlayer && targetPlayer != null) destination = targetPlayer.transform.position;
        updateDestinationInterval -= Time.deltaTime;
        if (updateDestinationInterval > 0f) return;
        updateDestinationInterval = AIIntervalTime;
        DoAIInterval();
    }

    public virtual void DoAIInterval()
    {
        if (moveTowardsDestination && agent.enabled && agent.isOnNavMesh) agent.SetDestination(destination);
    }

    public void SwitchToBehaviourState(int stateIndex) { currentBehaviourStateIndex = stateIndex; }

    public void ChangeOwnershipOfEnemy(ulong newOwnerClientId) { OwnerClientId = newOwnerClientId; }

    /// <summary>
    /// checkForPath is ignored and the call always returns true; in the game it makes the call look
    /// for a navigation path and return false when none exists, so callers that test the result
    /// always take the reachable branch here.
    /// </summary>
    public bool SetDestinationToPosition(Vector3 position, bool checkForPath = false)
    {
        destination = position;
        moveTowardsDestination = true;
        return true;
    }

    public void SetMovingTowardsTargetPlayer(PlayerControllerB playerScript)
    {
        targetPlayer = playerScript;
        movingTowardsTargetPlayer = true;
    }

    /// <summary>A player counts while alive and in control, and on the enemy's side of the entrances unless overridden.</summary>
    public bool PlayerIsTargetable(PlayerControllerB playerScript, bool cannotBeInShip = false, bool overrideInsideFactoryCheck = false, bool overrideEnemyTargetableCheck = false)
    {
        if (playerScript == null || !playerScript.isPlayerControlled || playerScript.isPlayerDead) return false;
        return overrideInsideFactoryCheck || playerScript.isInsideFactory != isOutside;
    }

    /// <summary>
    /// avoidLineOfSight is ignored, so nodes are ranked by distance alone, whereas the game can
    /// pass over nodes a player can see.
    /// </summary>
    public Transform ChooseFarthestNodeFromPosition(Vector3 pos, bool avoidLineOfSight = false, int offset = 0)
    {
        var nodes = allAINodes.OrderByDescending(n => Vector3.Distance(pos, n.transform.position)).ToArray();
        return nodes.Length == 0 ? null : nodes[Mathf.Min(offset, nodes.Length - 1)].transform;
    }

    public virtual void DetectNoise(Vector3 noisePosition, float noiseLoudness, int timesPlayedInOneSpot = 0, int noiseID = 0) { }

    public virtual void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1) { }

    public virtual void SetEnemyStunned(bool setToStunned, float setToStunTime = 1f, PlayerControllerB setStunnedByPlayer = null)
    {
        if (!setToStunned) { stunNormalizedTimer = 0f; return; }
        if (!enemyType.canBeStunned) return;
        stunNormalizedTimer = setToStunTime * enemyType.stunTimeMultiplier;
        stunnedByPlayer = setStunnedByPlayer;
    }

    public virtual void OnCollideWithPlayer(Collider other) { }

    public void KillEnemyOnOwnerClient(bool overrideDestroy = false)
    {
        if (IsOwner) KillEnemy(overrideDestroy || enemyType.destroyOnDeath);
    }

    public virtual void KillEnemy(bool destroy = false)
    {
        isEnemyDead = true;
        if (destroy) Destroy(gameObject);
    }
}

public class GrabbableObject : MonoBehaviour
{
    public bool isBeingUsed;
}

public class FlashlightItem : GrabbableObject { }

/// <summary>A player's corpse, with its blood decals (off at first) and a head to carry face marks.</summary>
public class DeadBodyInfo : MonoBehaviour
{
    public GameObject[] bodyBloodDecals;

    void Awake()
    {
        new GameObject("Head").transform.SetParent(transform, false);
        bodyBloodDecals = new GameObject[3];
        for (int i = 0; i < bodyBloodDecals.Length; i++)
        {
            bodyBloodDecals[i] = new GameObject("BloodDecal" + i);
            bodyBloodDecals[i].transform.SetParent(transform, false);
            bodyBloodDecals[i].SetActive(false);
        }
    }
}

public class EntranceTeleport : MonoBehaviour
{
    public Transform entrancePoint;
    public bool isEntranceToBuilding;
    public int entranceId;
}

public class StartOfRound : MonoBehaviour
{
    public static StartOfRound Instance;
    public PlayerControllerB[] allPlayerScripts = new PlayerControllerB[0];
    public int collidersAndRoomMaskAndDefault;
    public AudioSource ship3DAudio;
    public Camera activeCamera;

    public bool allPlayersDead => !allPlayerScripts.Any(p => p != null && p.isPlayerControlled && !p.isPlayerDead);

    void Awake() { Instance = this; }
}

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance;
    public PlayerControllerB localPlayerController;

    void Awake() { Instance = this; }
}

public class HUDManager : MonoBehaviour
{
    public static HUDManager Instance;

    void Awake() { Instance = this; }

    public void ShakeCamera(ScreenShakeType shakeType) => Console.WriteLine($"[hud] camera shake: {shakeType}");
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : MonoBehaviour
    {
        public string playerUsername = "Player";
        public ulong actualClientId, playerClientId;
        public bool isPlayerControlled = true, isPlayerDead, isInsideFactory, isCrouching, disableMoveInput;
        public float movementSpeed = 4.6f, fearLevel;
        public int health = 100, bloodOnBody, bloodDrops;
        public CauseOfDeath causeOfDeath;
        public Camera gameplayCamera;
        public Transform meshContainer;
        public GameObject scratchesOnFace;
        public ParticleSystem bloodParticle;
        public DeadBodyInfo deadBody;
        public PlayerControllerB spectatedPlayerScript;
        public GrabbableObject currentlyHeldObjectServer, pocketedFlashlight;
        /// <summary>While above 0, DropBlood leaves no new drop.</summary>
        float bloodDropTimer;

        /// <summary>Builds the parts of the body that src/ reaches: the eye camera, the visible body and its face.</summary>
        void Awake()
        {
            gameplayCamera = new GameObject("PlayerCamera").AddComponent<Camera>();
            gameplayCamera.transform.SetParent(transform, false);
            gameplayCamera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            meshContainer = new GameObject("ScavengerModel").transform;
            meshContainer.SetParent(transform, false);
            var head = new GameObject("Head").transform;
            head.SetParent(meshContainer, false);
            scratchesOnFace = new GameObject("ScratchesOnFace");
            scratchesOnFace.transform.SetParent(head, false);
            scratchesOnFace.SetActive(false);
            bloodParticle = new GameObject("BloodParticle").AddComponent<ParticleSystem>();
            bloodParticle.transform.SetParent(transform, false);
        }

        void Update() { bloodDropTimer -= Time.deltaTime; }

        public void DamagePlayer(int damageNumber, bool hasDamageSFX, bool callRPC, CauseOfDeath causeOfDeath, int deathAnimation, bool fallDamage, Vector3 force)
        {
            if (isPlayerDead || !isPlayerControlled) return;
            health = Mathf.Max(0, health - damageNumber);
            if (health > 0) return;
            isPlayerDead = true;
            isPlayerControlled = false;
            this.causeOfDeath = causeOfDeath;
            deadBody = new GameObject(playerUsername + "_Body").AddComponent<DeadBodyInfo>();
            deadBody.transform.position = transform.position;
        }

        public void JumpToFearLevel(float targetFearLevel, bool onlyGoUp)
        {
            if (!onlyGoUp || targetFearLevel > fearLevel) fearLevel = targetFearLevel;
        }

        public void Crouch(bool crouch) { isCrouching = crouch; }

        public void AddBloodToBody() { bloodOnBody++; }

        public void DropBlood(Vector3 direction, bool leaveBlood)
        {
            if (bloodDropTimer > 0f) return;
            bloodDropTimer = 0.4f;
            bloodDrops++;
        }
    }
}
