/*
 * Moves the camera each physics step toward a chosen point, clamped to map or arena bounds. The
 * scene managers and the player are found lazily, and arena bounds are set once on the first
 * successful lookup. The point is the midpoint of the player and the clamped mouse on PC; on other
 * inputs it is the player's target, the boss or the player alone. The right stick adds up to one
 * unit on top. ShowPoint and Shake take over by clearing controled and give control back when they
 * finish; zoomMod is only stored and clamped here.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-location bounds that replace the generator's bounds in boss arenas.
/// </summary>
[System.Serializable]
public class CameraCustomSettings {
    public Locations location;
    public Vector2 minPosition, maxPosition;
}

public class CameraController : MonoBehaviour {

    private Transform target;        
    /// <summary>
    /// Set in Awake on the instance that is kept.
    /// </summary>
    public static CameraController Instance;

    public float camOffset_Z = -10f;
    /// <summary>
    /// Lerp factor per step is smooth × 30 × deltaTime: 0.25 at a 0.02 s step closes 15 percent of
    /// the remaining distance.
    /// </summary>
    public float smooth=0.25f;

    /// <summary>
    /// Kept within [-0.35, 0.65] by ScrollAdd and ScrollSet.
    /// </summary>
    public float zoomMod;

    /// <summary>
    /// On non-PC input, centres the view between the player and its playerTarget.
    /// </summary>
    public bool smartCamera = true;

    public bool clampCamera;

    /// <summary>
    /// When false, Shake does nothing.
    /// </summary>
    public bool shake;

    public bool useBossArenaOffset = true;

    public bool dialogueOffset = false;

    public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration blur;

    /// <summary>
    /// Clamp bounds; outside boss arenas they are rewritten every step from the map size.
    /// </summary>
    public Vector2 minPosition;
    private Vector2 maxPosition;

    GenerationManager GM;

    bool clampFounded;

    private const string adUnitIdStatic = "YOUR_AD_UNIT_ID_STATIC";
    private const string adUnitIdRewarded = "YOUR_AD_UNIT_ID_REWARDED";

    GameManager gameManager;
    private Camera cam;

    private Transform bossTransform;

    private PlayerController PC;

    public List<CameraCustomSettings> cameraDefaults;
    /// <summary>
    /// While false, FixedUpdate leaves the position alone apart from fixing z.
    /// </summary>
    public bool controled = true;
    private Vector2 targetPosition = new Vector2();
    private Vector2 lastPosition;

    private Vector2 stickOffset;

    /// <summary>
    /// Every CameraController other than the one FindObjectOfType returns destroys itself; the kept
    /// one snaps to the player.
    /// </summary>
    void Awake() {
        if(FindObjectOfType<CameraController>() != this) {
            Destroy(gameObject);
        } else {
            Instance = this;
            cam = GetComponent<Camera>();
            if(FindObjectOfType<PlayerController>()) {
                transform.position = FindObjectOfType<PlayerController>().transform.position;
            }
        }
    }

    void Start() {
        // Nudges the zoom by 0.1 at start; from 0 this gives 0.1.
        ScrollAdd(0.1f);
    }

    /// <summary>
    /// After a level load the dialogue shift is cleared and the camera snaps to the player.
    /// </summary>
    private void OnLevelWasLoaded(int level) {
        dialogueOffset = false;
        if (FindObjectOfType<PlayerController>()) {
            transform.position = FindObjectOfType<PlayerController>().transform.position;
        }
    }

    void Update() {

        if(Input.GetAxis("Mouse ScrollWheel") != 0f) {
            // Scrolling the wheel forward gives a positive axis, which lowers zoomMod.
            ScrollAdd(-Input.GetAxis("Mouse ScrollWheel")); 
        }

    }

    public void ScrollAdd(float value) {
        zoomMod += value;
        zoomMod = Mathf.Clamp(zoomMod, -0.35f, 0.65f);
    }

    public void ScrollSet(float value) {
        zoomMod = Mathf.Clamp(value, -0.35f, 0.65f);
    }

    public float ScrollGet() {
        return zoomMod;
    }

    void FixedUpdate() {

        // Initialisation runs only while gameManager is null. Arena bounds come from the generator
        // and are then replaced by any cameraDefaults entry for the current location, the last
        // match winning.
        if (gameManager == null) {
            gameManager = FindObjectOfType<GameManager>();

            if (!gameManager) { return; }

            GM = FindObjectOfType<GenerationManager>();

            if (gameManager.BossArena) {

                minPosition = GM.minPosition;
                maxPosition = GM.maxPosition;

                foreach(CameraCustomSettings cCS in cameraDefaults.ToArray()) {

                    if (cCS.location == gameManager.location) {

                        minPosition = cCS.minPosition;
                        maxPosition = cCS.maxPosition;

                    }

                }

                // Without a Boss-tagged object the player stands in as the boss, so the midpoint
                // below is just the player.
                if (bossTransform == null) {
                    if (!GameObject.FindGameObjectWithTag("Boss")) {
                        bossTransform = target;
                    } else {
                        bossTransform = GameObject.FindGameObjectWithTag("Boss").transform;
                        transform.position = bossTransform.position - Vector3.up;
                    }
                }

            }
        }

        if (!gameManager.BossArena) {

            // Outside arenas the bounds keep the view inside the generated map, with 1.5 times
            // orthographicSize as the assumed half-width. For size 5 on a 40-wide map, x is held
            // in [8.5, 30.5].
            minPosition.x = cam.orthographicSize * 1.5f + 1;
            minPosition.y = cam.orthographicSize + 1;
            maxPosition.x = GM.GEN.sizeX - 1 - cam.orthographicSize * 1.5f - 1;
            maxPosition.y = GM.GEN.sizeY - 1 - cam.orthographicSize - 1;

        }
        

        // Nothing moves while the death screen is shown.
        if (gameManager.screenState == GameManager.ScreenStates.DEATHSCREEN) { return; }

        // Until a Player-tagged object exists, the step ends here, leaving the camera still.
        if (target == null) {

            if(GameObject.FindGameObjectWithTag("Player")) {
                target = GameObject.FindGameObjectWithTag("Player").transform;
                gameManager = FindObjectOfType<GameManager>();
                GM = FindObjectOfType<GenerationManager>();
                PC = target.GetComponent<PlayerController>();

                if (!gameManager.BossArena || !useBossArenaOffset) {
                    transform.position = target.position;
                }
            } else {
                return;
            }

        }

        if (controled) {

            if (gameManager.inputType == GameManager.InputTypes.PC) {

                // MouseOffset returns the mouse point clamped to 2 units around the player, so the
                // view leads by up to 1 unit: player (10, 5) with mouse (14, 5) gives (11, 5).
                targetPosition = (Vector2)(target.position + (Vector3)MouseOffset()) / 2f;

            } else {

                if (PC.playerTarget != null && smartCamera) {
                    targetPosition = (target.position + PC.playerTarget.transform.position) / 2f;
                } else if (gameManager.BossArena && useBossArenaOffset) {
                    // The boss is looked up again when it is gone or inactive.
                    if (bossTransform == null || !bossTransform.gameObject.activeInHierarchy) {
                        if (!GameObject.FindGameObjectWithTag("Boss")) {
                            bossTransform = target;
                        } else {
                            bossTransform = GameObject.FindGameObjectWithTag("Boss").transform;
                            transform.position = bossTransform.position - Vector3.up;
                        }
                    }
                    targetPosition = (target.position + bossTransform.position) / 2f;
                } else {
                    targetPosition = target.position;
                }

            }

            // The stick vector is cut to length 1, so it adds at most 1 unit, on every input type.
            stickOffset = KeyBinding.Instance.playerActions.ActiveDevice.RightStick;
            if (stickOffset.magnitude > 1f) {
                stickOffset.Normalize();
            }

            targetPosition += stickOffset;

            // Clamping comes before the dialogue shift, so that shift can push x up to 3 units
            // past maxPosition.x.
            targetPosition.x = Mathf.Clamp(targetPosition.x, minPosition.x, maxPosition.x);
            targetPosition.y = Mathf.Clamp(targetPosition.y, minPosition.y, maxPosition.y);

            if (dialogueOffset) {
                targetPosition.x += 3f;
            }

            // Assigning a Vector2 to position sets z to 0, which the check below puts back to
            // camOffset_Z.
            transform.position = Vector2.Lerp(transform.position, targetPosition, smooth * 30 * Time.deltaTime);

        }

        if (transform.position.z != camOffset_Z) {
            transform.position = new Vector3(transform.position.x, transform.position.y, camOffset_Z);
        }
    }

    /// <summary>
    /// Returns the world mouse point clamped to a square of ±2 units around the target, not an
    /// offset from it.
    /// </summary>
    public Vector2 MouseOffset() {
        Vector3 mPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float maxOffset = 2f;
        mPosition.x = Mathf.Clamp(mPosition.x, target.position.x - maxOffset, target.position.x + maxOffset);
        mPosition.y = Mathf.Clamp(mPosition.y, target.position.y - maxOffset, target.position.y + maxOffset);

        return mPosition;
    }

    private IEnumerator tempCoroutinePoint;

    /// <summary>
    /// Stops any earlier ShowPoint run before starting a new one, so only the latest point is
    /// shown.
    /// </summary>
    public void ShowPoint(Vector2 point, float timeToMove, float timeToShow) {

        controled = false;

        if (tempCoroutinePoint != null) { StopCoroutine(tempCoroutinePoint); }

        tempCoroutinePoint = CoroutinePoint(point, timeToMove, timeToShow);

        StartCoroutine(tempCoroutinePoint);

    }

    /// <summary>
    /// timeToMove is the fraction of the remaining distance covered each frame: 0.1 covers 10
    /// percent, 1 jumps there, and 0 never arrives. Control comes back only after the timeToShow
    /// hold.
    /// </summary>
    private IEnumerator CoroutinePoint(Vector3 point, float timeToMove, float timeToShow) {

        point = new Vector3(point.x, point.y, camOffset_Z);

        while (Mathf.Abs(transform.position.x - point.x) > .1f || Mathf.Abs(transform.position.y - point.y) > .1f) {

            controled = false;

            transform.position = Vector3.Lerp(transform.position, point, timeToMove);
            Debug.Log("Camera to point: " + transform.position + " to " + point);
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("Camera to point done, waiting.");
        yield return new WaitForSeconds(timeToShow);

        controled = true;

    }

    /// <summary>
    /// Also stops a running shake, but it leaves the stored coroutine handles as they are.
    /// </summary>
    public void Stop() {

        StopAllCoroutines();
        controled = true;

    }

    private IEnumerator tempCoroutineShake;

    /// <summary>
    /// Duration is scaled by 0.8 and strength by 0.85. A shake still running is stopped and control
    /// restored so the new one can start.
    /// </summary>
    public void Shake(float time, float str, bool ignoreControlled = false) {

        if(shake) {
            if (tempCoroutineShake != null) {
                StopCoroutine(tempCoroutineShake);
                controled = true;
            }
            tempCoroutineShake = ShakeCoroutine(time * 0.8f, str * 0.85f, ignoreControlled);

            StartCoroutine(tempCoroutineShake);
        }

    }

    private IEnumerator ShakeCoroutine(float time, float str, bool ignoreControlled = false) {

        // If control is already taken, for example by ShowPoint, and ignoreControlled is false,
        // the shake is skipped.
        if (controled || ignoreControlled) {
            controled = false;

            float next = Time.time + time;

            Vector2 defPos = transform.position;

            // A wider view shakes harder: orthographicSize 6 multiplies the strength by 1.5.
            str *= 1f + (cam.orthographicSize) / 12f;

            while (next > Time.time) {

                // Each frame jitters around the starting position, with separate random draws for
                // x and y, each clamped to the bounds.
                targetPosition = defPos;

                targetPosition.x = Mathf.Clamp(targetPosition.x + (Random.insideUnitCircle * str).x, minPosition.x, maxPosition.x);
                targetPosition.y = Mathf.Clamp(targetPosition.y + (Random.insideUnitCircle * str).y, minPosition.y, maxPosition.y);

                // A Lerp factor of 1 places the camera exactly on the jittered point.
                transform.position = Vector2.Lerp(transform.position, targetPosition, 1f);

                if (transform.position.z != camOffset_Z) {
                    transform.position = new Vector3(transform.position.x, transform.position.y, camOffset_Z);
                }

                // Pausing with timeScale 0 ends the shake early, because Time.time no longer
                // advances.
                if (Time.timeScale == 0f) { break; }

                yield return new WaitForEndOfFrame();
            }
            
            controled = true;
        }
        // An ended shake has nothing left for the next one to stop.
        tempCoroutineShake = null;
    }
}
