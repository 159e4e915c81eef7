// The host's part: builds the scene, holds the right stick, steps the frames, prints each second.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Makes a bare named object at (x, y, 0) and returns its Transform; the spawn points and the
    /// shield's forward target are built this way.
    /// </summary>
    static Transform At(string name, float x, float y)
    {
        Transform place = new GameObject(name).transform;
        place.position = new Vector3(x, y, 0);
        return place;
    }

    /// <summary>
    /// The tag is set to the name, so each object can be found by that tag, and the collider radius
    /// decides how big a target it is for the stub's Linecast.
    /// </summary>
    static GameObject Make(string name, float x, float y, float radius)
    {
        GameObject obj = At(name, x, y).gameObject;
        obj.tag = name;
        obj.AddComponent<CircleCollider2D>().radius = radius;
        return obj;
    }

    static void Main(string[] args)
    {
        // The three arguments are the right stick's x, its y, and how many seconds to run; with
        // fewer than three, indexing values throws IndexOutOfRangeException.
        float[] values = args.Select(float.Parse).ToArray();
        Input.axes["RStickX"] = values[0];
        Input.axes["RStickY"] = values[1];

        // Prefabs are assets outside the scene, so they stay inactive.
        GameObject sat = Make("Satellite", 0, 0, 0.5f);
        sat.AddComponent<LineRenderer>();
        sat.AddComponent<Rigidbody2D>().velocity = new Vector2(-1.5f, 0);
        sat.AddComponent<Satellite>().tetherTime = 2;
        GameObject aster = Make("Asteroid", 0, 0, 0.5f);
        aster.AddComponent<Asteroids>().hp = 100;
        sat.SetActive(false);
        aster.SetActive(false);

        GameObject player = Make("Player", 0, 0, 1);
        LineRenderer beam = player.AddComponent<LineRenderer>();
        beam.materials = new[] { null, new Material { name = "red" }, new Material { name = "blue" } };
        Shield shield = player.AddComponent<Shield>();
        shield.playerLineMat = new Material { name = "white" };
        shield.forwardTarg = At("Ahead", 6, 0);
        // The position is set before parenting, so (6, 0) becomes an offset from the player that
        // turns with it.
        shield.forwardTarg.parent = player.transform;
        Rigidbody2D mothership = Make("Mothership", -4, 0, 1).AddComponent<Rigidbody2D>();
        // With mass 50, an impulse of force f changes this body's velocity by f / 50 in the stub's
        // AddForce.
        mothership.mass = 50;

        SpawnManager manager = new GameObject("SpawnManager").AddComponent<SpawnManager>();
        manager.satPrefab = sat;
        manager.asterPrefab = aster;
        manager.spawnLocs = new[] { At("Right", 6, 0.5f), At("Above", 3, 4), At("Below", 3, -4) };
        manager.astSpawns = new[] { At("Front", 3.5f, 0) };
        manager.spawnRate = 1;
        manager.maxSats = 4;
        manager.maxAsts = 3;

        // Frames last 0.02 s, so for example 3 seconds gives 150 frames.
        for (int frame = 1; frame <= values[2] / Host.deltaTime; frame++)
        {
            Host.Step();
            // Every 50th frame is one whole simulated second, so t = frame / 50.
            if (frame % 50 != 0) continue;
            Console.WriteLine($"t={frame / 50}s sats={manager.numSats} locks={shield.lockedOn.Count} angle={player.transform.rotation.eulerAngles.z + 0f:0} beam "
                + (beam.enabled ? $"on width={beam.startWidth:0.0} to ({beam.positions[1].x:0.0}, {beam.positions[1].y:0.0}) {beam.material.name}" : "off")
                + $" | asteroid hp {string.Join(",", Host.objects.Where(o => o.activeSelf && o.tag == "Asteroid").Select(o => o.GetComponent<Asteroids>().hp))}"
                + $" | mothership y={mothership.transform.position.y:0.00} vy={mothership.velocity.y:0.00}");
            // Satellites are numbered by their place in activeSats; a target that is neither the
            // player nor in that list prints as sat -1.
            foreach (Satellite s in SpawnManager.activeSats.Where(o => o.activeSelf).Select(o => o.GetComponent<Satellite>()))
                Console.WriteLine($"  sat {SpawnManager.activeSats.IndexOf(s.gameObject)} at ({s.transform.position.x:0.0}, {s.transform.position.y:0.0}) {s.sState} -> "
                    + (s.curTarg == player ? "shield" : "sat " + SpawnManager.activeSats.IndexOf(s.curTarg)));
        }
    }
}
