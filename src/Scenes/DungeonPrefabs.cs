using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dungeon's prefabs other than creatures (those are in DungeonCreatures): the layers and
/// masks the dungeon objects use, the effects' assets (stun, poison, the warrior's shield buffs,
/// ...), the short-lived effect objects, coins, gems and potions on the floor, projectiles, the
/// world objects the generator places (wall cells, stairs, altar, containers, traps, decorations)
/// and the small UI prefabs the dungeon's managers instantiate. Composed once by Compose (from
/// DungeonScenes.Register, after Prefabs.Compose and the game's data).
/// </summary>
public static class DungeonPrefabs
{
    // ---- layers (stubs' LayerMask table) ---------------------------------------------------------

    public static int ObstaclesLayer, PlayerLayer, MobsLayer, PetsLayer, NoBodyLayer;

    /// <summary>
    /// Wall cells: what blocks sight (Controller.obstaclesLayer), drops and arrows.
    /// </summary>
    public static int Obstacles;

    /// <summary>
    /// What the player's and the pets' attacks and targeting reach: mobs (with bodies or not) and
    /// the containers, which lie on the Default layer.
    /// </summary>
    public static int PlayerTargets;

    /// <summary>
    /// What the mobs' attacks and targeting reach: the player, the pets, the containers.
    /// </summary>
    public static int MobTargets;

    // ---- effects ------------------------------------------------------------------------------------

    public static Debuff Stun, Poison, Slowly, HunterSign, Bleeding, MpSeal;
    public static Buff ShieldMirror, ShieldDamageMod, ShieldUndeadStun, ShieldPush, BersRage, BersMad, BersVamp, Control;

    /// <summary>
    /// A short-lived effect object (blood, sparks, smoke, explosions): the code instantiates it
    /// and destroys it after a second or two.
    /// </summary>
    public static GameObject Particles;

    // ---- drops --------------------------------------------------------------------------------------

    /// <summary>
    /// Gold on the floor, 1 to 5 (Mob.Coin1..Coin5, Container.coinsDrop), a gem (GameManager.gemGo),
    /// a heal and a stamina drop (Mob.dropHeals).
    /// </summary>
    public static GameObject[] Coins;
    public static GameObject Gem, HealDrop, StaminaDrop;
    public static ItemDrop EventDrop;

    // ---- projectiles --------------------------------------------------------------------------------

    public static GameObject Arrow, SlowArrow, Knife, Fireball, Lightball, Lightsword, NecroSoul, TrapBolt, ThrownShield;
    public static GameObject[] NecroArrows;

    // ---- world objects ------------------------------------------------------------------------------

    public static GameObject WallCell, Stairs, StairsArrow, Altar, Barrel, Crate, Chest, Coffin, Urn;
    public static GameObject SpikeTrap, BoltTrap, RuneTrap, Decoration, WallDecoration, Blood, TargetCursor;
    public static GameObject RuneSpawner, RuneBlood, RuneRessurection, DarkCloud;

    // ---- UI -----------------------------------------------------------------------------------------

    public static GameObject EffectIcon, EffectRow, SlotCount, PetRow, AnswerButton, QuestButton, Minimap, MinimapIcon, Tip;

    public static void Compose()
    {
        ObstaclesLayer = LayerMask.NameToLayer("Obstacles");
        PlayerLayer = LayerMask.NameToLayer("Player");
        MobsLayer = LayerMask.NameToLayer("Mobs");
        PetsLayer = LayerMask.NameToLayer("Pets");
        NoBodyLayer = LayerMask.NameToLayer("MonNoBody");
        Obstacles = 1 << ObstaclesLayer;
        PlayerTargets = (1 << MobsLayer) | (1 << NoBodyLayer) | 1;
        MobTargets = (1 << PlayerLayer) | (1 << PetsLayer) | 1;

        ComposeEffects();
        Particles = Thing("Particles");

        ComposeDrops();
        ComposeProjectiles();
        ComposeWorld();
        ComposeUI();
    }

    // ---- helpers ------------------------------------------------------------------------------------

