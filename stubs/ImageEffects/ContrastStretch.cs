// Plain stand-in for Unity Standard Assets' image effect ContrastStretch (a camera post-effect): draws
// nothing; the game only turns it on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ContrastStretch : MonoBehaviour
    {
    }
}
