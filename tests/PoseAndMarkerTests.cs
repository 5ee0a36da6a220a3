/*
 * Checks what the Witch shows rather than what she decides. One test follows the poser mode, the
 * head bone's rotation, the BrariNorEye0 object and the claw trails as she goes from sitting to
 * screaming to mauling. The other checks the on-screen help marker, which points one client at a
 * teammate she pins and is hidden for the pinned player.
 */
using System.Linq;
using BrariNor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PoseAndMarkerTests
{
    readonly Level level = new Level();

    [Fact]
    public void HerPoseEyesAndClawTrailsFollowWhatSheDoes()
    {
        var w = level.SpawnSitting();
        var eye = w.poser.GetComponentsInChildren<Transform>(true).First(t => t.name == "BrariNorEye0").gameObject;
        var trails = w.poser.GetComponentsInChildren<TrailRenderer>(true);
        Assert.NotEmpty(trails);
        Level.Run(1f);
        Quaternion sit = w.eye.localRotation;
        Assert.False(eye.activeSelf);
        Assert.DoesNotContain(trails, t => t.emitting);

        level.Alice.transform.position = new Vector3(0, 0, 1f);
        w.HitEnemy(1, level.Alice);
        Level.Run(1f);
        Assert.Equal(WitchPoser.Mode.Scream, w.poser.mode);
        Quaternion scream = w.eye.localRotation;
        Assert.True(eye.activeSelf);
        Assert.DoesNotContain(trails, t => t.emitting);

        // Waits up to 5 s for the maul pose, then 0.3 s more so the trails are emitting.
        Level.RunUntil(() => w.poser.mode == WitchPoser.Mode.Maul, 5f);
        Level.Run(0.3f);
        Assert.Equal(WitchPoser.Mode.Maul, w.poser.mode);
        Assert.All(trails, t => Assert.True(t.emitting));
        Quaternion maul = w.eye.localRotation;
        // Each pair of the three head poses must differ by at least 5 degrees.
        Assert.InRange(Degrees(sit, scream), 5f, 180f);
        Assert.InRange(Degrees(scream, maul), 5f, 180f);
        Assert.InRange(Degrees(sit, maul), 5f, 180f);
    }

    /// <summary>
    /// Gives the angle between two rotations from their dot product. Abs treats q and -q as the
    /// same rotation, and Min keeps Acos from receiving a rounded value above 1; identical
    /// rotations give a dot of 1 and so 0 degrees.
    /// </summary>
    static float Degrees(Quaternion a, Quaternion b) =>
        2f * (float)System.Math.Acos(Mathf.Min(1f, Mathf.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w))) * Mathf.Rad2Deg;

    [Fact]
    public void TheHelpMarkerPointsAtAPinnedTeammate()
    {
        var w = level.SpawnSitting();
        var marker = Object.FindObjectsOfType<HelpMarker>().Single();
        var icon = marker.GetComponentsInChildren<Image>(true).Single().gameObject;
        var label = marker.GetComponentsInChildren<Text>(true).Single();
        var roll = level.Alice.gameplayCamera.transform;
        HelpMarker.ShowMarker = true;
        // With nobody pinned, a 30 degree camera roll is expected to be reset to 0.
        roll.localEulerAngles = new Vector3(0, 0, 30f);
        Level.Run(0.1f);
        Assert.False(icon.activeSelf);
        Assert.Equal(0f, roll.localEulerAngles.z);

        level.Bob.transform.position = new Vector3(0, 0, 1f);
        w.HitEnemy(1, level.Bob);
        // Seen from Bob's own client, the pinned player gets no marker.
        Level.BecomeClient(level.Bob);
        Level.RunUntil(() => w.IsPinning, 3f);
        Level.Run(0.1f);
        Assert.False(icon.activeSelf);
        Level.BecomeClient(level.Alice);
        Level.Run(0.1f);
        Assert.True(icon.activeSelf);
        // Alice stands at z 12 and Bob was hit at z 1, so the label reads 11m.
        Assert.Equal("HELP Bob  11m", label.text);

        // Turning the switch off hides the marker even while the pin goes on.
        HelpMarker.ShowMarker = false;
        Level.Run(0.1f);
        Assert.False(icon.activeSelf);
    }
}
