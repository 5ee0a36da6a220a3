/*
 * Runs a stationary crying enemy whose network owner is also its current target. On the owning
 * client, DoAIInterval turns each player's proximity, walking, flashlight and noise into a 0 to
 * 100 stimulus. ApplyGauge publishes that stimulus as one of twenty gauge behaviour states and
 * hands ownership to the player who contributed most. A full gauge triggers a short rise delay and
 * then RAGE, a chase that can catch and PIN a player. On every client, Update reacts to the synced
 * state to drive pose, sounds, blood, the catch check and the victim's own input lock and damage.
 * Stimulus tallies live only on the owner and are rebuilt from the state index when ownership
 * moves, signalled through ownedLast.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using GameNetcodeStuff;
using UnityEngine;
using UnityEngine.AI;

namespace BrariNor
{
    /// <summary>
    /// 윗치(Witch) AI.
    ///
    /// ■ 앉아서 흐느끼다가 주변 플레이어에게서 감시 게이지(0~100%, 5% 단위 20단계 상태)를 쌓는다.
    ///   · 감지 범위 안에 있거나, 가까이서 걷거나, 손전등을 비추거나, 소리를 내면 게이지가 오른다(벽 너머는 감쇄)
    ///   · 너무 가까이 붙어 일정 시간이 지나면(접촉) 바로 폭주
    ///   · 자극이 끊기면 잠시 뒤 서서히 내려가고, 0이 되면 다시 앉는다
    ///   · 가장 많이 자극한 플레이어에게 소유권(주시 대상)을 넘긴다
    /// ■ 게이지 100% → RiseTime 경고 → 폭주(RAGE): 포효 후 대상 추격(출입문도 따라감)
    /// ■ 가까이 붙잡으면 포박(PINNED): 대상을 눕히고 주기적으로 피해
    /// ■ 대상이 사라지면 보이는 다른 플레이어를 추격(CHASE)하거나 다시 앉아 흐느낌
    /// </summary>
    public class WitchAI : EnemyAI
    {
        // ---------------- 상태 인덱스 (WitchEnemy의 EnemyBehaviourStates 순서) ----------------
        public const int SETTLING = 0;   // 자리 잡는 중(잠시 뒤 앉음)
        public const int SIT_CALM = 1;   // 앉아서 흐느낌
        public const int SIT_UNEASY = 2;
        public const int SIT_AGITATED = 3;
        public const int STARE = 4;      // 바라보기
        public const int RAGE = 5;       // 폭주(포효 후 추격)
        public const int PINNED = 6;     // 포박
        public const int FLEE = 7;
        /// <summary>감시 게이지 상태의 첫 인덱스(5%), 이후 5%씩 20단계.</summary>
        public const int GAUGE0 = 8;
        public const int GAUGE_STEPS = 20;   // 5% 단위 20단계
        /// <summary>
        /// CHASE equals GAUGE0 + GAUGE_STEPS (8 + 20 = 28), so it sits right after the last gauge
        /// state; IsGauge relies on this by using s &lt; CHASE as its upper bound.
        /// </summary>
        public const int CHASE = 28;     // 다음 대상 추격(포효 없음)

        /// <summary>
        /// Static, so it is shared by every witch; UpdatePinLocal sets it each frame while the
        /// local player is pinned and EndPinLocal clears it.
        /// </summary>
        public static bool TiltApplied;

        public AudioClip rageLoop;
        public AudioClip nearMusic;
        public AudioClip attackStart;
        public AudioClip preAttack;     // 폭주/포박 전조음
        public AudioClip stimStart;
        public AudioClip deathClip;
        public AudioClip hitClip;
        /// <summary>흐느낌 클립들 — 음악이 커지면 숨죽이고, 끝나면 다시 울기.</summary>
        public AudioClip[] sobClips;
        /// <summary>
        /// Its current volume also ducks the sobbing in UpdateSob, so fading the music in quiets
        /// the sobs.
        /// </summary>
        public AudioSource musicSource;
        public WitchPoser poser;

        // 감지 상태
        private readonly Dictionary<ulong, float> lastNoiseAt = new Dictionary<ulong, float>();
        /// <summary>
        /// Running stimulus each player has added, uncapped even past 100; TopContributor reads it
        /// and SitDown, an empty gauge or a change of owner clears it.
        /// </summary>
        private readonly Dictionary<ulong, float> contribution = new Dictionary<ulong, float>();
        /// <summary>
        /// Seconds each player has stayed inside touch distance without a break; leaving that
        /// distance or the floor resets it to 0.
        /// </summary>
        private readonly Dictionary<ulong, float> touchTime = new Dictionary<ulong, float>();
        /// <summary>
        /// Each player's position at the previous AI tick, used only to derive walking speed.
        /// </summary>
        private readonly Dictionary<ulong, Vector3> lastPos = new Dictionary<ulong, Vector3>();
        /// <summary>
        /// Owner-side gauge value in the range 0 to 100; the behaviour state index is this value
        /// rounded up to 5% steps.
        /// </summary>
        private float stimulus;
        /// <summary>
        /// Seconds since the last stimulus; AddStim resets it, and decay starts once it passes
        /// DecayDelay.
        /// </summary>
        private float calmTimer;
        /// <summary>
        /// While positive, the hearing range in UpdateStimulus is multiplied by NoiseRangeMult;
        /// DetectNoise refills it.
        /// </summary>
        private float noiseBoostTimer;
        /// <summary>
        /// Time spent in the current chase; compared with MaxChaseTime and reset when a new rage or
        /// chase begins.
        /// </summary>
        private float chaseTimer;
        /// <summary>
        /// Counts up during FLEE; after 25 s the witch sits down even if she has not arrived.
        /// </summary>
        private float settleTimer;
        /// <summary>
        /// Time of the previous DoAIInterval, so dt reflects the real gap between AI ticks rather
        /// than the frame time.
        /// </summary>
        private float lastAITime;
        private bool hasSettleSpot;
        /// <summary>
        /// False means this client must rebuild stimulus from the state index on its next AI tick.
        /// Update clears it on any non-owner, and it is cleared before every ownership handoff.
        /// </summary>
        private bool ownedLast;
        /// <summary>
        /// Limits gauge-driven focus handoffs to one every 2 s so close contributors do not bounce
        /// ownership back and forth.
        /// </summary>
        private float focusSwitchCooldown;
        /// <summary>감소 시작 시점의 게이지(이 값을 DecayTime에 걸쳐 깎음).</summary>
        private float decayFrom;
        /// <summary>100% 경고(RiseTime) 진행 시간.</summary>
        private float riseTimer;
        /// <summary>포박 중 주기적으로 나는 타격음 타이머.</summary>
        private float hitSfxTimer;
        /// <summary>게이지 100% 경고(RiseTime) 도중인지 — 이 동안 폭주 전환 보류.</summary>
        private bool riseLock;
        /// <summary>포박 전조음을 이미 울렸는지.</summary>
        private bool pinRoared;
        /// <summary>폭주 공포(대상만)를 이미 발동했는지.</summary>
        private bool rageFeared;
        /// <summary>포박 위치로 이미 옮겼는지.</summary>
        private bool pinPlaced;
        /// <summary>화면에 보이는(부드럽게 보간된) 게이지 값.</summary>
        private float gaugeShown;

        /// <summary>현재 감시 중(게이지 보유)인지.</summary>
        public static bool IsGauge(int s)
        {
            // STARE counts as a gauge state here even though GaugeOf returns 0 for it, because it
            // lies below GAUGE0.
            return s == STARE || (s >= GAUGE0 && s < CHASE);
        }

        /// <summary>감시 게이지(상태 인덱스 → 5..100%). 게이지 상태가 아니면 0.</summary>
        public static float GaugeOf(int s)
        {
            // Example: s = 8 gives (0 + 1) * 5 = 5%, and s = 27 gives 20 * 5 = 100%. CHASE (28) is
            // not clamped and would give 105, so callers check IsGauge first.
            if (s < GAUGE0) return 0f;
            return (s - GAUGE0 + 1) * (100f / GAUGE_STEPS);
        }

        /// <summary>
        /// Produces names in state-index order: the eight fixed states, then Gauge5 through
        /// Gauge100, then Chase at index 28, matching the constants.
        /// </summary>
        private static string[] BuildStateNames()
        {
            var list = new List<string>
            {
                "Settling", "SitCalm", "SitUneasy", "SitAgitated", "Stare", "Rage", "Pinned", "Flee"
            };
            for (int i = 1; i <= GAUGE_STEPS; i++)
                list.Add("Gauge" + (i * 100 / GAUGE_STEPS));
            list.Add("Chase");
            return list.ToArray();
        }

        public static readonly string[] StateNames = BuildStateNames();

        /// <summary>씬의 윗치들.</summary>
        public static readonly List<WitchAI> Instances = new List<WitchAI>();

        /// <summary>
        /// Reset to 0 in OnStateEnter. Each client counts it on its own from the moment it sees the
        /// state change, so roar and pin phase timings are per client.
        /// </summary>
        private float stateT;                       // 현재 상태 경과 시간
        /// <summary>
        /// Starts at -1 so the first Update always runs OnStateEnter for the initial state.
        /// </summary>
        private int lastState = -1;
        /// <summary>
        /// Tracking the transform rather than the agent lets non-owner clients, whose position is
        /// only interpolated, still animate walking.
        /// </summary>
        private Vector3 lastVisualPos;              // 보행 속도 계산(비주인 클라이언트의 위치 보간 포함)
        private AudioSource sobSource;              // 흐느낌 전용 — ship3DAudio 믹서
        /// <summary>
        /// Time.time after which the next sob clip may start; 0 lets the next allowed frame start
        /// one at once.
        /// </summary>
        private float sobNextAt;
        /// <summary>
        /// Index of the last sob clip played, so consecutive picks differ when more than one clip
        /// exists.
        /// </summary>
        private int lastSob = -1;
        /// <summary>
        /// Zero marks the first moving tick of a chase, which is when the body snaps to face the
        /// target.
        /// </summary>
        private float lungeTimer;                   // 추격 중 대상을 향해 선 뒤 누적 시간
        private float stunImmuneUntil;              // 스턴 면역 만료 시각
        /// <summary>
        /// True while this client applies pin effects to its own player; EndPinLocal uses it to
        /// undo them exactly once.
        /// </summary>
        private bool pinActive;
        /// <summary>
        /// Counts down between damage ticks on the pinned player's client; starts at 0 so the first
        /// hit lands as soon as the attack phase begins.
        /// </summary>
        private float pinHitTimer;
        /// <summary>
        /// Remembered separately from focus, so input and camera can be restored even after focus
        /// or state has changed.
        /// </summary>
        private PlayerControllerB pinnedLocal;

        // 포박 중 대상 플레이어의 몸(meshContainer)을 윗치 쪽으로 눕힘
        private PlayerControllerB layingBody;
        /// <summary>
        /// The meshContainer local rotation captured before the body was laid down;
        /// RestorePinnedBody puts it back.
        /// </summary>
        private Quaternion layingOrigRot;

        /// <summary>타격 흔적 : 맞은 플레이어 → 타격 횟수</summary>
        private readonly Dictionary<PlayerControllerB, int> markedHits = new Dictionary<PlayerControllerB, int>();
        /// <summary>이미 마킹한 시신(시신당 1회)</summary>
        private readonly HashSet<DeadBodyInfo> markedCorpses = new HashSet<DeadBodyInfo>();
        /// <summary>몸에 피를 칠한 타격 횟수(3회마다 한 번 칠함)</summary>
        private int bodyBloodHits;
        /// <summary>
        /// Reflection handle to a non-public field of the player controller. SplashBlood writes -1
        /// to it before each DropBlood call, and the ?. skips the write when the field is not
        /// found.
        /// </summary>
        private static readonly System.Reflection.FieldInfo bloodTimerField =
            typeof(PlayerControllerB).GetField("bloodDropTimer",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        public static bool IsRage(int s)
        {
            // Both states chase the focus player; they differ only in that CHASE has no roar delay
            // (RoarDur returns 0 for it).
            return s == RAGE || s == CHASE;
        }

        /// <summary>
        /// Seconds into PINNED when attacks begin. Example: hold 1 + roar 1.5 + after-roar 0.5
        /// means sound, blood and damage start at stateT = 3 s.
        /// </summary>
        private float PinAttackAt
        {
            get { return Cfg.PinHoldTime.Value + Cfg.PinRoarTime.Value + Cfg.PinAfterRoar.Value; }
        }

        /// <summary>상태 진입 시 포효 시간 — 추격(CHASE)은 포효 없이 바로 쫓는다</summary>
        private float RoarDur(int s)
        {
            return s != CHASE ? Cfg.RoarTime.Value : 0f;
        }

        private static WitchConfig Cfg { get { return Plugin.Cfg; } }
        /// <summary>
        /// The model scale from config; touch, catch and pin-range distances are multiplied by it.
        /// </summary>
        private float Scale { get { return Cfg.ModelScale.Value; } }

        // ------------------------------------------------------------------
        // 생성 / 주기
        // ------------------------------------------------------------------
        public override void Start()
        {
            base.Start();
            // Registered first so the witch is listed in Instances even when a later step in Start
            // throws.
            Instances.Add(this);
            HelpMarker.Ensure();
            // Seeds the AI clock so the first DoAIInterval gets a small dt instead of the time
            // since the game started.
            lastAITime = Time.time;
            lastVisualPos = transform.position;
            // The rage loop starts silent and looped; UpdateAudio fades it in only during the
            // scare states.
            if (creatureVoice != null)
            {
                creatureVoice.loop = true;
                creatureVoice.volume = 0f;
            }
            // The near music plays without pause from spawn at volume 0; UpdateAudio raises it
            // only while the player is close and she is calm or watching.
            if (musicSource != null && nearMusic != null)
            {
                musicSource.clip = nearMusic;
                musicSource.loop = true;
                musicSource.volume = 0f;
                musicSource.Play();
            }
            if (poser != null)
                poser.modelScale = Scale;

            // 흐느낌 전용 AudioSource — ship3DAudio 믹서 경유, 최대 SobRange까지.
            sobSource = gameObject.AddComponent<AudioSource>();
            sobSource.playOnAwake = false;
            sobSource.spatialBlend = 1f;
            sobSource.rolloffMode = AudioRolloffMode.Custom;
            // 멀수록 줄어드는 흐느낌 감쇠 곡선
            sobSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, new AnimationCurve(
                new Keyframe(0.0f, 1f), new Keyframe(0.08f, 0.8f), new Keyframe(0.33f, 0.32f),
                new Keyframe(0.6f, 0.10f), new Keyframe(1f, 0f)));
            sobSource.minDistance = 1f;                 // 1m 이내는 최대 음량
            sobSource.maxDistance = Cfg.SobRange.Value; // 이 거리에서 소리 없음
            sobSource.dopplerLevel = 0f;
            sobSource.volume = 1f;
            try
            {
                // Routes all four witch sources through the ship 3D mixer group when it exists; if
                // it is missing the sources keep their default output.
                var mixerGroup = StartOfRound.Instance != null && StartOfRound.Instance.ship3DAudio != null
                    ? StartOfRound.Instance.ship3DAudio.outputAudioMixerGroup : null;
                if (mixerGroup != null)
                {
                    sobSource.outputAudioMixerGroup = mixerGroup;
                    // 효과음(creatureSFX)·울음(creatureVoice)·곡(musicSource)도 같은 믹서로
                    if (creatureSFX != null) creatureSFX.outputAudioMixerGroup = mixerGroup;
                    if (creatureVoice != null) creatureVoice.outputAudioMixerGroup = mixerGroup;
                    if (musicSource != null) musicSource.outputAudioMixerGroup = mixerGroup;
                }
            }
            catch (Exception) { }   // 예외 시 기본 3D 출력으로 대체
        }

        public override void OnDestroy()
        {
            // Undoes the laid-down body and the local pin first, so destroying a witch mid-pin
            // does not leave a player's mesh rotated or their movement locked.
            RestorePinnedBody();
            EndPinLocal();
            Instances.Remove(this);
            base.OnDestroy();
        }

        /// <summary>현재 소유자(주인) 클라이언트의 플레이어 — 윗치가 주시하는 대상.</summary>
        public PlayerControllerB FocusPlayer()
        {
            // The focus is defined by network ownership: the first listed player whose
            // actualClientId matches OwnerClientId. Dead players still match so pin logic can see
            // isPlayerDead, and no match returns null.
            foreach (var p in StartOfRound.Instance.allPlayerScripts)
            {
                if (p == null) continue;
                if (p.isPlayerControlled || p.isPlayerDead)
                    if (p.actualClientId == OwnerClientId) return p;
            }
            return null;
        }

        /// <summary>지금 포박 중인가(PINNED 상태).</summary>
        public bool IsPinning
        {
            get { return !isEnemyDead && currentBehaviourStateIndex == PINNED; }
        }

        /// <summary>지금 local 플레이어를 포박 중인가(PINNED 상태 + 주시 대상이 local).</summary>
        public bool IsPinningLocal(PlayerControllerB local)
        {
            // True only on the victim's own client, because FocusPlayer must return the given
            // local player.
            return IsPinning && local != null && FocusPlayer() == local && !local.isPlayerDead;
        }

        // ------------------------------------------------------------------
        // AI 주기(주인 클라이언트)
        // ------------------------------------------------------------------
        public override void DoAIInterval()
        {
            base.DoAIInterval();
            // Clamped to between 0.01 and 1 s. A 5 s hitch counts as only 1 s of stimulus, and the
            // lower bound keeps the speed division in UpdateStimulus away from zero.
            float dt = Mathf.Clamp(Time.time - lastAITime, 0.01f, 1f);
            lastAITime = Time.time;
            if (isEnemyDead) return;
            // When everyone is dead, an aggressive witch drops back to sitting, while calm states
            // are left as they are.
            if (StartOfRound.Instance.allPlayersDead)
            {
                if (currentBehaviourStateIndex == PINNED || IsRage(currentBehaviourStateIndex))
                    SitDown(0f);
                return;
            }

            bool stunned = stunNormalizedTimer > 0f;

            // First AI tick after gaining ownership: the old owner's stimulus is not synced, so it
            // is rebuilt from the state. Example: state 13 (GAUGE0 + 5) gives 30. Per-player
            // tallies left from an earlier ownership of this client are stale, so they start fresh.
            if (!ownedLast)
            {
                // 주인이 바뀌었다 — 게이지를 현재 상태에서 복원
                stimulus = IsGauge(currentBehaviourStateIndex) ? GaugeOf(currentBehaviourStateIndex) : 0f;
                calmTimer = 0f;
                contribution.Clear();
                touchTime.Clear();
                lastPos.Clear();
            }
            ownedLast = true;

            // She stays put while sitting or watching; only SETTLING, RAGE, CHASE, PINNED and FLEE
            // move her.
            if (IsGauge(currentBehaviourStateIndex) ||
                currentBehaviourStateIndex == SIT_CALM ||
                currentBehaviourStateIndex == SIT_UNEASY ||
                currentBehaviourStateIndex == SIT_AGITATED)
            {
                StopMoving();
                // During the 100% warning no new stimulus is collected, so the gauge can neither
                // fall nor shift focus before the rage.
                if (riseLock)
                {
                    // 100% 경고 중 — RiseTime이 지나고 표시 게이지가 가득 차면 폭주
                    riseTimer += dt;
                    // Waits for both RiseTime and the displayed gauge to reach 99.5, so the
                    // on-screen bar fills before she roars. gaugeShown climbs at 45 per second, so
                    // 95 to 100 takes about 0.11 s.
                    if ((riseTimer >= Cfg.RiseTime.Value && gaugeShown >= 99.5f) || riseTimer > 3f)
                    {                           // 3초가 넘으면 강제로 폭주
                        riseLock = false;
                        // riseLock is only set after ownership reached the top contributor, so
                        // FocusPlayer here is that player. If it returns null, BeginRageNow does
                        // nothing and, with riseLock cleared, normal gauge updates resume on the
                        // next tick.
                        BeginRageNow(FocusPlayer());
                    }
                    return;
                }
                UpdateStimulus(dt);
                return;
            }

            switch (currentBehaviourStateIndex)
            {
                case SETTLING:
                    // 잠시 뒤 제자리에 앉는다
                    if (stateT >= WitchPoser.CrawlTime) SitDown(0f);
                    break;
                case RAGE:
                case CHASE:
                    GameNetcodeStuff.PlayerControllerB rageTarget = FocusPlayer();
                    // overrideInsideFactoryCheck is true, so a target on the other side of an
                    // entrance still counts and the chase can follow it.
                    if (rageTarget == null || !PlayerIsTargetable(rageTarget, cannotBeInShip: false,
                            overrideInsideFactoryCheck: true, overrideEnemyTargetableCheck: true))
                    {
                        AfterTargetGone();
                        break;
                    }
                    // No movement during the roar or a stun. Resetting lungeTimer makes her turn
                    // to face the target again when movement resumes.
                    if (stateT < RoarDur(currentBehaviourStateIndex) || stunned)
                    {
                        StopMoving();             // 포효/스턴 중에는 움직이지 않는다
                        lungeTimer = 0f;
                        break;
                    }
                    // Equal values mean opposite sides: the target is inside while the witch is
                    // outside, or the reverse.
                    if (rageTarget.isInsideFactory == isOutside)
                    {
                        // 대상이 건물 안/밖 반대편에 있음 — 출입문을 통해 따라간다
                        chaseTimer += dt;
                        // She runs at 2.25 times the target's own speed, times RageSpeedMult; for
                        // example 4.6 × 2.25 × 1 = 10.35. A target at or below 0.5 uses the fixed
                        // RageSpeed instead.
                        agent.speed = rageTarget.movementSpeed > 0.5f
                            ? rageTarget.movementSpeed * 2.25f * Cfg.RageSpeedMult.Value : Cfg.RageSpeed.Value;
                        agent.acceleration = 60f;
                        // A false result means no usable entrance or partner was found, so she
                        // gives up on this target.
                        if (!FollowThroughEntrance()) AfterTargetGone();
                        break;
                    }
                    // 추격 시작 시 한 번 대상 쪽으로 몸을 돌린다
                    if (lungeTimer == 0f)
                    {
                        Vector3 toTarget = rageTarget.transform.position - transform.position;
                        toTarget.y = 0f;
                        if (toTarget.sqrMagnitude > 0.01f) transform.rotation = Quaternion.LookRotation(toTarget);
                    }
                    lungeTimer += dt;
                    chaseTimer += dt;
                    // A MaxChaseTime of 0 or less turns the time limit off; otherwise a chase
                    // lasting too long ends through AfterTargetGone.
                    if (Cfg.MaxChaseTime.Value > 0f && chaseTimer > Cfg.MaxChaseTime.Value)
                    {
                        AfterTargetGone();
                        break;
                    }
                    agent.speed = rageTarget.movementSpeed > 0.5f
                        ? rageTarget.movementSpeed * 2.25f * Cfg.RageSpeedMult.Value : Cfg.RageSpeed.Value;
                    agent.acceleration = 60f;
                    // Sets both the base-class movement flags and the agent destination directly,
                    // so the path updates on this tick.
                    SetMovingTowardsTargetPlayer(rageTarget);
                    moveTowardsDestination = true;
                    SetDestinationToPosition(rageTarget.transform.position, checkForPath: false);
                    if (agent.enabled && agent.isOnNavMesh)
                        agent.SetDestination(rageTarget.transform.position);
                    break;
                case PINNED:
                    // Stopping every tick keeps the agent from drifting while pinned.
                    StopMoving();
                    GameNetcodeStuff.PlayerControllerB pinTarget = FocusPlayer();
                    if (pinTarget == null || pinTarget.isPlayerDead || !pinTarget.isPlayerControlled)
                        AfterTargetGone();
                    else if (!pinPlaced)
                        PlaceForPin(pinTarget);   // 포박 시작: 대상 앞 위치로 이동
                    break;
                case FLEE:
                    // 스턴 중에는 전진하지 않는다
                    agent.speed = stunned ? 0f : Cfg.FleeSpeed.Value;
                    settleTimer += dt;
                    // Sits down within 1.5 m of the destination, or after 25 s of fleeing if she
                    // never gets there.
                    if (Vector3.Distance(transform.position, destination) < 1.5f || settleTimer > 25f)
                        SitDown(0f);
                    break;
            }
        }

        // ---------------- 자리 잡기 ----------------

        private void PickSettleSpot()
        {
            hasSettleSpot = true;
            settleTimer = 0f;
            if (allAINodes == null || allAINodes.Length == 0)
            {
                SitDown(0f);
                return;
            }
            // 먼 노드 중 하나로 이동
            int fromIndex = UnityEngine.Random.Range(0, Mathf.Min(8, allAINodes.Length));
            Transform far = null;
            try
            {
                far = ChooseFarthestNodeFromPosition(transform.position, avoidLineOfSight: false, offset: fromIndex);
            }
            catch (Exception) { }
            if (far == null) { SitDown(0f); return; }
            SetDestinationToPosition(far.position, checkForPath: false);
        }

        /// <summary>움직임을 멈추고 앉아서 흐느끼는 상태로 전환.</summary>
        private void SitDown(float startStim)
        {
            // Clearing riseLock and all per-player tallies makes every new calm period start
            // fresh, without old contributions or touch timers.
            StopMoving();
            riseLock = false;
            stimulus = startStim;
            calmTimer = 0f;
            contribution.Clear();
            touchTime.Clear();
            lastPos.Clear();
            SwitchToBehaviourState(SIT_CALM);
        }

        private void StopMoving()
        {
            // Both base-class movement flags are cleared as well, since leaving either on would
            // set a new destination again.
            moveTowardsDestination = false;
            movingTowardsTargetPlayer = false;
            agent.speed = 0f;
            // ResetPath is only valid on an enabled agent placed on a NavMesh, hence the guard.
            if (agent.enabled && agent.isOnNavMesh)
                agent.ResetPath();
        }

        // ------------------------------------------------------------------
        // 감시 게이지 누적
        // ------------------------------------------------------------------
        private void UpdateStimulus(float dt)
        {
            if (focusSwitchCooldown > 0f) focusSwitchCooldown -= dt;

            float hearRange = Cfg.DetectRange.Value;
            if (noiseBoostTimer > 0f)
            {
                noiseBoostTimer -= dt;
                hearRange *= Cfg.NoiseRangeMult.Value; // 소리를 들은 직후에는 더 멀리 감지
            }

            // Wall and flashlight line-of-sight checks both start from this point.
            Vector3 eyePos = EyePos();
            // Sum of every player's rate this tick; it stays 0 when nobody stimulates her, which
            // is the condition for decay.
            float totalThisFrame = 0f;

            foreach (var player in StartOfRound.Instance.allPlayerScripts)
            {
                if (player == null) continue;
                // Unlike the chase, this check keeps the inside/outside test, so players on the
                // other side of an entrance never build the gauge.
                if (!PlayerIsTargetable(player, cannotBeInShip: false, overrideInsideFactoryCheck: false, overrideEnemyTargetableCheck: true))
                    continue;

                // Per-player tallies use playerClientId, while ownership elsewhere uses
                // actualClientId.
                ulong pid = player.playerClientId;
                Vector3 pPos = player.transform.position;

                // 이동속도(보행 판정용) — XZ 평면 거리
                float speed = 0f;
                // Horizontal speed since the last AI tick. Example: 1 m moved over a 0.2 s tick
                // reads as 5 m/s. A player's first tick reads 0.
                if (lastPos.TryGetValue(pid, out var lp))
                {
                    Vector2 a = new Vector2(pPos.x - lp.x, pPos.z - lp.z);
                    speed = a.magnitude / dt;
                }
                // Stored even for players on another floor, so speed stays correct when they come
                // back.
                lastPos[pid] = pPos;

                // 높이 차이가 허용폭(FloorTolerance)을 넘으면 다른 층으로 보고 무시
                if (Mathf.Abs(pPos.y - transform.position.y) > Cfg.FloorTolerance.Value)
                {
                    touchTime[pid] = 0f;
                }
                else
                {
                    float dist = Vector3.Distance(pPos, transform.position);
                    // The touch radius scales with model size. Example: TouchDistance 1.2 × Scale
                    // 1.5 gives 1.8 m.
                    if (dist < Cfg.TouchDistance.Value * Scale)
                    {
                        touchTime.TryGetValue(pid, out var tt);
                        tt += dt;
                        touchTime[pid] = tt;
                        // Staying close for TouchTolerance seconds without a break triggers rage
                        // at once. Returning skips decay and ApplyGauge for this tick.
                        if (tt >= Cfg.TouchTolerance.Value)
                        {
                            BeginRageNow(player);
                            return;
                        }
                    }
                    else touchTime[pid] = 0f;

                    float rate = 0f;

                    // 벽 너머는 WallMult배
                    float wall = Physics.Linecast(eyePos, player.gameplayCamera.transform.position,
                        StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore)
                        ? Cfg.WallMult.Value : 1f;

                    // 감지 범위 안이면 기본 틱, NearMusicRange 안에서 걸으면 거리에 따라 보간
                    float nearRate = 0f;
                    float walkRate = 0f;
                    // Simply being inside hearing range gives the full near rate, even when
                    // standing still or crouching.
                    if (dist < hearRange) nearRate = Cfg.WalkRateNear.Value;
                    float nearMusicRange = Cfg.NearMusicRange.Value;
                    // Walking adds a rate that rises linearly as the player gets closer. Example:
                    // Far 2, Near 10, range 20, distance 5 gives t = 0.75 and a rate of 8.
                    if (!player.isCrouching && speed > 0.3f && dist < nearMusicRange)
                    {
                        walkRate = Mathf.Lerp(Cfg.WalkRateFar.Value, Cfg.WalkRateNear.Value,
                            1f - dist / nearMusicRange);
                    }
                    // Takes the larger of the two rates, not their sum, so walking inside hearing
                    // range adds nothing beyond WalkRateNear.
                    rate += Mathf.Max(nearRate, walkRate) * wall;

                    // The flashlight rate is added on top and is not scaled by the wall factor,
                    // since IsShiningAtMe already requires a clear line.
                    if (IsShiningAtMe(player, eyePos, out _))
                        rate += Cfg.FlashlightRate.Value; // 손전등을 비추면 추가

                    if (rate > 0f)
                    {
                        // Converts the rate per second into this tick's amount. Example: rate 8
                        // with dt 0.2 adds 1.6 points.
                        AddStim(player, rate * dt);
                        totalThisFrame += rate;
                    }
                }
            }

            // ---- 자극이 없으면 DecayDelay 뒤부터 시작 게이지를 DecayTime에 걸쳐 깎는다 ----
            if (totalThisFrame <= 0f)
            {
                // decayFrom keeps tracking the gauge until the delay ends, so decay removes the
                // starting value evenly over DecayTime. Example: 60 over 10 s is 6 per second,
                // while a start of 2 uses the floor of 5, giving 0.5 per second.
                if (calmTimer <= Cfg.DecayDelay.Value) decayFrom = stimulus;
                calmTimer += dt;
                if (calmTimer > Cfg.DecayDelay.Value)
                    // 최소 감소량을 두어 낮은 게이지도 내려가도록
                    stimulus = Mathf.Max(0f, stimulus - Mathf.Max(decayFrom, 5f) / Mathf.Max(0.5f, Cfg.DecayTime.Value) * dt);
            }

            // Runs every tick, so the state index, seat-down at 0 and focus handoff always follow
            // the new stimulus.
            ApplyGauge();
        }

        private void AddStim(PlayerControllerB p, float amount)
        {
            // The gauge is capped at 100, but the full uncapped amount is still credited to the
            // player.
            stimulus = Mathf.Min(100f, stimulus + amount);
            calmTimer = 0f;
            contribution.TryGetValue(p.playerClientId, out float c);
            contribution[p.playerClientId] = c + amount;
        }

        /// <summary>
        /// 감시 게이지를 5% 단위 상태(GAUGE0..)로 반영한다. 0이면 다시 앉는다.
        /// 100%면 최고 단계로 두고, 가장 많이 자극한 플레이어에게 소유권을 넘기거나 경고(riseLock)를 시작한다.
        /// </summary>
        private void ApplyGauge()
        {
            if (stimulus >= 100f)
            {
                // With no targetable contributor or focus, the gauge is held at 99 so the
                // full-gauge logic retries on a later tick rather than stalling at 100.
                stimulus = 100f;
                PlayerControllerB source = TopContributor() ?? FocusPlayer();
                if (source == null)
                {
                    stimulus = 99f;
                }
                else
                {
                    // Index of the 100% state: 8 + 20 - 1 = 27.
                    int full = GAUGE0 + GAUGE_STEPS - 1;
                    if (currentBehaviourStateIndex != full)
                        SwitchToBehaviourState(full);                    // 게이지 100% 상태
                    // Ownership moves first and the method returns. The new owner then rebuilds
                    // 100 from state 27 (ownedLast is false) and starts the rise warning on its
                    // own tick.
                    if (source != FocusPlayer())                     // 대상에게 먼저 소유권을 넘김
                    {
                        ownedLast = false;
                        GiveTo(source);
                        return;
                    }
                    if (!riseLock)
                    {
                        // 대상이 주인이 된 뒤 경고(RiseTime)를 보여 주고 폭주한다
                        riseLock = true;
                        riseTimer = 0f;
                        Plugin.Log.LogInfo($"윗치 게이지 100%: {source.playerUsername}을(를) 노림");
                    }
                    return;
                }
            }
            // Treats anything at or below 0.01 as empty: she sits back down calm and forgets all
            // contributions.
            if (stimulus <= 0.01f)
            {
                stimulus = 0f;
                contribution.Clear();
                if (currentBehaviourStateIndex != SIT_CALM) SwitchToBehaviourState(SIT_CALM); // 앉아서 흐느낌
                return;
            }
            // 5% 단위로 올림해서 상태로 반영(예: 1~5%→5%, 6~10%→10%)
            int step = Mathf.Clamp(Mathf.CeilToInt(stimulus / (100f / GAUGE_STEPS)), 1, GAUGE_STEPS);
            int s = GAUGE0 + step - 1;
            if (s != currentBehaviourStateIndex)
                SwitchToBehaviourState(s);
            PlayerControllerB top = TopContributor();
            PlayerControllerB focus = FocusPlayer();
            // Focus follows the top contributor while the gauge is partly full, with a 2 s
            // cooldown between handoffs.
            if (top != null && top != focus && focusSwitchCooldown <= 0f)
            {
                focusSwitchCooldown = 2f;
                ownedLast = false;
                GiveTo(top);
            }
        }

        private Vector3 EyePos()
        {
            // Without an eye transform, it falls back to one model-scale unit above her origin.
            return eye != null ? eye.position : transform.position + Vector3.up * Scale;
        }

        private bool IsShiningAtMe(PlayerControllerB p, Vector3 eyePos, out float dist)
        {
            dist = 999f;
            FlashlightItem f = p.currentlyHeldObjectServer as FlashlightItem;
            // The held flashlight is checked first and a pocketed one second; only a flashlight
            // that is switched on counts.
            if (f == null || !f.isBeingUsed) f = p.pocketedFlashlight as FlashlightItem;
            if (f == null || !f.isBeingUsed) return false;
            Transform cam = p.gameplayCamera.transform;
            Vector3 to = eyePos - cam.position;
            dist = to.magnitude;
            if (dist > Cfg.FlashlightRange.Value) return false;
            // Counts only when her eye lies within FlashlightAngle degrees of where the camera
            // faces, within range and with no obstruction.
            if (Vector3.Angle(cam.forward, to) > Cfg.FlashlightAngle.Value) return false; // 비추는 원뿔 안
            return !Physics.Linecast(cam.position, eyePos,
                StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore);
        }

        // ------------------------------------------------------------------
        // 주인 교체 / 폭주 돌입
        // ------------------------------------------------------------------
        private PlayerControllerB TopContributor()
        {
            PlayerControllerB best = null;
            float max = 0f;
            // Needs a tally strictly above the current best, so on a tie the earlier player in
            // allPlayerScripts wins, and all-zero tallies return null. Untargetable players, such
            // as those on the other side of an entrance, are skipped.
            foreach (var p in StartOfRound.Instance.allPlayerScripts)
            {
                if (p == null || !PlayerIsTargetable(p, cannotBeInShip: false, overrideInsideFactoryCheck: false, overrideEnemyTargetableCheck: true))
                    continue;
                if (contribution.TryGetValue(p.playerClientId, out float c) && c > max)
                {
                    max = c;
                    best = p;
                }
            }
            return best;
        }

        private PlayerControllerB NearestPlayer(Vector3 pos, float maxDist)
        {
            PlayerControllerB best = null;
            // Only players strictly closer than maxDist count; null if none qualify.
            float min = maxDist;
            foreach (var p in StartOfRound.Instance.allPlayerScripts)
            {
                if (p == null || !PlayerIsTargetable(p, cannotBeInShip: false, overrideInsideFactoryCheck: false, overrideEnemyTargetableCheck: true))
                    continue;
                float d = Vector3.Distance(p.transform.position, pos);
                if (d < min) { min = d; best = p; }
            }
            return best;
        }

        /// <summary>그 플레이어에게 윗치의 네트워크 소유권을 넘김(주시 대상 변경).</summary>
        private void GiveTo(PlayerControllerB p)
        {
            // Does nothing when that client already owns her; otherwise ownership, and with it the
            // focus, moves to that player's client.
            if (p != null && p.actualClientId != OwnerClientId)
                ChangeOwnershipOfEnemy(p.actualClientId);
        }

        /// <summary>폭주(RAGE)로 즉시 진입 — 게이지·앉기·바라보기·도망 상태에서만(폭주/포박/추격 중에는 무시).</summary>
        private void BeginRageNow(PlayerControllerB culprit)
        {
            // Allowed from the gauge states, SETTLING through STARE, and FLEE. RAGE, PINNED and
            // CHASE return early, so a pin or chase is never restarted by this method.
            if (culprit == null || (!IsGauge(currentBehaviourStateIndex) &&
                currentBehaviourStateIndex >= RAGE && currentBehaviourStateIndex != FLEE))
                return;
            StopMoving();
            chaseTimer = 0f;
            // Sets stimulus to full so the owner's state stays consistent with rage until SitDown
            // resets it.
            stimulus = 100f;
            riseLock = false;
            SwitchToBehaviourState(RAGE);
            GiveTo(culprit);
            Plugin.Log.LogInfo($"윗치 폭주! 표적: {culprit.playerUsername}");
        }

        private void Pin(PlayerControllerB victim)
        {
            // Faces the victim, switches to PINNED and takes ownership, so the victim's client
            // runs the pin logic from then on. Positioning happens later in PlaceForPin.
            StopMoving();
            Vector3 d = victim.transform.position - transform.position;
            d.y = 0f;
            if (d.sqrMagnitude > 0.01f) transform.rotation = Quaternion.LookRotation(d);
            SwitchToBehaviourState(PINNED);
            GiveTo(victim);
            Plugin.Log.LogInfo($"윗치가 {victim.playerUsername}을(를) 붙잡음");
        }

        // ------------------------------------------------------------------
        // 출입문 추적
        // ------------------------------------------------------------------
        private bool FollowThroughEntrance()
        {
            // Searched on every AI tick that the target is on the other side of an entrance.
            var entrances = UnityEngine.Object.FindObjectsOfType<EntranceTeleport>();
            EntranceTeleport near = null;
            float nd = float.MaxValue;
            foreach (var e in entrances)
            {
                if (e == null || e.entrancePoint == null) continue;
                // Keeps only entrances on her own side: outdoors she uses entrances into the
                // building, and indoors the ones leading out.
                if (e.isEntranceToBuilding != isOutside) continue; // 같은 바깥/안쪽 출입구만
                float d = Vector3.Distance(transform.position, e.entrancePoint.position);
                if (d < nd) { nd = d; near = e; }
            }
            if (near == null) return false;

            // Beyond 2 m she walks to the entrance point and reports success; the teleport happens
            // only once she arrives.
            if (nd > 2f)
            {
                movingTowardsTargetPlayer = false;
                moveTowardsDestination = true;
                SetDestinationToPosition(near.entrancePoint.position, checkForPath: false);
                if (agent.enabled && agent.isOnNavMesh) agent.SetDestination(near.entrancePoint.position);
                return true;
            }
            // 출입문 지점 도착 → 짝 출입문으로 텔레포트
            EntranceTeleport pair = null;
            foreach (var e in entrances)
            {
                if (e == null || e == near) continue;
                // The partner shares entranceId and faces the opposite way; a missing partner
                // makes the method return false and the caller drop the target.
                if (e.entranceId == near.entranceId && e.isEntranceToBuilding != near.isEntranceToBuilding
                    && e.entrancePoint != null)
                { pair = e; break; }
            }
            if (pair == null) return false;
            Vector3 target = pair.entrancePoint.position;
            // Snaps the exit point onto the NavMesh within 3 m so the agent can warp there;
            // otherwise the raw point is used.
            if (NavMesh.SamplePosition(target, out var nav, 3f, NavMesh.AllAreas))
                target = nav.position;
            // The inside/outside flag is flipped before the warp so the AI node set matches the
            // new side.
            SetOutsideState(!isOutside);
            if (agent.enabled) agent.Warp(target);
            else transform.position = target;
            // Looks up a public method by name on the runtime type and calls it if found; any
            // failure is ignored.
            try { GetType().GetMethod("SyncPositionToClients")?.Invoke(this, null); } catch (Exception) { }
            Plugin.Log.LogInfo($"윗치가 출입문을 지나 쫓아감 (밖: {isOutside})");
            return true;
        }

        private void SetOutsideState(bool outside)
        {
            try
            {
                // Prefers the base-class method found by reflection; the fallback sets the flag
                // itself and reloads the AI nodes for the new side by tag.
                var m = typeof(EnemyAI).GetMethod("SetEnemyOutside");
                if (m != null) { m.Invoke(this, new object[] { outside }); return; }
            }
            catch (Exception) { }
            isOutside = outside;
            allAINodes = GameObject.FindGameObjectsWithTag(outside ? "OutsideAINode" : "AINode");
        }

        // ------------------------------------------------------------------
        // 포박 중 대상(다른 클라이언트에서 보이는 몸)을 윗치 쪽으로 눕힘
        // ------------------------------------------------------------------
        private void LateUpdate()
        {
            // Runs on every client. Other players see the pinned victim's body laid down, while
            // the victim's own client gets the camera tilt instead.
            PlayerControllerB local = GameNetworkManager.Instance != null
                ? GameNetworkManager.Instance.localPlayerController : null;

            PlayerControllerB pin = !isEnemyDead && currentBehaviourStateIndex == PINNED
                ? FocusPlayer() : null;
            // The body is not laid for the local player, a dead player, or a player with no mesh
            // container.
            if (pin != null && (pin == local || pin.isPlayerDead || pin.meshContainer == null))
                pin = null;

            // Restores the previous body whenever the victim changes or the pin ends, before
            // anything else is done.
            if (pin != layingBody) RestorePinnedBody();
            if (pin == null) return;

            // The original rotation is captured only on the first frame of a pin.
            if (layingBody == null)
            {
                layingBody = pin;
                layingOrigRot = pin.meshContainer.localRotation;
            }
            // Horizontal direction from the victim toward the witch; if they overlap, her backward
            // direction is used.
            Vector3 backDir = transform.position - pin.transform.position;
            backDir.y = 0f;
            if (backDir.sqrMagnitude < 0.01f) backDir = -transform.forward;
            backDir.Normalize();
            // 몸을 눕힌다 — 머리는 윗치 쪽
            pin.meshContainer.rotation = Quaternion.LookRotation(Vector3.up, -backDir);
            // 높이는 플레이어 Transform 기준
            Vector3 fpos = transform.position;
            fpos.y = pin.transform.position.y;
            // The mesh is placed 0.5 m past the witch along the victim-to-witch direction, 0.18 m
            // above the victim's feet.
            pin.meshContainer.position = fpos + backDir * 0.5f + Vector3.up * 0.18f;
        }

        private void RestorePinnedBody()
        {
            if (layingBody != null && layingBody.meshContainer != null)
            {
                layingBody.meshContainer.localRotation = layingOrigRot;
                // Sets the world position back to the player's transform, undoing the offset
                // applied each frame in LateUpdate.
                layingBody.meshContainer.position = layingBody.transform.position;
            }
            layingBody = null;
        }

        /// <summary>포박 시작 시 1회: 대상이 바라보는 방향으로 PinDistance만큼 떨어진 NavMesh 지점으로 이동한 뒤 대상을 마주 봄.</summary>
        private void PlaceForPin(PlayerControllerB v)
        {
            pinPlaced = true;
            // Looks along where the victim's camera faces; if that is almost straight up or down,
            // it falls back to the direction from the victim toward her.
            Vector3 dir = v.gameplayCamera != null ? v.gameplayCamera.transform.forward : v.transform.forward;
            dir.y = 0f;
            if (dir.sqrMagnitude < 0.01f) dir = transform.position - v.transform.position;
            dir.y = 0f;
            dir.Normalize();
            // Warps only if the sampled NavMesh point is more than 60% of PinDistance from the
            // victim. Example: PinDistance 1.5 needs at least 0.9 m; otherwise she stays where she
            // is and only turns.
            if (NavMesh.SamplePosition(v.transform.position + dir * Cfg.PinDistance.Value, out var hit, 1.5f, NavMesh.AllAreas)
                && Vector3.Distance(hit.position, v.transform.position) > Cfg.PinDistance.Value * 0.6f)
            {
                if (agent.enabled && agent.isOnNavMesh) agent.Warp(hit.position);
                else transform.position = hit.position;
            }
            Vector3 face = v.transform.position - transform.position;
            face.y = 0f;
            if (face.sqrMagnitude > 0.01f) transform.rotation = Quaternion.LookRotation(face);
        }

        /// <summary>포박 타격 시 대상에게 피를 묻힘: 얼굴 긁힌 자국, 3회마다 몸의 피, 피 파티클과 핏방울 3개.
        /// 타격 횟수는 시신 마킹용으로 기록.</summary>
        private void SplashBlood(PlayerControllerB v)
        {
            if (v == null) return;
            try
            {
                // Runs on each client in Update, so the marks appear locally for everyone
                // watching.
                if (v.scratchesOnFace != null && !v.scratchesOnFace.activeSelf)
                    v.scratchesOnFace.SetActive(true);
                // Face scratches stay on from the first hit, while body blood is added only every
                // third hit.
                bodyBloodHits++;
                if (bodyBloodHits % 3 == 1) v.AddBloodToBody();
                markedHits.TryGetValue(v, out int h0);
                markedHits[v] = h0 + 1;                               // 시신에 칠할 때 쓰도록 기록
                if (v.bloodParticle != null) v.bloodParticle.Play();
                // 아래 + 양옆으로 핏방울
                Vector3 side = transform.right;
                // Three drops: the first straight down, the second to her right and the third to
                // her left, each with a random forward and downward tilt.
                for (int k = 0; k < 3; k++)
                {
                    Vector3 dir = (k == 0 ? Vector3.down
                        : side * (k == 1 ? 1f : -1f) * UnityEngine.Random.Range(0.6f, 1.2f)
                        + transform.forward * UnityEngine.Random.Range(-0.6f, 0.6f)
                        + Vector3.down * UnityEngine.Random.Range(0.25f, 0.8f));
                    bloodTimerField?.SetValue(v, -1f);
                    v.DropBlood(dir.normalized, true);
                }
            }
            catch (Exception) { }
        }

        /// <summary>맞은 플레이어가 죽으면 시신에 타격 횟수만큼 피 자국을 켜고, 얼굴 긁힌 자국을 시신에 복제(시신당 1회).</summary>
        private void UpdateCorpseMarks()
        {
            // Called every frame; returns at once until someone has been hit.
            if (markedHits.Count == 0) return;
            foreach (var kv in markedHits)
            {
                var v = kv.Key;
                if (v == null || !v.isPlayerDead || v.deadBody == null) continue;
                // The HashSet makes sure each corpse is decorated only once.
                if (markedCorpses.Contains(v.deadBody)) continue;
                var body = v.deadBody;
                markedCorpses.Add(body);
                try
                {
                    // 기본 1개 + 타격 3회마다 1개
                    int n = Mathf.Min(body.bodyBloodDecals != null ? body.bodyBloodDecals.Length : 0, 1 + kv.Value / 3);
                    for (int i = 0; i < n; i++)
                        if (body.bodyBloodDecals[i] != null) body.bodyBloodDecals[i].SetActive(true);

                    // 얼굴 긁힌 자국을 시신의 같은 이름 부모 아래에 복제
                    GameObject scratches = v.scratchesOnFace;
                    if (scratches != null && scratches.transform.parent != null)
                    {
                        string parentName = scratches.transform.parent.name;
                        Transform holder = null;
                        // Searches inactive children too, and takes the first transform whose name
                        // matches the scratches' original parent.
                        foreach (var t in body.GetComponentsInChildren<Transform>(true))
                        {
                            if (t.name == parentName) { holder = t; break; }
                        }
                        if (holder != null)
                        {
                            // Instantiated without keeping world position, then given the original
                            // local transform so it sits the same way on the corpse.
                            GameObject copy = UnityEngine.Object.Instantiate(scratches, holder, false);
                            copy.transform.localPosition = scratches.transform.localPosition;
                            copy.transform.localRotation = scratches.transform.localRotation;
                            copy.transform.localScale = scratches.transform.localScale;
                            copy.SetActive(true);
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>대상을 잃었을 때: 시야 안(SightRange)의 가장 가까운 다른 플레이어를 추격하고, 없으면 다시 앉는다.</summary>
        private void AfterTargetGone()
        {
            PlayerControllerB cur = FocusPlayer();
            Vector3 eyePos = EyePos();
            PlayerControllerB next = null;
            float best = Cfg.SightRange.Value;
            foreach (var p in StartOfRound.Instance.allPlayerScripts)
            {
                // The lost target is excluded even if they are still nearby.
                if (p == null || p == cur) continue;
                if (!PlayerIsTargetable(p, cannotBeInShip: false, overrideInsideFactoryCheck: false, overrideEnemyTargetableCheck: true)) continue;
                float d = Vector3.Distance(p.transform.position, transform.position);
                // best starts at SightRange and shrinks, so the nearest player within range with a
                // clear line from her eye wins.
                if (d > best) continue;
                if (Physics.Linecast(eyePos, p.gameplayCamera.transform.position,
                    StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore)) continue;
                best = d; next = p;
            }
            if (next != null)
            {
                StopMoving();
                chaseTimer = 0f;
                // CHASE skips the roar, and chaseTimer restarts for the new target.
                SwitchToBehaviourState(CHASE);                 // 다음 대상을 추격
                GiveTo(next);
                Plugin.Log.LogInfo($"윗치가 다음 대상을 발견: {next.playerUsername}");
            }
            else
            {
                SitDown(0f);                                  // 그 자리에 앉아 흐느낌
                Plugin.Log.LogInfo("윗치가 그 자리에서 다시 흐느낌");
            }
        }

        private void BeginFlee()
        {
            targetPlayer = null;
            movingTowardsTargetPlayer = false;
            settleTimer = 0f;
            SwitchToBehaviourState(FLEE);
            try
            {
                var node = allAINodes != null && allAINodes.Length > 0
                    ? ChooseFarthestNodeFromPosition(transform.position, avoidLineOfSight: false)
                    : null;
                if (node != null) SetDestinationToPosition(node.position, checkForPath: false);
            }
            catch (Exception) { }
        }

        // ------------------------------------------------------------------
        // 소리 감지: 소리 가까이의 플레이어에게 게이지 추가
        // ------------------------------------------------------------------
        public override void DetectNoise(Vector3 noisePosition, float noiseLoudness, int timesPlayedInOneSpot = 0, int noiseID = 0)
        {
            base.DetectNoise(noisePosition, noiseLoudness, timesPlayedInOneSpot, noiseID);
            // Only the owner counts noise, since the stimulus lives only there.
            if (!IsOwner || isEnemyDead) return;

            int s = currentBehaviourStateIndex;
            // Accepted while sitting, settling, staring or in any gauge state.
            if (!IsGauge(s) && (s < SETTLING || s > SIT_AGITATED)) return; // 감시/앉아있을 때만
            if (noiseID == 6 || noiseID == 7) return;    // 이 두 소리 ID는 무시

            // Noise counts only within NearMusicRange of her, and only at NoiseMinLoudness or
            // louder.
            if (Vector3.Distance(noisePosition, transform.position) > Cfg.NearMusicRange.Value) return;
            if (noiseLoudness < Cfg.NoiseMinLoudness.Value) return; // 너무 작은 소리는 무시

            // 소리 위치에서 가장 가까운 플레이어를 소리의 주인으로 판정
            var target = NearestPlayer(noisePosition, 6f);
            if (target == null || !PlayerIsTargetable(target, cannotBeInShip: false,
                    overrideInsideFactoryCheck: false, overrideEnemyTargetableCheck: true)) return;

            // Counts at most one noise per player every 0.6 s.
            if (lastNoiseAt.TryGetValue(target.playerClientId, out float last) && Time.time - last < 0.6f)
                return; // 같은 플레이어의 소리는 0.6초에 한 번만
            lastNoiseAt[target.playerClientId] = Time.time;

            bool loud = noiseLoudness >= Cfg.LoudThreshold.Value;
            // Any counted noise widens hearing range for NoiseBoostTime; loud ones add
            // LoudNoiseStim instead of NoiseStim.
            noiseBoostTimer = Cfg.NoiseBoostTime.Value;
            AddStim(target, loud ? Cfg.LoudNoiseStim.Value : Cfg.NoiseStim.Value);
            // Applied immediately rather than on the next AI tick, so a noise can start a handoff
            // or the rise warning on its own.
            ApplyGauge();
        }

        // ------------------------------------------------------------------
        // 피해
        // ------------------------------------------------------------------
        public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
        {
            base.HitEnemy(force, playerWhoHit, playHitSFX, hitID);
            if (isEnemyDead) return;
            // HP drops on every client that runs this, but only the owner kills her or reacts.
            enemyHP -= force;
            if (!IsOwner) return;
            if (enemyHP <= 0)
            {
                KillEnemyOnOwnerClient();
                return;
            }
            // 감시/앉기/바라보기 중에 맞으면 때린 플레이어에게 폭주
            if (playerWhoHit != null && (IsGauge(currentBehaviourStateIndex) || currentBehaviourStateIndex <= STARE))
                BeginRageNow(playerWhoHit);
        }

        /// <summary>스턴되면 StunTime으로 제한하고 StunImmunity 동안 재스턴을 막는다.
        /// 감시 중이었다면 스턴한 플레이어(없으면 가까운 플레이어)에게 폭주.</summary>
        public override void SetEnemyStunned(bool setToStunned, float setToStunTime = 1f, PlayerControllerB setStunnedByPlayer = null)
        {
            // Inside the immunity window, base stun handling is skipped entirely, but the stun
            // still provokes her.
            if (setToStunned && Time.time < stunImmuneUntil)
            {
                OnStunnedBy(setStunnedByPlayer);   // 면역 중에는 스턴 없이 반응만
                return;
            }
            base.SetEnemyStunned(setToStunned, setToStunTime, setStunnedByPlayer);
            if (!setToStunned) return;
            // Caps the stun length. Example: base stun 2 with StunTime 1 leaves 1. Immunity lasts
            // StunImmunity from now.
            stunNormalizedTimer = Mathf.Min(stunNormalizedTimer, Cfg.StunTime.Value);
            stunImmuneUntil = Time.time + Cfg.StunImmunity.Value;
            OnStunnedBy(setStunnedByPlayer);
        }

        private void OnStunnedBy(PlayerControllerB by)
        {
            // Only the owner reacts, and only from the gauge states or SETTLING through STARE.
            if (!IsOwner || isEnemyDead || (!IsGauge(currentBehaviourStateIndex) && currentBehaviourStateIndex > STARE)) return;
            // With no stunning player known, the nearest targetable player within 30 m is blamed.
            if (by == null) by = NearestPlayer(transform.position, 30f);
            if (by != null) BeginRageNow(by);
        }

        // ------------------------------------------------------------------
        // 접촉
        // ------------------------------------------------------------------
        /// <summary>충돌만으로는 아무 일도 하지 않음(접촉은 UpdateStimulus에서 판정)</summary>
        public override void OnCollideWithPlayer(Collider other)
        {
            base.OnCollideWithPlayer(other);
        }

        // ------------------------------------------------------------------
        // 죽음
        // ------------------------------------------------------------------
        public override void KillEnemy(bool destroy = false)
        {
            base.KillEnemy(destroy);
            // Ends the local pin and stops the three looping sources before the death scream and
            // dead pose.
            EndPinLocal();
            if (creatureVoice != null) creatureVoice.Stop();
            if (musicSource != null) musicSource.Stop();
            if (sobSource != null) sobSource.Stop();
            PlayOneShot(deathClip, Cfg.ScreamVolume.Value);
            if (poser != null) poser.mode = WitchPoser.Mode.Dead;
        }

        // ------------------------------------------------------------------
        // 시각/음향
        // ------------------------------------------------------------------
        public override void Update()
        {
            base.Update();
            float dt = Time.deltaTime;

            if (isEnemyDead)
            {
                // Ended every frame while dead, so a player pinned at the moment of death gets
                // movement and camera back.
                EndPinLocal();
                if (poser != null) poser.mode = WitchPoser.Mode.Dead;
                return;
            }

            int s = currentBehaviourStateIndex;
            // Non-owners keep ownedLast false, so a client that later gains ownership rebuilds the
            // stimulus on its first AI tick.
            if (!IsOwner) ownedLast = false;

            // The state index is synced, so each client runs OnStateEnter when it first sees a new
            // state.
            if (s != lastState)
            {
                OnStateEnter(s);
                lastState = s;
            }
            stateT += dt;

            // 주시 대상(게이지·바라보기·폭주·포박·추격 중)
            PlayerControllerB focus = (IsGauge(s) || s == CHASE || (s >= STARE && s <= PINNED))
                ? FocusPlayer() : null;

            // 포박 중인데 대상이 없거나 죽었다 → 다음 대상/앉기
            if (IsOwner && s == PINNED && stateT > 0.3f)
            {
                if (focus == null || focus.isPlayerDead || !focus.isPlayerControlled)
                {
                    AfterTargetGone();
                    // Reloads the state, since AfterTargetGone may have switched it.
                    s = currentBehaviourStateIndex;
                }
            }

            // 폭주 중 플레이어가 CatchDistance 안에 들어오면 포박
            if (IsOwner && IsRage(s) && stateT >= RoarDur(s) && stunNormalizedTimer <= 0f)
            {
                // Catch range grows only when Scale × 0.85 is above 1. Example: Scale 2 gives 1.7
                // × CatchDistance, while Scale 1 leaves it unchanged.
                float catchDist = Cfg.CatchDistance.Value * Mathf.Max(1f, Scale * 0.85f);
                foreach (var p in StartOfRound.Instance.allPlayerScripts)
                {
                    // Catches the first targetable player in range in array order, who is not
                    // necessarily the one being chased.
                    if (p == null || !PlayerIsTargetable(p, cannotBeInShip: false,
                            overrideInsideFactoryCheck: false, overrideEnemyTargetableCheck: true)) continue;
                    if (Vector3.Distance(p.transform.position, transform.position) < catchDist)
                    { Pin(p); break; }
                }
            }

            // 포박 중: PinHoldTime 뒤 전조음 + 대상 공포
            if (s == PINNED && !pinRoared && stateT >= Cfg.PinHoldTime.Value)
            {
                pinRoared = true;
                PlayOneShot(preAttack, Cfg.ScreamVolume.Value);
                FearIfTarget(focus);
            }
            // RAGE only, not CHASE: 0.4 s after entering, the target's client gets the fear jolt
            // once.
            if (s == RAGE && !rageFeared && stateT >= 0.4f)
            {
                rageFeared = true;
                FearIfTarget(focus); // 폭주 직후 대상 공포
            }

            // 포박 공격 단계: PinInterval마다 타격음 + 피
            if (s == PINNED && stateT >= PinAttackAt)
            {
                hitSfxTimer -= dt;
                if (hitSfxTimer <= 0f)
                {
                    // Adding the interval rather than setting it keeps a steady rhythm despite
                    // uneven frame times.
                    hitSfxTimer += Cfg.PinInterval.Value;
                    PlayOneShot(hitClip, Cfg.ScreamVolume.Value);
                    SplashBlood(focus);
                }
            }
            else hitSfxTimer = 0f;

            UpdateCorpseMarks(); // 맞은 플레이어의 시신에 피 자국

            UpdatePose(s, dt, focus);
            UpdateAudio(s, dt);
            UpdatePinLocal(s, dt, focus);
        }

        private void OnStateEnter(int s)
        {
            stateT = 0f;
            rageFeared = false;
            switch (s)
            {
                case WitchAI.RAGE:
                    PlayOneShot(preAttack, Cfg.ScreamVolume.Value);    // 폭주 전조
                    break;
                case WitchAI.PINNED:
                    // Clears the per-pin flags so each new pin repositions and roars again.
                    pinPlaced = false; pinRoared = false;
                    break;
            }
            // Does not restart the rage loop while it already plays, so moving between RAGE,
            // PINNED and CHASE keeps one continuous loop. Volume is handled in UpdateAudio.
            bool rage = IsRage(s) || s == WitchAI.PINNED;
            if (creatureVoice != null && rageLoop != null)
            {
                if (rage)
                {
                    if (creatureVoice.clip != rageLoop || !creatureVoice.isPlaying)
                    {
                        creatureVoice.clip = rageLoop;
                        creatureVoice.Play();
                    }
                }
                else if (creatureVoice.isPlaying)
                    creatureVoice.Stop();
            }
        }

        /// <summary>주시 대상이 local 플레이어일 때만 공포를 최대로 올리고 화면을 흔든다.</summary>
        private void FearIfTarget(PlayerControllerB focus)
        {
            PlayerControllerB local = GameNetworkManager.Instance != null
                ? GameNetworkManager.Instance.localPlayerController : null;
            // Only the client whose player is the focus gets fear and shake.
            if (local == null || focus != local || local.isPlayerDead) return;
            try
            {
                local.JumpToFearLevel(1f, true);
                if (HUDManager.Instance != null) HUDManager.Instance.ShakeCamera(ScreenShakeType.Big);
            }
            catch (Exception) { }
        }

        private void PlayOneShot(AudioClip c, float vol)
        {
            if (creatureSFX != null && c != null)
                creatureSFX.PlayOneShot(c, vol);
        }

        /// <summary>앉기/자리 잡기 상태에서 흐느낌 클립을 하나씩 이어서 재생.
        /// 음악이 커질수록 흐느낌 음량을 낮추고, 다른 상태에서는 서서히 멈춘다.</summary>
        private void UpdateSob(int s, float dt)
        {
            if (sobSource == null || sobClips == null || sobClips.Length == 0 || isEnemyDead) return;
            // Sobbing is allowed only from SETTLING through SIT_AGITATED.
            bool allow = s >= SETTLING && s <= SIT_AGITATED;
            // Music loudness as a share of its configured maximum. Example: 0.5 gives a sob target
            // of 1 - 0.8 = 0.2, and from 0.625 up the sobs go silent.
            float musicLevel = musicSource != null && Cfg.MusicVolume.Value > 0f
                ? Mathf.Clamp01(musicSource.volume / Cfg.MusicVolume.Value) : 0f;
            // 음악이 클수록 흐느낌을 낮춤
            float target = allow ? 1f - Mathf.Clamp01(musicLevel * 1.6f) : 0f;

            // Fades toward the target at 2 volume units per second.
            sobSource.volume = Mathf.MoveTowards(sobSource.volume, target, dt * 2f);

            // The clip is stopped only after the fade reaches silence; clearing sobNextAt lets the
            // next allowed moment start a clip at once.
            if (!allow || target <= 0f)
            {
                if (sobSource.volume <= 0.001f && sobSource.isPlaying)
                    sobSource.Stop();
                sobNextAt = 0f;
                return;
            }

            if (Time.time < sobNextAt) return;

            int idx;
            // Re-rolls until the index differs from the last, unless there is only one clip.
            do { idx = UnityEngine.Random.Range(0, sobClips.Length); }
            while (sobClips.Length > 1 && idx == lastSob);
            lastSob = idx;

            AudioClip clip = sobClips[idx];
            if (clip == null) return;

            sobSource.Stop();
            sobSource.PlayOneShot(clip, Cfg.SobVolume.Value);
            // Schedules the next sob for the end of this clip plus a random gap of 0.05 to 0.35 s.
            sobNextAt = Time.time + clip.length + UnityEngine.Random.Range(0.05f, 0.35f); // 클립 끝 + 짧은 공백
        }

        private void UpdatePose(int s, float dt, PlayerControllerB focus)
        {
            if (poser == null) return;

            // 실제 이동에서 보행 속도 산출
            Vector3 p = transform.position;
            // Horizontal speed of the transform since last frame, so interpolated movement on
            // non-owners animates as well.
            float spd = dt > 0f
                ? new Vector2(p.x - lastVisualPos.x, p.z - lastVisualPos.z).magnitude / dt
                : 0f;
            lastVisualPos = p;
            // Frame-rate independent smoothing: at 60 fps about 12.5% of the gap is closed each
            // frame.
            poser.moveSpeed = Mathf.Lerp(poser.moveSpeed, spd, 1f - Mathf.Exp(-8f * dt));

            // 주시 대상의 머리를 바라본다 — 앉아 있을 때 대상이 없으면 가까운 플레이어
            PlayerControllerB tgt = focus;
            // While sitting with no focus she looks at the nearest player within 25 m.
            if (tgt == null && s >= SIT_CALM && s <= SIT_AGITATED)
                tgt = NearestPlayer(transform.position, 25f);
            poser.hasTarget = tgt != null;
            if (tgt != null)
                poser.targetPos = tgt.gameplayCamera.transform.position;

            // 표시 게이지: 상태 값(5% 단위)을 부드럽게 따라가고, 100%는 일정 속도로 채움
            float steppedGauge = IsGauge(s) ? GaugeOf(s)
                : IsRage(s) || s == PINNED ? 100f : 0f;
            float targetGauge = steppedGauge;
            // While falling, the display aims 2.5 below the stepped value, so it visibly drops
            // under that step. Example: Gauge40 after showing 45 aims at 37.5.
            if (IsGauge(s) && steppedGauge < 100f && steppedGauge < gaugeShown)
                targetGauge = Mathf.Max(0f, steppedGauge - 2.5f); // 내려갈 때는 한 단계 아래쪽을 목표로
            // A full gauge fills linearly at 45 per second (0 to 100 takes about 2.2 s); other
            // values ease in at rate 1.6.
            gaugeShown = steppedGauge >= 100f
                ? Mathf.MoveTowards(gaugeShown, 100f, dt * 45f)
                : Mathf.Lerp(gaugeShown, targetGauge, 1f - Mathf.Exp(-1.6f * dt));
            poser.progress = gaugeShown / 100f;

            if (IsGauge(s))
                poser.mode = WitchPoser.Mode.Stare;
            else switch (s)
            {
                case WitchAI.SETTLING: poser.mode = WitchPoser.Mode.VentCrawl; break;
                case WitchAI.SIT_CALM:
                case WitchAI.SIT_UNEASY:
                case WitchAI.SIT_AGITATED:
                    // The sit intensity is 0, 1 or 2 for SIT_CALM, SIT_UNEASY and SIT_AGITATED.
                    poser.mode = WitchPoser.Mode.Sit; poser.agitation = s - 1; break;  // 앉아서 흐느낌
                case WitchAI.STARE: poser.mode = WitchPoser.Mode.Stare; break;
                case WitchAI.RAGE:
                case WitchAI.CHASE: poser.mode = stateT < RoarDur(s) ? WitchPoser.Mode.Scream : WitchPoser.Mode.Move; break;
                case WitchAI.PINNED:
                    // Pin phases: stare while holding, roar, stare again, then attack once stateT
                    // reaches PinAttackAt.
                    poser.mode = stateT < Cfg.PinHoldTime.Value ? WitchPoser.Mode.Stare
                        : stateT < Cfg.PinHoldTime.Value + Cfg.PinRoarTime.Value ? WitchPoser.Mode.Scream
                        : stateT < PinAttackAt ? WitchPoser.Mode.Stare : WitchPoser.Mode.Maul; break;
                default: poser.mode = WitchPoser.Mode.Move; break;
            }
        }

        private void UpdateAudio(int s, float dt)
        {
            UpdateSob(s, dt);

            // local 플레이어(관전 중이면 관전 대상)와의 거리
            PlayerControllerB local = GameNetworkManager.Instance != null
                ? GameNetworkManager.Instance.localPlayerController : null;
            // A dead local player measures from the player they are spectating, so the music
            // follows what they watch.
            float d = 999f;
            if (local != null)
                d = Vector3.Distance(local.isPlayerDead && local.spectatedPlayerScript != null
                    ? local.spectatedPlayerScript.transform.position : local.transform.position, transform.position);
            // 가까울수록 커짐(NearMusicRange에서 0)
            float nearT = 1f - Mathf.Clamp01(d / Cfg.NearMusicRange.Value);

            if (musicSource != null)
            {
                // 앉기·바라보기·감시 중에만 곡 재생
                bool calmPhase = (s >= SIT_CALM && s <= STARE) || IsGauge(s);
                float vol = calmPhase ? Mathf.Pow(nearT, 0.6f) * Cfg.MusicVolume.Value : 0f;
                musicSource.volume = Mathf.MoveTowards(musicSource.volume, vol, dt * 0.8f);
            }

            if (creatureVoice != null)
            {
                // 폭주(포효 후)·포박 중 울음 루프
                bool scare = (IsRage(s) && stateT >= RoarDur(s)) || s == PINNED;
                float nv = scare ? Cfg.RageVolume.Value : 0f;
                creatureVoice.volume = Mathf.MoveTowards(creatureVoice.volume, nv, dt * 2f);
            }
        }

        // ------------------------------------------------------------------
        // 포박된 local 플레이어: 이동 잠금·웅크리기·카메라 기울임·주기적 피해
        // ------------------------------------------------------------------
        private void UpdatePinLocal(int s, float dt, PlayerControllerB focus)
        {
            // Runs on every client but only acts on the victim's own client.
            PlayerControllerB local = GameNetworkManager.Instance != null
                ? GameNetworkManager.Instance.localPlayerController : null;

            // 포박 중이고 local이 대상이며 가까이 있을 때만
            if (!(s == WitchAI.PINNED && local != null && focus == local && !local.isPlayerDead
                  && Vector3.Distance(local.transform.position, transform.position) < 4f * Mathf.Max(1f, Scale)))
            {
                EndPinLocal();
                return;
            }

            if (!pinActive)
            {
                pinActive = true;
                pinnedLocal = local;
                pinHitTimer = 0f;
            }

            // Input lock and crouch are reapplied every frame while pinned.
            local.disableMoveInput = true;
            TiltApplied = true;
            if (!local.isCrouching) local.Crouch(true);

            Transform cam = local.gameplayCamera.transform;
            Vector3 ea = cam.localEulerAngles;
            // Rolls the camera toward PinCameraTilt at 120 degrees per second.
            float tz = Mathf.MoveTowardsAngle(ea.z, Cfg.PinCameraTilt.Value, dt * 120f);
            cam.localEulerAngles = new Vector3(ea.x, ea.y, tz);

            // No damage before the attack phase or while she is stunned.
            if (stateT < PinAttackAt || stunNormalizedTimer > 0f) return;
            pinHitTimer -= dt;
            if (pinHitTimer <= 0f)
            {
                // The timer is reset rather than added to, so after the immediate first hit,
                // damage lands every PinInterval.
                pinHitTimer = Cfg.PinInterval.Value;
                local.DamagePlayer(Cfg.PinDamage.Value, true, true, CauseOfDeath.Mauling, 0, false, default(Vector3));
            }
        }

        private void EndPinLocal()
        {
            // The pinActive guard makes repeated calls harmless; only the first call restores
            // input and sets the camera roll back to 0.
            if (!pinActive) return;
            pinActive = false;
            TiltApplied = false;
            if (pinnedLocal != null)
            {
                pinnedLocal.disableMoveInput = false;
                Transform cam = pinnedLocal.gameplayCamera.transform;
                Vector3 ea = cam.localEulerAngles;
                cam.localEulerAngles = new Vector3(ea.x, ea.y, 0f);
            }
            pinnedLocal = null;
        }
    }
}
