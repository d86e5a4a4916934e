using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs of the project's asset folders, composed once at start (Compose, from
/// GameStart.Boot): the ones the scene builders put in managers' fields and the ones the code
/// loads from Resources ("Drop/_DropItem", "PetsDB"). Each property holds the prefab of the
/// current start (Host.Reset destroys them; Boot composes them again).
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// The camera (CAMERA field of MainMenuManager): Camera tagged MainCamera, CameraController,
    /// SFXController, SteamStatsAndAchievements (the achievements' table that unlocks go through),
    /// and a child MusicController that keeps the camera across scenes.
    /// </summary>
    public static GameObject Camera;

    /// <summary>
    /// A floating text of PopupTextManager.
    /// </summary>
    public static GameObject PopupText;

    /// <summary>
    /// A row of the key-binding screen (KeyBinding_UI.KeyContainer_Prefab): title, then the
    /// three binding buttons as children 1 to 3.
    /// </summary>
    public static GameObject KeyContainer;

    /// <summary>
    /// Flying UI coin and gem of the base (BaseManager.goldGo, QuestBaseMenuButton.FloatGemPREFAB).
    /// </summary>
    public static GameObject Coin, Gem;

    /// <summary>
    /// A daily quest row of the base (BaseManager.QuestGO_Prefab).
    /// </summary>
    public static GameObject QuestRow;

    /// <summary>
    /// A shop row (ItemsShopManager.BuyButtonGO).
    /// </summary>
    public static GameObject BuyButton;

    /// <summary>
    /// A quest of the world map's quest list (WorldMap_QuestList.QuestItem_Prefab).
    /// </summary>
    public static GameObject QuestItem;

    /// <summary>
    /// The score under a world-map location (LocationsClass.textObj).
    /// </summary>
    public static GameObject LocationText;

    /// <summary>
    /// The drop on the floor (Resources "Drop/_DropItem") and the recipe frame it puts under its
    /// icon (ItemDrop.RecipeBackground).
    /// </summary>
    public static GameObject Drop, RecipeBackground;

    /// <summary>
    /// The pets in PetsDB.Pets order, and the PetsDB prefab (Resources "PetsDB").
    /// </summary>
    public static List<GameObject> Pets = new List<GameObject>();
    public static GameObject PetsDB;

    /// <summary>
    /// The creatures daily quests can name (QuestManager.mobsNames). The dungeon's mob prefabs
    /// belong here; until they are composed the pets stand in.
    /// </summary>
    public static List<Mob> QuestMobs = new List<Mob>();

    /// <summary>
    /// The items daily "find" quests can name (QuestManager.itemsArray): item objects named as
    /// the trash items the dungeon drops.
    /// </summary>
    public static List<Item> QuestItems = new List<Item>();

    static readonly string[] questTrash = { "Items/Trash/bone", "Items/Trash/ratTail", "Items/Trash/oldCoin", "Items/Trash/rubyShard" };

    /// <summary>
    /// Composes every prefab. The drop comes first and the game's data after it (the items keep
    /// the drop as their drop object), then the prefabs that use the data.
    /// </summary>
    public static void Compose()
    {
        RecipeBackground = ComposeRecipeBackground();
        Drop = ComposeDrop();
        Host.RegisterResource("Drop/_DropItem", Drop);

        GameData.Load();

        Camera = ComposeCamera();
        PopupText = ComposePopupText();
        KeyContainer = ComposeKeyContainer();
        Coin = ComposeCoin("GoldCoin", MoneyType.Coins, BaseScene.CoinsTarget);
        Gem = ComposeCoin("Gem", MoneyType.Gems, BaseScene.GemsTarget);
        QuestRow = ComposeQuestRow();
        BuyButton = ComposeBuyButton();
        QuestItem = ComposeQuestItem();
        LocationText = SceneKit.Prefab("LocationText");
        LocationText.AddComponent<RectTransform>();
        SceneKit.Add<Text>(LocationText);

        Pets = new List<GameObject>();
        Pets.Add(ComposePet("dog", 60f, 4f, 150, 1.1f));
        Pets.Add(ComposePet("lynx", 45f, 6f, 250, 1.3f));
        Pets.Add(ComposePet("golem", 140f, 7f, 400, 0.8f));
        PetsDB = ComposePetsDB();
        Host.RegisterResource("PetsDB", PetsDB);

        QuestMobs = new List<Mob>();
        foreach (GameObject pet in Pets)
        {
            QuestMobs.Add(pet.GetComponent<Mob>());
        }
        QuestItems = new List<Item>();
        foreach (string path in questTrash)
        {
            SO_Item trash = Resources.Load(path) as SO_Item;
            if (trash != null)
            {
                QuestItems.Add(ComposeQuestTrash(trash));
            }
        }
    }

    static GameObject ComposeCamera()
    {
        GameObject go = SceneKit.Prefab("CAMERA");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0f, 0f, -10f);
        SceneKit.Add<Camera>(go);
        CameraController cc = SceneKit.Add<CameraController>(go);
        cc.smartCamera = true;
        cc.shake = true;
        cc.useBossArenaOffset = true;
        SceneKit.Add<SFXController>(go);
        SceneKit.Add<SteamStatsAndAchievements>(go);
        SceneKit.Add<MusicController>(SceneKit.Object("Music", go.transform));
        return go;
    }

    static GameObject ComposePopupText()
    {
        GameObject go = SceneKit.Prefab("PopupText");
        go.AddComponent<RectTransform>();
        SceneKit.Add<Text>(go);
        return go;
    }

    static GameObject ComposeKeyContainer()
    {
        GameObject go = SceneKit.Prefab("KeyContainer");
        go.AddComponent<RectTransform>();
        KeyContainer row = SceneKit.Add<KeyContainer>(go);
        row.title = SceneKit.Text(go.transform, "Title");
        row.but1 = SceneKit.Button(go.transform, "Key1");
        row.but2 = SceneKit.Button(go.transform, "Key2");
        row.but3 = SceneKit.Button(go.transform, "Key3");
        Button[] buttons = { row.but1, row.but2, row.but3 };
        for (int i = 0; i < buttons.Length; i++)
        {
            SceneKit.Text(buttons[i].transform, "Text");
            SceneKit.PersistentClick(buttons[i], row, "SetNewKey", i);
        }
        return go;
    }

    static GameObject ComposeCoin(string name, MoneyType type, Vector2 target)
    {
        GameObject go = SceneKit.Prefab(name);
        go.AddComponent<RectTransform>();
        SceneKit.Add<Image>(go);
        BaseCoinsUpper coin = SceneKit.Add<BaseCoinsUpper>(go);
        coin.type = type;
        coin.targetPosition = target;
        return go;
    }

    static GameObject ComposeQuestRow()
    {
        GameObject go = SceneKit.Prefab("QuestGO");
        go.AddComponent<RectTransform>();
        SceneKit.Add<Image>(go);
        QuestBaseMenuButton row = SceneKit.Add<QuestBaseMenuButton>(go);
        row.checkmark = SceneKit.Image(go.transform, "Checkmark").gameObject;
        row.questDescription = SceneKit.Text(go.transform, "Description");
        Button reward = SceneKit.Button(go.transform, "ButtonGetReward", null, "ui_ok");
        SceneKit.PersistentClick(reward, row, "GetReward", true);
        row.getRewardButton = reward.gameObject;
        // Shown by Initialize for a finished quest only.
        row.checkmark.SetActive(false);
        reward.gameObject.SetActive(false);
        row.rewardValue = SceneKit.Text(go.transform, "Reward");
        row.rewardIcon = SceneKit.Image(go.transform, "RewardIcon");
        row.minDescrPosition = new Vector2(20f, 380f);
        row.maxDescrPosition = new Vector2(20f, 520f);
        row.FloatGemPREFAB = Gem;
        return go;
    }

    static GameObject ComposeBuyButton()
    {
        GameObject go = SceneKit.Prefab("BuyButton");
        go.AddComponent<RectTransform>();
        SceneKit.Add<Image>(go);
        SceneKit.Add<Button>(go);
        BuyButton row = SceneKit.Add<BuyButton>(go);
        row.Icon = SceneKit.Image(go.transform, "Icon");
        row.Title = SceneKit.Text(go.transform, "Title");
        row.Description = SceneKit.Text(go.transform, "Description");
        row.Price = SceneKit.Text(go.transform, "Price");
        row.GemsIcon = SceneKit.Image(go.transform, "GemsIcon");
        row.EquipState = SceneKit.Text(go.transform, "EquipState");
        return go;
    }

    static GameObject ComposeQuestItem()
    {
        GameObject go = SceneKit.Prefab("QuestItem");
        go.AddComponent<RectTransform>();
        SceneKit.Add<Image>(go);
        WorldMap_QuestItem item = SceneKit.Add<WorldMap_QuestItem>(go);
        item.icon = SceneKit.Image(go.transform, "Icon");
        item.title = SceneKit.Text(go.transform, "Title");
        item.description = SceneKit.Text(go.transform, "Description");
        item.reward = SceneKit.Text(go.transform, "Reward");
        item.defaultIcons = new Sprite[] { SceneKit.Blank, SceneKit.Blank, SceneKit.Blank, SceneKit.Blank, SceneKit.Blank };
        return go;
    }

    /// <summary>
    /// The recipe frame: a sprite whose grandchild's grandchild shows the item (ItemDrop reaches
    /// icon.GetChild(0).GetChild(0).GetChild(0) once it is put under the drop's icon).
    /// </summary>
    static GameObject ComposeRecipeBackground()
    {
        GameObject go = SceneKit.Prefab("RecipeBackground");
        SceneKit.Add<SpriteRenderer>(go).sprite = SceneKit.Blank;
        GameObject frame = SceneKit.Object("Frame", go.transform);
        SceneKit.Add<SpriteRenderer>(SceneKit.Object("Item", frame.transform));
        return go;
    }

    /// <summary>
    /// The drop: a body that is pushed out and then frozen, the idle animation, the icon as the
    /// first child, and the pick-up trigger as the second.
    /// </summary>
    static GameObject ComposeDrop()
    {
        GameObject go = SceneKit.Prefab("_DropItem");
        SceneKit.Add<Rigidbody2D>(go);
        SceneKit.Add<CircleCollider2D>(go).radius = 0.1f;
        SceneKit.Add<Animation>(go);
        ItemDrop drop = SceneKit.Add<ItemDrop>(go);
        drop.effect = ItemDrop.DropEffect.ITEM_TRASH;
        drop.RecipeBackground = RecipeBackground;
        drop.obstacels = 1 << LayerMask.NameToLayer("Obstacles");
        SceneKit.Add<SpriteRenderer>(SceneKit.Object("Icon", go.transform)).sprite = SceneKit.Blank;
        GameObject trigger = SceneKit.Object("Trigger", go.transform);
        CircleCollider2D area = SceneKit.Add<CircleCollider2D>(trigger);
        area.isTrigger = true;
        area.radius = 0.35f;
        SceneKit.Add<ItemDrop_Trigger>(trigger);
        return go;
    }

    /// <summary>
    /// A pet: a mob with its AI, body and animator, the sprite as its first child. The price is in
    /// gems (the shop's pets tab).
    /// </summary>
    static GameObject ComposePet(string id, float hp, float damage, int price, float animSpeed)
    {
        GameObject go = SceneKit.Prefab(id);
        SceneKit.Add<SpriteRenderer>(SceneKit.Object("Sprite", go.transform)).sprite = SceneKit.Blank;
        SceneKit.Add<Rigidbody2D>(go);
        SceneKit.Add<CircleCollider2D>(go).radius = 0.2f;
        SceneKit.Animator(go);
        AIController ai = SceneKit.Add<AIController>(go);
        ai.animSpeed = animSpeed;
        ai.behaviorsList.Add(AIController.BEHAVIORS.COMBAT_MELEE);
        Mob mob = SceneKit.Add<Mob>(go);
        mob.creatureID = id;
        mob.lvl = 1;
        mob.normalLvl = 1;
        mob.HP_max = hp;
        mob.ST_max = 50f;
        mob.attackDamage = damage;
        mob.mobPrice = price;
        mob.mobClass = Mob.MobClassess.animal;
        mob.icon = SceneKit.Blank;
        return go;
    }

    static GameObject ComposePetsDB()
    {
        GameObject go = SceneKit.Prefab("PetsDB");
        PetsDB db = SceneKit.Add<PetsDB>(go);
        db.AllPets = Pets.ToArray();
        return go;
    }

    /// <summary>
    /// An item object named as a trash item, for the quests that ask to find it.
    /// </summary>
    static Item ComposeQuestTrash(SO_Item trash)
    {
        GameObject go = SceneKit.Prefab(trash.Name);
        Item item = SceneKit.Add<Item>(go);
        item.Name = trash.Name;
        item.Price = trash.PriceNormal;
        item.TitleEN = trash.TitleEN;
        item.TitleRU = trash.TitleRU;
        return item;
    }
}
