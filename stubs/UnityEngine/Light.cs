// Stand-in for Unity's UnityEngine.Light: it keeps the values the scripts set; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
    }
}
