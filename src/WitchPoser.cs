/*
 * Drives a humanoid skeleton procedurally every LateUpdate and draws glowing eyes and claw trails
 * on it. Controlling code writes the public fields `mode`, `agitation`, `progress`, `moveSpeed`,
 * `hasTarget` and `targetPos`. The pose method for the current mode then fills per-bone target
 * rotations and a hip offset, and returns a smoothing rate. The smoothed rotations are composed
 * down the parent chain on top of rest rotations captured by `Init`. `Init` or serialized arrays
 * must supply `bones`, `parents` and `shortNames` before `Awake` runs; otherwise the buffers are
 * never built and nothing is posed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrariNor
{
    /// <summary>
    /// Rest-relative procedural posing for the converted Unity Mixamo skeleton.
    /// </summary>
    public class WitchPoser : MonoBehaviour
    {
        /// <summary>
        /// Lunge is posed inline in LateUpdate, and Move falls through to the switch's default
        /// branch; each other value has its own pose method.
        /// </summary>
        public enum Mode { Sit, Stare, Scream, Lunge, Move, Maul, Dead, PinHold, VentCrawl }

        [NonSerialized] public Mode mode = Mode.Sit;
        /// <summary>
        /// Read as a level of 0, 1 or 2: PoseSit maps it to eye brightness 0, 0.7 or 1, and shows
        /// anger only at 2.
        /// </summary>
        [NonSerialized] public int agitation;
        /// <summary>
        /// In Stare, 0 to 0.3 is the noticing stage and 0.3 to 1 the turn-kneel-scream stage; it is
        /// also read once on entering Dead to choose whether she staggers.
        /// </summary>
        [NonSerialized] public float progress;
        /// <summary>
        /// Below 0.4, PoseMove treats her as stopped and holds a raised stance instead of cycling
        /// the legs.
        /// </summary>
        [NonSerialized] public float moveSpeed;
        [NonSerialized] public bool hasTarget;
        [NonSerialized] public Vector3 targetPos;
        /// <summary>
        /// Invoked at the start of each sob burst, but only while the crying weight is above 0.5.
        /// </summary>
        [NonSerialized] public Action onSob;

        /// <summary>
        /// bones, parents, restRot, restPos and shortNames are parallel arrays indexed by bone.
        /// </summary>
        public Transform[] bones;
        /// <summary>
        /// A negative entry marks a root bone; roots also get their position from restPos plus the
        /// hip offset. Each parent must sit at a lower index than its children, because LateUpdate
        /// composes q in index order.
        /// </summary>
        public int[] parents;
        public Quaternion[] restRot;
        public Vector3[] restPos;
        public string[] shortNames;

        /// <summary>
        /// target is what the pose method wrote this frame, cur is the smoothed value chasing it,
        /// and q is cur accumulated through the parents; all three are offsets relative to the rest
        /// pose.
        /// </summary>
        private Quaternion[] cur, q, target;
        /// <summary>
        /// Offset, in root-local space, added to each root bone's rest position; smoothed with the
        /// same factor as the rotations.
        /// </summary>
        private Vector3 hipCur, hipTgt;
        private Dictionary<string, int> index;
        /// <summary>
        /// Forearm fold angles for the maul; they persist across frames so a swipe that changes
        /// sides eases in rather than popping.
        /// </summary>
        private float foldL, foldR;
        /// <summary>
        /// Set once, when Dead begins: true makes PoseDead play a 0.9 s stagger and shift the hips
        /// back before collapsing.
        /// </summary>
        private bool deadStagger;
        /// <summary>
        /// Starts outside the enum so the very first frame counts as a mode change and resets
        /// modeT.
        /// </summary>
        private Mode lastMode = (Mode)(-1);
        /// <summary>
        /// modeT counts seconds in the current mode; cryT is the position in the 16 s cry cycle;
        /// rockT drives the bow rocking; phase is the run-gait angle; sobPh, sobNext and sobLeft
        /// schedule sob bursts.
        /// </summary>
        private float modeT, cryT, rockT, phase, sobPh, sobNext;
        private int sobLeft;
        /// <summary>
        /// yaw is the root's local Y rotation in degrees; stareYaw0 and bodyYaw0 freeze the target
        /// direction and body yaw at the moment the stare's second stage begins.
        /// </summary>
        private float yaw, stareYaw0, bodyYaw0;
        private int headIdx = -1;
        /// <summary>
        /// Holds "HK_L" or "HK_R" once a kneel side is chosen; null means no side is chosen yet.
        /// </summary>
        private string stareSide;
        private Transform[] eyes;
        private Material eyeMat;
        /// <summary>
        /// eyeOn and anger are per-frame goals that each pose method sets; eyeCur and angerCur ease
        /// toward them in UpdateEyes.
        /// </summary>
        private float eyeOn, anger, eyeCur, angerCur;
        private readonly List<TrailRenderer> trails = new List<TrailRenderer>();
        private Transform[] glows;
        private Material glowMat;
        private Texture2D glowTex;
        private Material trailMat;

        [NonSerialized] public float modelScale = 1.35f;

        private static readonly Color EyeWhite = new Color(0.96f, 0.97f, 1f);
        private static readonly Color EyeOrange = new Color(1f, 0.48f, 0.06f);
        /// <summary>
        /// Matches the vent-crawl sequence length (1.9 s of crawling plus a 0.9 s rise); PoseSit
        /// also uses it as the rocking period.
        /// </summary>
        public const float CrawlTime = 2.8f;

        /// <summary>
        /// Must run while the skeleton stands in its rest pose, because the current world rotations
        /// and positions become the rest reference. The prefix is stripped so the names match the
        /// pose tables and the Add/Set lookups.
        /// </summary>
        public void Init(Transform[] b, int[] p)
        {
            bones = b; parents = p;
            int n = b.Length;
            restRot = new Quaternion[n]; restPos = new Vector3[n]; shortNames = new string[n];
            // Storing rest rotations relative to the root means that, with an identity offset,
            // LateUpdate's rootRot * q * restRot reproduces the rest pose whatever way the root
            // faces.
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            for (int i = 0; i < n; i++)
            {
                restRot[i] = inv * b[i].rotation;
                restPos[i] = transform.InverseTransformPoint(b[i].position);
                shortNames[i] = b[i].name.Replace("mixamorig:", "");
            }
        }

        void Awake()
        {
            // If the arrays are not filled yet, cur stays null and LateUpdate returns early on
            // every frame.
            if (bones == null || bones.Length == 0) return;
            int n = bones.Length;
            cur = new Quaternion[n]; q = new Quaternion[n]; target = new Quaternion[n];
            index = new Dictionary<string, int>();
            // With duplicate short names, the later bone wins the lookup.
            for (int i = 0; i < n; i++) { index[shortNames[i]] = i; cur[i] = Quaternion.identity; }
            // TryGetValue writes 0 on a miss, so the next line restores -1, which turns eye
            // updates off.
            index.TryGetValue("Head", out headIdx);
            if (!index.ContainsKey("Head")) headIdx = -1;
            // Random start in the cycle, so separate instances do not sob in step.
            cryT = UnityEngine.Random.Range(0f, WitchPoseData.CYCLE_LEN);
            SetPose(WitchPoseData.CRY_IDLE);
            // Snapping cur to the first pose avoids a first-frame blend from the identity (rest)
            // pose.
            for (int i = 0; i < n; i++) cur[i] = target[i];
            hipCur = hipTgt = WitchPoseData.CRY_IDLE.hip;
            CreateEyes();
            CreateTrails();
        }

        /// <summary>
        /// Puts a short-lived trail on each fingertip bone; LateUpdate turns emission on only in
        /// Maul.
        /// </summary>
        void CreateTrails()
        {
            // Falls back to a built-in sprite shader when the HDRP unlit shader is not found; the
            // color is set both through the HDRP property and through `Material.color`.
            Shader hdUnlit = Shader.Find("HDRP/Unlit");
            trailMat = hdUnlit != null ? new Material(hdUnlit)
                     : new Material(Shader.Find("Sprites/Default"));
            Color trailColor = new Color(0.45f, 0f, 0.01f);
            if (trailMat.HasProperty("_UnlitColor")) trailMat.SetColor("_UnlitColor", trailColor);
            trailMat.color = trailColor;
            string[] fingertipNames = { "Thumb4", "Index4", "Middle4", "Ring4", "Pinky4" };
            for (int i = 0; i < bones.Length; i++)
            {
                string sn = shortNames[i];
                // Only bones under the hands whose names end in a fourth finger joint qualify, so
                // each hand gets at most five trails.
                if (!(sn.StartsWith("LeftHand") || sn.StartsWith("RightHand"))) continue;
                bool isFingertip = false;
                foreach (string ft in fingertipNames)
                    if (sn.EndsWith(ft)) { isFingertip = true; break; }
                if (!isFingertip) continue;

                var b = bones[i];
                var j = parents[i] >= 0 ? bones[parents[i]] : null;
                var go = new GameObject("BrariNorClawTrail");
                go.transform.SetParent(b, false);
                if (j != null) {
                    // Moves the trail origin past the fingertip along the last finger segment, by
                    // 1.8 times its length. For example, a 2 cm segment puts the origin 3.6 cm
                    // beyond the tip. Because the object is parented to the fingertip, it then
                    // follows the bone.
                    Vector3 localDir = b.position - j.position;
                    go.transform.position = b.position + localDir * 1.8f;
                }
                var tr = go.AddComponent<TrailRenderer>();
                tr.sharedMaterial = trailMat;
                tr.time = 0.13f;
                tr.minVertexDistance = 0.006f;
                tr.numCapVertices = 0;
                // Width follows the root's scale with a floor of half; at scale 1.35 the peak
                // width is about 0.012.
                float w = 0.009f * Mathf.Max(0.5f, transform.lossyScale.x);
                // Width starts at a quarter, peaks at 18% along the trail, and tapers to nothing
                // at the oldest end.
                tr.widthCurve = new AnimationCurve(
                    new Keyframe(0f, w * 0.25f), new Keyframe(0.18f, w), new Keyframe(1f, 0f));
                tr.startColor = trailColor;
                tr.endColor = new Color(0.3f, 0f, 0f, 0f);
                tr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                tr.receiveShadows = false;
                tr.emitting = false;
                trails.Add(tr);
            }
        }

        /// <summary>
        /// Builds two sphere eyes parented to the root, hidden until UpdateEyes positions them on
        /// the head each frame. All eyes share one material, so a single color change recolors
        /// both.
        /// </summary>
        void CreateEyes()
        {
            Shader hdUnlit = Shader.Find("HDRP/Unlit");
            eyeMat = hdUnlit != null ? new Material(hdUnlit)
                   : new Material(Shader.Find("Unlit/Color"));
            eyes = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                go.name = "BrariNorEye" + i;
                var col = go.GetComponent<Collider>();
                // The collider is removed so the eye spheres take no part in physics or raycasts,
                // including the occlusion linecast for the glows.
                if (col != null) Destroy(col);
                var mr = go.GetComponent<MeshRenderer>();
                mr.sharedMaterial = eyeMat;
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mr.receiveShadows = false;
                go.transform.SetParent(transform, false);
                go.SetActive(false);
                eyes[i] = go.transform;
            }
            CreateGlows();
        }

        /// <summary>
        /// Soft glow halo at each eye (HDRP unlit, transparent),
        /// hidden by a linecast when the eye is occluded.
        /// </summary>
        void CreateGlows()
        {
            // Any failure while building the glow leaves glows null, and UpdateGlows then does
            // nothing; without HDRP no glow is made at all.
            try
            {
                Shader hdUnlit = Shader.Find("HDRP/Unlit");
                if (hdUnlit == null) return;
                glowMat = new Material(hdUnlit);
                var tex = glowTex = new Texture2D(64, 64, TextureFormat.RGBA32, false);
                for (int y = 0; y < 64; y++)
                for (int x = 0; x < 64; x++)
                {
                    // Radial alpha falloff of (1 - r) cubed: about 0.94 next to the center, 0.125
                    // at half radius, and 0 at the edge and in the corners.
                    float r = Vector2.Distance(new Vector2(x, y), new Vector2(31.5f, 31.5f)) / 31.5f;
                    float a = Mathf.Clamp01(1f - r);
                    a = a * a * a;
                    tex.SetPixel(x, y, new Color(1f, 1f, 1f, a));
                }
                tex.Apply();
                glowMat.SetTexture("_UnlitColorMap", tex);
                glowMat.SetFloat("_SurfaceType", 1f);      // transparent
                glowMat.SetFloat("_BlendMode", 0f);        // alpha
                glowMat.SetFloat("_AlphaCutoffEnable", 0f);
                glowMat.SetFloat("_SrcBlend", 5f);
                glowMat.SetFloat("_DstBlend", 1f);
                glowMat.SetFloat("_AlphaSrcBlend", 1f);
                glowMat.SetFloat("_AlphaDstBlend", 1f);
                glowMat.SetFloat("_ZWrite", 0f);
                glowMat.SetFloat("_ZTestTransparent", 8f);
                glowMat.SetFloat("_CullMode", 0f);
                glowMat.SetFloat("_CullModeForward", 0f);
                glowMat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                glowMat.EnableKeyword("_BLENDMODE_ALPHA");
                glowMat.EnableKeyword("_ENABLE_FOG_ON_TRANSPARENT");
                glowMat.renderQueue = 3100;
                glows = new Transform[2];
                for (int i = 0; i < 2; i++)
                {
                    var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
                    go.name = "BrariNorEyeGlow" + i;
                    var c = go.GetComponent<Collider>();
                    if (c != null) Destroy(c);
                    var mr = go.GetComponent<MeshRenderer>();
                    mr.sharedMaterial = glowMat;
                    mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    mr.receiveShadows = false;
                    go.transform.SetParent(transform, false);
                    go.SetActive(false);
                    glows[i] = go.transform;
                }
            }
            catch (Exception) { glows = null; }
        }

        /// <summary>
        /// Releases the materials and the glow texture made at runtime, which the renderers
        /// reference only through sharedMaterial.
        /// </summary>
        void OnDestroy()
        {
            if (eyeMat != null) Destroy(eyeMat);
            if (glowMat != null) Destroy(glowMat);
            if (glowTex != null) Destroy(glowTex);
            if (trailMat != null) Destroy(trailMat);
        }

        void LateUpdate()
        {
            if (cur == null) return;
            float dt = Time.deltaTime;
            float now = Time.time;
            bool maulMode = mode == Mode.Maul;
            // Trail emission tracks Maul exactly, so claw streaks appear only while swiping.
            foreach (var tr in trails)
                if (tr != null && tr.emitting != maulMode) tr.emitting = maulMode;
            if (mode != lastMode)
            {
                // She staggers unless she died from Sit, or from Stare while still in its noticing
                // stage (progress below 0.3). For example, dying from Stare at progress 0.5 or
                // from Move sets the stagger.
                if (mode == Mode.Dead)
                    deadStagger = lastMode != Mode.Sit && (lastMode != Mode.Stare || !(progress < 0.3f));
                lastMode = mode; modeT = 0f;
                // Clearing the kneel side on returning to Sit makes the next stare choose it
                // afresh from the target's side.
                if (mode == Mode.Sit) stareSide = null;
            }
            modeT += dt;
            // Reset every frame, so each pose method must set its own eye and anger goals, and
            // stale values never carry over.
            eyeOn = 0f; anger = 0f;

            float rate = 6f;                   // per-second slerp rate for this mode
            switch (mode)
            {
                case Mode.Sit:        rate = PoseSit(dt, now); break;
                case Mode.Stare:      rate = PoseStare(dt, now); break;
                case Mode.Scream:     rate = PoseScream(now); break;
                case Mode.Lunge:      SetPose(WitchPoseData.LUNGE); rate = 16f; eyeOn = 1f; anger = 1f; TurnYawTo(0f, 3f * dt); break;
                case Mode.Maul:       rate = PoseMaul(dt, now); break;
                case Mode.PinHold:    rate = PosePinHold(dt, now); break;
                case Mode.VentCrawl:  rate = PoseVentCrawl(dt, now); break;
                case Mode.Dead:       rate = PoseDead(dt, now); break;
                default:              rate = PoseMove(dt); break;
            }
            // Frame-rate-independent exponential smoothing. At rate 10 and 60 fps, a = 1 -
            // e^(-1/6) ≈ 0.154 of the remaining gap per frame; higher rates return snappier poses.
            float a = 1f - Mathf.Exp(-rate * dt);
            for (int i = 0; i < cur.Length; i++) cur[i] = Quaternion.Slerp(cur[i], target[i], a);
            hipCur = Vector3.Lerp(hipCur, hipTgt, a);

            // Only local yaw is set here, so the parent object keeps world position and heading.
            transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            Quaternion rootRot = transform.rotation;
            for (int i = 0; i < bones.Length; i++)
            {
                int pi = parents[i];
                // Relies on parents having lower indices, so q[pi] is already this frame's value
                // when child i reads it.
                q[i] = pi < 0 ? cur[i] : q[pi] * cur[i];
                bones[i].rotation = rootRot * q[i] * restRot[i];
                if (pi < 0) bones[i].position = transform.TransformPoint(restPos[i] + hipCur);
            }
            // Runs after the bones are written, so the eyes sit on this frame's head position.
            UpdateEyes(dt, now, rootRot);
        }

        // -------------------------------------------------------------- poses

        float PoseSit(float dt, float now)
        {
            // Sitting always returns her body to yaw 0 relative to the parent, at 2 degrees per
            // second.
            TurnYawTo(0f, 2f * dt);
            // Agitation speeds the cycle (1.5 times at level 2), and the modulo wraps it every 16
            // s.
            cryT = (cryT + dt * (1f + agitation * 0.25f)) % WitchPoseData.CYCLE_LEN;

            // Keyframed cry activity sits on top of the subtle idle background.
            var k0 = WitchPoseData.CYCLE[0];
            var k1 = WitchPoseData.CYCLE[1];
            // Picks the last keyframe whose time is at or before cryT, stopping one short so k1
            // always exists. Past the final key, u clamps to 1 and the pose holds.
            for (int i = 0; i < WitchPoseData.CYCLE.Length - 1; i++)
            {
                if (cryT >= WitchPoseData.CYCLE[i].t)
                { k0 = WitchPoseData.CYCLE[i]; k1 = WitchPoseData.CYCLE[i + 1]; }
            }
            // The Max guards against division by zero when two keys share a time.
            float u = Mathf.Clamp01((cryT - k0.t) / Mathf.Max(0.001f, k1.t - k0.t));
            float e = u * u * (3 - 2 * u);
            WitchPoseData.WPose a = Named(k0.pose), b = Named(k1.pose);
            BlendPoses(a, b, e);
            hipTgt = Vector3.Lerp(a.hip, b.hip, e);

            // Crying weight is 1 at CRY_IDLE keys and 0.25 at the other keyed poses, blended by e;
            // halfway from CRY_IDLE to another pose gives 0.625.
            float cryW = (k0.pose == "CRY_IDLE" ? 1f : 0.25f) * (1 - e) + (k1.pose == "CRY_IDLE" ? 1f : 0.25f) * e;
            // Bowing happens only near CRY_IDLE keys and shrinks with agitation, to a factor of
            // 0.1 at level 2.
            float bowW = ((k0.pose == "CRY_IDLE" ? 1-e : 0) + (k1.pose == "CRY_IDLE" ? e : 0)) * (1f - 0.45f * agitation);
            if (bowW > 0f)
            {
                rockT += dt * (1f + agitation * 0.3f);
                // Rocks between 0 and 0.85 of the bow pose with a 2.8 s period, measured in
                // agitation-scaled rockT.
                float bl = (0.5f - 0.5f * Mathf.Cos(rockT / CrawlTime * Mathf.PI * 2f)) * 0.85f * bowW;
                for (int i = 0; i < target.Length; i++) target[i] = Quaternion.Slerp(target[i], E(WitchPoseData.CRY_BOW.b, i), bl);
            }

            // Constant forward hunch layered over every sitting pose; PoseStare's first stage
            // cancels it as she rises.
            Add("Spine",  new Vector3(9f, 0, 0));
            Add("Spine1", new Vector3(7f, 0, 0));
            Add("Spine2", new Vector3(4f, 0, 0));
            Add("Neck",   new Vector3(4f, 0, 0));

            float ag = agitation / 2f;
            // Starts a burst of 1 to 2 + agitation sobs (the integer Random.Range excludes its
            // upper bound), for example 1 or 2 when calm.
            if (sobLeft <= 0 && now >= sobNext)
            {
                sobLeft = 1 + UnityEngine.Random.Range(0, 2 + agitation);
                sobPh = 0f;
                if (cryW > 0.5f) onSob?.Invoke();
            }
            float so = 0f;
            if (sobLeft > 0)
            {
                // One sob lasts 0.42 s when calm, shortening to 0.28 s at agitation 2.
                sobPh += dt / Mathf.Lerp(0.42f, 0.28f, ag);
                // sin(pi * sqrt(x)) peaks at a quarter of the sob, giving a quick heave and a
                // slower release.
                so = Mathf.Sin(Mathf.PI * Mathf.Sqrt(Mathf.Min(1f, sobPh)));
                // After the last sob, the next burst waits 3.2 s when calm or 1 s at agitation 2,
                // scaled randomly by 0.6 to 1.4.
                if (sobPh >= 1f) { sobPh = 0f; sobLeft--; if (sobLeft <= 0) sobNext = now + Mathf.Lerp(3.2f, 1.0f, ag) * UnityEngine.Random.Range(0.6f, 1.4f); }
            }
            float sobW = (so + Mathf.Sin(now * 1.5f) * 0.12f) * cryW;
            float sobD = Mathf.Lerp(6f, 10f, ag);
            // A fast head shudder added only at agitation 2 and only near the peak of a sob.
            float judder = agitation > 1 && so > 0.2f ? (Mathf.Sin(now * 40f) * 2f) : 0f;

            Add("Spine1", new Vector3(-sobW * sobD * 0.12f, 0, Mathf.Sin(now * 0.7f) * 1.5f * cryW));
            Add("Spine2", new Vector3(-sobW * sobD * 0.20f, 0, 0));
            Add("LeftShoulder",  new Vector3(-sobW * sobD * 0.25f, 0, -sobW * sobD * 1.4f));
            Add("RightShoulder", new Vector3(-sobW * sobD * 0.25f, 0, sobW * sobD * 1.4f));
            Add("Head", new Vector3(sobW * sobD * 0.15f + judder * 0.5f,
                                    Mathf.Sin(now * 0.5f) * 2f * cryW, 0));

            // The hand fidget amplitude never drops below half, even in the wipe poses where
            // crying weight is low.
            float hk = Mathf.Max(cryW, 0.5f) * (1f + agitation * 0.2f);
            Add("RightArm", new Vector3(Mathf.Sin(now * 0.83f) * 2.5f * hk, 0, Mathf.Sin(now * 0.61f + 1.3f) * 3f * hk));
            Add("RightForeArm", new Vector3(Mathf.Sin(now * 0.97f + 0.4f) * 3f * hk, Mathf.Sin(now * 0.53f) * 4f * hk, 0));
            Add("RightHand", new Vector3(Mathf.Sin(now * 1.3f + 2f) * 5f * hk, 0, Mathf.Sin(now * 0.9f) * 4f * hk));
            Add("LeftArm", new Vector3(Mathf.Sin(now * 0.71f + 2.1f) * 2.5f * hk, 0, Mathf.Sin(now * 0.57f + 0.2f) * 3f * hk));
            Add("LeftForeArm", new Vector3(Mathf.Sin(now * 0.89f + 1.7f) * 3f * hk, Mathf.Sin(now * 0.47f + 1f) * 4f * hk, 0));
            Add("LeftHand", new Vector3(Mathf.Sin(now * 1.1f + 0.5f) * 5f * hk, 0, Mathf.Sin(now * 0.8f + 1f) * 4f * hk));

            // With a target, the head and upper spine turn toward it in proportion to agitation,
            // and pitch up 12 degrees at level 2.
            if (agitation > 0 && hasTarget) LookAt(agitation / 2f, 12f * agitation / 2f, 80f);

            eyeOn = agitation == 0 ? 0f : (agitation == 1 ? 0.7f : 1f);
            anger = agitation == 2 ? 0.35f : 0f;
            return 11f;
        }

        float PoseStare(float dt, float now)
        {
            eyeOn = 1f;
            // Anger is 0 through the noticing stage and ramps to 1 as progress goes from 0.3 to 1.
            anger = Mathf.Clamp01((progress - 0.3f) / 0.7f);
            float rel = hasTarget ? RelYaw() : 0f;

            if (progress <= 0.3f)
            {
                // noticing: straighten up, look, recoil
                SetPose(WitchPoseData.CRY_IDLE);
                stareSide = null;
                // The snap to look up completes by progress 0.05, far sooner than the 0.3 s rise
                // of the spine.
                float nt = Mathf.Clamp01(progress * 20f);
                float yawY = Mathf.Clamp(rel, -85f, 85f);
                float st = Mathf.Clamp01(progress / 0.3f);
                // As rise reaches 1, these cancel the sitting hunch and lean her slightly back;
                // Spine ends at 9 - 13 = -4 degrees.
                float rise = st * st * (3f - 2f * st);
                Add("Spine",  new Vector3(9f - 13f * rise, 0, 0));
                Add("Spine1", new Vector3(7f - 10f * rise, 0, 0));
                Add("Spine2", new Vector3(4f - 6f * rise, 0, 0));
                Add("Spine2", new Vector3(-8f * nt, yawY * 0.12f * nt, 0));     // sit up
                Add("Neck", new Vector3(-32f * nt, yawY * 0.38f * nt, 0));
                Add("Head", new Vector3(-38f * nt, yawY * 0.5f * nt, 0));       // look up
                // Tremor amplitude grows with progress, up to 0.6 degrees at the end of this
                // stage.
                float tr = Mathf.Sin(now * 36f) * progress * 2f;                // surprise tremor
                Add("Head", new Vector3(tr * 0.4f, tr * 0.3f, 0));
                Add("LeftShoulder", new Vector3(0, 0, -tr * 0.5f));
                Add("RightShoulder", new Vector3(0, 0, tr * 0.5f));
                StareAlive(now, 1f);
                hipTgt = WitchPoseData.CRY_IDLE.hip;
                return 9f;
            }

            // face the player while still rocking
            if (stareSide == null) { stareSide = rel < 0 ? "HK_L" : "HK_R"; stareYaw0 = rel; bodyYaw0 = yaw; }
            WitchPoseData.WPose hk = stareSide == "HK_L" ? WitchPoseData.HK_L : WitchPoseData.HK_R;
            // t2 spans progress 0.3 to 1. The kneel blend e completes by t2 0.6 (progress 0.72),
            // and venom runs over the remainder. For example, progress 0.65 gives t2 0.5, e ≈ 0.93
            // and venom 0.
            float t2 = Mathf.Clamp01((progress - 0.3f) / 0.7f);
            float u = Mathf.Clamp01(t2 / 0.6f);
            float e = u * u * (3 - 2 * u);
            float v = Mathf.Clamp01((t2 - 0.6f) / 0.4f);
            float venom = v * v * (3 - 2 * v);

            // kneel from the side → crawl and scream on all fours
            BlendPoses(WitchPoseData.CRY_IDLE, hk, e);
            if (venom > 0f)
                for (int i = 0; i < target.Length; i++)
                    target[i] = Quaternion.Slerp(target[i], E(WitchPoseData.SCREAM.b, i), venom);

            // The body turns half of the captured offset, then all of it as venom completes, at up
            // to 400 degrees per second.
            TurnYawTo(bodyYaw0 + stareYaw0 * (0.5f + 0.5f * venom), 400f * dt);

            float venomW = 0.6f * e + 0.4f * venom;
            // The allowed look angle widens from 85 to 115 degrees as she kneels.
            float rel2 = Mathf.Clamp(hasTarget ? RelYaw() : 0f,
                                     -Mathf.Lerp(85f, 115f, e), Mathf.Lerp(85f, 115f, e));

            Add("Spine",  new Vector3(0, rel2 * 0.22f * e, 0));
            Add("Spine1", new Vector3(0, rel2 * 0.22f * e, 0));
            Add("Spine2", new Vector3(-8f * (1 - e), rel2 * Mathf.Lerp(0.12f, 0.2f, e), 0));
            // venomW swings the neck and head from looking up (-32 and -38) to glaring down (+10
            // and +22).
            Add("Neck", new Vector3(Mathf.Lerp(-32f, 10f, venomW), rel2 * Mathf.Lerp(0.38f, 0.16f, e), 0));
            Add("Head", new Vector3(Mathf.Lerp(-38f, 22f, venomW), rel2 * Mathf.Lerp(0.5f, 0.2f, e), 0));

            float j2 = Mathf.Sin(now * 36f) * (1f + 2f * progress);
            Add("Spine1", new Vector3(j2 * 0.6f, 0, 0));
            Add("Head", new Vector3(j2 * 0.4f, j2 * 0.3f, 0));
            Add("LeftShoulder", new Vector3(0, 0, -j2 * 0.5f));
            Add("RightShoulder", new Vector3(0, 0, j2 * 0.5f));

            float pH = Mathf.Sin(now * 23f) * 4f * e;
            float pV = Mathf.Sin(now * 19f + 1.3f) * 4f * e;
            Add("LeftHand", new Vector3(pH, 0, pV));
            Add("RightHand", new Vector3(pV, 0, -pH));
            Add("LeftForeArm", new Vector3(pV * 0.5f, 0, 0));
            Add("RightForeArm", new Vector3(pH * 0.5f, 0, 0));

            // Extra straightening that fades as the kneel blend completes.
            Add("Spine", new Vector3(-4f * (1 - e), 0, 0));
            Add("Spine1", new Vector3(-3f * (1 - e), 0, 0));
            Add("Spine2", new Vector3(-2f * (1 - e), 0, 0));

            StareAlive(now, 0.6f);
            hipTgt = Vector3.Lerp(Vector3.Lerp(WitchPoseData.CRY_IDLE.hip, hk.hip, e), WitchPoseData.SCREAM.hip, venom);
            return 18f;
        }

        /// <summary>
        /// Three seed-shifted sines with amplitudes summing to 1, so the result stays within [-1,
        /// 1]. Each seed gives a distinct, repeatable jitter channel for a given time.
        /// </summary>
        private static float Nz(float t, float seed)
        {
            return Mathf.Sin(t * (3.1f + seed * 0.37f) + seed * 1.7f) * 0.55f
                 + Mathf.Sin(t * (7.3f + seed * 0.53f) + seed * 2.9f) * 0.30f
                 + Mathf.Sin(t * (13.7f + seed * 0.29f) + seed * 0.8f) * 0.15f;
        }

        /// <summary>
        /// amt scales the breathing and arm sway, while the head and neck drift at full strength
        /// whatever amt is.
        /// </summary>
        void StareAlive(float now, float amt)
        {
            float bob = Mathf.Sin(now * 1.9f);
            Add("Spine1", new Vector3(bob * 2.5f * amt, 0, 0));
            Add("Spine2", new Vector3(bob * 2.0f * amt, 0, 0));
            Add("LeftShoulder", new Vector3(0, 0, -bob * 2.0f * amt));
            Add("RightShoulder", new Vector3(0, 0, bob * 2.0f * amt));
            float hcy = Mathf.Sin(now * 0.83f) * 4f + Mathf.Sin(now * 2.3f + 0.7f) * 1.5f;
            float hpt = Mathf.Sin(now * 0.61f + 1.1f) * 6f;
            float flk = Mathf.Pow(Mathf.Max(0f, Mathf.Sin(now * 0.9f + 2f)), 12f) * 5f;
            Add("Neck", new Vector3(flk * 0.5f, hcy * 0.4f, hpt * 0.4f));
            Add("Head", new Vector3(flk * 0.5f, hcy * 0.6f, hpt * 0.6f));
            float lA = Mathf.Sin(now * 1.1f), rA = Mathf.Sin(now * 0.93f + 1.7f);
            Add("LeftArm", new Vector3(lA * 4f * amt, lA * 5f * amt, lA * 3f * amt));
            Add("RightArm", new Vector3(rA * 4f * amt, -rA * 5f * amt, -rA * 3f * amt));
            Add("LeftForeArm", new Vector3(0, -lA * 6f * amt, 0));
            Add("RightForeArm", new Vector3(0, rA * 6f * amt, 0));
            float hl = Mathf.Sin(now * 1.7f + 0.4f), hr = Mathf.Sin(now * 1.5f + 2.1f);
            Add("LeftHand", new Vector3(hl * 6f * amt, 0, hl * 4f * amt));
            Add("RightHand", new Vector3(hr * 6f * amt, 0, -hr * 4f * amt));
        }

        /// <summary>
        /// Three stages timed by modeT: a 0.4 s windup, a 0.22 s flip with overshoot, then a
        /// trembling hold. The windup and flip use Blend, which sets hipTgt; the hold takes it from
        /// SetPose.
        /// </summary>
        float PoseScream(float now)
        {
            eyeOn = 1f; anger = 1f;
            float t = modeT;
            float rate;
            if (t < 0.4f)
            {
                float u = t / 0.4f; float e = u * u * (3 - 2 * u);
                Blend(WitchPoseData.SCREAM, WitchPoseData.SCREAM_WIND, e);
                Claws(0.4f, 1f);
                Add("Spine2", new Vector3(Mathf.Sin(now * 40f) * 1.5f * e, 0, 0));
                rate = 12f;
            }
            else if (t < 0.62f)
            {
                float u = (t - 0.4f) / 0.22f;
                const float o = 1.9f;                      // ease: gather back, snap, recover
                // Back-style ease from 0 at u = 0 to 1 at u = 1 that overshoots in between; at u =
                // 0.5 it is about 1.11. Blend's unclamped slerp therefore pushes past SCREAM_FLIP
                // before settling.
                float rise = 1f + (o + 1f) * Mathf.Pow(u - 1f, 3) + o * Mathf.Pow(u - 1f, 2);
                Blend(WitchPoseData.SCREAM_WIND, WitchPoseData.SCREAM_FLIP, rise);
                // Claw spread and curl change by u 0.67, ahead of the body.
                float snap = Mathf.Min(1f, u * 1.5f);
                Claws(Mathf.Lerp(0.4f, 1.3f, snap), Mathf.Lerp(1f, 0.2f, snap));
                float bodyB = Mathf.Sin(Mathf.PI * u);
                Add("Spine", new Vector3(-10 * bodyB, 0, 0));
                Add("Spine1", new Vector3(-6 * bodyB, 0, 0));
                Add("Neck", new Vector3(-6 * bodyB, 0, 0));
                hipTgt.y += 0.03f * bodyB;
                rate = 34f;
            }
            else
            {
                SetPose(WitchPoseData.SCREAM_FLIP);
                Claws(1.3f, 0.2f);
                rate = 12f;
                // Seconds since the hold began, used as time for all the shaking.
                float u = t - 0.62f;
                float ph = Mathf.Sin(u * 7f), pv = Mathf.Sin(u * 2.6f);
                Add("Spine", new Vector3(-4f * ph, 0, 0));
                Add("Spine2", new Vector3(-3f * ph, 0, 0));
                Add("Neck", new Vector3(2f * ph, 0, 0));
                Add("LeftShoulder", new Vector3(0, 0, -3f * ph));
                Add("RightShoulder", new Vector3(0, 0, 3f * ph));
                Add("LeftArm", new Vector3(4f * pv, 3f * ph, 0));
                Add("RightArm", new Vector3(-4f * pv, -3f * ph, 0));
                Add("LeftForeArm", new Vector3(0, -4f * pv, 0));
                Add("RightForeArm", new Vector3(0, 4f * pv, 0));
                float tn = Mathf.Sin(now * 37f) * 1.5f;
                Add("LeftHand", new Vector3(tn, 0, 0));
                Add("RightHand", new Vector3(-tn, 0, 0));
                Add("Head", new Vector3(tn * 0.6f, 0, 0));
                // Shaking fades in over 0.15 s so the hold starts without a pop.
                float amp = Mathf.Clamp01(u / 0.15f);
                float bw = (Mathf.Sin(u * 9f) * 9f + Mathf.Sin(u * 23f + 0.5f) * 3f) * amp;
                float bp = (Mathf.Sin(u * 7f + 1f) * 7f + Mathf.Sin(u * 17f) * 2f) * amp;
                float br = Mathf.Sin(u * 13f + 2f) * 3f * amp;
                Add("Spine",  new Vector3(br,        bw * 0.5f, bp * 0.5f));
                Add("Spine1", new Vector3(br * 0.7f, bw * 0.35f, bp * 0.35f));
                Add("Spine2", new Vector3(0,         bw * 0.2f,  bp * 0.2f));
                Add("Spine2", new Vector3(Nz(u, 1) * 4f, Nz(u, 2) * 6f, Nz(u, 3) * 5f) * amp);
                Add("LeftShoulder", new Vector3(Nz(u, 4) * 4f, Nz(u, 5) * 6f, Nz(u, 6) * 8f) * amp);
                Add("RightShoulder", new Vector3(Nz(u, 7) * 4f, Nz(u, 8) * 6f, Nz(u, 9) * 8f) * amp);
                Add("Neck", new Vector3(Nz(u, 10) * 6f, Nz(u, 11) * 8f, Nz(u, 12) * 7f) * amp);
                Add("Head", new Vector3(Nz(u, 13) * 4f, Nz(u, 14) * 5f, Nz(u, 15) * 6f) * amp);
                float stL = Mathf.Sin(now * 47f) * 2.2f + Mathf.Sin(now * 31f + 1f) * 1.4f;
                float stR = Mathf.Sin(now * 43f + 2f) * 2.2f + Mathf.Sin(now * 29f) * 1.4f;
                Add("LeftUpLeg", new Vector3(stL, 0, stL * 0.4f) * amp);
                Add("LeftLeg", new Vector3(-stL * 1.6f, 0, 0) * amp);
                Add("LeftFoot", new Vector3(stL * 0.6f, 0, 0) * amp);
                Add("RightUpLeg", new Vector3(stR, 0, -stR * 0.4f) * amp);
                Add("RightLeg", new Vector3(-stR * 1.6f, 0, 0) * amp);
                Add("RightFoot", new Vector3(stR * 0.6f, 0, 0) * amp);
                hipTgt.y += (stL + stR) * 0.0015f * amp;
            }
            if (hasTarget)
            {
                // Adding RelYaw to yaw gives the local yaw that faces the target; she turns at up
                // to 360 degrees per second.
                TurnYawTo(yaw + RelYaw(), 360f * Time.deltaTime);
                LookAt(1f, 0f, 80f);
            }
            return rate;
        }

        /// <summary>
        /// Cuts time into 0.35 s swipes. Each swipe moves during its first 55% and holds for the
        /// rest, and odd swipes run the keys backwards. gi and gf pick a segment between MAUL_S[gi]
        /// and MAUL_S[gi + 1], so the table needs at least 9 entries. For example, time 0.5 gives
        /// sw 1, f ≈ 0.875, e ≈ 0.125, gi 0 and gf ≈ 0.998.
        /// </summary>
        static void MaulPhase(float time, out int gi, out float gf, out float f, out int sw)
        {
            float h = time / 0.35f;
            sw = Mathf.FloorToInt(h);
            float local = h - sw;
            float t = local < 0.55f ? Mathf.Clamp01(local / 0.55f) : 1f;
            f = t * t * (3f - 2f * t);
            float e = (sw & 1) != 0 ? 1f - f : f;
            gi = Mathf.Min(7, Mathf.FloorToInt(e * 8f));
            gf = e * 8f - gi;
        }

        float PoseMaul(float dt, float now)
        {
            eyeOn = 1f; anger = 1f;
            if (hasTarget) TurnYawTo(yaw + RelYaw(), 360f * dt);

            int gi; float gf; float f; int sw;
            MaulPhase(now, out gi, out gf, out f, out sw);
            int gi2, gi3; float gf2, gf3;
            // Sampling the same phase slightly earlier makes forearms lag the body by 0.07 s and
            // hands (including fingers, whose names contain "Hand") by 0.14 s.
            MaulPhase(now - 0.07f, out gi2, out gf2, out _, out _);  // forearm trails 0.07 s
            MaulPhase(now - 0.14f, out gi3, out gf3, out _, out _);  // hand trails 0.14 s
            for (int i = 0; i < target.Length; i++)
            {
                string sn = shortNames[i];
                int ii = gi; float ff = gf;
                if (sn.Contains("ForeArm")) { ii = gi2; ff = gf2; }
                else if (sn.Contains("Hand")) { ii = gi3; ff = gf3; }
                target[i] = Quaternion.Slerp(E(WitchPoseData.MAUL_S[ii], i),
                                             E(WitchPoseData.MAUL_S[ii + 1], i), ff);
            }
            // The swipe direction alternates each swipe, sweeping the torso yaw from +10 to -10
            // degrees and then back.
            float dir = (sw & 1) != 0 ? -1f : 1f;
            float yawD = Mathf.Lerp(10f * dir, -10f * dir, f);
            Claws(0.9f, 0.2f);
            float lift = Mathf.Sin(Mathf.PI * f);
            // The left arm swipes on even swipes and the right on odd ones. The other arm folds in
            // a sin bump, while the swiping arm folds early and opens once its progress passes
            // 0.35.
            float aL = dir > 0f ? f : 0f, aR = dir < 0f ? f : 0f;
            float fL0 = dir > 0f ? 0f : Mathf.Sin(Mathf.PI * f);
            float fR0 = dir < 0f ? 0f : Mathf.Sin(Mathf.PI * f);
            float pL = Mathf.Clamp01((aL - 0.35f) / 0.65f), pR = Mathf.Clamp01((aR - 0.35f) / 0.65f);
            // Smoothed at rate 18 across frames, so the fold hands over between arms without a
            // jump.
            foldL = Mathf.Lerp(foldL, 38f * fL0 + 22f * (1f - pL) * aL, 1f - Mathf.Exp(-18f * dt));
            foldR = Mathf.Lerp(foldR, 38f * fR0 + 22f * (1f - pR) * aR, 1f - Mathf.Exp(-18f * dt));
            Add("LeftForeArm", new Vector3(-foldL, 0, 0));
            Add("RightForeArm", new Vector3(-foldR, 0, 0));
            Add("LeftShoulder", new Vector3(0, -9 * Mathf.Sin(Mathf.PI * aL), -7f * fL0));
            Add("RightShoulder", new Vector3(0, 9 * Mathf.Sin(Mathf.PI * aR), 7f * fR0));
            Add("LeftHand", new Vector3(-14f * fL0 + 10f * pL * aL, 0, 0));
            Add("RightHand", new Vector3(-14f * fR0 + 10f * pR * aR, 0, 0));
            Add("LeftShoulder", new Vector3(0, Nz(now, 21) * 5f, Nz(now, 22) * 6f));
            Add("RightShoulder", new Vector3(0, Nz(now, 23) * 5f, Nz(now, 24) * 6f));
            Add("LeftForeArm", new Vector3(Nz(now, 25) * 5f, Nz(now, 26) * 8f, 0));
            Add("RightForeArm", new Vector3(Nz(now, 27) * 5f, Nz(now, 28) * 8f, 0));
            Add("LeftHand", new Vector3(Nz(now, 29) * 9f, 0, Nz(now, 30) * 7f));
            Add("RightHand", new Vector3(Nz(now, 31) * 9f, 0, Nz(now, 32) * 7f));
            Add("Spine", new Vector3(6f * lift, yawD * 0.5f, -dir * 4f * lift));
            Add("Hips", new Vector3(0, yawD * 0.25f, 0));
            Add("Spine1", new Vector3(3f * lift, yawD * 0.8f, 0));
            Add("Spine2", new Vector3(0, yawD * 0.6f, 0));
            Add("Neck", new Vector3(-8f - 5f * lift, -yawD * 0.9f, 0));
            Add("Head", new Vector3(-6f - 4f * lift, -yawD * 1.1f, 0));
            // The hips dip up to 3 cm at the middle of each swipe.
            hipTgt = WitchPoseData.MAUL_HIP + new Vector3(0, -0.03f * lift, 0);
            return 26f;
        }

        float PoseDead(float dt, float now)
        {
            eyeOn = 0f; anger = 0f;
            // The stagger lasts 0.9 s only when deadStagger is set, and zs then moves her hips 0.6
            // back along local Z over the fall.
            float st = deadStagger ? 0.9f : 0f;          // fell from her feet
            float zs = deadStagger ? -0.6f : 0f;
            float t = modeT;

            // stagger in the scream pose
            if (t < st)
            {
                // Three 0.3 s steps, each with a sin bump bp; e runs 0 to 1 over the stagger. For
                // example, t 0.45 gives step 1, bp 1 and e 0.5.
                float u = t / 0.3f; int i = Mathf.Min(2, Mathf.FloorToInt(u));
                float rem = u - i; float bp = Mathf.Sin(Mathf.PI * rem);
                float e = (i + rem * rem * (3f - 2f * rem)) / 3f;
                SetPose(WitchPoseData.SCREAM);
                float a = Mathf.Clamp01(t / 0.25f);
                Add("Spine", new Vector3(-22f * a, Nz(t, 50f) * 6f, Nz(t, 51f) * 8f));
                Add("Spine1", new Vector3(-12f * a, 0, 0));
                Add("Spine2", new Vector3(-6f * a, 0, 0));
                Add("Neck", new Vector3(-20f * a + Nz(t, 52f) * 8f, Nz(t, 53f) * 10f, 0));
                Add("Head", new Vector3(-18f * a, Nz(t, 54f) * 10f, Nz(t, 55f) * 10f));
                Add("LeftArm", new Vector3(Nz(t, 56f) * 25f, Nz(t, 57f) * 20f, -20f * a));
                Add("RightArm", new Vector3(Nz(t, 58f) * 25f, Nz(t, 59f) * 20f, 20f * a));
                Add("LeftForeArm", new Vector3(Nz(t, 60f) * 20f, 0, 0));
                Add("RightForeArm", new Vector3(Nz(t, 61f) * 20f, 0, 0));
                // The stepping leg alternates: left, right, then left.
                string sd = ((i & 1) == 0) ? "Left" : "Right";
                Add(sd + "UpLeg", new Vector3(22f * bp, 0, 0));
                Add(sd + "Leg", new Vector3(45f * bp, 0, 0));
                Add(sd + "Foot", new Vector3(-15f * bp, 0, 0));
                hipTgt = WitchPoseData.SCREAM.hip + new Vector3(0, 0.03f * bp - 0.02f * e, zs * e);
                return 22f;
            }

            // spine-first collapse from whatever she was doing
            Vector3 deadH = WitchPoseData.DEAD.hip + new Vector3(0, 0, zs);
            Vector3 kneelH = WitchPoseData.KNEEL.hip + new Vector3(0, 0, zs);
            float tc = t - st;
            // The collapse starts from the scream pose after a stagger, otherwise from the crying
            // pose.
            WitchPoseData.WPose from = deadStagger ? WitchPoseData.SCREAM : WitchPoseData.CRY_IDLE;
            if (tc < 0.32f)
            {
                // The body follows u squared, while arms, shoulders, neck and head wait until u
                // 0.2, so the spine leads and the limbs trail.
                float u = tc / 0.32f, ea = u * u;
                float sh = Mathf.Clamp01((u - 0.2f) / 0.8f); sh = sh * sh;
                for (int i = 0; i < target.Length; i++)
                {
                    string sn = shortNames[i];
                    float w = (sn.Contains("Arm") || sn.Contains("Hand") || sn.Contains("Shoulder")
                               || sn == "Neck" || sn == "Head") ? sh : ea;
                    target[i] = Quaternion.Slerp(E(from.b, i), E(WitchPoseData.KNEEL_LIMP.b, i), w);
                }
                Add("Spine", new Vector3(-15f * (1 - u), Nz(t, 66f) * 5f, 0));
                Add("Neck", new Vector3(-12f * (1 - u) + Nz(t, 68f) * 6f, Nz(t, 70f) * 6f, 0));
                hipTgt = Vector3.Lerp(from.hip + new Vector3(0, deadStagger ? -0.02f : 0, zs),
                                      kneelH, ea);
                return 34f;
            }

            // slump forward on the knees
            if (tc < 0.5f)
            {
                // Slumps forward over 0.18 s on top of KNEEL_LIMP while the arms flop with a
                // decaying swing.
                float u = (tc - 0.32f) / 0.18f;
                SetPose(WitchPoseData.KNEEL_LIMP);
                Add("Spine", new Vector3(14f * u, 0, -4f * u));
                Add("Spine1", new Vector3(8f * u, 0, 0));
                Add("Neck", new Vector3(18f * u, 0, -6f * u));
                Add("Head", new Vector3(10f * u, 0, 0));
                float tail = tc - 0.256f;
                // A damped sine: the envelope is exp(-0.256) ≈ 0.77 when this stage begins and
                // decays by e every 0.25 s.
                float envT = Mathf.Exp(-tail * 4f);
                float fl = envT * Mathf.Sin(tail * 9f);
                float jt = envT * Mathf.Sin(tail * 9f - 0.9f);
                Add("LeftArm", new Vector3(-14f * u - 12f * fl, 0, 0));
                Add("RightArm", new Vector3(-14f * u - 11f * fl, 0, 0));
                Add("LeftForeArm", new Vector3(-10f * jt, 0, 0));
                Add("RightForeArm", new Vector3(-9f * jt, 0, 0));
                Add("LeftHand", new Vector3(18f * jt, 0, 0));
                Add("RightHand", new Vector3(16f * jt, 0, 0));
                hipTgt = kneelH + new Vector3(0, -0.04f * u, 0);
                return 18f;
            }
            if (tc < 1f)
            {
                // Over the next 0.5 s she goes from kneeling to lying flat; the head lags from u
                // 0.15 and the arms from u 0.25 behind the body.
                float u = (tc - 0.32f - 0.18f) / 0.5f;
                float e = u * u;
                float sh = Mathf.Clamp01((u - 0.25f) / 0.75f); sh = sh * sh;
                float hd = Mathf.Clamp01((u - 0.15f) / 0.85f); hd = hd * hd;
                for (int i = 0; i < target.Length; i++)
                {
                    string sn = shortNames[i];
                    float w = (sn.Contains("Arm") || sn.Contains("Hand") || sn.Contains("Shoulder"))
                              ? sh : (sn == "Neck" || sn == "Head") ? hd : e;
                    target[i] = Quaternion.Slerp(E(WitchPoseData.KNEEL_LIMP.b, i), E(WitchPoseData.DEAD.b, i), w);
                }
                // rU starts at 1, so Spine and Neck begin exactly where the slump stage ended and
                // fade as the DEAD blend takes over.
                float rU = 1f - e;
                Add("Spine", new Vector3(14f * rU, 0, -4f * rU));
                Add("Neck", new Vector3(18f * rU, 0, 0));
                Add("LeftShoulder", new Vector3(0, Nz(t, 71f) * 5f, Nz(t, 72f) * 6f));
                Add("RightShoulder", new Vector3(0, Nz(t, 73f) * 5f, Nz(t, 74f) * 6f));
                Add("LeftHand", new Vector3(Nz(t, 81f) * 12f * rU, 0, 0));
                Add("RightHand", new Vector3(Nz(t, 83f) * 12f * rU, 0, 0));
                // The hips continue from the slump's final height of kneelH - 0.04, so nothing
                // jumps between stages.
                hipTgt = Vector3.Lerp(kneelH + new Vector3(0, -0.04f, 0), deadH, e);
                return 30f;
            }

            // dead: still carrying the fall's momentum as it settles flat
            float sl = tc - 0.32f - 0.18f - 0.5f;
            float env = Mathf.Exp(-sl * 6f);
            SetPose(WitchPoseData.DEAD);
            float a1 = env * Mathf.Sin(sl * 17f), a2 = env * Mathf.Sin(sl * 13f + 1.2f), a3 = env * Mathf.Sin(sl * 21f + 2.1f);
            Add("Neck", new Vector3(4f * a1, 0, 3f * a2));
            Add("Head", new Vector3(3f * a2, 3f * a3, 0));
            Add("LeftArm", new Vector3(4f * a2, 0, 3f * a1));
            Add("RightArm", new Vector3(4f * a3, 0, -3f * a2));
            Add("LeftForeArm", new Vector3(5f * a3, 0, 0));
            Add("RightForeArm", new Vector3(5f * a1, 0, 0));
            Add("LeftHand", new Vector3(6f * a1, 0, 0));
            Add("RightHand", new Vector3(6f * a2, 0, 0));
            Add("RightLeg", new Vector3(4f * a3, 0, 0));
            Add("Spine1", new Vector3(2f * a1, 0, 0));
            // A small hip bounce, up to 2.5 cm over the first 0.2 s of lying flat.
            hipTgt = deadH + new Vector3(0, 0.025f * Mathf.Max(0f, Mathf.Sin(Mathf.PI * Mathf.Clamp01(sl / 0.2f))), 0);
            // Fast smoothing while the fall lands, then a slow rate once tc passes 1.2.
            return tc < 1.2f ? 25f : 8f;
        }

        // pinning a target: breathing with clenched claws
        float PosePinHold(float dt, float now)
        {
            // Holds midway between the first and ninth maul keys, so the pin pose sits inside the
            // swipe's range.
            eyeOn = 1f; anger = 1f;
            if (hasTarget) TurnYawTo(yaw + RelYaw(), 360f * dt);
            for (int i = 0; i < target.Length; i++)
                target[i] = Quaternion.Slerp(E(WitchPoseData.MAUL_S[0], i), E(WitchPoseData.MAUL_S[8], i), 0.5f);
            Claws(0.9f, 0.2f);
            float breath = Mathf.Sin(now * 3.2f);
            Add("Spine", new Vector3(8f + breath * 2f, 0, 0));
            Add("Spine1", new Vector3(4f, 0, 0));
            Add("Spine2", new Vector3(Nz(now, 40f) * 3f, Nz(now, 41f) * 4f, 0));
            Add("LeftShoulder", new Vector3(0, 0, -breath * 3f));
            Add("RightShoulder", new Vector3(0, 0, breath * 3f));
            Add("Neck", new Vector3(-10f + Nz(now, 42f) * 3f, Nz(now, 43f) * 5f, 0));
            Add("Head", new Vector3(-8f, Nz(now, 44f) * 4f, Nz(now, 45f) * 5f));
            float fl = Mathf.Sin(now * 35f) * 1.5f;
            Add("LeftHand", new Vector3(fl, 0, 0));
            Add("RightHand", new Vector3(-fl, 0, 0));
            hipTgt = WitchPoseData.MAUL_HIP + new Vector3(0, -0.02f, 0);
            return 14f;
        }

        float PoseMove(float dt)
        {
            eyeOn = 1f; anger = 1f;
            // Yaw eases to 0, so the parent object's heading is her facing while moving.
            TurnYawTo(0f, 300f * dt);               // world forward = her forward
            SetPose(WitchPoseData.RUN);

            float v = moveSpeed;
            if (v < 0.4f)
            {
                // stopped: raise the body and look up
                hipTgt = WitchPoseData.RUN.hip + new Vector3(0, 0.19f, 0);
                Add("Neck", new Vector3(12f, 0, 0));
                Add("Head", new Vector3(20f, 0, 0));
                return 10f;
            }
            // Stride amplitude scales with speed, reaching full at 7 and never below 0.35.
            float amt = Mathf.Clamp(v / 7f, 0.35f, 1f);
            // The gait rate is 0.55 * v / 2.4 cycles per second; at speed 4.8 that is 1.1 strides
            // per second.
            phase += dt * v / 2.4f * Mathf.PI * 2f * 0.55f;
            float swing = Mathf.Sin(phase);
            float front = Mathf.Cos(phase);
            Add("Spine", new Vector3(0f, swing * 5f * amt, 0f));
            Add("Spine1", new Vector3(0f, swing * 4f * amt, 0f));
            Add("Neck", new Vector3(12f, 0f, 0f));
            Add("Head", new Vector3(20f + Mathf.Abs(front) * 3f * amt, -swing * 6f * amt, 0f));

            // Set replaces the leg rotations from RUN outright, so the gait fully defines the
            // legs.
            Set("LeftUpLeg", new Vector3(-32f - 46f * swing * amt, 0, -4f));
            Set("RightUpLeg", new Vector3(-32f + 46f * swing * amt, 0, 4f));
            // Each knee bends only on its forward half of the cycle, up to 105 degrees at full
            // stride.
            Set("LeftLeg", new Vector3(40f + 65f * Mathf.Max(0, front) * amt, 0, 0));
            Set("RightLeg", new Vector3(40f + 65f * Mathf.Max(0, -front) * amt, 0, 0));
            Set("LeftFoot", new Vector3(-10 + 20f * swing * amt, 0, 0));
            Set("RightFoot", new Vector3(-10 - 20f * swing * amt, 0, 0));
            Add("LeftArm", new Vector3(-swing * 6f * amt, 0, 0));
            Add("RightArm", new Vector3(swing * 6f * amt, 0, 0));
            // Hip height is fixed here, not taken from RUN, and bobs up to 3.5 cm per half stride.
            hipTgt = new Vector3(0f, -0.11f + 0.035f * Mathf.Abs(front) * amt, -0.06f);
            return 10f;
        }

        float PoseVentCrawl(float dt, float now)
        {
            eyeOn = 0f; anger = 0f;
            float t = modeT;
            // Alternates CRAWL_A and CRAWL_B every 0.55 s for 1.9 s, with the hips moving from 1.1
            // back toward their crawl position.
            if (t < 1.9f)
            {
                // crawl forward into place
                float steps = t / 0.55f;
                int step = Mathf.FloorToInt(steps);
                float w = steps - step;
                float smooth = w * w * (3f - 2f * w);
                WitchPoseData.WPose a = (step & 1) == 0 ? WitchPoseData.CRAWL_A : WitchPoseData.CRAWL_B;
                WitchPoseData.WPose b = (step & 1) == 0 ? WitchPoseData.CRAWL_B : WitchPoseData.CRAWL_A;
                for (int i = 0; i < target.Length; i++)
                    target[i] = Quaternion.Slerp(E(a.b, i), E(b.b, i), smooth);

                // For example, t 1.1 gives step 2, smooth 0, travel ≈ 0.58 and a hip Z offset of
                // about -0.46.
                float travel = (step + smooth) / (1.9f / 0.55f);
                Add("Spine",  new Vector3(Nz(t, 90f) * 4f, Nz(t, 91f) * 6f, Nz(t, 92f) * 5f));
                Add("Spine1", new Vector3(0,               Nz(t, 93f) * 5f, 0));
                Add("Neck",   new Vector3(Nz(t, 94f) * 6f, Nz(t, 95f) * 10f, Nz(t, 96f) * 8f));
                Add("Head",   new Vector3(Nz(t, 97f) * 5f, Nz(t, 98f) * 8f, Nz(t, 99f) * 10f));
                Claws(1.1f, 0.2f);

                hipTgt = WitchPoseData.CRAWL_A.hip + new Vector3(0f, 0.012f * Mathf.Sin(Mathf.PI * w),
                    -1.1f * (1f - Mathf.Clamp01(travel)));
                return 14f;
            }

            // rise back into the crying pose
            float r = Mathf.Clamp01((t - 1.9f) / 0.9f);
            float e = r * r * (3f - 2f * r);
            for (int i = 0; i < target.Length; i++)
                target[i] = Quaternion.Slerp(E(WitchPoseData.CRAWL_B.b, i), E(WitchPoseData.CRY_IDLE.b, i), e);
            Add("Neck", new Vector3(Nz(t, 94f) * 4f * (1f - e), 0, 0));
            hipTgt = Vector3.Lerp(WitchPoseData.CRAWL_A.hip, WitchPoseData.CRY_IDLE.hip, e);
            return 10f;
        }

        // ------------------------------------------------------------- helpers

        WitchPoseData.WPose Named(string n)
        {
            // Maps the cycle's key names to pose tables; any name not listed falls back to
            // CRY_IDLE.
            switch (n)
            {
                case "CRY_WIPE1": return WitchPoseData.CRY_WIPE1;
                case "CRY_WIPE2": return WitchPoseData.CRY_WIPE2;
                case "CRY_LOOK":  return WitchPoseData.CRY_LOOK;
                default:          return WitchPoseData.CRY_IDLE;
            }
        }

        /// <summary>Rotation of bone i in a pose table, identity where the table has none.</summary>
        Quaternion E(Dictionary<string, Vector3> d, int i)
        {
            return d.TryGetValue(shortNames[i], out Vector3 v) ? Quaternion.Euler(v) : Quaternion.identity;
        }

        void SetPose(WitchPoseData.WPose p)
        {
            // Replaces every bone and the hip goal, so any Add calls must come after it.
            for (int i = 0; i < target.Length; i++) target[i] = E(p.b, i);
            hipTgt = p.hip;
        }

        void BlendPoses(WitchPoseData.WPose a, WitchPoseData.WPose b, float f)
        {
            // Clamped blend of rotations only; callers set hipTgt themselves.
            for (int i = 0; i < target.Length; i++)
                target[i] = Quaternion.Slerp(E(a.b, i), E(b.b, i), f);
        }

        void Set(string bone, Vector3 e)
        {
            // Replaces the bone's rotation, discarding the pose value; unknown bone names are
            // ignored.
            if (index.TryGetValue(bone, out int i)) target[i] = Quaternion.Euler(e);
        }

        void Blend(WitchPoseData.WPose a, WitchPoseData.WPose b, float w)
        {
            // Unclamped, so weights above 1 extrapolate past b for both rotations and hips, as the
            // scream's overshoot uses.
            for (int i = 0; i < target.Length; i++)
                target[i] = Quaternion.SlerpUnclamped(E(a.b, i), E(b.b, i), w);
            hipTgt = Vector3.LerpUnclamped(a.hip, b.hip, w);
        }

        /// <summary>Add a rotation offset (degrees) to a named bone on top of the pose.</summary>
        void Add(string bone, Vector3 e)
        {
            // Multiplied on the right, so the offset acts in the bone's own posed frame; unknown
            // names are ignored.
            if (index.TryGetValue(bone, out int i)) target[i] = target[i] * Quaternion.Euler(e);
        }

        void Claws(float spread, float curl)
        {
            // spread fans the four fingers by their own angles and swings the thumb, curl bends
            // every knuckle, and flip mirrors the right hand.
            float mid = 35f * curl;
            float tip = 30f * curl;
            string[] digits = { "Index", "Middle", "Ring", "Pinky" };
            float[] fanAngles = { -35, -10, 18, 38 };
            for (int s = 0; s < 2; s++)
            {
                string side = s == 0 ? "Left" : "Right";
                float flip = s == 0 ? 1 : -1;
                for (int i = 0; i < 4; i++)
                {
                    Set(side + "Hand" + digits[i] + "1", new Vector3(fanAngles[i] * spread, 0, flip * 20 * curl));
                    Set(side + "Hand" + digits[i] + "2", new Vector3(0, 0, flip * mid));
                    Set(side + "Hand" + digits[i] + "3", new Vector3(0, 0, flip * tip));
                }
                Set(side + "HandThumb1", new Vector3(-50 * spread, 0, 0));
            }
        }

        float RelYaw()
        {
            // Target direction in the root's frame, which already includes yaw. The result is
            // degrees around Y: 0 straight ahead, positive toward local +x, and ±180 directly
            // behind.
            Vector3 d = transform.InverseTransformDirection(targetPos - transform.position);
            return Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
        }

        void LookAt(float w, float pitchUp, float clamp)
        {
            if (w <= 0f) return;
            // The clamped yaw is shared out 15% to Spine2, 35% to Neck and 50% to Head, adding up
            // to the full angle at weight 1.
            float yawT = Mathf.Clamp(RelYaw(), -clamp, clamp);
            Add("Spine2", new Vector3(0, yawT * 0.15f * w, 0));
            Add("Neck", new Vector3(-pitchUp * 0.4f * w, yawT * 0.35f * w, 0));
            Add("Head", new Vector3(-pitchUp * 0.6f * w, yawT * 0.5f * w, 0));
        }

        void TurnYawTo(float goal, float maxStep)
        {
            // MoveTowardsAngle takes the shorter way around, so yaw goals across ±180 do not spin
            // the long way.
            yaw = Mathf.MoveTowardsAngle(yaw, goal, maxStep);
        }

        void UpdateEyes(float dt, float now, Quaternion rootRot)
        {
            // Skips everything when the eyes were not built or no Head bone was found.
            if (eyes == null || headIdx < 0) return;
            // Eyes fade at rate 5 and anger colors at rate 3, so the color shift lags behind
            // visibility.
            eyeCur = Mathf.Lerp(eyeCur, eyeOn, 1f - Mathf.Exp(-5f * dt));
            angerCur = Mathf.Lerp(angerCur, anger, 1f - Mathf.Exp(-3f * dt));
            bool vis = eyeCur > 0.02f;
            // White-to-orange by anger, with brightness from 0.6 when barely on up to 1.2 at full.
            Color col = Color.Lerp(EyeWhite, EyeOrange, angerCur) * (0.6f + 0.6f * eyeCur);
            col.a = 1f;
            if (eyeMat != null)
            {
                if (eyeMat.HasProperty("_UnlitColor")) eyeMat.SetColor("_UnlitColor", col);
                if (eyeMat.HasProperty("_Color")) eyeMat.SetColor("_Color", col);
            }
            // Uses the head's posed offset without its rest rotation, so the eye offsets below are
            // in the root's axes turned by the head's pose.
            Quaternion headRot = rootRot * q[headIdx];
            Vector3 headPos = bones[headIdx].position;
            // Offsets are authored for a root scale of 1.35; other scales resize them
            // proportionally.
            float sc = transform.lossyScale.x / 1.35f;
            for (int i = 0; i < 2; i++)
            {
                var e = eyes[i];
                if (e.gameObject.activeSelf != vis) e.gameObject.SetActive(vis);
                if (!vis) continue;
                float side = i == 0 ? -0.032f : 0.032f;
                // At the authored scale each eye sits 3.2 cm to the side, 7.2 cm up and 11.5 cm
                // forward of the head bone.
                e.position = headPos + headRot * (new Vector3(side, 0.072f, 0.115f) * sc);
                float s = (0.012f + 0.008f * eyeCur) * sc * (1f + 0.1f * Mathf.Sin(now * 9f + i));
                // The eyes are children of the root, so dividing by its scale gives a world size
                // of s, from 1.2 to 2 cm with a small pulse.
                e.localScale = Vector3.one * s / Mathf.Max(0.0001f, transform.lossyScale.x);
            }
            UpdateGlows(vis, col, sc, now);
        }

        void UpdateGlows(bool vis, Color col, float sc, float now)
        {
            if (glows == null || glowMat == null) return;
            // Uses the game's active camera when there is one, and Camera.main otherwise.
            Camera cam = StartOfRound.Instance != null && StartOfRound.Instance.activeCamera != null
                       ? StartOfRound.Instance.activeCamera : Camera.main;
            Color gc = col; gc.a = 0.9f * eyeCur;
            if (glowMat.HasProperty("_UnlitColor")) glowMat.SetColor("_UnlitColor", gc);
            for (int i = 0; i < 2; i++)
            {
                Transform g = glows[i];
                bool show = vis && cam != null;
                Vector3 ep = eyes[i].position;
                // Hides a glow when level geometry lies between the camera and the eye; without
                // the round there is no level mask, so the glow is not occluded.
                if (show && StartOfRound.Instance != null && Physics.Linecast(cam.transform.position, ep,
                                             StartOfRound.Instance.collidersAndRoomMaskAndDefault,
                                             QueryTriggerInteraction.Ignore)) show = false;
                if (g.gameObject.activeSelf != show) g.gameObject.SetActive(show);
                if (!show) continue;
                g.position = ep;
                // Turns the quad to face along the camera's line of sight so it reads as a
                // billboard.
                g.rotation = Quaternion.LookRotation(ep - cam.transform.position);
                // Halo size runs from 7 cm up to 10 cm at full anger, with a 12% pulse out of step
                // between the two eyes.
                float s = (0.07f + 0.03f * angerCur) * sc * (1f + 0.12f * Mathf.Sin(now * 9f + i));
                g.localScale = Vector3.one * s / Mathf.Max(0.0001f, transform.lossyScale.x);
            }
        }
    }
}
