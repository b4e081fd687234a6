// Plain stand-in for the text-mesh package's TMPro.TextMeshPro (the 3D text that SkeletonManager
// writes its score, word and banner into): it keeps the text and its colour; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 36f;
    }
}
