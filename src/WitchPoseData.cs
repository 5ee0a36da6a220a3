/*
 * Holds fixed pose data for a humanoid rig, all built from literals once, when the static class is
 * first initialised. Each WPose maps bone names to local Euler angles in degrees and carries one
 * hip offset vector. MAUL_S is nine bare bone-angle dictionaries, with MAUL_HIP as the single hip
 * vector declared beside them. CYCLE is a list of time-stamped keys that name poses by string.
 * Poses do not share one bone set: some add finger bones or a "Hips" rotation, and others leave
 * out feet, shoulders or Spine2. Code reading a pose should therefore not expect every key to be
 * present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrariNor
{
    /// <summary>
    /// Static holder with no instance state and no behaviour beyond its initialisers. Because the
    /// fields are static readonly, they can't be reassigned. The dictionaries, the MAUL_S and CYCLE
    /// arrays, and WPose's public fields stay writable, though, and a write to any of them is seen
    /// by every user of that shared instance.
    /// </summary>
    internal static class WitchPoseData
    {
        // =============================== POSES ===============================
        // Each pose: bone local Euler (degrees).
        public class WPose { public Dictionary<string, Vector3> b; public Vector3 hip;
            /// <summary>
            /// Stores its arguments without copying or checking them, so a null dictionary is kept
            /// as null. Since Vector3 is a struct, hip is a value copy. The dictionary, however, is
            /// shared with whoever passed it, so later edits to it show through this pose.
            /// </summary>
            public WPose(Dictionary<string, Vector3> b, Vector3 hip) { this.b = b; this.hip = hip; } }

        /// <summary>
        /// Has 19 entries: six leg bones, three spine bones, two arm chains of four, Neck and Head,
        /// with no finger bones. The leg entries and the hip vector (0.02, -0.71, 0) are exactly
        /// the same in all five CRY_ poses, so moving between them changes only the spine, neck,
        /// head and arms. Right-side shoulders mirror the left with Y and Z negated: (1, 19.5,
        /// -20.8) against (1, -19.5, 20.8). The X angles of Spine, Spine1 and Spine2 sum to 20 +
        /// 13.7 + 9 = 42.7 here.
        /// </summary>
        public static readonly WPose CRY_IDLE = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3(-56.6f, 45f, -70.8f)},
            {"LeftLeg", new Vector3(36.9f, -76.1f, -135.6f)},
            {"LeftFoot", new Vector3(46.6f, -43.7f, -34.8f)},
            {"RightUpLeg", new Vector3(-61f, -54.4f, 78.3f)},
            {"RightLeg", new Vector3(-10f, 31.2f, -133.4f)},
            {"RightFoot", new Vector3(-21f, 82.1f, 45.6f)},
            {"Spine", new Vector3(20f, 0f, 0f)},
            {"Spine1", new Vector3(13.7f, 0f, 0f)},
            {"Spine2", new Vector3(9f, 0f, 0f)},
            {"LeftShoulder", new Vector3(1f, 19.5f, -20.8f)},
            {"LeftArm", new Vector3(-38.8f, 11.9f, 2f)},
            {"LeftForeArm", new Vector3(0.6f, -0.2f, 0.1f)},
            {"LeftHand", new Vector3(-28.9f, 12.7f, -18.2f)},
            {"Neck", new Vector3(-0.7f, 0f, 0f)},
            {"Head", new Vector3(44f, 0f, 0f)},
            {"RightShoulder", new Vector3(1f, -19.5f, 20.8f)},
            {"RightArm", new Vector3(-36.4f, -12.7f, 3.3f)},
            {"RightForeArm", new Vector3(-34.1f, -8.3f, -19.8f)},
            {"RightHand", new Vector3(-14.1f, -8.1f, 19.7f)},
},
        new Vector3(0.02f, -0.71f, 0f));
        /// <summary>
        /// Compared with CRY_IDLE, the spine X sum drops to 18 + 12.7 + 9 = 39.7, and Neck plus
        /// Head X goes from -0.7 + 44 = 43.3 down to -10.7 + 35 = 24.3. The largest change is in
        /// the right arm chain: RightArm moves from (-36.4, -12.7, 3.3) to (-45, -60.3, 77), and
        /// RightForeArm turns by more than 100 degrees on Y. The left arm changes by only a few
        /// degrees.
        /// </summary>
        public static readonly WPose CRY_WIPE1 = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3(-56.6f, 45f, -70.8f)},
            {"LeftLeg", new Vector3(36.9f, -76.1f, -135.6f)},
            {"LeftFoot", new Vector3(46.6f, -43.7f, -34.8f)},
            {"RightUpLeg", new Vector3(-61f, -54.4f, 78.3f)},
            {"RightLeg", new Vector3(-10f, 31.2f, -133.4f)},
            {"RightFoot", new Vector3(-21f, 82.1f, 45.6f)},
            {"Spine", new Vector3(18f, 0f, 0f)},
            {"Spine1", new Vector3(12.7f, 0f, 0f)},
            {"Spine2", new Vector3(9f, 0f, 0f)},
            {"LeftShoulder", new Vector3(0.9f, 19.6f, -20.4f)},
            {"LeftArm", new Vector3(-36.5f, 10.3f, 4.5f)},
            {"LeftForeArm", new Vector3(0.6f, -0.2f, 0.2f)},
            {"LeftHand", new Vector3(-29.1f, 12.7f, -17.8f)},
            {"Neck", new Vector3(-10.7f, 0f, 0f)},
            {"Head", new Vector3(35f, 0f, 0f)},
            {"RightShoulder", new Vector3(0.9f, -19.6f, 20.4f)},
            {"RightArm", new Vector3(-45f, -60.3f, 77f)},
            {"RightForeArm", new Vector3(-49.7f, -109.1f, 112.4f)},
            {"RightHand", new Vector3(-37.9f, -26.7f, 36.7f)},
            
        },
        new Vector3(0.02f, -0.71f, 0f));
        /// <summary>
        /// Matches CRY_WIPE1 in 16 of its 19 entries, so going from one to the other moves only
        /// RightArm, RightForeArm and RightHand. For example, RightArm goes from (-45, -60.3, 77)
        /// to (-33.2, -44.3, 76.8), and RightHand Z goes from 36.7 to 56.9. The legs, spine, neck,
        /// head, left arm and hip are the same in both.
        /// </summary>
        public static readonly WPose CRY_WIPE2 = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3(-56.6f, 45f, -70.8f)},
            {"LeftLeg", new Vector3(36.9f, -76.1f, -135.6f)},
            {"LeftFoot", new Vector3(46.6f, -43.7f, -34.8f)},
            {"RightUpLeg", new Vector3(-61f, -54.4f, 78.3f)},
            {"RightLeg", new Vector3(-10f, 31.2f, -133.4f)},
            {"RightFoot", new Vector3(-21f, 82.1f, 45.6f)},
            {"Spine", new Vector3(18f, 0f, 0f)},
            {"Spine1", new Vector3(12.7f, 0f, 0f)},
            {"Spine2", new Vector3(9f, 0f, 0f)},
            {"LeftShoulder", new Vector3(0.9f, 19.6f, -20.4f)},
            {"LeftArm", new Vector3(-36.5f, 10.3f, 4.5f)},
            {"LeftForeArm", new Vector3(0.6f, -0.2f, 0.2f)},
            {"LeftHand", new Vector3(-29.1f, 12.7f, -17.8f)},
            {"Neck", new Vector3(-10.7f, 0f, 0f)},
            {"Head", new Vector3(35f, 0f, 0f)},
            {"RightShoulder", new Vector3(0.9f, -19.6f, 20.4f)},
            {"RightArm", new Vector3(-33.2f, -44.3f, 76.8f)},
            {"RightForeArm", new Vector3(-33.7f, -82.6f, 118.4f)},
            {"RightHand", new Vector3(-11.6f, -17.8f, 56.9f)},
        },
        new Vector3(0.02f, -0.71f, 0f));
        /// <summary>
        /// Has the smallest spine bend of the CRY_ poses, with an X sum of 4 + 5.7 + 5 = 14.7. Neck
        /// and Head are set to -55.7 and -35, a total of -90.7. That is the opposite sign to
        /// CRY_IDLE's 43.3, so the head chain tilts the other way about X. Both arms sit nearer to
        /// neutral than in the other CRY_ poses, with LeftArm Z at 18.7 and RightArm Z at -13.3.
        /// </summary>
        public static readonly WPose CRY_LOOK = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3(-56.6f, 45f, -70.8f)},
            {"LeftLeg", new Vector3(36.9f, -76.1f, -135.6f)},
            {"LeftFoot", new Vector3(46.6f, -43.7f, -34.8f)},
            {"RightUpLeg", new Vector3(-61f, -54.4f, 78.3f)},
            {"RightLeg", new Vector3(-10f, 31.2f, -133.4f)},
            {"RightFoot", new Vector3(-21f, 82.1f, 45.6f)},
            {"Spine", new Vector3(4f, 0f, 0f)},
            {"Spine1", new Vector3(5.7f, 0f, 0f)},
            {"Spine2", new Vector3(5f, 0f, 0f)},
            {"LeftShoulder", new Vector3(-0.3f, 19.2f, -17f)},
            {"LeftArm", new Vector3(-14.7f, 3f, 18.7f)},
            {"LeftForeArm", new Vector3(0.9f, 0f, 1.3f)},
            {"LeftHand", new Vector3(-31f, 12f, -14.4f)},
            {"Neck", new Vector3(-55.7f, 0f, 0f)},
            {"Head", new Vector3(-35f, 0f, 0f)},
            {"RightShoulder", new Vector3(-0.3f, -19.2f, 17f)},
            {"RightArm", new Vector3(-13.7f, -2.9f, -13.3f)},
            {"RightForeArm", new Vector3(-28.7f, -6.2f, -29.6f)},
            {"RightHand", new Vector3(-16.8f, -9.1f, 19.3f)},
        },
        new Vector3(0.02f, -0.71f, 0f));
        /// <summary>
        /// Has the deepest spine bend of the CRY_ poses, with an X sum of 40 + 23.7 + 13 = 76.7,
        /// and Head at 40. Unlike CRY_IDLE, where LeftForeArm is nearly zero at (0.6, -0.2, 0.1),
        /// both forearms here turn strongly: LeftForeArm is (-72.5, 46.3, -24.6) and RightForeArm
        /// is (-80.5, -112.4, 81.6). The legs and hip stay the same as in the other CRY_ poses.
        /// </summary>
        public static readonly WPose CRY_BOW = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3(-56.6f, 45f, -70.8f)},
            {"LeftLeg", new Vector3(36.9f, -76.1f, -135.6f)},
            {"LeftFoot", new Vector3(46.6f, -43.7f, -34.8f)},
            {"RightUpLeg", new Vector3(-61f, -54.4f, 78.3f)},
            {"RightLeg", new Vector3(-10f, 31.2f, -133.4f)},
            {"RightFoot", new Vector3(-21f, 82.1f, 45.6f)},
            {"Spine", new Vector3(40f, 0f, 0f)},
            {"Spine1", new Vector3(23.7f, 0f, 0f)},
            {"Spine2", new Vector3(13f, 0f, 0f)},
            {"LeftShoulder", new Vector3(2.9f, 17.2f, -24.8f)},
            {"LeftArm", new Vector3(-14.9f, 5.7f, -12.4f)},
            {"LeftForeArm", new Vector3(-72.5f, 46.3f, -24.6f)},
            {"LeftHand", new Vector3(0.5f, 3.4f, -36.2f)},
            {"Neck", new Vector3(-2.7f, 0f, 0f)},
            {"Head", new Vector3(40f, 0f, 0f)},
            {"RightShoulder", new Vector3(2.9f, -17.2f, 24.8f)},
            {"RightArm", new Vector3(-26.1f, -10.4f, 9.7f)},
            {"RightForeArm", new Vector3(-80.5f, -112.4f, 81.6f)},
            {"RightHand", new Vector3(5.2f, -1.1f, 31.3f)},
        },
        new Vector3(0.02f, -0.71f, 0f));
        /// <summary>
        /// Has 29 entries: the 19 body bones plus ten finger roots (Index1, Middle1, Ring1, Pinky1
        /// and Thumb1 on each hand). Each finger turns only about X, by -35, -10, 18, 38 and -50
        /// degrees in that order, the same on both hands. The hip (0, -0.456903, -0.02) is shared
        /// exactly by HK_R, HK_L and KNEEL_LIMP. Bare integer literals such as -106 or 16 convert
        /// implicitly to float with the same value.
        /// </summary>
        public static readonly WPose KNEEL = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3 (-8.7f, 0.8f, -5.9f)},
        {"LeftLeg", new Vector3 (87.7f, -106, -108.2f)},
        {"LeftFoot", new Vector3 (85.8f, -12f, -7.4f)},
        {"RightUpLeg", new Vector3 (-8.7f, -0.8f, 5.9f)},
        {"RightLeg", new Vector3 (87.8f, 81.5f, 83.8f)},
        {"RightFoot", new Vector3 (88.3f, 30.4f, 25.8f)},
        {"Spine", new Vector3 (16f, 0, 0)},
	{"Spine1", new Vector3 (-2.3f, 0f, 0f)},
	{"Spine2", new Vector3 (-3f, 0f, 0f)},
	{"LeftShoulder", new Vector3 (5f, 11.6f, -29.4f)},
	{"LeftArm", new Vector3 (2.1f, -1.9f, -16)},
	{"LeftForeArm", new Vector3 (-72.8f, 19f, 14.6f)},
	{"LeftHand", new Vector3 (-28.9f, 12.7f, -18.3f)},
	{"Neck", new Vector3 (-31.7f, 0f, 0f)},
	{"Head", new Vector3 (-7f, 0f, 0f)},
	{"RightShoulder", new Vector3 (5f, -11.6f, 29.4f)},
	{"RightArm", new Vector3 (1f, 0.9f, 16)},
	{"RightForeArm", new Vector3 (-73.1f, -21.9f, -12.5f)},
	{"RightHand", new Vector3 (-27.7f, -13.5f, 19.3f)},
	{"LeftHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"LeftHandMiddle1", new Vector3 (-10f, 0f, 0f)},
	{"LeftHandRing1", new Vector3 (18f, 0, 0)},
	{"LeftHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"LeftHandThumb1", new Vector3 (-50f, 0f, 0f)},
	{"RightHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"RightHandMiddle1", new Vector3 (-10f, 0, 0)},
	{"RightHandRing1", new Vector3 (18f, 0f, 0f)},
	{"RightHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"RightHandThumb1", new Vector3 (-50f, 0f, 0f)},
        },
        new Vector3(0f, -0.456903f, -0.02f));
        /// <summary>
        /// Matches KNEEL in every arm, shoulder, neck, head and finger entry. The spine differs
        /// only in Spine (18 instead of 16) and Spine1 (-4.3 instead of -2.3), and HK_L has the
        /// same values. The legs are uneven: the left thigh is near zero at (0.9, 0.1, -4.7) with
        /// the knee at X 81.3, while the right thigh is turned to (-71, -70.2, 85.9). The hip is
        /// the same as in KNEEL.
        /// </summary>
        public static readonly WPose HK_R = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3 (0.9f, 0.1f, -4.7f)},
        {"LeftLeg", new Vector3 (81.3f, 4.2f, 4.9f)},
        {"LeftFoot", new Vector3 (85.4f, -20.4f, -15.7f)},
        {"RightUpLeg", new Vector3 (-71f, -70.2f, 85.9f)},
        {"RightLeg", new Vector3 (69.6f, -51.8f, -71.2f)},
        {"RightFoot", new Vector3 (-18f, 4.2f, 3.4f)},
        {"Spine", new Vector3 (18f, 0, 0)},
	{"Spine1", new Vector3 (-4.3f, 0f, 0f)},
	{"Spine2", new Vector3 (-3f, 0f, 0f)},
	{"LeftShoulder", new Vector3 (5f, 11.6f, -29.4f)},
	{"LeftArm", new Vector3 (2.1f, -1.9f, -16)},
	{"LeftForeArm", new Vector3 (-72.8f, 19f, 14.6f)},
	{"LeftHand", new Vector3 (-28.9f, 12.7f, -18.3f)},
	{"Neck", new Vector3 (-31.7f, 0f, 0f)},
	{"Head", new Vector3 (-7f, 0f, 0f)},
	{"RightShoulder", new Vector3 (5f, -11.6f, 29.4f)},
	{"RightArm", new Vector3 (1f, 0.9f, 16)},
	{"RightForeArm", new Vector3 (-73.1f, -21.9f, -12.5f)},
	{"RightHand", new Vector3 (-27.7f, -13.5f, 19.3f)},
	{"LeftHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"LeftHandMiddle1", new Vector3 (-10f, 0f, 0f)},
	{"LeftHandRing1", new Vector3 (18f, 0, 0)},
	{"LeftHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"LeftHandThumb1", new Vector3 (-50f, 0f, 0f)},
	{"RightHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"RightHandMiddle1", new Vector3 (-10f, 0, 0)},
	{"RightHandRing1", new Vector3 (18f, 0f, 0f)},
	{"RightHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"RightHandThumb1", new Vector3 (-50f, 0f, 0f)},
        },
        new Vector3(0f, -0.456903f, -0.02f));
        /// <summary>
        /// Near-mirror of HK_R. Its thighs are HK_R's with sides swapped and Y and Z negated
        /// exactly: the left thigh is (-71, 70.2, -85.9), against HK_R's right thigh at (-71,
        /// -70.2, 85.9). Knee and foot mirror only approximately, for example LeftLeg Y is 54.7
        /// here against RightLeg Y -51.8 there. Its upper body and hip are identical to HK_R's, so
        /// going from one to the other moves only the legs.
        /// </summary>
        public static readonly WPose HK_L = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3 (-71f, 70.2f, -85.9f)},
        {"LeftLeg", new Vector3 (69.6f, 54.7f, 73.9f)},
        {"LeftFoot", new Vector3 (-20.6f, -4f, -3.8f)},
        {"RightUpLeg", new Vector3 (0.9f, -0.1f, 4.7f)},
        {"RightLeg", new Vector3 (80.4f, -3.6f, -4.3f)},
        {"RightFoot", new Vector3 (87.7f, 44.6f, 39.9f)},
        {"Spine", new Vector3 (18f, 0, 0)},
	{"Spine1", new Vector3 (-4.3f, 0f, 0f)},
	{"Spine2", new Vector3 (-3f, 0f, 0f)},
	{"LeftShoulder", new Vector3 (5f, 11.6f, -29.4f)},
	{"LeftArm", new Vector3 (2.1f, -1.9f, -16)},
	{"LeftForeArm", new Vector3 (-72.8f, 19f, 14.6f)},
	{"LeftHand", new Vector3 (-28.9f, 12.7f, -18.3f)},
	{"Neck", new Vector3 (-31.7f, 0f, 0f)},
	{"Head", new Vector3 (-7f, 0f, 0f)},
	{"RightShoulder", new Vector3 (5f, -11.6f, 29.4f)},
	{"RightArm", new Vector3 (1f, 0.9f, 16)},
	{"RightForeArm", new Vector3 (-73.1f, -21.9f, -12.5f)},
	{"RightHand", new Vector3 (-27.7f, -13.5f, 19.3f)},
	{"LeftHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"LeftHandMiddle1", new Vector3 (-10f, 0f, 0f)},
	{"LeftHandRing1", new Vector3 (18f, 0, 0)},
	{"LeftHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"LeftHandThumb1", new Vector3 (-50f, 0f, 0f)},
	{"RightHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"RightHandMiddle1", new Vector3 (-10f, 0, 0)},
	{"RightHandRing1", new Vector3 (18f, 0f, 0f)},
	{"RightHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"RightHandThumb1", new Vector3 (-50f, 0f, 0f)},
        },
        new Vector3(0f, -0.456903f, -0.02f));
        /// <summary>
        /// Has 27 entries. There are no LeftFoot or RightFoot entries, and the legs come after the
        /// fingers; entry order in the initialiser has no effect on key lookups. The legs are
        /// symmetric, with both thighs at X -30, Z ±4, and both knees at X 45, so this is one held
        /// pose rather than a stride. Spine X is 58, and the arms are raised to about ±96 on Z. The
        /// hip is (0, -0.24, -0.06).
        /// </summary>
        public static readonly WPose RUN = new WPose(new Dictionary<string, Vector3>{
            {"Spine", new Vector3 (58f, 0, 0)},
            {"Spine1", new Vector3 (-0.3f, 0f, 0f)},
            {"Spine2", new Vector3 (-7f, 0f, 0f)},
            {"LeftShoulder", new Vector3 (6.5f, 16.4f, -35.1f)},
            {"LeftArm", new Vector3 (-25.3f, 43.5f, -96.5f)},
            {"LeftForeArm", new Vector3 (6.5f, -2f, -0.3f)},
            {"LeftHand", new Vector3 (14.9f, -7.2f, -67.4f)},
            {"Neck", new Vector3 (-51.7f, 0f, 0f)},
            {"Head", new Vector3 (-20f, 0f, 0f)},
            {"RightShoulder", new Vector3 (6.5f, -16.4f, 35.1f)},
            {"RightArm", new Vector3 (-23.3f, -44.4f, 96.9f)},
            {"RightForeArm", new Vector3 (6.4f, 1.9f, -1.1f)},
            {"RightHand", new Vector3 (17.1f, 8.1f, 67.4f)},
            {"LeftHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"LeftHandMiddle1", new Vector3 (-10f, 0, 0)},
	{"LeftHandRing1", new Vector3 (18f, 0f, 0f)},
	{"LeftHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"LeftHandThumb1", new Vector3 (-50f, 0f, 0f)},
	{"RightHandIndex1", new Vector3 (-35f, 0, 0)},
	{"RightHandMiddle1", new Vector3 (-10f, 0f, 0f)},
	{"RightHandRing1", new Vector3 (18f, 0f, 0f)},
	{"RightHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"RightHandThumb1", new Vector3 (-50f, 0f, 0f)},
	{"LeftUpLeg", new Vector3 (-30f, 0, -4)},
	{"RightUpLeg", new Vector3 (-30f, 0f, 4f)},
	{"LeftLeg", new Vector3 (45f, 0f, 0f)},
	{"RightLeg", new Vector3 (45f, 0, 0)},
        },
        new Vector3(0f, -0.24f, -0.06f));
        /// <summary>
        /// Has 19 entries and no fingers. Its hip Z of 0.25 is the only positive hip Z among the
        /// WPose values here; the others are 0, -0.02, -0.03, -0.06 or -0.12. The legs are uneven:
        /// the left thigh X is 38.7 while the right thigh is at -70.3 with the right knee at 76.7.
        /// Both arms reach about ±93 on Z, close to RUN's ±96.
        /// </summary>
        public static readonly WPose LUNGE = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3(38.7f, -2.8f, -6.6f)},
            {"LeftLeg", new Vector3(35.9f, 1f, 3.1f)},
            {"LeftFoot", new Vector3(34.7f, 4.3f, 5.5f)},
            {"RightUpLeg", new Vector3(-70.3f, -14.9f, 18.6f)},
            {"RightLeg", new Vector3(76.7f, -19.5f, -24.9f)},
            {"RightFoot", new Vector3(-27.3f, -2.5f, 0.9f)},
            {"Spine", new Vector3(45f, 0f, 0f)},
            {"Spine1", new Vector3(10.7f, 0f, 0f)},
            {"Spine2", new Vector3(-2f, 0f, 0f)},
            {"LeftShoulder", new Vector3(5.3f, 20.5f, -32.3f)},
            {"LeftArm", new Vector3(-12.6f, 15.4f, -92.7f)},
            {"LeftForeArm", new Vector3(-5.6f, -0.1f, -13.7f)},
            {"LeftHand", new Vector3(-24.1f, 7.5f, -7.8f)},
            {"Neck", new Vector3(-49.7f, 0f, 0f)},
            {"Head", new Vector3(-20f, 0f, 0f)},
            {"RightShoulder", new Vector3(5.3f, -20.5f, 32.3f)},
            {"RightArm", new Vector3(-10.6f, -16.4f, 92.9f)},
            {"RightForeArm", new Vector3(-5.2f, -0.3f, 12.8f)},
            {"RightHand", new Vector3(-23.3f, -8.1f, 8.7f)},
        },
        new Vector3(0f, -0.499206f, 0.25f));
        /// <summary>
        /// Has 29 entries, with finger angles the same as KNEEL's. Its hip (0, -0.06, -0.03) has
        /// the Y closest to zero of any pose here, and SCREAM_FLIP uses it unchanged. Head X is -56
        /// and Neck X is 5.3, a combined -50.7. The legs mirror left to right: the thighs are
        /// (-13.5, ±2.7, ∓16.1), with the sign of Z on the left matching the sign of Y on the
        /// right.
        /// </summary>
        public static readonly WPose SCREAM = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3 (-13.5f, 2.7f, -16.1f)},
            {"LeftLeg", new Vector3 (24.4f, 2.1f, 10.3f)},
            {"LeftFoot", new Vector3 (-19.3f, -3.2f, -3.2f)},
            {"RightUpLeg", new Vector3 (-13.5f, -2.7f, 16.1f)},
            {"RightLeg", new Vector3 (23.5f, -1.8f, -10.1f)},
            {"RightFoot", new Vector3 (-16.7f, 3.5f, 3f)},
            {"Spine", new Vector3 (30f, 0, 0)},
            {"Spine1", new Vector3 (0.7f, 0f, 0f)},
            {"Spine2", new Vector3 (-4f, 0f, 0f)},
            {"LeftShoulder", new Vector3 (6.6f, 11.2f, -34.9f)},
            {"LeftArm", new Vector3 (-9.5f, 3.8f, -22.4f)},
            {"LeftForeArm", new Vector3 (-30.1f, 9.2f, 4.6f)},
            {"LeftHand", new Vector3 (-46.2f, 18f, -15.5f)},
            {"Neck", new Vector3 (5.3f, 0f, 0f)},
            {"Head", new Vector3 (-56f, 0f, 0f)},
            {"RightShoulder", new Vector3 (6.6f, -11.2f, 34.9f)},
            {"RightArm", new Vector3 (-10.5f, -5f, 22.6f)},
            {"RightForeArm", new Vector3 (-30.2f, -9.7f, -5.5f)},
            {"RightHand", new Vector3 (-45.1f, -19.3f, 16.9f)},
            {"LeftHandIndex1", new Vector3 (-35f, 0f, 0f)},
            {"LeftHandMiddle1", new Vector3 (-10f, 0, 0)},
            {"LeftHandRing1", new Vector3 (18f, 0f, 0f)},
            {"LeftHandPinky1", new Vector3 (38f, 0f, 0f)},
            {"LeftHandThumb1", new Vector3 (-50f, 0f, 0f)},
            {"RightHandIndex1", new Vector3 (-35f, 0f, 0f)},
            {"RightHandMiddle1", new Vector3 (-10f, 0f, 0f)},
            {"RightHandRing1", new Vector3 (18f, 0f, 0f)},
            {"RightHandPinky1", new Vector3 (38f, 0f, 0f)},
            {"RightHandThumb1", new Vector3 (-50f, 0f, 0f)},
        },
        new Vector3(0f, -0.06f, -0.03f));
        /// <summary>
        /// Matches KNEEL in the legs, the spine, both shoulders, Neck, Head and the hip, but has
        /// its own arm chains. Every finger angle is exactly 0.3 times KNEEL's: -35 becomes -10.5,
        /// -10 becomes -3, 18 becomes 5.4, 38 becomes 11.4 and -50 becomes -15. The arms fall to
        /// the other side on Z, with LeftArm at Z 35 here against -16 in KNEEL.
        /// </summary>
        public static readonly WPose KNEEL_LIMP = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3 (-8.7f, 0.8f, -5.9f)},
        {"LeftLeg", new Vector3 (87.7f, -106, -108.2f)},
        {"LeftFoot", new Vector3 (85.8f, -12f, -7.4f)},
        {"RightUpLeg", new Vector3 (-8.7f, -0.8f, 5.9f)},
        {"RightLeg", new Vector3 (87.8f, 81.5f, 83.8f)},
        {"RightFoot", new Vector3 (88.3f, 30.4f, 25.8f)},
        {"Spine", new Vector3 (16f, 0, 0)},
	{"Spine1", new Vector3 (-2.3f, 0f, 0f)},
	{"Spine2", new Vector3 (-3f, 0f, 0f)},
	{"LeftShoulder", new Vector3 (5f, 11.6f, -29.4f)},
	{"LeftArm", new Vector3 (-15.6f, 1.7f, 35f)},
	{"LeftForeArm", new Vector3 (3.1f, -0.3f, 3.2f)},
	{"LeftHand", new Vector3 (-17.8f, 4.5f, -3.2f)},
	{"Neck", new Vector3 (-31.7f, 0f, 0f)},
	{"Head", new Vector3 (-7f, 0f, 0f)},
	{"RightShoulder", new Vector3 (5f, -11.6f, 29.4f)},
	{"RightArm", new Vector3 (-16.9f, -0.7f, -35.3f)},
	{"RightForeArm", new Vector3 (3f, 0.2f, -4.6f)},
	{"RightHand", new Vector3 (-17.1f, -4.8f, 3.8f)},
	{"LeftHandIndex1", new Vector3 (-10.5f, 0f, 0f)},
	{"LeftHandMiddle1", new Vector3 (-3f, 0f, 0f)},
	{"LeftHandRing1", new Vector3 (5.4f, 0f, 0f)},
	{"LeftHandPinky1", new Vector3 (11.4f, 0f, 0f)},
	{"LeftHandThumb1", new Vector3 (-15f, 0f, 0f)},
	{"RightHandIndex1", new Vector3 (-10.5f, 0f, 0f)},
	{"RightHandMiddle1", new Vector3 (-3f, 0f, 0f)},
	{"RightHandRing1", new Vector3 (5.4f, 0f, 0f)},
	{"RightHandPinky1", new Vector3 (11.4f, 0f, 0f)},
	{"RightHandThumb1", new Vector3 (-15f, 0f, 0f)},
        },
        new Vector3(0f, -0.456903f, -0.02f));
        /// <summary>
        /// One of only three poses with a "Hips" entry, here (90, 0, 0). This is a bone rotation,
        /// kept apart from the hip offset vector passed as the second argument. Has 17 entries,
        /// with no Spine2, shoulders or fingers. The hip (0, -0.764, 0) has the lowest Y in the
        /// class. Entries written as -0f compare equal to 0f.
        /// </summary>
        public static readonly WPose CRAWL_A = new WPose(new Dictionary<string, Vector3>{
            {"Hips", new Vector3 (90f, 0f, 0f)},
        {"LeftUpLeg", new Vector3 (-7.6f, 0.7f, -5.9f)},
        {"LeftLeg", new Vector3 (3.3f, 0f, 3f)},
        {"LeftFoot", new Vector3 (49f, 7.4f, 9.1f)},
        {"RightUpLeg", new Vector3 (-13.1f, -7.7f, 47f)},
        {"RightLeg", new Vector3 (10.5f, -1.9f, -32.1f)},
        {"RightFoot", new Vector3 (47f, -25.2f, -23.7f)},
        {"Spine", new Vector3 (-6f, 0f, 0f)},
        {"Spine1", new Vector3 (-4f, 0f, 0f)},
        {"LeftArm", new Vector3 (-14.7f, 82.4f, -135.3f)},
        {"LeftForeArm", new Vector3 (-3.8f, 1.1f, -0.2f)},
        {"LeftHand", new Vector3 (-15.2f, 8.4f, -21.9f)},
        {"Neck", new Vector3 (-25.2f, 0f, -0f)},
        {"Head", new Vector3 (-7.3f, -0f, 0f)},
        {"RightArm", new Vector3 (-19.9f, -15.3f, 46.1f)},
        {"RightForeArm", new Vector3 (-32.2f, -49f, 99.9f)},
        {"RightHand", new Vector3 (-13.8f, -6.4f, 13.7f)},
        },
        new Vector3(0f, -0.764f, 0f));
        /// <summary>
        /// Near-mirror of CRAWL_A with the sides swapped. The thighs mirror exactly with Y and Z
        /// negated: LeftUpLeg (-13.1, 7.7, -47) here matches CRAWL_A's RightUpLeg (-13.1, -7.7,
        /// 47). The arms mirror only approximately: RightArm (-12, -80.6, 135) here against LeftArm
        /// (-14.7, 82.4, -135.3) there. The Hips rotation, spine, Neck, Head and hip vector are
        /// identical in both.
        /// </summary>
        public static readonly WPose CRAWL_B = new WPose(new Dictionary<string, Vector3>{
            {"Hips", new Vector3 (90f, 0f, 0f)},
        {"LeftUpLeg", new Vector3 (-13.1f, 7.7f, -47f)},
        {"LeftLeg", new Vector3 (11.1f, 2.7f, 32.2f)},
        {"LeftFoot", new Vector3 (44.5f, 23.6f, 22.7f)},
        {"RightUpLeg", new Vector3 (-7.6f, -0.7f, 5.9f)},
        {"RightLeg", new Vector3 (2.3f, 0f, -3f)},
        {"RightFoot", new Vector3 (51.6f, -7.8f, -9.4f)},
        {"Spine", new Vector3 (-6f, 0f, 0f)},
        {"Spine1", new Vector3 (-4f, 0f, 0f)},
        {"LeftArm", new Vector3 (-19.7f, 13.6f, -45.5f)},
        {"LeftForeArm", new Vector3 (-35.4f, 50f, -101.8f)},
        {"LeftHand", new Vector3 (-14.8f, 6.1f, -13.2f)},
        {"Neck", new Vector3 (-25.2f, 0f, -0f)},
        {"Head", new Vector3 (-7.3f, -0f, 0f)},
        {"RightArm", new Vector3 (-12f, -80.6f, 135f)},
        {"RightForeArm", new Vector3 (-3.8f, -1.3f, -0.6f)},
        {"RightHand", new Vector3 (-13.6f, -8.6f, 22.4f)},
        },
        new Vector3(0f, -0.764f, 0f));
        /// <summary>
        /// Turns "Hips" about Z by 90 degrees, whereas the crawl poses turn it about X. Has 17
        /// entries, with no Spine2, shoulders or fingers, and the limbs are set unevenly. For
        /// example, the left thigh is near zero while the right is at (-55.1, 23.2, -43), and Neck
        /// carries Y and Z turns of -20.2 and 49.2. Its hip (0, -0.734, 0) is not the same vector
        /// as DEAD_HIP.
        /// </summary>
        public static readonly WPose DEAD = new WPose(new Dictionary<string, Vector3>{
            {"Hips", new Vector3 (-0f, 0f, 90f)},
        {"LeftUpLeg", new Vector3 (-6.5f, 0f, 1f)},
        {"LeftLeg", new Vector3 (4.4f, -0f, -1f)},
        {"LeftFoot", new Vector3 (-17.5f, -1.3f, -2.1f)},
        {"RightUpLeg", new Vector3 (-55.1f, 23.2f, -43f)},
        {"RightLeg", new Vector3 (84.6f, 126.4f, 130.9f)},
        {"RightFoot", new Vector3 (-45.4f, 0.1f, 4.1f)},
        {"Spine", new Vector3 (10f, 0f, 0f)},
        {"Spine1", new Vector3 (6f, 0f, -14f)},
        {"LeftArm", new Vector3 (-57.4f, 116f, -109.4f)},
        {"LeftForeArm", new Vector3 (3f, -1.9f, -4.8f)},
        {"LeftHand", new Vector3 (-6.7f, 2.3f, -5.5f)},
        {"Neck", new Vector3 (-13.1f, -20.2f, 49.2f)},
        {"Head", new Vector3 (2.5f, -1.8f, 6.6f)},
        {"RightArm", new Vector3 (-75.2f, 91.4f, -141.8f)},
        {"RightForeArm", new Vector3 (1.6f, 4f, 19.6f)},
        {"RightHand", new Vector3 (-11.6f, -1.9f, -3.4f)},
        },
        new Vector3(0f, -0.734f, 0f));
        /// <summary>
        /// Keeps SCREAM's leg Y and Z values but bends each leg further about X. Each thigh and
        /// each foot lose 16 degrees and each knee gains 32: the left thigh goes -13.5 to -29.5,
        /// the knee 24.4 to 56.4 and the foot -19.3 to -35.3, and the right knee goes 23.5 to 55.5.
        /// Spine X rises from 30 to 42, the hip Y drops from -0.06 to -0.12, and both forearms turn
        /// by more than 100 degrees on Y.
        /// </summary>
        public static readonly WPose SCREAM_WIND = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3 (-29.5f, 2.7f, -16.1f)},
        {"LeftLeg", new Vector3 (56.4f, 2.1f, 10.3f)},
        {"LeftFoot", new Vector3 (-35.3f, -3.2f, -3.2f)},
        {"RightUpLeg", new Vector3 (-29.5f, -2.7f, 16.1f)},
        {"RightLeg", new Vector3 (55.5f, -1.8f, -10.1f)},
        {"RightFoot", new Vector3 (-32.7f, 3.5f, 3f)},
        {"Spine", new Vector3 (42f, 0, 0)},
	{"Spine1", new Vector3 (7.9f, 0f, 0f)},
	{"Spine2", new Vector3 (-4f, 0f, 0f)},
	{"LeftShoulder", new Vector3 (0.6f, 19.2f, -34.9f)},
	{"LeftArm", new Vector3 (-13.6f, 2.7f, 21f)},
	{"LeftForeArm", new Vector3 (-37.1f, 112.3f, -130f)},
	{"LeftHand", new Vector3 (16.4f, -2.6f, 16.4f)},
	{"Neck", new Vector3 (10.3f, 0f, 0f)},
	{"Head", new Vector3 (-31f, 0f, 0f)},
	{"RightShoulder", new Vector3 (0.6f, -19.2f, 34.9f)},
	{"RightArm", new Vector3 (-15.1f, -2.3f, -21.1f)},
	{"RightForeArm", new Vector3 (-34.9f, -109.8f, 126.5f)},
	{"RightHand", new Vector3 (15.9f, 3.1f, -17.1f)},
	{"LeftHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"LeftHandMiddle1", new Vector3 (-10f, 0, 0)},
	{"LeftHandRing1", new Vector3 (18f, 0f, 0f)},
	{"LeftHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"LeftHandThumb1", new Vector3 (-50f, 0f, 0f)},
	{"RightHandIndex1", new Vector3 (-35f, 0f, 0f)},
	{"RightHandMiddle1", new Vector3 (-10f, 0f, 0)},
	{"RightHandRing1", new Vector3 (18f, 0f, 0f)},
	{"RightHandPinky1", new Vector3 (38f, 0f, 0f)},
	{"RightHandThumb1", new Vector3 (-50f, 0f, 0f)},
        },
        new Vector3(0f, -0.12f, -0.02f));
        /// <summary>
        /// Shares SCREAM's leg entries and hip vector exactly, but has only 19 entries, with no
        /// finger bones. Neck and Head are 25.3 and -70, a combined -44.7 against SCREAM's -50.7.
        /// The arm Y angles change sign against SCREAM's: LeftArm Y is -56.1 here against 3.8
        /// there, and RightArm Y is 55.3 against -5.
        /// </summary>
        public static readonly WPose SCREAM_FLIP = new WPose(new Dictionary<string, Vector3>{
            {"LeftUpLeg", new Vector3 (-13.5f, 2.7f, -16.1f)},
        {"LeftLeg", new Vector3 (24.4f, 2.1f, 10.3f)},
        {"LeftFoot", new Vector3 (-19.3f, -3.2f, -3.2f)},
        {"RightUpLeg", new Vector3 (-13.5f, -2.7f, 16.1f)},
        {"RightLeg", new Vector3 (23.5f, -1.8f, -10.1f)},
        {"RightFoot", new Vector3 (-16.7f, 3.5f, 3f)},
        {"Spine", new Vector3 (20f, 0, 0)},
	{"Spine1", new Vector3 (-2.3f, 0f, 0f)},
	{"Spine2", new Vector3 (-4f, 0f, 0f)},
	{"LeftShoulder", new Vector3 (7f, 11.3f, -36.2f)},
	{"LeftArm", new Vector3 (-30.3f, -56.1f, 30.1f)},
	{"LeftForeArm", new Vector3 (-45.8f, -57f, 21.9f)},
	{"LeftHand", new Vector3 (-17.3f, -44.1f, 41.9f)},
	{"Neck", new Vector3 (25.3f, 0f, 0f)},
	{"Head", new Vector3 (-70f, 0f, 0f)},
	{"RightShoulder", new Vector3 (7f, -11.3f, 36.2f)},
	{"RightArm", new Vector3 (-31.7f, 55.3f, -29.7f)},
	{"RightForeArm", new Vector3 (-46.7f, 57.5f, -22.1f)},
	{"RightHand", new Vector3 (-18.4f, 44.4f, -40.7f)},
        },
        new Vector3(0f, -0.06f, -0.03f));
        /// <summary>
        /// Written with mostly integer literals, which convert implicitly to float. Has 17 entries,
        /// with no shoulders and no fingers. The knee X of 150 is the largest bend in the class,
        /// paired with thighs at -118 and feet at -35. The spine chain X sums to 28 + 22 + 15 = 65,
        /// and the arms mirror through ForeArm Y values of ±40. The hip is (0, -0.6, -0.12).
        /// </summary>
        public static readonly WPose CROUCH = new WPose(new Dictionary<string, Vector3>{
            {"Spine", new Vector3(28, 0, 0)},
            {"Spine1", new Vector3(22, 0, 0)},
            {"Spine2", new Vector3(15, 0, 0)},
            {"Neck", new Vector3(12, 0, 0)},
            {"Head", new Vector3(22, 0, 0)},

            {"LeftUpLeg", new Vector3(-118, -8, -8)},
            {"LeftLeg", new Vector3(150, 0, 0)},
            {"LeftFoot", new Vector3(-35, 0, 0)},

            {"LeftArm", new Vector3(-45, 0, 0)},
            {"LeftForeArm", new Vector3(-135, 40, 0)},
            {"LeftHand", new Vector3(-10, 0, 0)},

            {"RightUpLeg", new Vector3(-118, 8, 8)},
            {"RightLeg", new Vector3(150, 0, 0)},
            {"RightFoot", new Vector3(-35, 0, 0)},

            {"RightArm", new Vector3(-45, 0, 0)},
            {"RightForeArm", new Vector3(-135, -40, 0)},
            {"RightHand", new Vector3(-10, 0, 0)},

        }, new Vector3(0, -0.6f, -0.12f));
        /// <summary>
        /// Nine frames at indices 0 to 8, each a bare dictionary with no hip vector, so any index
        /// from 9 up throws IndexOutOfRangeException. Each frame has 18 entries, with no Spine2 and
        /// no fingers. Between frames only the six arm-chain bones change. RightArm Y steps through
        /// 39.5, 31.4, 18.9, 0.2, -24.6, -51.4, -74.8, -92.6 and -105.6, while LeftArm Y falls from
        /// 104.6 to -40.6. Since each step is monotonic, the frames are ordered along one sweep.
        /// </summary>
        public static readonly Dictionary<string, Vector3>[] MAUL_S = {
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (-46.8f, 104.6f, -111.3f) },
        { "LeftForeArm", new Vector3 (-5.6f, 2.9f, 9.6f) },
        { "LeftHand", new Vector3 (-27.5f, -24.5f, -0.6f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (19.5f, 39.5f, 89.6f) },
        { "RightForeArm", new Vector3 (8.2f, 4.6f, 8.3f) }, { "RightHand", new Vector3 (-24.1f, 21.8f, 12.1f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (-42.8f, 74.1f, -95f) },
        { "LeftForeArm", new Vector3 (-11f, 3.9f, 6.4f) },
        { "LeftHand", new Vector3 (-28.9f, -23.5f, -2.9f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (13.5f, 31.4f, 93.3f) },
        { "RightForeArm", new Vector3 (7.9f, 4.8f, 9.7f) }, { "RightHand", new Vector3 (-25.5f, 21.2f, 12.3f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (-32.9f, 44.2f, -80.7f) },
        { "LeftForeArm", new Vector3 (-13.2f, 4.1f, -0.7f) },
        { "LeftHand", new Vector3 (-29, -22.6f, -5.7f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (6f, 18.9f, 97.8f) },
        { "RightForeArm", new Vector3 (6.5f, 4.7f, 11.7f) }, { "RightHand", new Vector3 (-27f, 20.9f, 11.5f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (-19.7f, 20.8f, -73f) },
        { "LeftForeArm", new Vector3 (-8.8f, 1.8f, -8.6f) },
        { "LeftHand", new Vector3 (-27.2f, -22.7f, -7.1f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (-2.5f, 0.2f, 102.8f) },
        { "RightForeArm", new Vector3 (2.5f, 3.3f, 13.6f) },
        { "RightHand", new Vector3 (-28f, 21.2f, 9.5f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (-6.9f, 3.1f, -70.1f) },
        { "LeftForeArm", new Vector3 (-0.9f, -2f, -12.6f) },
        { "LeftHand", new Vector3 (-26.2f, -23, -7.1f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (-11.3f, -24.6f, 107.3f) },
        { "RightForeArm", new Vector3 (-3.9f, 0.2f, 12.5f) },
        { "RightHand", new Vector3 (-28f, 21.9f, 7.3f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (3.6f, -10.2f, -70.1f) },
        { "LeftForeArm", new Vector3 (4.9f, -4.4f, -12.4f) },
        { "LeftHand", new Vector3 (-26.1f, -22.8f, -8f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (-20.2f, -51.4f, 109.9f) },
        { "RightForeArm", new Vector3 (-9.4f, -2.7f, 6.8f) },
        { "RightHand", new Vector3 (-27.7f, 22.4f, 6.1f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (11.2f, -20.8f, -73f) },
        { "LeftForeArm", new Vector3 (7.5f, -5.1f, -11.2f) },
        { "LeftHand", new Vector3 (-25.8f, -22.4f, -9.7f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (-29.3f, -74.8f, 110.9f) },
        { "RightForeArm", new Vector3 (-10.8f, -3.6f, -1f) },
        { "RightHand", new Vector3 (-27.9f, 22.6f, 5f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (16f, -30.6f, -79.6f) },
        { "LeftForeArm", new Vector3 (8.2f, -5.2f, -10.4f) },
        { "LeftHand", new Vector3 (-25.1f, -22.3f, -10.8f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (-37.9f, -92.6f, 111.4f) },
        { "RightForeArm", new Vector3 (-8.9f, -3.4f, -7.1f) },
        { "RightHand", new Vector3 (-28f, 23f, 3.6f) }
    },
    new Dictionary<string, Vector3> {
        { "LeftUpLeg", new Vector3 (-61f, 26, -39.5f) },
        { "LeftLeg", new Vector3 (74.4f, 39.1f, 50.6f) },
        { "LeftFoot", new Vector3 (-29.1f, -0.2f, -2.5f) },
        { "RightUpLeg", new Vector3 (-61, -26, 39.5f) },
        { "RightLeg", new Vector3 (73.9f, -36.1f, -47.7f) },
        { "RightFoot", new Vector3 (-26.5f, 0.4f, 2.2f) },

        { "Spine", new Vector3 (65f, 0f, 0f) },
        { "Spine1", new Vector3 (18.7f, 0f, 0f) },
        { "LeftShoulder", new Vector3 (7f, 6f, -35.8f) },
        { "LeftArm", new Vector3 (17.8f, -40.6f, -90f) },
        { "LeftForeArm", new Vector3 (7.9f, -4.9f, -9.7f) },
        { "LeftHand", new Vector3 (-24.3f, -22.6f, -10.6f) },

        { "Neck", new Vector3 (-44.7f, 0f, 0f) },
        { "Head", new Vector3 (-15f, 0f, 0f) },
        { "RightShoulder", new Vector3 (7f, -6f, 35.8f) },
        { "RightArm", new Vector3 (-45.2f, -105.6f, 112.1f) },
        { "RightForeArm", new Vector3 (-5.9f, -2.9f, -10.7f) },
        { "RightHand", new Vector3 (-27.7f, 23.6f, 2.2f) }
    }
};

        /// <summary>
        /// The MAUL_S frames carry no hip vector of their own, and this is the only hip value
        /// declared next to them. Its Z of -0.12 matches CROUCH's hip Z.
        /// </summary>
        public static readonly Vector3 MAUL_HIP = new Vector3(0f, -0.25f, -0.12f);
        /// <summary>
        /// A separate vector from DEAD's own hip, differing in all three parts: X 0.25 against 0, Y
        /// -0.62 against -0.734, and Z -0.1 against 0. Nothing in this class picks between the two.
        /// </summary>
        public static readonly Vector3 DEAD_HIP = new Vector3(0.25f, -0.62f, -0.1f);

        // ============================ CRY CYCLE ============================
        public struct CycleKey { public float t; public string pose;
            /// <summary>
            /// CycleKey is a struct, so reading CYCLE[i] into a local makes a copy, and changing
            /// that copy leaves the array alone; assigning through CYCLE[i].t edits the element in
            /// place. pose holds a pose name as plain text and is not checked against the WPose
            /// field names in this class, so a misspelled or renamed name still compiles.
            /// </summary>
            public CycleKey(float t, string pose) { this.t = t; this.pose = pose; } }
        /// <summary>
        /// Equals the t of the last CYCLE key, so the keys as written span from 0 to exactly this
        /// value.
        /// </summary>
        public const float CYCLE_LEN = 16f;
        /// <summary>
        /// Eleven keys in ascending t order, with CRY_IDLE at both 0 and 16, so the start and end
        /// of the span name the same pose. Between 4 and 6.4 the keys go through CRY_WIPE1 at 4.7,
        /// CRY_WIPE2 at 5.5 and 5.7, and CRY_IDLE again at 6.4, with gaps of 0.7, 0.8, 0.2 and 0.7.
        /// A time of 5.6, for example, falls between two keys that both name CRY_WIPE2.
        /// </summary>
        public static readonly CycleKey[] CYCLE = {
            new CycleKey(0f,"CRY_IDLE"), new CycleKey(4f,"CRY_IDLE"),
            new CycleKey(4.7f,"CRY_WIPE1"), new CycleKey(5.5f,"CRY_WIPE2"), new CycleKey(5.7f,"CRY_WIPE2"), new CycleKey(6.4f,"CRY_IDLE"),
            new CycleKey(9.5f,"CRY_IDLE"), new CycleKey(10.1f,"CRY_IDLE"),
            new CycleKey(11.6f,"CRY_IDLE"), new CycleKey(12.3f,"CRY_IDLE"),
            new CycleKey(16f,"CRY_IDLE")};
    }
}
