// Stand-in for Unity's UI, scene manager and TextMeshPro, not the real ones: only what src/ calls,
// plus the slider's wiring that a scene sets.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component { }

    public class Slider : Component
    {
        public float minValue, maxValue = 1f;
        public System.Action<float> onValueChanged;
        float current;

        // Setting it calls the handler when the value changes, as a drag would.
        public float value
        {
            get => current;
            set
            {
                value = System.Math.Clamp(value, minValue, maxValue);
                if (value == current) return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // The scene is built at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            if (!Engine.scenes.ContainsKey(sceneName)) throw new System.ArgumentException("no scene named " + sceneName);
            Engine.toLoad = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
