using UnityEngine;

/// <summary>Level pieces as a level holds them: solid boxes, trigger volumes and the main camera.</summary>
public abstract class Level : Scene
{
    /// <summary>A solid box from (x0, y0) to (x1, y1), 4 deep, centred on z = 0.</summary>
    protected static GameObject Box(string name, float x0, float y0, float x1, float y1)
    {
        GameObject box = new GameObject(name);
        box.transform.position = new Vector3((x0 + x1) / 2f, (y0 + y1) / 2f, 0f);
        box.AddComponent<BoxCollider>().size = new Vector3(x1 - x0, y1 - y0, 4f);
        return box;
    }

    /// <summary>A trigger volume with the script T.</summary>
    protected static T Trigger<T>(float x0, float y0, float x1, float y1) where T : Component
    {
        GameObject volume = Box(typeof(T).Name, x0, y0, x1, y1);
        volume.GetComponent<BoxCollider>().isTrigger = true;
        return volume.AddComponent<T>();
    }

    /// <summary>The hero standing on the floor at x, with the camera that follows it.</summary>
    protected static PlayerMovement HeroAt(float x)
    {
        PlayerMovement hero = Hero();
        hero.transform.position = new Vector3(x, 1f, 0f);
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<CameraControl>();
        return hero;
    }
}