    /// <summary>
    /// A prefab with a sprite (the blank placeholder) on its root.
    /// </summary>
    public static GameObject Thing(string name)
    {
        GameObject go = SceneKit.Prefab(name);
        SceneKit.Add<SpriteRenderer>(go).sprite = SceneKit.Blank;
        return go;
    }

    public static CircleCollider2D Trigger(GameObject go, float radius)
    {
        CircleCollider2D c = SceneKit.Add<CircleCollider2D>(go);
        c.isTrigger = true;
        c.radius = radius;
        return c;
    }

    static Debuff MakeDebuff(string name, DebuffTypes type, float time, float value)
    {
        Debuff d = ScriptableObject.CreateInstance<Debuff>();
        d.name = name;
        d.debuffType = type;
        d.icon = SceneKit.Blank;
        d.time = time;
        d.timeReal = time;
        d.value = value;
        return d;
    }

    static Buff MakeBuff(string name, BuffTypes type, float time, float value, GameObject onUse = null)
    {
        Buff b = ScriptableObject.CreateInstance<Buff>();
        b.name = name;
        b.buffType = type;
        b.icon = SceneKit.Blank;
        b.time = time;
        b.timeReal = time;
        b.value = value;
        b.OnUseGo = onUse;
        return b;
    }

    // ---- effects ------------------------------------------------------------------------------------

    static void ComposeEffects()
    {
        GameObject aura = Thing("ShieldAura");
        Stun = MakeDebuff("stun", DebuffTypes.Stun, 1.5f, 0f);
        Poison = MakeDebuff("poison", DebuffTypes.Poison, 5f, 1f);
        Slowly = MakeDebuff("slowly", DebuffTypes.Slowly, 3f, 0.5f);
        HunterSign = MakeDebuff("hunterSign", DebuffTypes.HunterSign, 6f, 0.2f);
        Bleeding = MakeDebuff("bleeding", DebuffTypes.Bleeding, 4f, 1f);
        MpSeal = MakeDebuff("mpSeal", DebuffTypes.MP_Seal, 5f, 0f);

        // Block buffs of the warrior's three specials; each shows its aura for a second.
        ShieldMirror = MakeBuff("shieldMirror", BuffTypes.DamageMirror, 0f, 0f, aura);
        ShieldUndeadStun = MakeBuff("shieldUndeadStun", BuffTypes.UndeadStunOnAttack, 0f, 0f, aura);
        ShieldPush = MakeBuff("shieldPush", BuffTypes.PushOnEnemyAttack, 0f, 0f, aura);
        ShieldDamageMod = MakeBuff("shieldDamageMod", BuffTypes.DamageModMulti, 4f, 3f);

        BersRage = MakeBuff("bersRage", BuffTypes.Rage, 6f, 0.1f, aura);
        BersMad = MakeBuff("bersMad", BuffTypes.BattleMad, 6f, 0.1f);
        BersVamp = MakeBuff("bersVamp", BuffTypes.RaptureOfBattle, 6f, 0f);
        Control = MakeBuff("control", BuffTypes.Control, 8f, 0f);
    }

    // ---- drops --------------------------------------------------------------------------------------

    /// <summary>
    /// A drop on the floor, built as the item drop ("Drop/_DropItem"): a body pushed out then
    /// frozen, the icon as the first child, the pick-up trigger as the second.
    /// </summary>
    static GameObject ComposeDrop(string name, ItemDrop.DropEffect effect, int value, int pricePerUnit)
    {
        GameObject go = SceneKit.Prefab(name);
        SceneKit.Add<Rigidbody2D>(go);
        SceneKit.Add<CircleCollider2D>(go).radius = 0.1f;
        SceneKit.Add<Animation>(go);
        ItemDrop drop = SceneKit.Add<ItemDrop>(go);
        drop.effect = effect;
        drop.Value = value;
        drop.PricePerUnit = pricePerUnit;
        drop.CanBeRecipe = false;
        drop.RecipeBackground = Prefabs.RecipeBackground;
        drop.obstacels = Obstacles;
        SceneKit.Add<SpriteRenderer>(SceneKit.Object("Icon", go.transform)).sprite = SceneKit.Blank;
        GameObject trigger = SceneKit.Object("Trigger", go.transform);
        Trigger(trigger, 0.35f);
        SceneKit.Add<ItemDrop_Trigger>(trigger);
        return go;
    }

