// Stand-in for Unity's UI package (UnityEngine.UI): an image that draws nothing.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        /// <summary>The shared material itself, not a copy.</summary>
        public Material material;
        public Color color;
    }
}
