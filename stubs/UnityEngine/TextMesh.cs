// Stand-in for UnityEngine.TextMesh (the Unity engine is not part of this project).
// Nothing is drawn: the text is laid out around the object's position as lines of characters of one
// width, a line being characterSize × 1.6 units high (a 16-point font at Unity's 0.1 unit a point) and
// a character half as wide. That layout gives the bounds of the MeshRenderer beside it.
namespace UnityEngine
{
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        const float LineHeight = 1.6f;
        const float CharacterWidth = LineHeight * 0.5f;

        public string text { get; set; } = "";
        public Font font { get; set; }
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;

        internal Bounds LocalBounds()
        {
            if (string.IsNullOrEmpty(text)) return new Bounds(Vector3.zero, Vector3.zero);
            var lines = text.Split('\n');
            int longest = 0;
            foreach (var line in lines) longest = Mathf.Max(longest, line.Length);
            return new Bounds(Vector3.zero, new Vector3(longest * CharacterWidth * characterSize, lines.Length * LineHeight * characterSize, 0f));
        }
    }
}
