// Stand-in for Unity's UnityEngine.UI (Unity itself is not rebuilt): the fields of the UI parts
// that the game's scripts set and read. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        private float _fillAmount = 1f;

        public Sprite sprite;

        /// <summary>Kept between 0 and 1.</summary>
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = System.Math.Clamp(value, 0f, 1f);
        }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}
