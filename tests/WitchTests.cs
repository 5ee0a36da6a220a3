/*
 * Runs the Witch frame by frame in a fresh Level and checks the state names she passes through.
 * She settles into SitCalm, and a gauge rises with nearby noise or a walking player and decays
 * without them. She enrages from a full gauge, a touch, a hit or a stun, then pins and mauls,
 * chases the next player, or follows her target out through an entrance. Most timings are checked
 * against Plugin.Cfg, so the tests follow the config defaults. Before waiting on later states, the
 * tests switch to the focused player's client with BecomeClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariNor;
using UnityEngine;
using Xunit;

public class WitchTests
{
    readonly Level level = new Level();
    /// <summary>
    /// Read after a Spawn has loaded the plug-in; before that it holds whatever the previous load
    /// left.
    /// </summary>
    static WitchConfig Cfg => Plugin.Cfg;

    [Fact]
    public void SheSettlesThenSitsCalm()
    {
        var w = level.Spawn();
        // Settling must last past 2.7 s and end by 3.1 s.
        Level.Run(2.7f);
        Assert.Equal("Settling", Level.State(w));
        Level.Run(0.4f);
        Assert.Equal("SitCalm", Level.State(w));
    }

    [Fact]
    public void NoisesNearHerRaiseTheGauge()
    {
        var w = level.SpawnSitting();
        Vector3 at = level.Alice.transform.position;
        // A 0.3 noise lifts her to Gauge10. A 0.9 noise 0.3 s later changes nothing, but one 0.7 s
        // after the first reaches Gauge40, so a gap between counted noises must end somewhere in
        // that range.
        w.DetectNoise(at, 0.3f);
        Assert.Equal("Gauge10", Level.State(w));
        Level.Run(0.3f);
        w.DetectNoise(at, 0.9f);
        Assert.Equal("Gauge10", Level.State(w));
        Level.Run(0.4f);
        w.DetectNoise(at, 0.9f);
        Assert.Equal("Gauge40", Level.State(w));

        Level.Run(0.7f);
        // Neither a noise below NoiseMinLoudness nor a loud one from beyond NearMusicRange may
        // raise the gauge.
        w.DetectNoise(at, Cfg.NoiseMinLoudness.Value / 2f);
        level.Alice.transform.position = new Vector3(0, 0, Cfg.NearMusicRange.Value + 1f);
        w.DetectNoise(level.Alice.transform.position, 0.9f);
        Assert.Equal("Gauge40", Level.State(w));
    }

    [Fact]
    public void WithoutStimulusTheGaugeFallsBackToSitCalm()
    {
        var w = level.SpawnSitting();
        w.DetectNoise(level.Alice.transform.position, 0.9f);
        // One 0.9 noise shows Gauge30 until just before DecayDelay ends, and Gauge25 two seconds
        // later. SitCalm must then come between DecayTime minus 2.6 s and DecayTime minus 1.6 s.
        Level.Run(Cfg.DecayDelay.Value - 0.2f);
        Assert.Equal("Gauge30", Level.State(w));
        Level.Run(2f);
        Assert.Equal("Gauge25", Level.State(w));
        float t = Level.RunUntil(() => Level.State(w) == "SitCalm", Cfg.DecayTime.Value);
        Assert.Equal("SitCalm", Level.State(w));
        Assert.InRange(t, Cfg.DecayTime.Value - 2.6f, Cfg.DecayTime.Value - 1.6f);
    }

    [Fact]
    public void AWalkerFillsTheGaugeTakesTheFocusAndSheRages()
    {
        var w = level.SpawnSitting();
        var bob = level.Bob;
        float a = 0f;
        // Bob walks a circle of radius 3 around her, advancing 0.035 rad per 0.05 s frame.
        Action circle = () => { a += Level.Dt * 0.7f; bob.transform.position = new Vector3(3f * Mathf.Cos(a), 0, 3f * Mathf.Sin(a)); };
        // Waits until ownership passes to Bob's client, which is when he holds the focus.
        Level.RunUntil(() => w.OwnerClientId == bob.actualClientId, 2f, circle);
        Assert.Same(bob, w.FocusPlayer());
        Level.BecomeClient(bob);
        Level.RunUntil(() => Level.State(w) == "Gauge100", 6f, circle);
        Assert.Equal("Gauge100", Level.State(w));
        float rise = Level.RunUntil(() => Level.State(w) == "Rage", 4f, circle);
        Assert.Equal("Rage", Level.State(w));
        // Even at a full gauge, Rage waits at least RiseTime.
        Assert.True(rise >= Cfg.RiseTime.Value, $"raged {rise} s after 100%");
        Assert.Same(bob, w.FocusPlayer());
    }

    [Fact]
    public void AtFullGaugeTheFocusGoesToTheTopContributorEvenInsideTheSwitchCooldown()
    {
        var w = level.SpawnSitting();
        var alice = level.Alice;
        level.Bob.transform.position = new Vector3(-12, 0, 0);
        // Bob's noise hands her to him and starts the 2 s focus cooldown; Alice then overtakes him
        // and fills the gauge inside it, so only the full-gauge handoff can give her the focus.
        w.DetectNoise(level.Bob.transform.position, 0.9f);
        Assert.Same(level.Bob, w.FocusPlayer());
        Level.BecomeClient(level.Bob);
        // Alice adds three loud noises to Bob's one, so she is the top contributor when the gauge
        // fills.
        for (int i = 0; i < 3; i++)
        {
            Assert.Same(level.Bob, w.FocusPlayer());
            w.DetectNoise(alice.transform.position, 0.9f);
            Level.Run(0.7f);
        }
        Assert.Equal("Gauge100", Level.State(w));
        Assert.Same(alice, w.FocusPlayer());
        Level.BecomeClient(alice);
        Level.RunUntil(() => Level.State(w) == "Rage", 4f);
        Assert.Same(alice, w.FocusPlayer());
    }

    [Fact]
    public void StayingInTouchSendsHerIntoRageAtOnce()
    {
        var w = level.SpawnSitting();
        // Standing 0.3 from her counts as touching; Rage must follow after TouchTolerance and
        // within one second.
        level.Alice.transform.position = new Vector3(0.3f, 0, 0);
        float t = Level.RunUntil(() => Level.State(w) == "Rage", 2f);
        Assert.Equal("Rage", Level.State(w));
        Assert.InRange(t, Cfg.TouchTolerance.Value, 1f);
        Assert.Same(level.Alice, w.FocusPlayer());
    }

    [Fact]
    public void AHitEnragesHerAgainstTheHitterAndEnoughHitsKillHer()
    {
        var w = level.SpawnSitting();
        int hp = w.enemyHP;
        // A hit enrages her at once, focuses on the hitter and subtracts its damage from her HP.
        w.HitEnemy(3, level.Bob);
        Assert.Equal("Rage", Level.State(w));
        Assert.Same(level.Bob, w.FocusPlayer());
        Assert.Equal(hp - 3, w.enemyHP);

        Level.BecomeClient(level.Bob);
        Level.Run(0.5f);
        Assert.True(w.creatureVoice.isPlaying);
        // Hitting for her remaining HP kills her and silences both her voice and her music.
        w.HitEnemy(w.enemyHP, level.Bob);
        Level.Run(0.1f);
        Assert.True(w.isEnemyDead);
        Assert.Equal(WitchPoser.Mode.Dead, w.poser.mode);
        Assert.False(w.creatureVoice.isPlaying);
        Assert.False(w.musicSource.isPlaying);
    }

    [Fact]
    public void AStunIsCappedNotRestartedInsideImmunityAndEnragesHerAgainstTheStunner()
    {
        var w = level.SpawnSitting();
        // A 5 s stun is capped to StunTime.
        w.SetEnemyStunned(true, 5f, level.Bob);
        Assert.Equal(Cfg.StunTime.Value, w.stunNormalizedTimer);
        Assert.Equal("Rage", Level.State(w));
        Assert.Same(level.Bob, w.FocusPlayer());

        Level.Run(0.5f);
        float left = w.stunNormalizedTimer;
        // A second stun during immunity changes neither the timer nor the focus.
        w.SetEnemyStunned(true, 5f, level.Alice);
        Assert.Equal(left, w.stunNormalizedTimer);
        Assert.Same(level.Bob, w.FocusPlayer());

        // Once StunImmunity has passed, a new stun resets the timer to StunTime again.
        Level.Run(Cfg.StunImmunity.Value);
        w.SetEnemyStunned(true, 5f, level.Alice);
        Assert.Equal(Cfg.StunTime.Value, w.stunNormalizedTimer);
    }

    [Fact]
    public void InRageSheCatchesPinsAndMaulsTheVictimToDeath()
    {
        var w = level.SpawnSitting();
        var alice = level.Alice;
        // 20 health takes three hits: one blood mark plus one per three hits.
        alice.health = 20;
        alice.transform.position = new Vector3(0, 0, 1f);
        w.HitEnemy(1, alice);
        // After a hit she roars first, so Pinned is awaited for RoarTime plus a margin.
        Level.RunUntil(() => Level.State(w) == "Pinned", Cfg.RoarTime.Value + 0.5f);
        Assert.Equal("Pinned", Level.State(w));
        float pinnedAt = Time.time;

        Level.Run(1f);
        Assert.True(alice.disableMoveInput);
        Assert.True(alice.isCrouching);
        Assert.Equal(Cfg.PinCameraTilt.Value, alice.gameplayCamera.transform.localEulerAngles.z, 1);
        // No damage lands in the first second of the pin.
        Assert.Equal(20, alice.health);

        var hits = new List<(float at, int damage)>();
        int health = alice.health;
        // Logs each drop in health, with its time since the pin began.
        Level.RunUntil(() =>
        {
            if (alice.health < health) hits.Add((Time.time - pinnedAt, health - alice.health));
            health = alice.health;
            return alice.isPlayerDead;
        }, 4f);
        Assert.Equal(3, hits.Count);
        // The first bite comes no sooner than hold plus roar plus after-roar time. Later bites are
        // spaced by PinInterval within about one 0.05 s frame.
        Assert.InRange(hits[0].at, Cfg.PinHoldTime.Value + Cfg.PinRoarTime.Value + Cfg.PinAfterRoar.Value, 3.0f);
        Assert.Equal(Cfg.PinDamage.Value, hits[0].damage);
        Assert.InRange(hits[1].at - hits[0].at, Cfg.PinInterval.Value - 0.01f, Cfg.PinInterval.Value + 0.06f);
        Assert.Equal(CauseOfDeath.Mauling, alice.causeOfDeath);

        // Half a second after the kill, movement and camera roll are restored, she is SitCalm
        // again, and the body shows two blood marks.
        Level.Run(0.5f);
        Assert.False(alice.disableMoveInput);
        Assert.Equal(0f, alice.gameplayCamera.transform.localEulerAngles.z, 2);
        Assert.Equal("SitCalm", Level.State(w));
        Assert.Equal(2, alice.deadBody.bodyBloodDecals.Count(d => d.activeSelf));
    }

    [Fact]
    public void WhenHerVictimDiesSheChasesTheNextPlayerInSight()
    {
        var w = level.SpawnSitting();
        var bob = level.Bob;
        bob.transform.position = new Vector3(10, 0, 0);
        w.HitEnemy(1, level.Alice);
        level.Alice.DamagePlayer(100, false, false, CauseOfDeath.Mauling, 0, false, default);   // killed by something else
        Level.Run(0.3f);
        Assert.Equal("Chase", Level.State(w));
        Assert.Same(bob, w.FocusPlayer());

        Level.BecomeClient(bob);
        Level.Run(0.4f);
        // Bob stands 10 away; after 0.4 s of chasing she must be between 2 and 9 from him.
        Assert.InRange(Vector3.Distance(w.transform.position, bob.transform.position), 2f, 9f);
        bob.DamagePlayer(100, false, false, CauseOfDeath.Mauling, 0, false, default);
        Level.Run(0.3f);
        // With no player left to chase, she returns to SitCalm.
        Assert.Equal("SitCalm", Level.State(w));
    }

    [Fact]
    public void SheFollowsHerTargetThroughTheNearestEntrance()
    {
        var w = level.SpawnSitting();
        // Entrances pair by entranceId. The id 0 inside door at x 6 leads to the front door at
        // (100, 0, 100), where Alice waits outside.
        Entrance(new Vector3(6, 0, 0), false, 0);
        var front = Entrance(new Vector3(100, 0, 100), true, 0);
        Entrance(new Vector3(-20, 0, 0), false, 1);
        Entrance(new Vector3(3, 0, 0), true, 1);   // nearest, but leads in from outside
        var alice = level.Alice;
        w.HitEnemy(1, alice);
        alice.isInsideFactory = false;
        alice.transform.position = new Vector3(100, 0, 110);
        float walked = 0f;
        // Logs her x position each frame; on going outside it must be between 4 and 6, near the id
        // 0 inside door. She must then stand on the front door's entrance point.
        Level.RunUntil(() => w.isOutside, Cfg.RoarTime.Value + 3f, () => walked = w.transform.position.x);
        Assert.True(w.isOutside);
        Assert.InRange(walked, 4f, 6f);
        Assert.InRange(Vector3.Distance(w.transform.position, front.entrancePoint.position), 0f, 0.01f);
    }

    /// <summary>
    /// Makes a door whose entrance point is its own transform, so arriving there means standing at
    /// its position.
    /// </summary>
    static EntranceTeleport Entrance(Vector3 at, bool toBuilding, int id)
    {
        var e = new GameObject("Entrance").AddComponent<EntranceTeleport>();
        e.transform.position = at;
        e.entrancePoint = e.transform;
        e.isEntranceToBuilding = toBuilding;
        e.entranceId = id;
        return e;
    }
}
