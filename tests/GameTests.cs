/*
 * Runs the game scripts through the stub host frame by frame and checks spawning, tethering,
 * locking, turning and the beam. The constructor wipes the Host scene, coroutines, input and
 * SpawnManager's static satellite list, so each test starts from an empty world; parallel runs are
 * off because all of that state is static. Helpers build bodies, satellites, a spawn manager and a
 * tethered shield, then each test calls Step to advance 0.02-second frames and asserts on
 * positions, counts and lock lists.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    public GameTests() { Host.Clear(); SpawnManager.activeSats.Clear(); }

    static void Step(int frames) { for (int i = 0; i < frames; i++) Host.Step(); }

    /// <summary>
    /// The collider keeps the stub's default radius of 0.5, and the tag doubles as the name.
    /// </summary>
    static GameObject Body(string tag, float x, float y)
    {
        GameObject obj = new GameObject(tag) { tag = tag };
        obj.transform.position = new Vector3(x, y, 0);
        obj.AddComponent<CircleCollider2D>();
        return obj;
    }

    /// <summary>
    /// A tetherTime of 1 second spans 50 frames.
    /// </summary>
    static Satellite Sat(float x, float y)
    {
        GameObject sat = Body("Untagged", x, y);
        sat.AddComponent<LineRenderer>();
        sat.AddComponent<Satellite>().tetherTime = 1;
        return sat.GetComponent<Satellite>();
    }

    /// <summary>
    /// Satellites and asteroids share the one spawn point at (x, 0), and each satellite clone
    /// drifts along x at speed units per second; both prefabs are made inactive so Step never runs
    /// their scripts.
    /// </summary>
    static SpawnManager Manager(float x, float speed)
    {
        SpawnManager manager = new GameObject("SpawnManager").AddComponent<SpawnManager>();
        manager.satPrefab = Sat(0, 0).gameObject;
        manager.satPrefab.AddComponent<Rigidbody2D>().velocity = new Vector2(speed, 0);
        manager.asterPrefab = Body("Asteroid", 0, 0);
        manager.satPrefab.SetActive(false);
        manager.asterPrefab.SetActive(false);
        manager.spawnLocs = manager.astSpawns = new[] { new GameObject("Loc").transform };
        manager.spawnLocs[0].position = new Vector3(x, 0, 0);
        manager.spawnRate = 1;
        manager.maxSats = manager.maxAsts = 2;
        return manager;
    }

    /// <summary>
    /// Only active objects with a collider count, which leaves out the inactive prefabs and pooled
    /// clones as well as the manager and spawn point.
    /// </summary>
    static int Live(string tag) { return Host.objects.Count(o => o.activeSelf && o.tag == tag && o.GetComponent<CircleCollider2D>() != null); }

    // The shield lies between a and b, a tethered to b.
    static Shield Tethered(Satellite a, GameObject b)
    {
        Shield shield = Body("Player", 0, 0).AddComponent<Shield>();
        shield.gameObject.AddComponent<LineRenderer>().materials = new[] { null, new Material() };
        shield.forwardTarg = new GameObject("Ahead").transform;
        shield.forwardTarg.position = new Vector3(3, 0, 0);
        shield.forwardTarg.parent = shield.transform;
        // Awake and Start run in this first Step, before the tether is set by hand.
        Step(1);
        a.curTarg = b;
        return shield;
    }

    [Fact]
    public void SpawnsFromPoolsEverySpawnRateUpToTheCaps()
    {
        SpawnManager manager = Manager(5, 0);
        Step(1);
        Assert.Equal(18, Host.objects.Count(o => !o.activeSelf && o.name.EndsWith("(Clone)")));
        // 150 frames are 3 seconds at a spawnRate of 1, enough to reach both caps of 2.
        Step(150);
        Assert.Equal(new[] { 2, 2, 2 }, new[] { Live("Untagged"), manager.numSats, Live("Asteroid") });
        Assert.Same(manager, SpawnManager.instance);
        manager.SatDead();
        Assert.Equal(1, manager.numSats);
    }

    [Fact]
    public void SatelliteTethersToAnActiveSatelliteCentreToCentre()
    {
        // The satellites spawn at x = 5 and drift left at 1 unit per second, 2 seconds in all over
        // 100 frames.
        Manager(5, -1);
        Step(100);
        Assert.Equal(2, SpawnManager.activeSats.Count);
        foreach (Satellite sat in SpawnManager.activeSats.Select(s => s.GetComponent<Satellite>()))
        {
            Assert.Contains(sat.curTarg, SpawnManager.activeSats);
            Assert.True(sat.sState == Satellite.SatState.Fire && sat.lineR.enabled && sat.curTarg != sat.gameObject);
            Assert.Equal(new[] { sat.transform.position.x, sat.curTarg.transform.position.x }, sat.lineR.positions.Select(p => p.x));
        }
    }

    [Fact]
    public void OnlyPlayerAcrossTetherTakesLockForTetherTime()
    {
        Satellite a = Sat(0, 5);
        GameObject b = Body("Untagged", 0, -5);
        Shield shield = Tethered(a, b);
        // Tagged Mothership, the shield across the tether takes no lock, and the line still ends
        // at b, y = -5.
        shield.gameObject.tag = "Mothership";
        Step(2);
        Assert.Empty(shield.lockedOn);
        Assert.Equal(-5, a.lineR.positions[1].y);
        shield.gameObject.tag = "Player";
        // Back as Player, it is locked on and the line ends at the shield, y = 0; one more frame
        // past tetherTime drops the lock and clears the tether.
        Step(50);
        Assert.Equal(new[] { a.gameObject }, shield.lockedOn);
        Assert.Equal(0, a.lineR.positions[1].y);
        Step(1);
        Assert.Empty(shield.lockedOn);
        Assert.False(a.lineR.enabled || a.curTarg != null);
        // Locked again, it holds for a whole tetherTime once more.
        Step(1);
        a.curTarg = b;
        // 45 frames are still short of the 50 that tetherTime lasts, so the lock holds.
        Step(45);
        Assert.Equal(new[] { a.gameObject }, shield.lockedOn);
    }

    [Fact]
    public void SatelliteOffScreenGoesBackToPoolAndIsReplaced()
    {
        // A spawn point at x = -10 lies off screen, so each new satellite is recycled at once.
        SpawnManager manager = Manager(-10, 0);
        Step(2);
        int count = Host.objects.Count;
        Assert.Equal(new[] { 0, 0 }, new[] { Live("Untagged"), manager.numSats });
        Step(49);
        // An unchanged object count shows the replacement came from the pool, not from a new copy.
        Assert.Equal(new[] { 1, 1, count }, new[] { Live("Untagged"), manager.numSats, Host.objects.Count });
        // Sent back while locked, it lets go; a tether to it is drawn again.
        Satellite sat = manager.satPrefab.Spawn(new Vector2(0, 5)).GetComponent<Satellite>(), other = Sat(5, 5);
        Shield shield = Tethered(sat, Body("Untagged", 0, -5));
        other.curTarg = sat.gameObject;
        Step(2);
        sat.transform.position = new Vector3(-10, 5, 0);
        Step(2);
        Assert.Empty(shield.lockedOn);
        Assert.NotSame(sat.gameObject, other.curTarg);
    }

    [Fact]
    public void ShieldTurnsWithRightStick()
    {
        Shield shield = Tethered(Sat(0, 5), Body("Untagged", 0, -5));
        // With the stick straight up the angle is -90; turning the (3, 0) offset gives x =
        // 3·cos(-90°) = 0 and y = 3·sin(-90°) = -3.
        Input.axes["RStickY"] = 1;
        Step(1);
        Assert.Equal(-90, shield.transform.rotation.eulerAngles.z, 3);
        Assert.Equal(-3, shield.forwardTarg.position.y, 3);
        Input.axes.Clear();
        // With the stick released, the angle returns to 0 and the target returns to (3, 0).
        Step(1);
        Assert.Equal(3, shield.forwardTarg.position.x, 3);
    }

    [Fact]
    public void BeamScalesWithLocksAndHitsWhatItMeets()
    {
        // The satellites are tethered both ways across the shield, giving it two locks.
        Satellite a = Sat(0, 5), b = Sat(0, -5);
        Shield shield = Tethered(a, b.gameObject);
        b.curTarg = a.gameObject;
        Asteroids asteroid = Body("Asteroid", 2.5f, 0).AddComponent<Asteroids>();
        Rigidbody2D mothership = Body("Mothership", -2.5f, 0).AddComponent<Rigidbody2D>();
        Step(2);
        float hp = asteroid.hp;
        Step(40);
        LineRenderer line = shield.lineR;
        // The asteroid loses 6 hp in each of the 40 frames, and the beam ends at the forward
        // target, x = 3.
        Assert.Equal(hp - 6 * 40, asteroid.hp);
        Assert.True(line.enabled && line.startWidth == 0.4f && line.positions[1].x == 3);
        Assert.NotNull(line.material);
        Input.axes["RStickX"] = -1;
        // Turned to face the mothership at x = -2.5, the beam gives it a y velocity of 2 within
        // one frame.
        Step(1);
        Assert.Equal(2, mothership.velocity.y);
        shield.lockedOn.Clear();
        // With no locks left, the beam turns off on the next frame.
        Step(1);
        Assert.False(line.enabled);
    }
}
