/*
 * Checks CameraControl in a level with a weightless hero. The camera keeps its distance offset
 * from the hero, stops at bounds, flies to a focus point and back, and shakes around its rest
 * position before settling. Near compares positions within 0.01 and prints both positions on
 * failure.
 */
using UnityEngine;
using Xunit;

public class CameraTests : Scene
{
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual); }

    [Fact]
    public void J06_CameraFollowsKeepsToBoundsFocusesAndShakes()
    {
        Boot();
        PlayerMovement hero = null;
        CameraControl cam = null;
        LoadLevel(() =>
        {
            hero = Hero();
            hero.gravity = 0f;
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            cam = camera.AddComponent<CameraControl>();
            cam.distance = new Vector3(0f, 1f, -10f);
            cam.velocityWeights = new Vector2(0.5f, 0.2f);
            cam.velocityTimeSpeed = 0.1f;
            cam.baseCameraSmooth = 0.1f;
        });
        // The offset (0, 1, -10) from a hero at the origin gives this start, with no frames run.
        Near(new Vector3(0f, 1f, -10f), cam.transform.position);

        hero.transform.position = new Vector3(5f, 2f, 0f);
        Host.RunSeconds(3f);
        // The hero at (5, 2, 0) plus the offset gives (5, 3, -10) once the smoothing has settled.
        Near(new Vector3(5f, 3f, -10f), cam.transform.position);

        // What a CameraBounds zone does when the hero enters it.
        cam.SetBounds(-2f, 3f);
        Host.RunSeconds(2f);
        // With an upper bound of 3, the camera stops at x 3 while the hero stays at 5.
        Near(new Vector3(3f, 3f, -10f), cam.transform.position);
        cam.RemoveBounds();
        // RemoveBounds puts the camera back on the hero at once, without running a frame.
        Near(new Vector3(5f, 3f, -10f), cam.transform.position);

        cam.FocusCamera(1f, 1f, new Vector3(25f, 3f, -10f));
        Host.RunSeconds(0.5f);
        // Halfway from x 5 to x 25 is 15; half a second in, the camera is expected within 2 of
        // that.
        Assert.InRange(cam.transform.position.x, 13f, 17f);
        Host.RunSeconds(1f);
        Near(new Vector3(25f, 3f, -10f), cam.transform.position);
        Host.RunSeconds(3f);
        // Three more seconds bring the camera back to the hero.
        Near(new Vector3(5f, 3f, -10f), cam.transform.position);

        cam.ShakeCamera(0.5f, 1f);
        float largest = 0f;
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            largest = Mathf.Max(largest, Vector3.Distance(cam.transform.position, new Vector3(5f, 3f, -10f)));
        }
        // The shake must move the camera by more than 0.01 and by no more than its intensity of
        // 0.5.
        Assert.InRange(largest, 0.01f, 0.5f);
        Host.RunSeconds(3f);
        Near(new Vector3(5f, 3f, -10f), cam.transform.position);
    }
}
