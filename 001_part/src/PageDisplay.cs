/*
 * Toggles a page overlay. The first Activate passes the page to GameMaster and fades the sprite
 * and the first child's dark background in over two seconds; the next Activate fades both out.
 */
using System.Collections;
using UnityEngine;

public class PageDisplay : Activable {
	public int pageNumber;

    private bool activated = false;
    private tk2dSprite sprite;

    void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
        // Starts fully transparent, so the page is hidden until displayed.
        sprite.color = new Color(1, 1, 1, 0);
    }

    public override void Activate()
    {
		if(!activated)
		{
			StartCoroutine(DisplayPage());
		}
		else
		{
			StartCoroutine(HidePage());
		}

		activated = !activated;
    }

    IEnumerator DisplayPage()
    {
        GameMaster.GivePage(pageNumber);
        GameObject background = transform.GetChild(0).gameObject;
        
        float fade = 0;
        while (fade < 2)
        {
            // Min clamps the last step so fade lands exactly on 2. The sprite reaches alpha 1,
            // while the background peaks at 2/3.
            fade += Mathf.Min(Time.deltaTime, 2 - fade);

            sprite.color = new Color(1, 1, 1, fade / 2);
            background.GetComponent<Renderer>().material.color = new Color(0, 0, 0, fade / 3);
            yield return null;
        }
    }

    IEnumerator HidePage()
    {
        GameObject background = transform.GetChild(0).gameObject;
        
        float fade = 2;
        while (fade > 0)
        {
            fade -= Mathf.Min(Time.deltaTime, fade);

            sprite.color = new Color(1, 1, 1, fade / 2);
            background.GetComponent<Renderer>().material.color = new Color(0, 0, 0, fade / 3);
            yield return null;
        }
    }
}
