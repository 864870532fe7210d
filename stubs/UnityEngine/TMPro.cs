// Stand-in for TextMesh Pro: the text is kept, not drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text { get; set; }
    }
}
