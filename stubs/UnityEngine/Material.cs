// Stand-in for UnityEngine.Material (the Unity engine is not part of this project).
// Nothing is drawn: a material holds its texture and colour.
namespace UnityEngine
{
    public class Material : Object
    {
        // A blank material, as a placeholder asset.
        internal Material()
        {
            color = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
        }

        public Texture mainTexture { get; set; }
        public Color color { get; set; }
    }
}
