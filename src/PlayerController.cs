/*
 * Drives the player character. Start keeps it across scene loads, wires it into GameManager, the
 * input manager and the main camera, restores the chosen skills from prefs and, when the creature
 * allows, its saved pet. Update gathers movement, eases the camera zoom, picks a facing (mouse aim
 * with target search, a held target, the right stick or the move direction) and ticks pets,
 * spawned mobs and the player. FixedUpdate then moves in that direction, re-aims on a timer, drops
 * stale targets and runs the AI physics ticks.
 */
using UnityEngine;

public class PlayerController : Controller {

    [Header("PlayerController")]
    Vector2 _direction;
    /// <summary>
    /// When this camera is destroyed, Update re-runs Init and the creature's Init.
    /// </summary>
    Camera cam;
    MovementArrows MA;
    public bool rotateToTarget;
    public bool autoTarget;
    public RightPanel RP;
    public GameObject targetCursor;
    GameObject tC;
    UltimateJoystick UJ;
    /// <summary>
    /// Counts consecutive PC aiming frames with no valid hit; at 24 the current target is released.
    /// </summary>
    int counterForResetTarget;
    /// <summary>
    /// Time after which FixedUpdate may auto-aim again, set 0.5 seconds ahead each time.
    /// </summary>
    float nextRotate;

    void Start(){
        // Init runs before LoadDefault, so the input manager already points at this controller
        // when the skill icons refresh.
        DontDestroyOnLoad(gameObject);
        Init();
        LoadDefault();

        if (_creature.checkPet)
            LoadPets();
    }

    void LoadDefault(){
        // Keys have the form curSkill<class>_<kind>: class 0 feeds the warrior fields through to 5
        // for the Necro fields, and kind is spd, str or spc. An unsaved key gives 0; for example,
        // "curSkill2_str" sets wizardSkill_Strength.
        warriorSkill_Speed = (WarriorSkillsSpeed)FileBasedPrefs.GetInt("curSkill0_spd", 0);
        warriorSkill_Strength = (WarriorSkillsStrength)FileBasedPrefs.GetInt("curSkill0_str", 0);
        warriorSkill_Special = (WarriorSkillsSpecial)FileBasedPrefs.GetInt("curSkill0_spc", 0);
        archerSkill_Speed = (ArcherSkillsSpeed)FileBasedPrefs.GetInt("curSkill1_spd", 0);
        archerSkill_Strength = (ArcherSkillsStrength)FileBasedPrefs.GetInt("curSkill1_str", 0);
        archerSkill_Special = (ArcherSkillsSpecial)FileBasedPrefs.GetInt("curSkill1_spc", 0);
        wizardSkill_Speed = (WizardSkillsSpeed)FileBasedPrefs.GetInt("curSkill2_spd", 0);
        wizardSkill_Strength = (WizardSkillsStrength)FileBasedPrefs.GetInt("curSkill2_str", 0);
        wizardSkill_Special = (WizardSkillsSpecial)FileBasedPrefs.GetInt("curSkill2_spc", 0);
        hunterSkill_Speed = (HunterSkillsSpeed)FileBasedPrefs.GetInt("curSkill3_spd", 0);
        hunterSkill_Strength = (HunterSkillsStrength)FileBasedPrefs.GetInt("curSkill3_str", 0);
        hunterSkill_Special = (HunterSkillsSpecial)FileBasedPrefs.GetInt("curSkill3_spc", 0);
        bersSkill_Speed = (BerserkerSkillsSpeed)FileBasedPrefs.GetInt("curSkill4_spd", 0);
        bersSkill_Strength = (BerserkerSkillsStrength)FileBasedPrefs.GetInt("curSkill4_str", 0);
        bersSkill_Special = (BerserkerSkillsSpecial)FileBasedPrefs.GetInt("curSkill4_spc", 0);
        NecroSPD = (NecromSkillSpeed)FileBasedPrefs.GetInt("curSkill5_spd", 0);
        NecroSTR = (NecromSkillStrength)FileBasedPrefs.GetInt("curSkill5_str", 0);
        NecroSPEC = (NecromSkillSpecial)FileBasedPrefs.GetInt("curSkill5_spc", 0);

        FindObjectOfType<PlayerInputManager>().UpdateSkillsIcons();
    }

