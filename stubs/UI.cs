// Stand-in for the Unity engine, written for this project: the UI types (UnityEngine.UI) and the
// event system (UnityEngine.EventSystems), state only; there is no UI ray casting.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        [SerializeField] float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour { }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.EventSystems
{
    // Always there; the pointer is never over UI and nothing is selected.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; } = new EventSystem();
        public GameObject currentSelectedGameObject => null;
        public bool IsPointerOverGameObject() => false;
    }
}
