// Stand-in for the Unity engine: a UI image that only holds the texture it shows.
namespace UnityEngine.UI
{
    public class RawImage : MonoBehaviour
    {
        public Texture2D texture;
    }
}
