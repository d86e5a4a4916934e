using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dungeon's creatures as prefabs: the hero of each class (Generation.characters, by
/// CharacterClasses order), the mobs of each location (registered under "Mobs/id", the path
/// SavingObject keeps for reloading a saved floor), the bosses, the companions the necromancer
/// raises, and the people of the dungeon (mentor, dummy, trader, mercenary).
/// Every creature's Animator carries the animation events of its attacks: the trigger the
/// Controller sets, then, after the swing's delay, the event that deals the damage.
/// </summary>
public static class DungeonCreatures
{
    public static GameObject[] Characters;
    public static Dictionary<string, GameObject> Mobs = new Dictionary<string, GameObject>();
    public static GameObject RatKing, Paladin, Kraken;
    public static GameObject Mentor, Dummy, Trader, Mercenary;

    static AudioClip silence;

    /// <summary>
    /// The placeholder for sounds that the code picks from an array without checking it.
    /// </summary>
    public static AudioClip Silence
    {
        get
        {
            if (silence == null)
            {
                silence = new AudioClip();
                silence.name = "silence";
            }
            return silence;
        }
    }

    public static void Compose()
    {
        Mobs = new Dictionary<string, GameObject>();

        // Hero of each class, in CharacterClasses order.
        Characters = new GameObject[6];
        Characters[0] = ComposeHero(CharacterClasses.WARRIOR, WeaponTypes.WARRIOR, 100f, 50f, 4f, 0.35f, 0.45f);
        Characters[1] = ComposeHero(CharacterClasses.ARCHER, WeaponTypes.ARCHER, 80f, 55f, 3f, 0.3f, 0.4f);
        Characters[2] = ComposeHero(CharacterClasses.WIZARD, WeaponTypes.WIZARD, 70f, 65f, 3.5f, 0.3f, 0.4f);
        Characters[3] = ComposeHero(CharacterClasses.HUNTER, WeaponTypes.HUNTER, 85f, 55f, 3.5f, 0.35f, 0.45f);
        Characters[4] = ComposeHero(CharacterClasses.BERSERKER, WeaponTypes.BERSERKER, 110f, 50f, 4.5f, 0.35f, 0.5f);
        Characters[5] = ComposeHero(CharacterClasses.NECROM, WeaponTypes.NECROMANCER, 70f, 70f, 3f, 0.3f, 0.4f);

        // id, class, HP, damage, move speed, attack speed, price, XP, normal level, behaviours
        Melee("rat", Mob.MobClassess.animal, 8f, 1.2f, 9f, 1.3f, 40, 12, 1);
        Melee("bigRat", Mob.MobClassess.animal, 16f, 2f, 8f, 1.1f, 80, 25, 3);
        Melee("bat", Mob.MobClassess.animal, 6f, 1f, 11f, 1.4f, 35, 10, 1, AIController.BEHAVIORS.NO_BODY);
        Melee("skeleton", Mob.MobClassess.undead, 18f, 2f, 7f, 1f, 90, 30, 2);
        Ranged("skeletonArcher", Mob.MobClassess.undead, 12f, 1.5f, 6.5f, 1f, 100, 32, 2);
        Melee("zombie", Mob.MobClassess.undead, 26f, 2.2f, 5f, 0.8f, 110, 35, 3, AIController.BEHAVIORS.POISON_ATTACK);
        Melee("spider", Mob.MobClassess.animal, 12f, 1.5f, 9f, 1.3f, 70, 22, 2, AIController.BEHAVIORS.POISON_ATTACK);
        Melee("ghost", Mob.MobClassess.undead, 14f, 2f, 8f, 1.1f, 120, 38, 4, AIController.BEHAVIORS.NO_BODY, AIController.BEHAVIORS.VAMPIRE_MP);
        Melee("ghoul", Mob.MobClassess.undead, 30f, 2.5f, 7.5f, 1f, 150, 45, 5, AIController.BEHAVIORS.VAMPIRE);
        Melee("mummy", Mob.MobClassess.undead, 40f, 3f, 5.5f, 0.8f, 180, 55, 6, AIController.BEHAVIORS.STRENGTH_ATTACK);
        Magic("lich", Mob.MobClassess.undead, 30f, 2.2f, 5.5f, 1f, 250, 80, 7, AIController.BEHAVIORS.USE_MAGIC_DEBUFF);
        Melee("prisoner", Mob.MobClassess.humanoid, 22f, 2.2f, 8f, 1.1f, 110, 35, 4, AIController.BEHAVIORS.ESCAPE_APPROACHING);
        Pike("jailer", Mob.MobClassess.humanoid, 32f, 3f, 7f, 1f, 160, 50, 5);
        Melee("bandit", Mob.MobClassess.humanoid, 28f, 2.6f, 8f, 1.1f, 150, 45, 5, AIController.BEHAVIORS.STRENGTH_ATTACK);
        Melee("dog", Mob.MobClassess.animal, 16f, 2f, 10f, 1.3f, 80, 25, 3, AIController.BEHAVIORS.RUN_ATTACK);
        Magic("cultist", Mob.MobClassess.humanoid, 20f, 2f, 7f, 1f, 140, 45, 5, AIController.BEHAVIORS.USE_MAGIC_BUFF);
        Melee("warden", Mob.MobClassess.humanoid, 60f, 4f, 6.5f, 1f, 400, 120, 8, AIController.BEHAVIORS.STRENGTH_ATTACK).GetComponent<Mob>().mobPriority = Mob.MobPriority.miniBoss;
        Melee("drowned", Mob.MobClassess.undead, 30f, 2.6f, 6f, 0.9f, 160, 50, 6, AIController.BEHAVIORS.POISON_ATTACK);
        Melee("crab", Mob.MobClassess.animal, 26f, 2.2f, 6f, 1f, 130, 40, 5, AIController.BEHAVIORS.STRENGTH_ATTACK);
        Melee("slime", Mob.MobClassess.mutant, 18f, 2f, 5f, 0.9f, 100, 30, 4);
        Melee("golem", Mob.MobClassess.elemental, 70f, 4.5f, 5f, 0.7f, 300, 90, 9, AIController.BEHAVIORS.STRENGTH_ATTACK);

        ComposeBosses();
        ComposePeople();
    }

