// Stand-in for URP's 2D light (UnityEngine.Experimental.Rendering.Universal.Light2D): its colour is kept.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : MonoBehaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
}
