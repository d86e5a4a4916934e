/*
 * Builds the level at scene start and places the character. Awake raises the mob cap, caches
 * Generation, runs Generate, then has Generation run UpdateSFSS a tenth of a second later. In
 * Ultimate mode outside the boss arena, Generate either restores a stored Random state and reloads
 * the saved floor and objects, or stores the current state before building. Otherwise mapType
 * picks the builder: catacomb-style, cave-style, or fixed rooms filled from a stored location key.
 */
using UnityEngine;

[System.Serializable]
public class LevelLists
{
    public GameObject[] mobsList;
}

public class GenerationManager : MonoBehaviour
{
    [Header("Map preferences")]
    public c.MapTypes mapType;
    public c.MapSizes width;
    public c.MapSizes height;
    [Range(0f, 6f)]
    public int roomsOffset = 1;
    [Header("Rooms")]
    [Range(2, 30)]
    public int roomsCount = 5;

    public int failsMax = 30;
    public int offset;
    public int maxMobsDefault = 30;
    public int maxMobsAtRoom = 6;
    public bool useCustomCP = false;
    public Vector2 customCharacterPosition = new Vector2();

    public Random.State seed;

    public bool useSeed = false;

    [Header("Debug")]
    public bool drawGizmos = false;

    public Generation GEN;

    //Extra features
    [Header("BackGroundGeneration")]
    public GameObject backGroundGO;
    public Vector2 minPosition = new Vector2(0f, 0f);
    public Vector2 maxPosition = new Vector2(0f, 0f);
    [Space] public LayerMask ObstaclesMask;

    [Header("Camera ambient")]
    public Color cameraAmbient;

    private void Awake()
    {
        // Example: the default 30 becomes (int)42.0 = 42.
        maxMobsDefault = (int)(maxMobsDefault*1.4f); // пусть будет произвольный множитель, что бы мобов было чуть больше
        GEN = GetComponent<Generation>();
        Generate();
        GetComponent<Generation>().Invoke("UpdateSFSS", 0.1f);
    }

    public void Generate()
    {
        // The saved-run branch needs the Ultimate flag at 1, a GameManager that is not a boss
        // arena, and a stored seed; it expects a DungeonSaving object in the scene.
        if (FileBasedPrefs.GetInt("Ultimate", 0) == 1 && !FindObjectOfType<GameManager>().BossArena && FileBasedPrefs.HasKey("SeedJSON"))
        {
            var ds = FindObjectOfType<DungeonSaving>();
            // With a seed but no save, the seed key is deleted, so a later build takes the fresh
            // path, and the base scene is loaded.
            if (!ds.HaveSave()) {
                Debug.Log("Saving data not founded!");
                FileBasedPrefs.DeleteKey("SeedJSON");
                UnityEngine.SceneManagement.SceneManager.LoadScene("base");
                return;
            }
            
            // The stored Random state is restored first, so the random calls in LoadFloor, Init
            // and the steps after them follow the sequence that came after the state was stored.
            Random.state = JsonUtility.FromJson<Random.State>(FileBasedPrefs.GetString("SeedJSON", string.Empty));
            try{
                ds.LoadFloor();
                GEN.Init();
                // Forcing the custom position makes CustomPosition create the character at the
                // saved spot and move the camera there before objects load.
                useCustomCP = true;
                customCharacterPosition = ds.dung.position;
                CustomPosition();
                ds.LoadObjects();
                
            }catch(System.Exception e){
                // Any failure abandons the run: the seed is deleted, a leftover player is
                // destroyed and the main menu loads.
                Debug.LogError(e);
                FileBasedPrefs.DeleteKey("SeedJSON");

                if(FindObjectOfType<PlayerController>())
                    Destroy(FindObjectOfType<PlayerController>().gameObject);

                UnityEngine.SceneManagement.SceneManager.LoadScene("mainMenu");
            }

            return;
        }
        else
        {
            if (FileBasedPrefs.GetInt("Ultimate", 0) == 1 && !FindObjectOfType<GameManager>().BossArena)
                FileBasedPrefs.SetString("SeedJSON", JsonUtility.ToJson(Random.state));
            FileBasedPrefs.ManualySave();
        }

        switch (mapType)
        {
            case c.MapTypes.CATACOMBS:
            case c.MapTypes.PRISON:
            case c.MapTypes.CRYPT:
            case c.MapTypes.RUINs:
                GEN.Init(); // в конце генерация стен
                GetComponent<GenerateCatacombs>().Generate();
                break;
            case c.MapTypes.TOMB:
            case c.MapTypes.WATERDUNG:
                GEN.Init();

                // Random.value lies in [0, 1], so each cave-style map has an even chance of either
                // layout.
                if (Random.value < 0.5f)
                {
                    GetComponent<GenerateCave>().Generate();
                    GetComponent<GenerateCave>().RandomGen();
                }
                else
                {
                    GetComponent<GenerateCave>().GenerateCats();
                }
                break;
            case c.MapTypes._SHOP:
            case c.MapTypes._AMBUSH:
            case c.MapTypes._TREASURY:
                // Every RandomTile and RandomMob already in the scene gets the same stored
                // location key as next before its Init.
                string loc = FileBasedPrefs.GetString("loc", string.Empty);
                foreach (RandomTile t in FindObjectsOfType<RandomTile>())
                {
                    t.next = loc;
                    t.Init();
                }

                GetComponent<GenerateCatacombs>().CreatreCharacter(new Vector2(7f, 5.5f));

                RandomMob[] rm = FindObjectsOfType<RandomMob>();
                if (rm.Length > 0)
                {
                    foreach (RandomMob mob in rm)
                    {
                        mob.next = loc;
                        mob.Init();
                    }
                }
                CustomPosition();
                // The grid is sized from the GameManager tagged GameController; fractions are
                // truncated, e.g. 3.7 becomes 3.
                FindObjectOfType<WorldGrid>().GenerateGrid(
                    (int)GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().bossArenaMinPosition.x,
                    (int)GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().bossArenaMinPosition.y,
                    (int)GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().bossArenaGridSize.x,
                    (int)GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().bossArenaGridSize.y);
                break;
            default:
                CustomPosition();
                break;
        }
    }

    void CustomPosition()
    {
        // Without a custom position the character is created at the origin and the camera stays
        // put.
        GetComponent<Generation>().CreatreCharacter(useCustomCP ? customCharacterPosition : Vector2.zero);
        if (useCustomCP && FindObjectOfType<CameraController>())
            FindObjectOfType<CameraController>().transform.position = customCharacterPosition;
    }
}
