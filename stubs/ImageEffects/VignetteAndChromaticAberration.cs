// Plain stand-in for Unity Standard Assets' image effect VignetteAndChromaticAberration (a camera
// post-effect): draws nothing; the game only holds a reference to it.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
    }
}
