using UnityEngine;

/// <summary>
/// More world objects the generator places, beside DungeonPrefabs': the use objects (a wall torch,
/// a random teleport, a map table, and the tutorial's help table), the hazards (a teleport rune,
/// a flame jet and a ray from the walls, a sarcophagus that lets out the dead when broken) and the
/// springs that restore health or stamina. Composed once by Compose (from DungeonScenes.Register,
/// after DungeonCreatures.Compose: the sarcophagus holds mobs).
/// </summary>
public static class DungeonObjects
{
    public static GameObject Torch, RandomTeleport, MapTable, TutorialTable;
    public static GameObject TeleportTrap, FlameTrap, RayTrap, Sarcophagus, HealthSpring, ManaSpring;

    public static void Compose()
    {
        ComposeUsables();
        ComposeHazards();
        ComposeSprings();
    }

    /// <summary>
    /// A use object: its sprite, the trigger that offers the use button, the UsableObject.
    /// </summary>
    static GameObject Usable(string name, float radius)
    {
        GameObject go = DungeonPrefabs.Thing(name);
        DungeonPrefabs.Trigger(go, radius);
        SceneKit.Add<UsableObject>(go).Icon = SceneKit.Blank;
        return go;
    }

    static void ComposeUsables()
    {
        // A torch on the wall, lit or not: taken, it drops the torch item, which the hero then
        // holds (its passive effect); the item in the bag lights it again.
        Torch = Usable("Torch", 0.6f);
        UO_Torch torch = SceneKit.Add<UO_Torch>(Torch);
        torch.activeTorch = SceneKit.Object("Flame", Torch.transform);
        SceneKit.Add<SpriteRenderer>(torch.activeTorch).sprite = SceneKit.Blank;
        torch.torchItem = Resources.Load<SO_Item>("Items/Usable/torch");
        ((SO_ItemUsable)torch.torchItem).effect.OnUseGo = DungeonPrefabs.Thing("TorchInHand");

        // Sends the hero to another teleport of the floor.
        RandomTeleport = Usable("RandomTeleport", 0.5f);
        SceneKit.Add<UO_RandomTeleport>(RandomTeleport).particles = DungeonPrefabs.Particles;

        // Clears the map's fog and opens the map.
        MapTable = Usable("MapTable", 0.7f);
        SceneKit.Add<UO_TableMap>(MapTable);

        // Shows a help page (its tutorialID, set where it stands).
        TutorialTable = Usable("TutorialTable", 0.7f);
        SceneKit.Add<UO_TableTutorial>(TutorialTable);
    }

    static void ComposeHazards()
    {
        // A rune like the bursting one: it sends what stands on it to another teleport rune, or
        // hurts it when there is none.
        TeleportTrap = DungeonPrefabs.Thing("TeleportTrap");
        TeleportTrap.GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.3f, 0.3f, 1f);
        DungeonPrefabs.Trigger(TeleportTrap, 0.35f);
        TrapTeleport teleport = SceneKit.Add<TrapTeleport>(TeleportTrap);
        teleport.activateSpeed = 6f;
        teleport.DestroyParticles = DungeonPrefabs.Particles;
        teleport.UseParticles = DungeonPrefabs.Particles;
        teleport.targets = DungeonPrefabs.MobTargets | (1 << DungeonPrefabs.MobsLayer);

        // A flame from the wall over its cell and the next along its right, on for a second and a
        // half, off for three: it burns whatever stays in it.
        FlameTrap = DungeonPrefabs.Thing("FlameTrap");
        TrapEnableDisable flameTimer = SceneKit.Add<TrapEnableDisable>(FlameTrap);
        flameTimer.timeEnabled = 1.5f;
        flameTimer.timeDisabled = 3f;
        flameTimer.ActivatedGo = SceneKit.Object("Flame", FlameTrap.transform);
        flameTimer.ActivatedGo.transform.localPosition = new Vector3(0.5f, 0f, 0f);
        SceneKit.Add<SpriteRenderer>(flameTimer.ActivatedGo).sprite = SceneKit.Blank;
        BoxCollider2D flame = SceneKit.Add<BoxCollider2D>(flameTimer.ActivatedGo);
        flame.isTrigger = true;
        flame.size = new Vector2(2f, 0.5f);
        SceneKit.Add<TrapDamageContinus>(flameTimer.ActivatedGo);
        flameTimer.ActivatedGo.SetActive(false);

        // A ray from the wall along its right, on for two seconds, off for three: its particles
        // hurt the first body in their way.
        RayTrap = DungeonPrefabs.Thing("RayTrap");
        TrapEnableDisable rayTimer = SceneKit.Add<TrapEnableDisable>(RayTrap);
        rayTimer.timeEnabled = 2f;
        rayTimer.timeDisabled = 3f;
        rayTimer.ActivatedGo = SceneKit.Object("Ray", RayTrap.transform);
        ParticleSystem ray = SceneKit.Add<ParticleSystem>(rayTimer.ActivatedGo);
        ray.startSpeed = 6f;
        ray.startLifetime = 1f;
        ray.emissionRate = 5f;
        ray.collision.enabled = true;
        ray.collision.sendCollisionMessages = true;
        ray.collision.collidesWith = DungeonPrefabs.Obstacles | DungeonPrefabs.MobTargets | DungeonPrefabs.PlayerTargets;
        SceneKit.Add<RayParticleDamage>(rayTimer.ActivatedGo).damage = 1f;
        rayTimer.ActivatedGo.SetActive(false);

        // A coffin whose dead (two or three skeletons and zombies) come out when it breaks.
        Sarcophagus = DungeonPrefabs.ComposeContainer("Sarcophagus", 4f, 450f, true, 5, 2, 0);
        SpawnOnDestroy dead = SceneKit.Add<SpawnOnDestroy>(Sarcophagus);
        dead.obj = new GameObject[] { DungeonCreatures.Mobs["skeleton"], DungeonCreatures.Mobs["zombie"] };
        dead.minMobsCount = 2;
        dead.maxMobsCount = 4;
        dead.range = 1.5f;
        dead.obstacles = DungeonPrefabs.Obstacles;
    }

    /// <summary>
    /// Springs, placed as an altar is: while a creature stays in one, it gets two points of health
    /// (or stamina) a second.
    /// </summary>
    static void ComposeSprings()
    {
        HealthSpring = DungeonPrefabs.Thing("HealthSpring");
        DungeonPrefabs.Trigger(HealthSpring, 1f);
        SceneKit.Add<HealthRegen>(HealthSpring).speed = 2f;

        ManaSpring = DungeonPrefabs.Thing("ManaSpring");
        DungeonPrefabs.Trigger(ManaSpring, 1f);
        SceneKit.Add<ManaRegen>(ManaSpring).speed = 2f;
    }
}
