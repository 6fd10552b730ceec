/*
 * Drives each ambient component in one built level and checks what it leaves behind after frames
 * run: light intensities, a windmill's angle, lights switched by camera distance, a dirt overlay's
 * colour and offset, weather and eye positions, water bobbing, and clips started on load. Build is
 * handed to LoadLevel, so the second load in the final loop rebuilds every object and reassigns
 * the fields to the new ones.
 */
using UnityEngine;
using Xunit;

public class AmbientTests : Scene
{
    PlayerMovement hero;
    Light torch, candle, near, far;
    CemeteryLightFlicker cemetery;
    Renderer lightmap, dirt;
    GameObject cam, windmill, weather, eye, water;

    /// <summary>
    /// Creates a named object with the given component types and places it; the test reaches the
    /// components through GetComponent.
    /// </summary>
    static GameObject Make(string name, Vector3 at, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.position = at;
        return go;
    }

    void Build()
    {
        hero = Hero();
        // With gravity off, only the velocity set in the test moves the hero.
        hero.gravity = 0f;
        cam = Make("Main Camera", new Vector3(0f, 0f, -10f));
        windmill = Make("Windmill", Vector3.zero, typeof(WindmillRotation));
        // At 90 degrees a second, the 120 frames sampled for the torch turn the windmill to 180
        // degrees on z. The test checks that angle to one decimal.
        windmill.GetComponent<WindmillRotation>().speed = 90f;
        LightFlicker flicker = Make("Torch", Vector3.zero, typeof(Light), typeof(LightFlicker)).GetComponent<LightFlicker>();
        flicker.maxIntensity = 2f;
        flicker.variationSpeed = 3f;
        torch = flicker.GetComponent<Light>();
        cemetery = Make("Candle", Vector3.zero, typeof(Light), typeof(CemeteryLightFlicker)).GetComponent<CemeteryLightFlicker>();
        cemetery.minIntensity = 0.5f;
        cemetery.maxIntensity = 1.5f;
        cemetery.frequency = 3f;
        candle = cemetery.GetComponent<Light>();
        near = Make("Near", new Vector3(1f, 0f, 0f), typeof(Light)).GetComponent<Light>();
        // Near is 1 unit and Far 50 units along x from the origin. Measured in 3D from the camera
        // at z -10, Near is about 10.05 away, just over distanceForOn. The expectation that Near
        // is lit therefore holds only if depth is left out of the distance.
        far = Make("Far", new Vector3(50f, 0f, 0f), typeof(Light)).GetComponent<Light>();
        DisableLightByDistance distance = Make("Lights", Vector3.zero, typeof(DisableLightByDistance)).GetComponent<DisableLightByDistance>();
        distance.lights = new[] { near, far };
        distance.distanceForOn = 10f;
        distance.cam = cam;
        DesertLightmapVariation variation = Make("Dune", Vector3.zero, typeof(Renderer), typeof(DesertLightmapVariation)).GetComponent<DesertLightmapVariation>();
        variation.minIntensity = 0.3f;
        variation.maxIntensity = 0.9f;
        variation.frequency = 2f;
        lightmap = variation.GetComponent<Renderer>();
        CameraDirtMaterial camDirt = Make("Dirt", Vector3.zero, typeof(Renderer), typeof(CameraDirtMaterial)).GetComponent<CameraDirtMaterial>();
        // The same renderer goes into the component and into the dirt field, so the test reads the
        // material the component changes.
        camDirt.rend = dirt = camDirt.GetComponent<Renderer>();
        camDirt.lights = new[] { near };
        camDirt.player = hero.gameObject;
        weather = Make("Rain", Vector3.zero, typeof(WeatherFollowPlayer));
        weather.GetComponent<WeatherFollowPlayer>().distance = new Vector3(0f, 5f, 0f);
        // The eye starts at its parent's centre, so its later local position is its whole offset,
        // which must stay inside the 0.2 radius.
        GameObject face = Make("Face", new Vector3(0f, 3f, 0f));
        eye = Make("Eye", new Vector3(0f, 3f, 0f), typeof(EyeFollow));
        eye.transform.parent = face.transform;
        eye.GetComponent<EyeFollow>().radius = 0.2f;
        water = Make("Water", new Vector3(0f, -2f, 0f), typeof(WaterBehaviour));
        Make("Bird", Vector3.zero, typeof(tk2dSpriteAnimator), typeof(PlayAnimationOnAwake)).GetComponent<tk2dSpriteAnimator>().defaultClip = "flutter";
        Make("Corpse", Vector3.zero, typeof(Animation), typeof(AnimationAtRandomPoint)).GetComponent<AnimationAtRandomPoint>().animationName = "sway";
    }

