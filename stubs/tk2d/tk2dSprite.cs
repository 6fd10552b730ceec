// Stand-in for 2D Toolkit's sprites: tk2dSprite keeps its colour and sprite, tk2dSpriteAnimator its clip; nothing is drawn.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public Color color = Color.white;
    /// <summary>The name of the sprite shown, from the sprite collection.</summary>
    public string spriteName;

    public void SetSprite(string name) { spriteName = name; }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    /// <summary>The clip that Play() starts, as set in the inspector.</summary>
    public string defaultClip = "";
    /// <summary>The clip playing; null until the first Play.</summary>
    public string currentClip;

    public void Play() { Play(defaultClip); }

    public void Play(string name) { currentClip = name; }
}
