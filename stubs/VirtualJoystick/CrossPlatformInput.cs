// Plain stand-in for Unity Standard Assets' CrossPlatformInput: the game only imports the namespace
// (CameraController.cs) and uses none of its members; this empty class makes the namespace exist.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
    }
}
