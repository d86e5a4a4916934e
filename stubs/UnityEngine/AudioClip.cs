// Stand-in for the Unity engine: AudioClip, a placeholder asset (nothing is played).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }
}
