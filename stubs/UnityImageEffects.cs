// Stand-in for the standard assets' blur image effect (UnityStandardAssets.ImageEffects): no renderer, it keeps its settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour { public float blurSize = 3f; }
}
