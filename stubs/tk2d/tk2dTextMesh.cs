// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData: a text mesh keeps its text, colour, font and spacing; nothing is drawn.
using UnityEngine;

public class tk2dFontData : Object
{
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public tk2dFontData font;
    public float Spacing;
}