    static void ComposeDrops()
    {
        int[] values = { 1, 5, 10, 25, 50 };
        Coins = new GameObject[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            Coins[i] = ComposeDrop("Coin" + (i + 1), ItemDrop.DropEffect.ADD_GOLD, values[i], 1);
            // Coins and gems roll toward a hero who comes within two units (MoveToPlayer, on the
            // pick-up trigger: it moves its parent).
            SceneKit.Add<MoveToPlayer>(Coins[i].transform.GetChild(1).gameObject);
        }
        Gem = ComposeDrop("Gem", ItemDrop.DropEffect.ADD_CRYSTALL, 1, 0);
        SceneKit.Add<MoveToPlayer>(Gem.transform.GetChild(1).gameObject);
        HealDrop = ComposeDrop("HealDrop", ItemDrop.DropEffect.ADD_HP, 10, 3);
        StaminaDrop = ComposeDrop("StaminaDrop", ItemDrop.DropEffect.ADD_ST, 10, 2);
        // The floors' event item (GameManager.dropOnThisFloor): a rare roll on a mob's loot, found once.
        EventDrop = ComposeDrop("EventDrop", ItemDrop.DropEffect.EVENT, 0, 0).GetComponent<ItemDrop>();
        EventDrop.item = Resources.Load<SO_Item>("Items/Head/knightHelm");
    }

    // ---- projectiles --------------------------------------------------------------------------------

    /// <summary>
    /// A projectile: a trigger body that ArrowController launches (Init) and that stops at the
    /// walls.
    /// </summary>
    static GameObject Projectile(string name, float radius, float speedMod, bool explode = false, float explRadius = 0f)
    {
        GameObject go = Thing(name);
        SceneKit.Add<Rigidbody2D>(go);
        Trigger(go, radius);
        ArrowController arrow = SceneKit.Add<ArrowController>(go);
        arrow.obstacles = Obstacles;
        arrow.speedMod = speedMod;
        arrow.explOnDestr = explode;
        arrow.explParticles = Particles;
        return go;
    }

    static void ComposeProjectiles()
    {
        Arrow = Projectile("Arrow", 0.08f, 1f);
        SlowArrow = Projectile("SlowArrow", 0.08f, 1f);
        SlowArrow.GetComponent<ArrowController>().debuff = Slowly;
        SlowArrow.GetComponent<ArrowController>().debuffChance = 60f;
        Knife = Projectile("Knife", 0.06f, 1.1f);
        Fireball = Projectile("Fireball", 0.15f, 0.8f, true);
        Lightball = Projectile("Lightball", 0.15f, 0.8f);
        Lightball.GetComponent<ArrowController>().findNeighbours = true;
        // The warrior's thrown shield leaps to neighbours and flies home when called back
        // (Controller.ShieldThrowReturns, ShieldThrowGet).
        ThrownShield = Projectile("ThrownShield", 0.15f, 1f);
        ThrownShield.GetComponent<ArrowController>().findNeighbours = true;
        ThrownShield.GetComponent<ArrowController>().returnToFather = true;
        Lightsword = Projectile("Lightsword", 0.2f, 1.2f);
        NecroArrows = new GameObject[3];
        for (int i = 0; i < NecroArrows.Length; i++)
        {
            NecroArrows[i] = Projectile("DarkSphere" + (i + 1), 0.12f, 0.9f);
            NecroArrows[i].GetComponent<ArrowController>().debuff = Bleeding;
        }
        // The soul is found through GetComponentInChildren: the projectile is the root itself.
        NecroSoul = Projectile("NecroSoul", 0.12f, 0.9f, true);

        // A trap's bolt: ArrowForTrap flies along its right and stops at the first thing it meets.
        TrapBolt = Thing("TrapBolt");
        SceneKit.Add<Rigidbody2D>(TrapBolt);
        Trigger(TrapBolt, 0.06f);
        ArrowForTrap bolt = SceneKit.Add<ArrowForTrap>(TrapBolt);
        bolt.damage = 3;
        bolt.speed = 300f;
        bolt.DestroyParticles = Particles;
    }

