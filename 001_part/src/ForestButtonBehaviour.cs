/*
 * Floor button that, when lowered, locks player control, eases itself 0.1 units down, toggles the
 * active state of campfires, shadows and walls, runs the cutscene and, after particleInterval
 * seconds, toggles the particle emitters. Raising only eases it back up. Because objects and
 * emitters are toggled rather than set, a second lowering reverses the first.
 */
using UnityEngine;
using System.Collections;

public class ForestButtonBehaviour : Activable
{
    // Activate the campfires
    public GameObject[] campfires;
    // Activate the shadows
    public GameObject[] shadows;
    // Particle rate
    public float particleEmissionRate;
    // Particles (plant growth)
    public GameObject[] particles;
    // Walls
    public GameObject[] walls;
    // Time interval between particle activation and campfire activation
    public float particleInterval;
    // Cutscene
    public CutsceneTrigger cutscene;

    // Button original position
    private Vector3 buttonRoot;

    private void Awake()
    {
        // Awake records the raised position, and both easing coroutines work from it.
        buttonRoot = transform.position;
    }

    public void LowerButton()
    {
        StartCoroutine(LowerButtonCoroutine());
    }

    IEnumerator LowerButtonCoroutine()
    {
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);

        Vector3 newPosition = buttonRoot;
        newPosition.y -= 0.1f;
        float progress = 0;

        for (float time = 1.0f; time > 0; time -= Time.deltaTime) {
            // Cosine easing: time runs from 1 down to 0, so progress is 0 at time 1, 0.5 at time
            // 0.5, and approaches 1. The loop ends once time reaches zero or below, which leaves
            // the button within one frame's step of the end point.
            progress = 0.5f + (Mathf.Cos(time*Mathf.PI)/2);
            gameObject.transform.position = Vector3.Lerp(buttonRoot, newPosition, progress);
            yield return null;
        }
        
        foreach (GameObject campfire in campfires) {
            campfire.SetActive(!campfire.activeInHierarchy);
        }
        foreach (GameObject shadow in shadows) {
            shadow.SetActive(!shadow.activeInHierarchy);
        }
        foreach (GameObject wall in walls) {
            wall.SetActive(!wall.activeInHierarchy);
        }

        cutscene.Run();

        yield return new WaitForSeconds(particleInterval);

        foreach (GameObject particle in particles) {
            // An emitter with any positive rate is switched off, and one at zero or below is
            // switched on at particleEmissionRate.
            if (particle.GetComponent<ParticleSystem>().emissionRate > 0)
                particle.GetComponent<ParticleSystem>().emissionRate = 0;
            else
                particle.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
        }
    }

    public void RaiseButton()
    {
        StartCoroutine(RaiseButtonCoroutine());
    }

    IEnumerator RaiseButtonCoroutine()
    {
        Vector3 newPosition = buttonRoot;
        newPosition.y -= 0.1f;
        float progress = 0;

        for (float time = 1.0f; time > 0; time -= Time.deltaTime) {
            progress = 0.5f + (Mathf.Cos(time*Mathf.PI) / 2);
            gameObject.transform.position = Vector3.Lerp(newPosition, buttonRoot, progress);
            yield return null;
        }
    }
}
