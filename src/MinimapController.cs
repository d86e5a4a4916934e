/*
 * Drives the minimap camera's zoom and keeps its follower inside the generated map. On start and
 * after each zoom button, the zoom is clamped, saved and turned into the follower's border.
 */
using UnityEngine;

public class MinimapController : MonoBehaviour
{

    public FollowForCharacter _ffc;
    private GenerationManager GenM;
    Camera cam;
    float currentFov = 11f;
    public float minFov = 6f;
    public float maxFov = 14f;

    void Start() {
        GenM = FindObjectOfType<GenerationManager>();
        cam = GetComponentInChildren<Camera>();
        // The saved zoom, or 10 when none is saved, replaces the field's initial value.
        currentFov = FileBasedPrefs.GetFloat("currentFov", 10f);
        UpdateMapBorder();
    }

    void UpdateMapBorder(){
        currentFov = Mathf.Clamp(currentFov, minFov, maxFov);
        cam.orthographicSize = currentFov;
        FileBasedPrefs.SetFloat("currentFov", currentFov);

        if (_ffc){
            _ffc.useBorder = true;
            _ffc.minBorder.x = cam.orthographicSize;
            _ffc.minBorder.y = cam.orthographicSize;
            // For example, size 10 on a map 100 wide lets the camera x run from 10 to 85.
            _ffc.maxBorder.x = GenM.GEN.sizeX - cam.orthographicSize * 1.5f;
            _ffc.maxBorder.y = GenM.GEN.sizeY - cam.orthographicSize * 1.5f;
        }
    }

    public void ButtonZoomIn() {
        // A smaller orthographic size shows less of the map. At minFov the step is clamped
        // straight back.
        currentFov--;
        UpdateMapBorder();
    }

    public void ButtonZoomOut() {
        currentFov++;
        UpdateMapBorder();
    }
}
