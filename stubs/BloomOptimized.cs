// Stand-in for the standard-assets image effect UnityStandardAssets.ImageEffects.BloomOptimized:
// nothing is rendered; it holds the threshold and intensity that the scripts set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float threshold = 0.25f;
        public float intensity = 0.75f;
    }
}