    // ---- world objects ------------------------------------------------------------------------------

    static void ComposeWorld()
    {
        // One per wall tile (Generation.shadowPrefab): the wall's body, which blocks sight, drops
        // and arrows.
        WallCell = SceneKit.Prefab("WallCell");
        WallCell.layer = ObstaclesLayer;
        SceneKit.Add<BoxCollider2D>(WallCell).size = Vector2.one;

        Stairs = ComposeStairs();
        StairsArrow = ComposeStairsArrow();

        // The altar: a blessing (regeneration) once every two minutes.
        Altar = Thing("Altar");
        Trigger(Altar, 0.8f);
        UsableObject altarUse = SceneKit.Add<UsableObject>(Altar);
        altarUse.Icon = SceneKit.Blank;
        UO_Altar altar = SceneKit.Add<UO_Altar>(Altar);
        altar.effect = (Buff)Resources.Load("Buffs/effectLife");
        altar.timeUseOffset = 120f;
        Host.RegisterResource("Objects/Altar", Altar);

        Barrel = ComposeContainer("Barrel", 2f, 120f, false, 3, 1, 0);
        Crate = ComposeContainer("Crate", 3f, 250f, false, 4, 2, 1);
        Chest = ComposeContainer("Chest", 4f, 600f, false, 6, 2, 2);
        Coffin = ComposeContainer("Coffin", 4f, 450f, true, 5, 2, 1);
        Urn = ComposeContainer("Urn", 1f, 200f, false, 3, 1, 0);
        Container urn = Urn.GetComponent<Container>();
        urn.explRange = 1.2f;
        // Its burst adds value / time (15) to the poison of whoever stands in its range: over the
        // threshold at once (Creature.PoisonMax 10, a tenth more a level: up to level 51).
        urn.AttackDebuff = MakeDebuff("urnPoison", DebuffTypes.Poison, 1f, 15f);

        // Spikes: whatever steps on them is hurt.
        SpikeTrap = Thing("SpikeTrap");
        Trigger(SpikeTrap, 0.35f);
        SceneKit.Add<TrapSpikesTrigger>(SpikeTrap).damage = 3f;
        Host.RegisterResource("Objects/SpikeTrap", SpikeTrap);

        // A wall bolt-thrower shooting along its right every three seconds.
        BoltTrap = Thing("BoltTrap");
        TrapArrow shooter = SceneKit.Add<TrapArrow>(BoltTrap);
        shooter.Arrow = TrapBolt;
        shooter.timeOffset = 3f;
        shooter.timeNext = 1.5f;
        GameObject muzzle = SceneKit.Object("Muzzle", BoltTrap.transform);
        muzzle.transform.localPosition = new Vector3(0.3f, 0f, 0f);
        shooter.arrowPositions = new Transform[] { muzzle.transform };
        Host.RegisterResource("Objects/BoltTrap", BoltTrap);

        // A rune that lights up when stepped on and then bursts.
        RuneTrap = Thing("RuneTrap");
        RuneTrap.GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.3f, 0.3f, 1f);
        Trigger(RuneTrap, 0.35f);
        TrapRune rune = SceneKit.Add<TrapRune>(RuneTrap);
        rune.activateSpeed = 6f;
        rune.damage = 6f;
        rune.radius = 1.2f;
        rune.DestroyParticles = Particles;
        rune.targets = MobTargets | (1 << MobsLayer);
        rune.effects.Add(Stun);
        Host.RegisterResource("Objects/RuneTrap", RuneTrap);

        Decoration = Thing("Decoration");
        WallDecoration = Thing("WallDecoration");

        // A blood stain (Creature.bloodGo); mutants' stains poison (PoisonTrigger) once their
        // trigger is enabled.
        Blood = Thing("Blood");
        CircleCollider2D stain = Trigger(Blood, 0.3f);
        stain.enabled = false;
        SceneKit.Add<PoisonTrigger>(Blood).AttackDebuff = Poison;

