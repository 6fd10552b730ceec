/*
 * Drives three kinds of rock through scripted input in a booted game. A pushable rock falls once
 * it is pushed over a gap, a door rock runs its cutscene once it is pulled far enough, and a
 * mountain rock slides to the end of its track and enables the cutscene trigger there. Each test
 * builds its level inside the LoadLevel callback, so locals such as hero and rock are set only
 * when that callback runs and are read after it returns. Input comes from Tap, Host.Press and
 * Host.Release, and time from Host.RunSeconds and Host.Frame, so every assertion checks state
 * after a fixed simulated span.
 */
using UnityEngine;
using Xunit;

public class RockTests : Level
{
    /// <summary>A rock as a level holds it: a CharacterController on a kinematic body, and a child with
    /// the rock's script and its trigger box, which reaches 2 units either side.</summary>
    static T Rock<T>(float x) where T : MonoBehaviour
    {
        GameObject rock = new GameObject("Rock");
        // The capsule centre sits at 0.1 + 0.4 = 0.5 with height 1, so the capsule spans y 0 to 1
        // and rests on a floor whose top is at 0.
        rock.transform.position = new Vector3(x, 0.1f, 0f);
        CharacterController controller = rock.AddComponent<CharacterController>();
        controller.radius = 0.45f;
        controller.height = 1f;
        controller.center = new Vector3(0f, 0.4f, 0f);
        rock.AddComponent<Rigidbody>().isKinematic = true;
        rock.AddComponent<AudioSource>();
        GameObject reach = new GameObject("Reach");
        reach.transform.parent = rock.transform;
        reach.transform.localPosition = Vector3.zero;
        BoxCollider box = reach.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 0.4f, 0f);
        // At x 3 the box covers x 1 to 5, so a hero placed at 1.8 starts inside it.
        box.size = new Vector3(4f, 1f, 4f);
        // The script goes on the child, so tests reach the body through transform.parent and the
        // AudioSource through GetComponentInParent.
        return reach.AddComponent<T>();
    }

    [Fact]
    public void J08_ActivateFacingTheRockPushesItAndOverTheGapItFalls()
    {
        Boot();
        PlayerMovement hero = null;
        PushableActivation rock = null;
        LoadLevel(() =>
        {
            hero = HeroAt(1.8f);
            Box("Floor", -10f, -1f, 6f, 0f);
            Box("Floor below the gap", 6f, -6f, 20f, -5f);
            rock = Rock<PushableActivation>(3f);
            rock.gravity = 20f;
            rock.pushRock = rock.GetComponentInParent<AudioSource>();
            // Both particle fields point at the child itself, which is given a ParticleSystem on
            // the next line.
            rock.particles1 = rock.particles2 = rock.gameObject;
            rock.gameObject.AddComponent<ParticleSystem>();
            // The two vertices bound the same local box as the controller: radius 0.45 across, and
            // y from -0.1 to 0.9 (centre 0.4, height 1).
            rock.colliderMesh = new Mesh { vertices = new[] { new Vector3(-0.45f, -0.1f, -0.45f), new Vector3(0.45f, 0.9f, 0.45f) } };
            // The body's PushableBehaviour shares the same AudioSource, so the volume assertions
            // read one object.
            rock.transform.parent.gameObject.AddComponent<PushableBehaviour>().pushRock = rock.pushRock;
        });
        Transform body = rock.transform.parent;

        Host.RunSeconds(0.1f);
        Tap(KeyCode.Space);
        Assert.Equal(PlayerMovement.PlayerState.PUSH_START, hero.playerState);
        Host.RunSeconds(1f);
        Assert.Equal(PlayerMovement.PlayerState.PUSH_PULL, hero.playerState);

        Host.Press(KeyCode.RightArrow);
        Host.RunSeconds(2f);
        // Two seconds of pushing right moves the body from 3 to between 4 and 5, still short of
        // the floor edge at 6.
        Assert.InRange(body.position.x, 4f, 5f);
        Assert.Equal(body.position.x - 1f, hero.transform.position.x, 3);
        Assert.Equal(1f, rock.pushRock.volume);

        // Over the gap the rock is let go: the push ends and the rock falls to the floor below.
        for (int i = 0; i < 120 && body.GetComponent<CharacterController>().enabled; i++) Host.Frame();
        Host.Release(KeyCode.RightArrow);
        Assert.Equal(PlayerMovement.PlayerState.PUSH_END, hero.playerState);
        Assert.False(body.GetComponent<Rigidbody>().isKinematic);
        Host.RunSeconds(2f);
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);
        // With its bottom 0.1 below its position, a body resting on the lower floor (top -5) sits
        // near -4.9, and the range allows 0.05 either way.
        Assert.InRange(body.position.y, -4.95f, -4.85f);
        Assert.Equal(0f, rock.pushRock.volume);
        // The hero stays on the upper floor, which ends at x 6.
        Assert.True(hero.transform.position.x < 6f);
    }

    [Fact]
    public void J09_PullingTheDoorRockPastItsDistanceRunsItsCutscene()
    {
        Boot();
        PlayerMovement hero = null;
        RuinPullDoorActivation rock = null;
        LoadLevel(() =>
        {
            hero = HeroAt(1.8f);
            Box("Floor", -10f, -1f, 10f, 0f);
            rock = Rock<RuinPullDoorActivation>(3f);
            rock.direction = RuinPullDoorActivation.Direction.LEFT;
            rock.gravity = 20f;
            rock.pushRock = rock.GetComponentInParent<AudioSource>();
            // Pulled left from x 3, the rock crosses this distance at x 1.5, which is why the
            // final position is asserted between 1.4 and 1.5.
            rock.activationDistance = 1.5f;
            rock.cutscene = new GameObject("Door cutscene");
            rock.cutscene.SetActive(false);
        });

        Host.RunSeconds(0.1f);
        Tap(KeyCode.Space);
        Host.RunSeconds(1f);
        Host.Press(KeyCode.LeftArrow);
        Host.RunSeconds(1f);
        Assert.Equal(PlayerMovement.PlayerState.PUSH_PULL, hero.playerState);
        // After one second of pulling the distance is not yet reached, so the cutscene is still
        // off.
        Assert.False(rock.cutscene.activeSelf);
        // While pulling, the hero keeps one unit left of the rock, checked to three decimals.
        Assert.Equal(rock.transform.position.x - 1f, hero.transform.position.x, 3);

        Host.RunSeconds(1.5f);
        Host.Release(KeyCode.LeftArrow);
        Assert.True(rock.cutscene.activeSelf);
        Assert.InRange(rock.transform.position.x, 1.4f, 1.5f);
        Host.RunSeconds(1f);
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);

        // The rock is done: Activate grabs it no more.
        Tap(KeyCode.Space);
        // The hero is still STANDING after the tap, so no push state was entered.
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);
    }

    [Fact]
    public void J10_MountainRockTravelsItsTrackAndEnablesTheCutsceneAtItsEnd()
    {
        Boot();
        PlayerMovement hero = null;
        MountainPullBlock rock = null;
        LoadLevel(() =>
        {
            hero = HeroAt(1.8f);
            Box("Floor", -10f, -1f, 10f, 0f);
            rock = Rock<MountainPullBlock>(3f);
            rock.startingPosition = MountainPullBlock.BlockPosition.LEFT;
            rock.gravity = 20f;
            rock.pushRock = rock.GetComponentInParent<AudioSource>();
            // Starting at x 3 with a distance of 2, the rock must stop exactly at x 5, which is
            // asserted to four decimals after three seconds of pulling.
            rock.activationDistance = 2f;
            rock.leftCutscene = Box("Left cutscene", 0f, 0f, 1f, 2f);
            rock.rightCutscene = Box("Right cutscene", 6f, 0f, 7f, 2f);
            foreach (GameObject cutscene in new[] { rock.leftCutscene, rock.rightCutscene })
            {
                cutscene.GetComponent<Collider>().isTrigger = true;
                // Both trigger colliders start disabled, so the assertions below show that only
                // the right one was switched on when the track ended on that side.
                cutscene.GetComponent<Collider>().enabled = false;
            }
        });

        Host.RunSeconds(0.1f);
        Tap(KeyCode.Space);
        Host.RunSeconds(1f);
        Host.Press(KeyCode.RightArrow);
        Host.RunSeconds(3f);
        Host.Release(KeyCode.RightArrow);
        Assert.Equal(5f, rock.transform.position.x, 4);
        Assert.True(rock.rightCutscene.GetComponent<Collider>().enabled);
        Assert.False(rock.leftCutscene.GetComponent<Collider>().enabled);
        Host.RunSeconds(1f);
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);
    }
}
