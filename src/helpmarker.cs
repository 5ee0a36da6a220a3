/*
 * Shows an on-screen marker over a teammate whom a witch is holding, and undoes leftover grab
 * effects on the local player every frame. Ensure creates one persistent object, and its Awake
 * builds an overlay canvas with a generated silhouette icon and a red label underneath. Each
 * LateUpdate first runs ResetStuckPinEffects. It then scans WitchAI.Instances for the first
 * pinning witch whose FocusPlayer is a living player other than the local one. The icon appears
 * only when ShowMarker is set and such a player exists; it is placed above that player's head,
 * kept on screen, and pulsed in colour and size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrariNor
{
    // 화면 HUD.
    public class HelpMarker : MonoBehaviour
    {
        /// <summary>
        /// Single shared instance; Ensure checks it so that a second marker object is never
        /// created.
        /// </summary>
        static HelpMarker instance;
        RectTransform icon;
        Image image;
        Text label;

        /// <summary>
        /// Read every frame: when false the icon stays hidden even if a target exists, but the
        /// grab-effect reset still runs.
        /// </summary>
        public static bool ShowMarker;

        /// <summary>
        /// Returns early after the first call; DontDestroyOnLoad keeps the created object, and so
        /// the marker, alive across scene loads.
        /// </summary>
        public static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("BrariNor_HelpMarker");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<HelpMarker>();
        }

        void Awake()
        {
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A high sorting order draws this overlay above lower-ordered canvases.
            canvas.sortingOrder = 900;

            var iconGo = new GameObject("Icon");
            iconGo.transform.SetParent(transform, false);
            image = iconGo.AddComponent<Image>();
            image.sprite = MakeSilhouette();
            image.raycastTarget = false;
            icon = image.rectTransform;
            icon.sizeDelta = new Vector2(46, 78);
            // Bottom-centre pivot, so the icon's base sits on the projected point above the head.
            icon.pivot = new Vector2(0.5f, 0f);

            var labelGo = new GameObject("Label");
            labelGo.transform.SetParent(iconGo.transform, false);
            label = labelGo.AddComponent<Text>();
            Font f = null;
            // Two built-in font names are tried in turn, and exceptions are swallowed so that a
            // failed lookup does not stop Awake.
            try { f = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf"); } catch { }
            if (f == null) { try { f = Resources.GetBuiltinResource<Font>("Arial.ttf"); } catch { } }
            label.font = f;
            label.fontSize = 16;
            label.alignment = TextAnchor.UpperCenter;
            label.color = new Color(1f, 0.25f, 0.2f, 1f);
            label.raycastTarget = false;
            var lrt = label.rectTransform;
            // The label is anchored to the icon's bottom centre with a top pivot, so it hangs 2
            // pixels below the icon and follows it.
            lrt.anchorMin = lrt.anchorMax = new Vector2(0.5f, 0f);
            lrt.pivot = new Vector2(0.5f, 1f);
            lrt.sizeDelta = new Vector2(140, 24);
            lrt.anchoredPosition = new Vector2(0, -2);

            // Hidden until LateUpdate finds a target.
            iconGo.SetActive(false);
        }

        void LateUpdate()
        {
            var local = GameNetworkManager.Instance != null ? GameNetworkManager.Instance.localPlayerController : null;
            // Runs before the target search and regardless of ShowMarker, so grab effects are
            // cleared even when the marker is switched off.
            ResetStuckPinEffects(local);

            Camera cam = StartOfRound.Instance != null ? StartOfRound.Instance.activeCamera : null;

            // 다른 플레이어를 붙잡은 윗치가 있으면, 그 대상을 가리킴
            GameNetcodeStuff.PlayerControllerB target = null;
            if (local != null && cam != null)
            {
                // The first match wins: only one teammate is marked even if several witches are
                // pinning players.
                foreach (var w in WitchAI.Instances)
                {
                    if (w == null || !w.IsPinning) continue;
                    var p = w.FocusPlayer();
                    if (p != null && p != local && !p.isPlayerDead)
                    {
                        target = p;
                        break;
                    }
                }
            }

            if (!ShowMarker || target == null)
            {
                icon.gameObject.SetActive(false);
                return;
            }
            icon.gameObject.SetActive(true);

            // 머리 위쪽 world → 화면 (뒤편이면 좌우 반전·아래로)
            Vector3 world = target.transform.position + Vector3.up * 1.9f;
            Vector3 v = cam.WorldToViewportPoint(world);
            // A negative z means the point is behind the camera and the projection is mirrored, so
            // x is flipped and y pinned to the bottom; e.g. x 0.2 becomes 0.8.
            if (v.z < 0) { v.x = 1f - v.x; v.y = 0f; }
            // Keeps the icon inside the screen margins; e.g. a viewport x of 1.3 becomes 0.96, and
            // a y of 0.95 becomes 0.88.
            v.x = Mathf.Clamp(v.x, 0.04f, 0.96f);
            v.y = Mathf.Clamp(v.y, 0.06f, 0.88f);
            // The screen-space overlay canvas works in pixels, so viewport fractions are scaled by
            // the screen size.
            icon.position = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);

            // Alpha swings between 0.3 and 1.0, in step with the size wobble below.
            float pulse = 0.65f + 0.35f * Mathf.Sin(Time.time * 7f);
            image.color = new Color(1f, 0.08f, 0.05f, pulse);   // 붉게 명멸
            // Scale is relative to a 720-pixel-tall screen: at 1080 pixels s is 1.5, then varies
            // by up to 8% either way.
            float s = Screen.height / 720f;
            icon.localScale = Vector3.one * s * (1f + 0.08f * Mathf.Sin(Time.time * 7f));

            float dist = Vector3.Distance(local.transform.position, target.transform.position);
            // The 0 format rounds the distance to whole metres.
            label.text = $"HELP {target.playerUsername}  {dist:0}m";
        }

        // 윗치가 나를 붙잡았을 때의 시각 효과가 남아 있으면 되돌림.
        static void ResetStuckPinEffects(GameNetcodeStuff.PlayerControllerB local)
        {
            if (local == null || local.gameplayCamera == null) return;

            // 여전히 나를 놓지 않으려는 윗치가 하나라도 있으면 건드리지 않음
            foreach (var w in WitchAI.Instances)
                if (w != null && w.IsPinningLocal(local)) return;

            // Reached only when no witch reports pinning the local player. Camera roll is zeroed
            // if it is more than half a degree off; DeltaAngle handles wrap-around, so 359.8
            // counts as 0.2 and is left alone.
            Transform cam = local.gameplayCamera.transform;
            Vector3 e = cam.localEulerAngles;
            if (Mathf.Abs(Mathf.DeltaAngle(e.z, 0f)) > 0.5f)
                cam.localEulerAngles = new Vector3(e.x, e.y, 0f);

            // When WitchAI.TiltApplied is set, movement input is re-enabled once and the flag is
            // cleared, so later frames leave disableMoveInput alone.
            if (WitchAI.TiltApplied)
            {
                local.disableMoveInput = false;
                WitchAI.TiltApplied = false;
            }
        }

        // 웅크린 윗치 실루엣
        static Sprite MakeSilhouette()
        {
            // Builds a 64×108 white alpha mask as the union, by maximum, of a disk and five
            // capsules, so overlapping parts never exceed full opacity; image.color supplies the
            // tint.
            int w = 64, h = 108;
            var tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
            var pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    float px = x + 0.5f, py = y + 0.5f;
                    float d = 0f;
                    d = Mathf.Max(d, Disk(px, py, 32, 90, 11));                       // 머리
                    d = Mathf.Max(d, Capsule(px, py, 32, 72, 32, 42, 13));            // 등/어깨 뭉치
                    d = Mathf.Max(d, Capsule(px, py, 20, 72, 12, 46, 5));             // 팔(좌)
                    d = Mathf.Max(d, Capsule(px, py, 44, 72, 52, 46, 5));             // 팔(우)
                    d = Mathf.Max(d, Capsule(px, py, 26, 38, 23, 6, 6));              // 다리(좌)
                    d = Mathf.Max(d, Capsule(px, py, 38, 38, 41, 6, 6));              // 다리(우)
                    // Row-major with y counted from the bottom, matching Texture2D's origin.
                    pixels[y * w + x] = new Color32(255, 255, 255, (byte)(d * 255));
                }
            }
            tex.SetPixels32(pixels);
            tex.Apply();
            // Bottom-centre pivot, matching the icon's RectTransform pivot.
            return Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0f));
        }
        static float Disk(float x, float y, float cx, float cy, float r)
        {
            float d = Mathf.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
            // Anti-aliased edge: coverage falls from 1 to 0 across about one pixel around radius
            // r; e.g. r 11 at distance 11 gives 0.5.
            return Mathf.Clamp01(r - d + 0.5f);
        }
        static float Capsule(float x, float y, float ax, float ay, float bx, float by, float r)
        {
            Vector2 p = new Vector2(x, y), a = new Vector2(ax, ay), b = new Vector2(bx, by) - a;
            // t is the projection of p onto segment a→b, clamped to the segment's ends. The
            // distance to that nearest point gives a capsule with rounded ends.
            float t = Mathf.Clamp01(Vector2.Dot(p - a, b) / b.sqrMagnitude);
            float d = Vector2.Distance(p, a + b * t);
            return Mathf.Clamp01(r - d + 0.5f);
        }
    }
}