    // ---- animation events ---------------------------------------------------------------------------

    /// <summary>
    /// The animation events of the attacks (Controller.Attack and the specials set these triggers;
    /// the clips call back after the swing):
    /// Attack, Attack360 and AttackStr swing (AttackEvent, the strong one with mod 1.2);
    /// attackForward thrusts (HunterAttack); Arch and ArchStr shoot (ArchEvent, the strong one with
    /// mod 1.5); ArchExpl bursts (ExplosionEvent); WizAtckSpd, WizStr and WizHeal cast (WizEvent
    /// 0, 1, 2; the heal and the inferno freeze the caster until the clip ends: Staing 1);
    /// DarkOn hides or dashes (ChangeAlpha); BackRoll rolls (BackRollEvent); knives360 throws
    /// (ThrowKnives); hunterSpec marks, rages or lays a rune (HunterSign).
    /// </summary>
    public static void AddAttackEvents(Animator animator)
    {
        Host.AddAnimationEvent(animator, "Attack", 0.2f, "AttackEvent", 1f);
        Host.AddAnimationEvent(animator, "Attack360", 0.25f, "AttackEvent", 1f);
        Host.AddAnimationEvent(animator, "AttackStr", 0.35f, "AttackEvent", 1.2f);
        Host.AddAnimationEvent(animator, "attackForward", 0.15f, "HunterAttack");
        Host.AddAnimationEvent(animator, "Arch", 0.2f, "ArchEvent", 1f);
        Host.AddAnimationEvent(animator, "ArchStr", 0.35f, "ArchEvent", 1.5f);
        Host.AddAnimationEvent(animator, "ArchExpl", 0.2f, "ExplosionEvent", 0);
        Host.AddAnimationEvent(animator, "WizAtckSpd", 0.2f, "WizEvent", 0);
        Host.AddAnimationEvent(animator, "WizStr", 0.25f, "WizEvent", 1);
        Host.AddAnimationEvent(animator, "WizHeal", 0.3f, "WizEvent", 2);
        Host.AddAnimationEvent(animator, "WizHeal", 0.5f, "Staing", 1f);
    }

    /// <summary>
    /// The hero's own specials besides the attacks.
    /// </summary>
    static void AddHeroEvents(Animator animator)
    {
        AddAttackEvents(animator);
        Host.AddAnimationEvent(animator, "DarkOn", 0.1f, "ChangeAlpha");
        Host.AddAnimationEvent(animator, "BackRoll", 0.1f, "BackRollEvent", 1.5f);
        Host.AddAnimationEvent(animator, "knives360", 0.2f, "ThrowKnives");
        Host.AddAnimationEvent(animator, "hunterSpec", 0.2f, "HunterSign");
    }

