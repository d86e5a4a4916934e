/*
 * Clears to a solid colour on the first rendered frame; after that, unless isDynamic is set, it
 * clears depth only and keeps earlier pixels.
 */
using UnityEngine;


public class FogOfWarMode : MonoBehaviour {

  public bool isDynamic;
  Camera _camera;
  
  void Start () {
    _camera = GetComponent<Camera>();
    _camera.clearFlags = CameraClearFlags.SolidColor;
  }
  
  void OnPostRender() {
    if (! isDynamic) _camera.clearFlags = CameraClearFlags.Depth;
  }

}
