// Stand-in for Unity's UI parts (UnityEngine.UI, TMPro) and UnityEngine.Audio: only what the
// scripts use; a change that would show on screen is printed.
namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set { _interactable = value; Show("interactable " + value); }
        }
    }

    public class GridLayoutGroup : Behaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        private string _text = "";

        public string text
        {
            get => _text;
            set { _text = value; Show("text " + value); }
        }
    }
}

namespace UnityEngine.Audio
{
    // Placeholder: only its namespace is used.
    public class AudioMixer : Object { }
}