        TargetCursor = Thing("TargetCursor");
        DarkCloud = Thing("Cloud");

        // The necromancer's runes: a spawner of skeletons, a zone that slows, one that raises the
        // fallen (DeBuffZone with its debuff).
        RuneSpawner = Thing("RuneSpawner");
        RuneBlood = Thing("RuneBlood");
        Trigger(RuneBlood, 1.5f);
        DeBuffZone blood = SceneKit.Add<DeBuffZone>(RuneBlood);
        blood.effect = MakeDebuff("necroLife", DebuffTypes.NecroLife, 8f, 1f);
        blood.removeOnExit = true;
        RuneRessurection = Thing("RuneRessurection");
        Trigger(RuneRessurection, 1.5f);
        DeBuffZone raise = SceneKit.Add<DeBuffZone>(RuneRessurection);
        raise.effect = MakeDebuff("necroRessurection", DebuffTypes.NecroRessurection, 7f, 0.4f);
        raise.removeOnExit = true;
    }

    /// <summary>
    /// The stairs: a use trigger (UsableObject + UO_Stairs) and the Stairs marker whose sprite's
    /// visibility the stairs arrow follows.
    /// </summary>
    static GameObject ComposeStairs()
    {
        GameObject go = Thing("Stairs");
        Trigger(go, 0.6f);
        UsableObject use = SceneKit.Add<UsableObject>(go);
        use.Icon = SceneKit.Blank;
        SceneKit.Add<UO_Stairs>(go);
        SceneKit.Add<global::Stairs>(go);
        return go;
    }

    /// <summary>
    /// The arrow around the player pointing at the stairs (GameManager.StairsArrow, and the
    /// tutorial's pointer): its sprite is a child.
    /// </summary>
    static GameObject ComposeStairsArrow()
    {
        GameObject go = SceneKit.Prefab("StairsArrow");
        SceneKit.Add<UIArrowToTarget>(go);
        GameObject image = SceneKit.Object("Arrow", go.transform);
        image.transform.localPosition = new Vector3(1f, 0f, 0f);
        SceneKit.Add<SpriteRenderer>(image).sprite = SceneKit.Blank;
        return go;
    }

    /// <summary>
    /// A breakable container: its body on the Default layer (the attacks' targets), its loot worth
    /// price (times the depth), coins and items from the game's data; saved floors find it again
    /// under "Objects/name".
    /// </summary>
    internal static GameObject ComposeContainer(string name, float hp, float price, bool coffin, int maxCoins, int maxTrash, int maxOther)
    {
        GameObject go = Thing(name);
        SceneKit.Add<BoxCollider2D>(go).size = new Vector2(0.6f, 0.6f);
        Container c = SceneKit.Add<Container>(go);
        c.hp = hp;
        c.price = price;
        c.coffin = coffin;
        c.maxCoins = maxCoins;
        c.maxTrashDrop = maxTrash;
        c.maxOtherDrop = maxOther;
        c.DestroyedParticles = Particles;
        c.coinsDrop.AddRange(Coins);
        foreach (string path in new string[] { "Items/Trash/bone", "Items/Trash/ratTail", "Items/Trash/oldCoin", "Items/Trash/rubyShard",
            "Items/Usable/potionHP", "Items/Usable/potionST", "Items/Usable/antidote",
            "Items/Head/leatherCap", "Items/Body/leatherArmor", "Items/Weapon/ironAxe", "Items/Weapon/longBow", "Items/Weapon/fireStaff",
            "Items/Weapon/hunterBlade", "Items/Weapon/greatAxe", "Items/Weapon/skullStaff", "Items/Shield/ironShield", "Items/Shield/heavyQuiver" })
        {
            SO_Item item = Resources.Load(path) as SO_Item;
            if (item != null)
            {
                c.itemsList.Add(item);
            }
        }
        SceneKit.Add<SavingObject>(go).path = "Objects/" + name;
        Host.RegisterResource("Objects/" + name, go);
        return go;
    }

    // ---- UI -----------------------------------------------------------------------------------------

    static GameObject UIPrefab(string name)
    {
        GameObject go = SceneKit.Prefab(name);
        go.AddComponent<RectTransform>();
        return go;
    }

    static void ComposeUI()
    {
        // An active effect's icon and time left (PlayerInputManager.EffectIconGO).
        EffectIcon = UIPrefab("EffectIcon");
        EffectIcon effect = SceneKit.Add<EffectIcon>(EffectIcon);
        effect.icon = SceneKit.Add<Image>(EffectIcon);
        effect.CD = SceneKit.Text(EffectIcon.transform, "CD");

        // An item's or a mercenary's effect in a details panel (InventoryManager.EffectGO,
        // HiringController.EffectGO).
        EffectRow = UIPrefab("EffectRow");
        ItemEffectContainer row = SceneKit.Add<ItemEffectContainer>(EffectRow);
        row.Icon = SceneKit.Image(EffectRow.transform, "Icon");
        row.Title = SceneKit.Text(EffectRow.transform, "Title");
        row.Description = SceneKit.Text(EffectRow.transform, "Description");

        // The stack count of a bag slot (InventoryManager.itemSlotCount).
        SlotCount = UIPrefab("SlotCount");
        SceneKit.Add<Text>(SlotCount);

        // A companion's portrait and bars (PetUI_container.PetUI_prefab).
        PetRow = UIPrefab("PetRow");
        PetUI_stats pet = SceneKit.Add<PetUI_stats>(PetRow);
        pet.icon = SceneKit.Image(PetRow.transform, "Icon");
        pet.hp_bar = SceneKit.Image(PetRow.transform, "HP");
        pet.mp_bar = SceneKit.Image(PetRow.transform, "MP");
        pet.lvl = SceneKit.Text(PetRow.transform, "Lvl");

        // An answer of the dialogue window (DialogueSystem.AnswerButtonPrefab).
        AnswerButton = UIPrefab("AnswerButton");
        SceneKit.Add<Image>(AnswerButton);
        Button answer = SceneKit.Add<Button>(AnswerButton);
        DialogueButton dialogueButton = SceneKit.Add<DialogueButton>(AnswerButton);
        dialogueButton.answerText = SceneKit.Text(AnswerButton.transform, "Answer");
        SceneKit.PersistentClick(answer, dialogueButton, "OnPressAnswer");

        // A quest of the inventory's quests tab (QuestManagerUI.QuestButton_Prefab).
        QuestButton = UIPrefab("QuestButton");
        SceneKit.Add<Image>(QuestButton);
        Button select = SceneKit.Add<Button>(QuestButton);
        QuestButton quest = SceneKit.Add<QuestButton>(QuestButton);
        quest.Icon = SceneKit.Image(QuestButton.transform, "Icon");
        quest.Title = SceneKit.Text(QuestButton.transform, "Title");
        quest.Description = SceneKit.Text(QuestButton.transform, "Description");
        quest.defaultIcons = new Sprite[] { SceneKit.Blank, SceneKit.Blank, SceneKit.Blank, SceneKit.Blank, SceneKit.Blank };
        SceneKit.PersistentClick(select, quest, "SelectQuestButton");

        // The minimap's camera rig (UI_RightTopBar.MinimapPrefab): it follows the player within
        // the floor's borders.
        Minimap = SceneKit.Prefab("Minimap");
        MinimapController minimap = SceneKit.Add<MinimapController>(Minimap);
        minimap._ffc = SceneKit.Add<FollowForCharacter>(Minimap);
        SceneKit.Add<Camera>(SceneKit.Object("MinimapCamera", Minimap.transform)).orthographicSize = 10f;

        // The mark a MinimapTarget puts under what the minimap shows (its colour is set there).
        MinimapIcon = Thing("MinimapIcon");

        // The scene's one tooltip (TipsManager.tipPrefab).
        Tip = UIPrefab("Tip");
        SceneKit.Add<Text>(Tip);
    }
}