    public void Init() {
        if (!GameManager.Instance){
            // Without an instance, the GameManager component on the object tagged GameController
            // is used.
            GameManager.Instance = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        }
		GameManager.Instance.GetComponent<PlayerInputManager>().PC = this;
        _creature = GetComponent<Character>();
        MA = FindObjectOfType<MovementArrows>();
        cam = Camera.main;
        if (cam) {
            // The camera starts at the character's normal FOV, and Update then eases it from
            // there.
            cam.orthographicSize = ((Character)_creature).FOV_normal;
        }
        RP = FindObjectOfType<RightPanel>();
        // Update calls Init each time the camera is lost, so the cursor is made only when there is
        // none (the last one went with its scene).
        if (!tC) {
            tC = Instantiate(targetCursor);
            tC.SetActive(false);
        }
        SetSpawnedMobsPositions();
    }

    /// <summary>
    /// Restores the pet saved for the current character. The key is "pet" plus curChar and the
    /// value is creatureID plus curChar, so with curChar 1 a pet W is stored as "W1" under "pet1".
    /// Entry i of AllPets is matched to PetsDB.Pets value i, so both must share the same order and
    /// the enum names must equal the creatureIDs. A match already in Pets stops without adding
    /// anything, and CheckPetsUiRightButton runs only when nothing matched.
    /// </summary>
    public void LoadPets(){
        //pets
        if (PetsDB.Instance == null)
        {
            // Loads the PetsDB prefab when no instance exists; Instance is checked again before
            // use.
            Instantiate(Resources.Load("PetsDB"));
        }

        if (PetsDB.Instance)
        {
            for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++)
            {
                if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), string.Empty) == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar", 0))
                {
                    if (Pets != null && Pets.Count > 0)
                    {
                        foreach (var curPet in Pets)
                        {
                            if (curPet && string.Equals(curPet.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString()))
                            {
                                return;
                            }
                        }
                    }

                    // The true argument goes to LoadPet; AddPet keeps temp false, so the pet
                    // persists across scenes.
                    AddPet(PetsDB.Instance.LoadPet((PetsDB.Pets)i, true));
                    return;
                }
            }
        }

        GameManager.Instance.CheckPetsUiRightButton();
    }

    /// <summary>
    /// Appends go to Pets and has it follow and target from this player. It is listed in the
    /// companion UI when a GameManager exists and, unless temp, kept across scene loads, after
    /// which the spawned mobs are repositioned.
    /// </summary>
    public void AddPet(GameObject go, bool temp = false){
        Pets.Add(go);
        Pets[Pets.Count - 1].GetComponent<AIController>().followTarget = transform;
        Pets[Pets.Count - 1].GetComponent<AIController>().firstTarget = true;
        Pets[Pets.Count - 1].GetComponent<AIController>().OverlapTargets(false);

        if (GameManager.Instance)
        {
            GameManager.Instance.PetUI.AddCompanion(Pets[Pets.Count - 1].GetComponent<Creature>(), Pets[Pets.Count - 1].GetComponent<Creature>().icon);
        }

        if (!temp)
        {
            DontDestroyOnLoad(Pets[Pets.Count - 1]);
            SetSpawnedMobsPositions(false);
        }
    }

    void Update(){
        // After the camera is lost, references are rebuilt before anything below uses cam.
        if (cam == null) {
            Init();
            _creature.Init();
        }

        if (GameManager.Instance.inputType == GameManager.InputTypes.STICK && !UJ){
            // The stick is looked up lazily, and only in stick mode.
            UJ = UltimateJoystick.GetUltimateJoystick("Movement");
        }

        if (GameManager.Instance.screenState == GameManager.ScreenStates.DEATHSCREEN)
        {
            // On the death screen nothing below runs: no input, facing, zoom or ticks.
            return;
        }

        if (RP && !RP.panelPress)
            anim.SetFloat("speedAttack", ((Character)_creature).AttackSpeed * attackSpeedMod);

        // Bindings take priority, and keyboard axes are read only when the bindings give zero.
        // Stick or arrow input is then added on top.
        _direction = KeyBinding.Instance.playerActions.Move;

        if (_direction == Vector2.zero){
            _direction.x += Input.GetAxis("Horizontal");
            _direction.y += Input.GetAxis("Vertical");
        }

        if (UJ && GameManager.Instance.inputType == GameManager.InputTypes.STICK) {
            _direction.x += UJ.GetHorizontalAxis();
            _direction.y += UJ.GetVerticalAxis();
        }
        else if (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.ARROWS){
            if (!MA)
                MA = FindObjectOfType<MovementArrows>();
            _direction += MA.Direction();
        }

        // Skipped while paused. Each frame the size moves 20% of the way to its goal; for example,
        // with FOV_normal 5, starting to run moves the size from 5 toward 5.6, giving 5.12.
        if (Time.timeScale > 0) {
            if (anim.GetBool("Block") || stealth || anim.GetBool("WizSpecial")){
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, ((Character)_creature).FOV_mod * 1, 0.2f);
            }
            else if (run){
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, ((Character)_creature).FOV_normal * 1.12f, 0.2f);
            }
            else {
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, ((Character)_creature).FOV_normal * 1f, 0.2f);
            }
        }

        if (GameManager.Instance.inputType == GameManager.InputTypes.PC){

            // Mouse aiming runs when no target is held or auto-target is off. With auto-target on,
            // a held target is only rotated toward.
            if (playerTarget == null || !GameManager.Instance.autoTarget){
                GameManager.Instance.mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                Vector2 aimDirection = (GameManager.Instance.mouseWorldPosition - (Vector2)transform.position).normalized;

                //auto-target
                var hits = Physics2D.RaycastAll(transform.position, transform.right, (GameManager.Instance.mouseWorldPosition - (Vector2)transform.position).magnitude, targets);
                // The ray follows the current facing (transform.right) up to the mouse distance on
                // the targets mask. Because prevMag starts at 99, only hits closer than about 9.95
                // units can be chosen, and the nearest one with no obstacle wins.
                bool targetFound = false;
                float prevMag = 99;

                foreach (var curHit in hits)
                {
                    if (curHit.transform.GetComponent<Creature>() && curHit.transform.GetComponent<Creature>().faction != _creature.faction)
                    {
                        if ((transform.position - curHit.transform.position).sqrMagnitude < prevMag && !ObstacleToTarget(curHit.transform.position))
                        {
                            // The old target's highlight is switched off before the new one is
                            // switched on with the torch state.
                            if (playerTarget is Mob)
                            {
                                ((Mob)playerTarget).UpdateTargetProperties(false);
                            }

                            playerTarget = curHit.transform.GetComponent<Creature>();

                            if (playerTarget is Mob)
                            {
                                ((Mob)playerTarget).UpdateTargetProperties(true, _creature.torch);
                            }

                            prevMag = (transform.position - curHit.transform.position).sqrMagnitude;
                            targetFound = true;

                            counterForResetTarget = 0;
                        }
                    }
                }

                // 24 frames in a row without a hit release the target; any hit resets the count.
                if (!targetFound)
                {
                    counterForResetTarget++;
                    if (counterForResetTarget >= 24)
                    {
                        if (playerTarget && playerTarget is Mob)
                        {
                            ((Mob)playerTarget).UpdateTargetProperties(false);
                        }
                        playerTarget = null;
                    }
                }

                // Facing follows the mouse even when a target was found.
                Rotate(aimDirection);
            }
            else if (playerTarget != null)
            {
                // Reached only with auto-target on, so this turns toward the held target.
                if (GameManager.Instance.autoTarget || GameManager.Instance.inputType != GameManager.InputTypes.PC)
                {
                    RotateToTarget();
                }
            }
        }
        else if (playerTarget != null) {
            RotateToTarget();
        }
        else {
            // The gamepad's right stick aims when it is pushed; otherwise facing follows the move
            // direction.
            if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD && KeyBinding.Instance.playerActions.ActiveDevice.RightStick != Vector2.zero){
                if (!playerTarget)
                    Rotate(KeyBinding.Instance.playerActions.ActiveDevice.RightStick);
            }
            else {
                Rotate(_direction);
            }
        }

        if (!stealth){
            ArchSpecial(false);
        }


        // Pets and spawned mobs are ticked from here; destroyed entries are skipped, not removed.
        for (int i = 0; i < Pets.Count; i++){
            if (Pets[i]){
                Pets[i].GetComponent<Creature>().UpdateTick();
            }
        }

        for (int i = 0; i < SpawnedMobs.Count; i++){
            if (SpawnedMobs[i]){
                SpawnedMobs[i].GetComponent<Creature>().UpdateTick();
            }
        }

        UpdateTick();
    }

    void FixedUpdate(){
        // Uses the direction gathered in the last Update.
        Move(_direction);

        // With auto-target on, re-aims at most every half second.
        if (Time.time > nextRotate && GameManager.Instance.autoTarget){
            RotateToTarget(false);
            nextRotate = Time.time + 0.5f;
        }

        if (playerTarget)
        {
            // A target that is inactive or farther than about 4.24 units (squared distance 18) is
            // released.
            if (!playerTarget.gameObject.activeInHierarchy || (myTransform.position - playerTarget.transform.position).sqrMagnitude > 18)
            {
                UpdTarget(Vector2.zero);
            }
        }

        for (int i = 0; i < Pets.Count; i++){
            if (Pets[i]){
                Pets[i].GetComponent<AIController>().FixedUpdateTick();
            }
        }


        for (int i = 0; i < SpawnedMobs.Count; i++){
            if (SpawnedMobs[i]){
                SpawnedMobs[i].GetComponent<AIController>().FixedUpdateTick();
            }
        }
    }

    /// <summary>
    /// Returns true only when the current character's saved pet, found by the same key scheme as
    /// LoadPets, is in Pets; spawned mobs are not checked.
    /// </summary>
    public bool HasOwnPet(){
        //pets
        if (PetsDB.Instance == null)
        {
            Instantiate(Resources.Load("PetsDB"));
        }

        if (PetsDB.Instance)
        {
            if (Pets != null && Pets.Count > 0)
            {
                for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++)
                {
                    if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), string.Empty) == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar", 0))
                    {


                        foreach (var curPet in Pets)
                        {
                            if (curPet && string.Equals(curPet.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString()))
                            {
                                return true;
                            }
                        }

                    }
                }
            }
        }
        return false;
    }

    public bool HasPets() {
        // Counts list entries, including destroyed ones still present.
        return Pets.Count > 0 || SpawnedMobs.Count > 0;
    }

    /// <summary>
    /// Matches name against creatureID in both Pets and SpawnedMobs, skipping destroyed entries.
    /// </summary>
    public bool HasPet(string name)
    {
        if (HasPets())
        {
            foreach (var curPet in Pets)
            {
                if (curPet && curPet.GetComponent<Creature>().creatureID == name)
                {
                    return true;
                }
            }
            foreach (var curMob in SpawnedMobs)
            {
                if (curMob && curMob.GetComponent<Creature>().creatureID == name)
                {
                    return true;
                }
            }
        }
        return false;
    }

    
}
