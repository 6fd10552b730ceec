/*
 * Runs a totem scene with three kinds of falling scenery. A bird above the totem drops onto it and
 * breaks, TotemActivation cracks the totem and frees its pieces one at a time, and a LogBehaviour
 * trigger drops the logs when the hero walks in. Each breakable part is built as a kinematic child
 * box, so a part's release shows as isKinematic turning false. Positions are checked after enough
 * simulated time for the parts to land on the floor, whose top is at y 0.
 */
using UnityEngine;
using Xunit;

public class TotemTests : Level
{
    /// <summary>A solid box under parent with a kinematic body, as the totem, bird and log pieces are.</summary>
    static Rigidbody Piece(string name, Transform parent, float x0, float y0, float x1, float y1)
    {
        GameObject piece = Box(name, x0, y0, x1, y1);
        piece.transform.parent = parent;
        Rigidbody body = piece.AddComponent<Rigidbody>();
        body.isKinematic = true;
        return body;
    }

    [Fact]
    public void J28_TotemBreaksBirdBreaksOnTheTotemAndLogsFall()
    {
        Boot();
        PlayerMovement hero = null;
        TotemActivation totem = null;
        Rigidbody wing = null, top = null, bottom = null, log = null;
        LogBehaviour logTrigger = null;
        // The 1×1 texture is only an identity, compared with Assert.Same once the totem cracks.
        Texture cracked = new Texture2D(1, 1);
        LoadLevel(() =>
        {
            hero = HeroAt(3f);
            Box("Floor", -10f, -1f, 20f, 0f);
            GameObject totemObject = Box("Totem", -0.5f, 0f, 0.5f, 2f);
            totemObject.tag = "Totem";
            totem = totemObject.AddComponent<TotemActivation>();
            top = Piece("Top", totem.transform, -0.5f, 1f, 0.5f, 2f);
            bottom = Piece("Bottom", totem.transform, -0.5f, 0f, 0.5f, 1f);
            top.gameObject.AddComponent<Renderer>();
            totem.crackedTexture = cracked;
            totem.pieces = new[]
            {
                new TotemActivation.BreakdownPiece { intervalBefore = 0.1f, totemObject = top.gameObject, force = new Vector3(3f, 2f, 0f) },
                new TotemActivation.BreakdownPiece { intervalBefore = 0.1f, totemObject = bottom.gameObject, force = new Vector3(-3f, 2f, 0f) },
            };

            // Under Unity's default gravity of 9.81 the bird's bottom falls 2.75 to the totem top
            // in about 0.75 s. That lies between the 0.6 s and 0.9 s checks, and its impact speed
            // of about 7.3 halves to about 3.7, inside the asserted 2 to 4.
            GameObject bird = Box("Bird", -0.25f, 4.75f, 0.25f, 5.25f);
            bird.AddComponent<Rigidbody>();
            TotemBirdDestroy birdDestroy = bird.AddComponent<TotemBirdDestroy>();
            wing = Piece("Wing", bird.transform, -0.25f, 4.75f, 0.25f, 5.25f);
            birdDestroy.pieces = new[] { new TotemBirdDestroy.BreakdownPiece { birdObject = wing.gameObject, force = new Vector3(1f, 0f, 0f) } };

            Transform logs = new GameObject("Logs").transform;
            log = Piece("Log", logs, 8f, 3f, 10f, 3.5f);
            logTrigger = Trigger<LogBehaviour>(5f, 0f, 6f, 2f);
            logTrigger.transform.parent = logs;
            logTrigger.gameObject.AddComponent<ParticleSystem>();
        });

        // The bird falls onto the totem and breaks: its piece flies off with half the impact speed.
        Host.RunSeconds(0.6f);
        Assert.True(wing.isKinematic);
        Host.RunSeconds(0.3f);
        Assert.False(wing.isKinematic);
        Assert.InRange(wing.velocity.y, 2f, 4f);
        // The wing's sideways speed equals the x of its piece force, 1.
        Assert.Equal(1f, wing.velocity.x);

        // The totem cracks, then lets its pieces go one by one; they land on the floor.
        totem.Activate();
        Assert.Same(cracked, top.GetComponent<Renderer>().material.GetTexture("_MainTex"));
        Host.RunSeconds(0.65f);
        Assert.False(top.isKinematic);
        Assert.True(bottom.isKinematic);
        Host.RunSeconds(0.1f);
        Assert.False(bottom.isKinematic);
        Host.RunSeconds(1.5f);
        Assert.True(top.transform.position.x > 1f && bottom.transform.position.x < -1f);
        // Each totem piece is 1 tall, so resting on the floor puts its centre at 0.5.
        Assert.Equal(0.5f, top.transform.position.y, 3);
        Assert.Equal(0.5f, bottom.transform.position.y, 3);

        // The hero walks into the log trigger: the logs drop to the floor, and it is spent.
        Host.Press(KeyCode.RightArrow);
        Host.RunSeconds(1f);
        Host.Release(KeyCode.RightArrow);
        Assert.False(logTrigger.gameObject.activeSelf);
        // Entering the trigger emits 10 particles and deactivates the trigger's object.
        Assert.Equal(10, logTrigger.GetComponent<ParticleSystem>().particleCount);
        Host.RunSeconds(1f);
        Assert.False(log.isKinematic);
        // The log is 0.5 tall, so resting on the floor puts its centre at 0.25.
        Assert.Equal(0.25f, log.transform.position.y, 3);
    }
}
