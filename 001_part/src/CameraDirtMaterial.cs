using UnityEngine;

public class CameraDirtMaterial : MonoBehaviour {
    public Renderer rend;
    public Light[] lights;
    Vector2 offset;
    public GameObject player;
    
    void Update () {
        // Starting at 999 means that with no lights the dirt is fully transparent.
        float closestLightDistance = 999;
        float speed;

        // Get the closest light to the player
        for ( int i = 0; i < lights.Length; i++ ) {
            float distance = Vector3.Distance(player.transform.position, lights[i].transform.position);

            if (distance < closestLightDistance) {
                closestLightDistance = distance;
            }
        }

        // Set opacity depending on the distance of the closest light
        Color newColor = new Color(1, 1, 1, Mathf.Lerp(0.1f, 0f, closestLightDistance/3));
        // Reading .material gives this renderer its own material instance.
        rend.material.color = newColor;

        // Scroll the texture over time
        speed = Mathf.Clamp01(Mathf.Abs(player.GetComponent<PlayerMovement>().GetVelocity().x));
        offset.y += Time.deltaTime * 0.004f * speed * closestLightDistance/2;
        offset.x += Time.deltaTime * 0.002f * speed * closestLightDistance/2;
        rend.material.SetTextureOffset ("_MainTex", offset);
    }
}