    /// <summary>The lowest and highest value over two seconds of frames.</summary>
    static Vector2 Range(System.Func<float> value)
    {
        // Starting at (MaxValue, MinValue) lets the first sample replace both ends. After that, x
        // carries the minimum and y the maximum, so the Vector2 is a pair and not a point.
        Vector2 range = new Vector2(float.MaxValue, float.MinValue);
        for (int i = 0; i < 120; i++)
        {
            Host.Frame();
            // Both reads come after the same frame, so they see one state.
            range = new Vector2(Mathf.Min(range.x, value()), Mathf.Max(range.y, value()));
        }
        return range;
    }

    [Fact]
    public void J33_AmbientEffectsChangeLightsRotationsAndMaterialsOverFrames()
    {
        Boot();
        LoadLevel(Build);
        // PlayAnimationOnAwake is expected to have started the animator's defaultClip by the time
        // the level is loaded.
        Assert.Equal("flutter", GameObject.Find("Bird").GetComponent<tk2dSpriteAnimator>().currentClip);
        Assert.InRange(GameObject.Find("Corpse").GetComponent<Animation>()["sway"].time, 0f, 1f);
        // From here the hero moves one unit a second to the right; the dirt offset and weather
        // checks below depend on that motion.
        hero.velocity = new Vector3(1f, 0f, 0f);

        Vector2 torchRange = Range(() => torch.intensity);
        // Intensity must stay between 0 and the flicker's maxIntensity of 2, and spread by more
        // than 0.5 over the two seconds.
        Assert.True(torchRange.x >= 0f && torchRange.y <= 2f && torchRange.y - torchRange.x > 0.5f);
        Assert.Equal(180f, windmill.transform.rotation.eulerAngles.z, 1);
        Assert.True(near.enabled);
        Assert.False(far.enabled);
        Assert.InRange(dirt.material.color.a, 0.01f, 0.1f);
        Assert.True(dirt.material.GetTextureOffset("_MainTex").x > 0f);
        // The weather keeps its (0, 5, 0) offset from the hero exactly, even while he moves.
        Assert.Equal(hero.transform.position + new Vector3(0f, 5f, 0f), weather.transform.position);
        // A local y below -0.1 means the eye looks downward, and its offset never exceeds the 0.2
        // radius.
        Assert.True(eye.transform.localPosition.y < -0.1f && eye.transform.localPosition.magnitude <= 0.2f);
        // The water has moved from its start at (0, -2, 0), but by no more than 0.15.
        Assert.InRange(Vector3.Distance(water.transform.position, new Vector3(0f, -2f, 0f)), 0.001f, 0.15f);

        // The cemetery light rests at its minimum until activated, then flickers, then eases back.
        Assert.Equal(0.5f, candle.intensity);
        cemetery.Activate();
        Vector2 candleRange = Range(() => candle.intensity);
        Assert.True(candleRange.y - candleRange.x > 0.5f);
        // The second Activate is what starts the ease back. Two seconds later the candle is at
        // minIntensity 0.5, to three decimals.
        cemetery.Activate();
        Host.RunSeconds(2f);
        Assert.Equal(0.5f, candle.intensity, 3);

        weather.GetComponent<WeatherFollowPlayer>().Activate();
        // Activate is expected to turn the weather 180 degrees about y at once, with no frame run.
        Assert.Equal(180f, weather.transform.rotation.eulerAngles.y, 1);
        // With the camera at x 50, Far lines up with it in x and Near is 49 units off, so a single
        // frame swaps which light is on.
        cam.transform.position = new Vector3(50f, 0f, -10f);
        Host.Frame();
        Assert.False(near.enabled);
        Assert.True(far.enabled);

        // The lightmaps vary, and go on varying when the level is loaded again.
        for (int load = 0; load < 2; load++)
        {
            // The reload runs Build again, so lightmap now refers to the new Dune renderer, and
            // the check covers a freshly loaded component.
            if (load > 0) LoadLevel(Build);
            Vector2 grey = Range(() => lightmap.material.color.r);
            // The red channel must stay between minIntensity 0.3 and maxIntensity 0.9, and swing
            // by more than 0.3.
            Assert.True(grey.x >= 0.3f && grey.y <= 0.9f && grey.y - grey.x > 0.3f);
        }
    }
}
