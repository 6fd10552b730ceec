// Stand-in for 2D Toolkit's sprites: tk2dBaseSprite and tk2dSprite keep their colour; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
}

public class tk2dSprite : tk2dBaseSprite
{
}