    // ---- heroes -------------------------------------------------------------------------------------

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = SceneKit.Object(name, parent.transform);
        go.SetActive(active);
        return go;
    }

    static SpriteRenderer MakeSprite(Transform parent, string name)
    {
        SpriteRenderer sr = SceneKit.Add<SpriteRenderer>(SceneKit.Object(name, parent));
        sr.sprite = SceneKit.Blank;
        return sr;
    }

    /// <summary>
    /// A hero: tagged Player on the Player layer, a body that moves by velocity, the body sprites
    /// under the first child (equipment shows on them), the class's projectiles and effects on
    /// its controller, a wizard shield and a dark flame that stay off until used (every hero has
    /// them: stamina and death read them whatever the class).
    /// </summary>
    static GameObject ComposeHero(CharacterClasses charClass, WeaponTypes weapon, float hp, float st, float damage, float distance, float range)
    {
        GameObject go = SceneKit.Prefab("Hero_" + charClass);
        go.tag = "Player";
        go.layer = DungeonPrefabs.PlayerLayer;

        GameObject body = Child(go, "Body");
        SpriteRenderer bodySprite = SceneKit.Add<SpriteRenderer>(body);
        bodySprite.sprite = SceneKit.Blank;

        SceneKit.Add<Rigidbody2D>(go);
        SceneKit.Add<CircleCollider2D>(go).radius = 0.25f;
        Animator animator = SceneKit.Animator(go);
        AddHeroEvents(animator);

        Character hero = SceneKit.Add<Character>(go);
        hero.creatureID = "hero";
        hero.charClass = charClass;
        hero.weaponType = weapon;
        hero.faction = c.Factions.Player;
        hero.HP_max = hp;
        hero.ST_max = st;
        hero.HP_reg = 0.2f;
        hero.ST_reg = 4f;
        hero.attackDamage = damage;
        hero.attackDistance = distance;
        hero.attackRange = range;
        hero.attackCD = 0.35f;
        hero.attackSTPrice = 5f;
        hero.immortalCD = 0.3f;
        hero.stuning = DungeonPrefabs.Stun;
        hero.bloodParticle = DungeonPrefabs.Particles;
        hero.bloodGo = DungeonPrefabs.Blood;
        hero.FireCoroutineSound = new AudioClip[] { Silence };
        hero.BodySprite = bodySprite;
        hero.HeadSprite = MakeSprite(body.transform, "Head");
        hero.HandsSprite = MakeSprite(body.transform, "Hands");
        hero.RightHandSprite = MakeSprite(body.transform, "RightHand");
        hero.LeftHandSprite = MakeSprite(body.transform, "LeftHand");
        // The swing's trail, which a resurrection (GameManager.Ressurect) clears.
        MakeSprite(body.transform, "AttackTrail").gameObject.tag = "AttackTrail";
        hero.HeadDefault = hero.BodyDefault = hero.HandsDefault = hero.RightHandDefault = hero.LeftHandDefault = SceneKit.Blank;
        hero.icon = SceneKit.Blank;

        PlayerController pc = SceneKit.Add<PlayerController>(go);
        pc.speed_move = 7.5f;
        pc.targets = DungeonPrefabs.PlayerTargets;
        pc.obstaclesLayer = DungeonPrefabs.Obstacles;
        pc.targetCursor = DungeonPrefabs.TargetCursor;
        pc.healParticles = DungeonPrefabs.Particles;
        pc.rollParticles = DungeonPrefabs.Particles;
        pc.ExplClouds = DungeonPrefabs.DarkCloud;
        pc.AttackDebuff = DungeonPrefabs.Poison;
        pc.SlowlyDebuff = DungeonPrefabs.Slowly;
        pc.hunterSignDebuff = DungeonPrefabs.HunterSign;
        pc.BloodDebuff = DungeonPrefabs.Bleeding;
        pc.wizShield = Child(go, "WizShield", false);
        pc.darkFlame = Child(go, "DarkFlame", false);
        SceneKit.Add<SFLight>(Child(go, "Light"));

        switch (charClass)
        {
            case CharacterClasses.WARRIOR:
                pc.shield_Mirror = DungeonPrefabs.ShieldMirror;
                pc.shield_DamageMod = DungeonPrefabs.ShieldDamageMod;
                pc.shield_UndeadStun = DungeonPrefabs.ShieldUndeadStun;
                pc.shield_PushOnDamage = DungeonPrefabs.ShieldPush;
                pc.arrowGo = DungeonPrefabs.ThrownShield;
                break;
            case CharacterClasses.ARCHER:
                pc.arrowGo = DungeonPrefabs.Arrow;
                pc.arrowGoSlowly = DungeonPrefabs.SlowArrow;
                break;
            case CharacterClasses.WIZARD:
                pc.fireball = DungeonPrefabs.Fireball;
                pc.lightball = DungeonPrefabs.Lightball;
                pc.lightsword = DungeonPrefabs.Lightsword;
                pc.fireExpl = DungeonPrefabs.Particles;
                pc.controlParticles = DungeonPrefabs.Particles;
                pc.ctrl_effect = DungeonPrefabs.Control;
                pc.ctrl_icon = SceneKit.Blank;
                break;
            case CharacterClasses.HUNTER:
                pc.arrowGo = DungeonPrefabs.Arrow;
                pc.arrowGoKnive = DungeonPrefabs.Knife;
                pc.arrowGoSlowly = DungeonPrefabs.SlowArrow;
                pc.hunterSignParticles = DungeonPrefabs.Particles;
                break;
            case CharacterClasses.BERSERKER:
                pc.BersRage = DungeonPrefabs.BersRage;
                pc.BersCombatMad = DungeonPrefabs.BersMad;
                pc.BersVampHP = DungeonPrefabs.BersVamp;
                pc.BersMoveToTargetTrail = Child(go, "DashTrail", false);
                break;
            case CharacterClasses.NECROM:
                pc.necroArrows = DungeonPrefabs.NecroArrows;
                pc.necroSoul = DungeonPrefabs.NecroSoul;
                pc.necroFire = Child(go, "NecroFire", false);
                pc.necroRune_Spawner = DungeonPrefabs.RuneSpawner;
                pc.necroRune_Blood = DungeonPrefabs.RuneBlood;
                pc.necroRune_Ressurection = DungeonPrefabs.RuneRessurection;
                pc.mp_seal = DungeonPrefabs.MpSeal;
                break;
        }
        return go;
    }

    /// <summary>
    /// The necromancer's summons are the dungeon's own skeletons, skeleton archers and zombies
    /// (they take the master's faction when raised); called once the mobs exist.
    /// Controller.Necr_SpawnPet picks a tier by the skill's level: four of skeletons and zombies,
    /// three of archers. The dungeon has one mob of each kind, so each tier holds that one (the
    /// summon takes the skill's level, which makes it stronger).
    /// </summary>
    static void ArmNecromancer()
    {
        PlayerController pc = Characters[(int)CharacterClasses.NECROM].GetComponent<PlayerController>();
        GameObject skeleton = Summon("skeleton"), archer = Summon("skeletonArcher"), zombie = Summon("zombie");
        pc.Skeletons = new GameObject[] { skeleton, skeleton, skeleton, skeleton };
        pc.SkeletonArchers = new GameObject[] { archer, archer, archer };
        pc.Zombies = new GameObject[] { zombie, zombie, zombie, zombie };
    }

    /// <summary>
    /// A summon: the dungeon's mob of that id, with its stats and behaviours, worth nothing to
    /// its master: no XP, no price (so no loot), left out of the floor's mobs and kills
    /// (uncheckInGM), as the resurrected are. Like the pets it lies on the Pets layer, goes for
    /// the mobs, goes along with the hero and is not saved with the floor (no SavingObject).
    /// </summary>
    static GameObject Summon(string id)
    {
        GameObject dungeonMob = Mobs[id];
        Mob mob = dungeonMob.GetComponent<Mob>();
        AIController ai = dungeonMob.GetComponent<AIController>();
        GameObject go = MobBody(id, mob.mobClass, mob.HP_max, mob.attackDamage, ai.speed_move, ai.animSpeed, 0, 0, mob.normalLvl, ai.behaviorsList.ToArray());
        go.layer = DungeonPrefabs.PetsLayer;
        go.GetComponent<AIController>().targets = DungeonPrefabs.PlayerTargets;
        go.GetComponent<AIController>().arrowGo = ai.arrowGo;
        go.GetComponent<Mob>().uncheckInGM = true;
        return go;
    }

    // ---- mobs ---------------------------------------------------------------------------------------

    /// <summary>
    /// A mob of the dungeon: saved floors find it again under "Mobs/id".
    /// </summary>
    static GameObject ComposeMob(string id, Mob.MobClassess mobClass, float hp, float damage, float speed, float attackSpeed, int price, int xp, int normalLvl, params AIController.BEHAVIORS[] behaviours)
    {
        GameObject go = MobBody(id, mobClass, hp, damage, speed, attackSpeed, price, xp, normalLvl, behaviours);
        SceneKit.Add<SavingObject>(go).path = "Mobs/" + id;
        Host.RegisterResource("Mobs/" + id, go);
        Mobs[id] = go;
        return go;
    }

    /// <summary>
    /// A mob: its body on the Mobs layer (or MonNoBody for the bodiless), its AI with the given
    /// behaviours, its loot (coins, potions, the data's trash and equipment), its sprite as the
    /// first child.
    /// </summary>
    static GameObject MobBody(string id, Mob.MobClassess mobClass, float hp, float damage, float speed, float attackSpeed, int price, int xp, int normalLvl, params AIController.BEHAVIORS[] behaviours)
    {
        GameObject go = SceneKit.Prefab(id);
        bool noBody = System.Array.IndexOf(behaviours, AIController.BEHAVIORS.NO_BODY) >= 0;
        go.layer = noBody ? DungeonPrefabs.NoBodyLayer : DungeonPrefabs.MobsLayer;
        MakeSprite(go.transform, "Sprite");

        SceneKit.Add<Rigidbody2D>(go);
        SceneKit.Add<CircleCollider2D>(go).radius = 0.25f;
        Animator animator = SceneKit.Animator(go);
        AddAttackEvents(animator);
        // The appear clip of the default state ends by letting the mob act (RandomMob holds it with Staing 0).
        Host.AddAnimationEvent(animator, "", 1f, "Staing", 1f);

        AIController ai = SceneKit.Add<AIController>(go);
        ai.speed_move = speed;
        ai.animSpeed = attackSpeed;
        ai.targets = DungeonPrefabs.MobTargets;
        ai.obstaclesLayer = DungeonPrefabs.Obstacles;
        ai.healParticles = DungeonPrefabs.Particles;
        ai.rollParticles = DungeonPrefabs.Particles;
        ai.ExplClouds = DungeonPrefabs.DarkCloud;
        ai.AttackDebuff = DungeonPrefabs.Poison;
        ai.SlowlyDebuff = DungeonPrefabs.Slowly;
        ai.behaviorsList.AddRange(behaviours);

        Mob mob = SceneKit.Add<Mob>(go);
        mob.creatureID = id;
        mob.mobClass = mobClass;
        mob.faction = c.Factions.Monster;
        mob.lvl = normalLvl;
        mob.normalLvl = normalLvl;
        mob.HP_max = hp;
        mob.ST_max = 30f;
        mob.HP_reg = 0.1f;
        mob.attackDamage = damage;
        mob.attackDistance = 0.3f;
        mob.attackRange = 0.4f;
        mob.attackCD = 0.6f;
        mob.mobPrice = price;
        mob.XP_price = xp;
        mob.stuning = DungeonPrefabs.Stun;
        mob.bloodParticle = DungeonPrefabs.Particles;
        mob.bloodGo = DungeonPrefabs.Blood;
        mob.icon = SceneKit.Blank;
        mob.FireCoroutineSound = new AudioClip[] { Silence };
        mob._fem = false;
        mob.Coin1 = DungeonPrefabs.Coins[0];
        mob.Coin2 = DungeonPrefabs.Coins[1];
        mob.Coin3 = DungeonPrefabs.Coins[2];
        mob.Coin4 = DungeonPrefabs.Coins[3];
        mob.Coin5 = DungeonPrefabs.Coins[4];
        mob.dropHeals.Add(DungeonPrefabs.HealDrop.GetComponent<ItemDrop>());
        mob.dropHeals.Add(DungeonPrefabs.StaminaDrop.GetComponent<ItemDrop>());
        AddItems(mob.dropTrash, "Items/Trash/bone", "Items/Trash/ratTail", "Items/Trash/oldCoin", "Items/Trash/rubyShard");
        AddItems(mob.dropItems, "Items/Usable/potionHP", "Items/Usable/potionST", "Items/Usable/antidote", "Items/Usable/luckyCoin",
            "Items/Head/leatherCap", "Items/Head/ironHelmet", "Items/Body/leatherArmor", "Items/Body/chainMail",
            "Items/Weapon/ironAxe", "Items/Weapon/longBow", "Items/Weapon/fireStaff", "Items/Weapon/hunterBlade", "Items/Weapon/greatAxe", "Items/Weapon/skullStaff",
            "Items/Shield/ironShield", "Items/Shield/heavyQuiver", "Items/Shield/fireTome", "Items/Shield/poisonKnives", "Items/Shield/deadBook");
        return go;
    }

    static void AddItems(List<SO_Item> list, params string[] paths)
    {
        foreach (string path in paths)
        {
            SO_Item item = Resources.Load(path) as SO_Item;
            if (item != null)
            {
                list.Add(item);
            }
        }
    }

    static GameObject Melee(string id, Mob.MobClassess mobClass, float hp, float damage, float speed, float attackSpeed, int price, int xp, int lvl, params AIController.BEHAVIORS[] more)
    {
        List<AIController.BEHAVIORS> list = new List<AIController.BEHAVIORS>();
        list.Add(AIController.BEHAVIORS.COMBAT_MELEE);
        list.AddRange(more);
        return ComposeMob(id, mobClass, hp, damage, speed, attackSpeed, price, xp, lvl, list.ToArray());
    }

    static GameObject Pike(string id, Mob.MobClassess mobClass, float hp, float damage, float speed, float attackSpeed, int price, int xp, int lvl)
    {
        GameObject go = ComposeMob(id, mobClass, hp, damage, speed, attackSpeed, price, xp, lvl, AIController.BEHAVIORS.COMBAT_PIKEMAN);
        go.GetComponent<Mob>().attackDistance = 0.5f;
        return go;
    }

    /// <summary>
    /// A shooter: keeps its distance and shoots arrows.
    /// </summary>
    static GameObject Ranged(string id, Mob.MobClassess mobClass, float hp, float damage, float speed, float attackSpeed, int price, int xp, int lvl)
    {
        GameObject go = ComposeMob(id, mobClass, hp, damage, speed, attackSpeed, price, xp, lvl, AIController.BEHAVIORS.COMBAT_DISTANCE, AIController.BEHAVIORS.STRENGTH_DISTANCE);
        go.GetComponent<AIController>().arrowGo = DungeonPrefabs.Arrow;
        return go;
    }

    /// <summary>
    /// A caster: fights in melee and now and then casts its buff on its allies (DefenceOnStart) or
    /// its debuff on the target (AttackDebuff).
    /// </summary>
    static GameObject Magic(string id, Mob.MobClassess mobClass, float hp, float damage, float speed, float attackSpeed, int price, int xp, int lvl, AIController.BEHAVIORS magic)
    {
        GameObject go = Melee(id, mobClass, hp, damage, speed, attackSpeed, price, xp, lvl, magic);
        if (magic == AIController.BEHAVIORS.USE_MAGIC_DEBUFF)
        {
            go.GetComponent<AIController>().AttackDebuff = DungeonPrefabs.Slowly;
        }
        else
        {
            go.GetComponent<Mob>().DefenceOnStart = (Buff)Resources.Load("Buffs/effectLife");
        }
        return go;
    }

    // ---- bosses -------------------------------------------------------------------------------------

    /// <summary>
    /// A boss: a mob of boss priority, tagged Boss (the camera frames it), driven by BossAI.
    /// </summary>
    static GameObject ComposeBoss<T>(string id, Mob.MobClassess mobClass, float hp, float damage, float speed, float attackSpeed, int price, int xp, int lvl, params AIController.BEHAVIORS[] behaviours) where T : BossAI
    {
        GameObject go = SceneKit.Prefab(id);
        go.tag = "Boss";
        go.layer = DungeonPrefabs.MobsLayer;
        go.transform.localScale = Vector3.one * 1.6f;
        MakeSprite(go.transform, "Sprite");
        SceneKit.Add<Rigidbody2D>(go);
        SceneKit.Add<CircleCollider2D>(go).radius = 0.35f;
        AddAttackEvents(SceneKit.Animator(go));

        T ai = SceneKit.Add<T>(go);
        ai.speed_move = speed;
        ai.animSpeed = attackSpeed;
        ai.targets = DungeonPrefabs.MobTargets;
        ai.obstaclesLayer = DungeonPrefabs.Obstacles;
        ai.healParticles = DungeonPrefabs.Particles;
        ai.AttackDebuff = DungeonPrefabs.Poison;
        ai.arrowGo = DungeonPrefabs.Arrow;
        ai.darkFlame = Child(go, "DarkFlame", false);
        ai.behaviorsList.AddRange(behaviours);

        Mob mob = SceneKit.Add<Mob>(go);
        mob.creatureID = id;
        mob.mobClass = mobClass;
        mob.mobPriority = Mob.MobPriority.boss;
        mob.faction = c.Factions.Monster;
        mob.lvl = lvl;
        mob.normalLvl = lvl;
        mob.HP_max = hp;
        mob.ST_max = 60f;
        mob.attackDamage = damage;
        mob.attackDistance = 0.45f;
        mob.attackRange = 0.6f;
        mob.attackCD = 0.8f;
        mob.attackSTPrice = 5f;
        mob.mobPrice = price;
        mob.XP_price = xp;
        mob.maxLoot = 8;
        mob.stuning = DungeonPrefabs.Stun;
        mob.bloodParticle = DungeonPrefabs.Particles;
        mob.icon = SceneKit.Blank;
        mob.FireCoroutineSound = new AudioClip[] { Silence };
        mob.Coin1 = DungeonPrefabs.Coins[0];
        mob.Coin2 = DungeonPrefabs.Coins[1];
        mob.Coin3 = DungeonPrefabs.Coins[2];
        mob.Coin4 = DungeonPrefabs.Coins[3];
        mob.Coin5 = DungeonPrefabs.Coins[4];
        mob.dropHeals.Add(DungeonPrefabs.HealDrop.GetComponent<ItemDrop>());
        AddItems(mob.dropTrash, "Items/Trash/oldCoin", "Items/Trash/rubyShard");
        AddItems(mob.dropItems, "Items/Head/knightHelm", "Items/Body/chainMail", "Items/Weapon/knightSword", "Items/Weapon/longBow", "Items/Weapon/fireStaff",
            "Items/Weapon/hunterBlade", "Items/Weapon/greatAxe", "Items/Weapon/skullStaff", "Items/Usable/ressurection", "Items/Usable/backpack");
        return go;
    }

    static void ComposeBosses()
    {
        RatKing = ComposeBoss<BossAI>("ratKing", Mob.MobClassess.animal, 160f, 6f, 7f, 1f, 1500, 400, 5,
            AIController.BEHAVIORS.COMBAT_MELEE, AIController.BEHAVIORS.STRENGTH_ATTACK, AIController.BEHAVIORS.POISON_ATTACK);

        // The fallen paladin throws his hammer (PaladinHummer, a child switched on for the throw)
        // and blocks until it is back.
        Paladin = ComposeBoss<BossAI_Paladin>("paladin", Mob.MobClassess.humanoid, 260f, 8f, 6f, 0.9f, 2500, 700, 9,
            AIController.BEHAVIORS.COMBAT_MELEE, AIController.BEHAVIORS.STRENGTH_ATTACK);
        GameObject hammer = Child(Paladin, "Hammer", false);
        SceneKit.Add<Rigidbody2D>(hammer);
        DungeonPrefabs.Trigger(hammer, 0.3f);
        PaladinHummer thrown = SceneKit.Add<PaladinHummer>(hammer);
        thrown.hummer = MakeSprite(hammer.transform, "HammerSprite").transform;
        thrown.targetFaction = c.Factions.Player;
        thrown.timeToActive = 1.5f;
        thrown.follow = true;
        Paladin.GetComponent<BossAI_Paladin>().hummer = thrown;

        // The kraken breathes fire at whoever comes close.
        Kraken = ComposeBoss<BossAI>("kraken", Mob.MobClassess.mutant, 220f, 7f, 5f, 0.9f, 2000, 550, 7,
            AIController.BEHAVIORS.COMBAT_MELEE, AIController.BEHAVIORS.CONTINUS_FIRE_COROUTINE);

        ArmNecromancer();
    }

    // ---- people -------------------------------------------------------------------------------------

    /// <summary>
    /// The tutorial's mentor: an NPC on the companions' side that talks (its own trigger is the
    /// talk range; RangeObj widens it when the script turns it on) and, in the boss fight, fights
    /// with its weapon shown.
    /// </summary>
    static void ComposeMentor()
    {
        GameObject go = SceneKit.Prefab("mentor");
        go.layer = DungeonPrefabs.PetsLayer;
        MakeSprite(go.transform, "Sprite");
        SceneKit.Add<Rigidbody2D>(go);
        DungeonPrefabs.Trigger(go, 1f);
        SceneKit.Add<BoxCollider2D>(go).size = new Vector2(0.5f, 0.5f);
        AddAttackEvents(SceneKit.Animator(go));

        NPC npc = SceneKit.Add<NPC>(go);
        npc.creatureID = "mentor";
        npc.faction = c.Factions.Human;
        npc.HP_max = 400f;
        npc.ST_max = 60f;
        npc.HP_reg = 2f;
        npc.attackDamage = 6f;
        npc.attackDistance = 0.35f;
        npc.attackRange = 0.5f;
        npc.attackCD = 0.5f;
        npc.lvl = 10;
        npc.stuning = DungeonPrefabs.Stun;
        npc.icon = SceneKit.Blank;
        npc.Dialogue = "tutorial_mentor";
        npc.Nodes = GameData.LoadDialogue("tutorial_mentor");
        npc.RangeObj = Child(go, "RangeObj");
        DungeonPrefabs.Trigger(npc.RangeObj, 2.5f);
        npc.WeaponRightHandSprite = MakeSprite(go.transform, "Weapon").gameObject;

        AIController ai = SceneKit.Add<AIController>(go);
        ai.speed_move = 7.5f;
        ai.targets = DungeonPrefabs.PlayerTargets;
        ai.obstaclesLayer = DungeonPrefabs.Obstacles;
        ai.behaviorsList.Add(AIController.BEHAVIORS.COMBAT_MELEE);

        UsableObject use = SceneKit.Add<UsableObject>(go);
        use.Icon = SceneKit.Blank;
        SceneKit.Add<UO_Dialogue>(go);
        Mentor = go;
    }

    static void ComposePeople()
    {
        ComposeMentor();

        // The training dummy: a creature that only takes hits (a plain Controller, no AI).
        Dummy = SceneKit.Prefab("dummy");
        Dummy.layer = DungeonPrefabs.MobsLayer;
        MakeSprite(Dummy.transform, "Sprite");
        SceneKit.Add<Rigidbody2D>(Dummy).constraints = RigidbodyConstraints2D.FreezeAll;
        SceneKit.Add<CircleCollider2D>(Dummy).radius = 0.3f;
        SceneKit.Animator(Dummy);
        SceneKit.Add<Controller>(Dummy).obstaclesLayer = DungeonPrefabs.Obstacles;
        Creature dummy = SceneKit.Add<Creature>(Dummy);
        dummy.creatureID = "dummy";
        dummy.faction = c.Factions.Human;
        dummy.lockAsTarget = false;
        dummy.HP_max = 100f;
        dummy.ST_max = 10f;
        dummy.icon = SceneKit.Blank;

        // The trader of the "_shop" detour: buys the hero's loot (UO_Shop, on a child: it turns
        // the trader, its parent, toward the hero) while friendly.
        Trader = SceneKit.Prefab("trader");
        Trader.layer = DungeonPrefabs.PetsLayer;
        MakeSprite(Trader.transform, "Sprite");
        SceneKit.Add<Rigidbody2D>(Trader).constraints = RigidbodyConstraints2D.FreezeAll;
        SceneKit.Add<BoxCollider2D>(Trader).size = new Vector2(0.5f, 0.5f);
        AddAttackEvents(SceneKit.Animator(Trader));
        NPC trader = SceneKit.Add<NPC>(Trader);
        trader.creatureID = "trader";
        trader.faction = c.Factions.Human;
        trader.HP_max = 200f;
        trader.ST_max = 30f;
        trader.attackDamage = 8f;
        trader.stuning = DungeonPrefabs.Stun;
        trader.icon = SceneKit.Blank;
        trader.Dialogue = "trader";
        trader.Nodes = GameData.LoadDialogue("trader");
        AIController traderAI = SceneKit.Add<AIController>(Trader);
        traderAI.targets = DungeonPrefabs.MobTargets;
        traderAI.obstaclesLayer = DungeonPrefabs.Obstacles;
        traderAI.behaviorsList.Add(AIController.BEHAVIORS.COMBAT_MELEE);
        GameObject counter = Child(Trader, "Shop");
        DungeonPrefabs.Trigger(counter, 1f);
        UsableObject shop = SceneKit.Add<UsableObject>(counter);
        shop.Icon = SceneKit.Blank;
        SceneKit.Add<UO_Shop>(counter);
        // On the same trigger, the gamepad's way to the sale (ShopTrigger): the hint of its button
        // over the trader shows while the hero stands there.
        ShopTrigger gamepadShop = SceneKit.Add<ShopTrigger>(counter);
        gamepadShop.ShopButton = MakeSprite(counter.transform, "ShopButton").gameObject;
        gamepadShop.ShopButton.SetActive(false);

        // A mercenary for hire: a friendly mob whose hiring trigger is a child (hiring switches it
        // off), culled or levelled by MercenaryController when it appears.
        Mercenary = Melee("mercenary", Mob.MobClassess.humanoid, 40f, 4f, 8f, 1.1f, 1000, 0, 5, AIController.BEHAVIORS.STRENGTH_ATTACK);
        Mercenary.layer = DungeonPrefabs.PetsLayer;
        Mob merc = Mercenary.GetComponent<Mob>();
        merc.faction = c.Factions.Human;
        merc.dropItems.Clear();
        merc.uncheckInGM = true;
        Mercenary.GetComponent<AIController>().targets = DungeonPrefabs.PlayerTargets;
        MercenaryController hire = SceneKit.Add<MercenaryController>(Mercenary);
        hire.minFloor = 5;
        GameObject hiring = Child(Mercenary, "Hire");
        DungeonPrefabs.Trigger(hiring, 0.9f);
        UsableObject hireUse = SceneKit.Add<UsableObject>(hiring);
        hireUse.Icon = SceneKit.Blank;
        SceneKit.Add<UO_Hiring>(hiring);
    }
}
