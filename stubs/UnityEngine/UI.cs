// Stand-in for the engine's UI components: Text, Image and InputField (UnityEngine.UI) and Canvas.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        string m_text = "";
        public string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    public class Image : MonoBehaviour
    {
        float m_fillAmount = 1f;
        public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
    }

    public class InputField : MonoBehaviour
    {
        string m_text = "";
        public string text { get { return m_text; } set { m_text = value ?? ""; } }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}
