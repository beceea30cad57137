// Stand-in for the TextMeshPro package (TMPro): a UI text that shows nothing but its colour.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public Color color;
    }
}
