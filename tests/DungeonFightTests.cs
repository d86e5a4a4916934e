// Floor generation, moving and aiming, the attacks of each class, damage and death,
// kills and their rewards, loot, containers, world objects, dialogue, selling, hiring, companions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonFightTests
{
    // ---- driving the hero ----------------------------------------------------------------------

    /// <summary>
    /// A profile on the first floor of the catacombs, reached as the player does: the base's
    /// "next" button, the character screen's "next" button, the world map sends a new player on.
    /// </summary>
    static GameSession OnFloor(params (string key, object value)[] prefs)
    {
        var g = new GameSession(Play.NewGameProfile(prefs));
        // Seeded before the floor is built, so that each run meets the same floor.
        Seed(1);
        g.Run("wait 3", "click ButtonNext", "wait 2", "click ButtonNext", "wait 4");
        Assert.Equal("floor_catacombs", Host.ActiveScene);
        return g;
    }

    /// <summary>
    /// A profile loaded into one of the dungeon's scenes with the host's scene command, from the
    /// base (the generator makes the hero).
    /// </summary>
    static GameSession InScene(string scene, params (string key, object value)[] prefs)
    {
        var g = new GameSession(Play.NewGameProfile(prefs));
        Seed(1);
        g.Run("wait 3", "scene " + scene, "wait 1");
        Assert.Equal(scene, Host.ActiveScene);
        return g;
    }

    /// <summary>
    /// Makes the rolls that follow repeat: sets Random.state (as the game restores a saved seed).
    /// </summary>
    static void Seed(int n) =>
        UnityEngine.Random.state = JsonUtility.FromJson<UnityEngine.Random.State>("{\"s0\":" + n + ",\"s1\":362436069,\"s2\":521288629,\"s3\":88675123}");

    static Character Hero => UnityEngine.Object.FindObjectOfType<Character>();

    static Vector3Int Cell(Vector3 p) => new Vector3Int(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), 0);

    static string Invariant(float v) => v.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Walks the hero with the movement axes (the stick or the keys) towards a point until it is
    /// within stop of it (and done holds): from cell middle to cell middle along the floor, as a
    /// player keeps to the corridors.
    /// </summary>
    internal static void Walk(GameSession g, Func<Vector3> to, float stop = 0.5f, float seconds = 20f, Func<bool> done = null)
    {
        var floor = UnityEngine.Object.FindObjectOfType<Generation>().tilemap_Floor;
        for (int i = 0; i < seconds * 30; i++)
        {
            Vector3 hero = Hero.transform.position, target = to();
            Vector3 d = target - hero;
            d.z = 0f;
            if (d.magnitude < stop && (done == null || done())) break;
            var path = DungeonPlay.Path(hero, target);
            if (path.Count == 0)
            {
                // No way there along the floor (it stands in a wall): wait for it to come out.
                g.Run("axis Horizontal 0", "axis Vertical 0", "frames 2");
                continue;
            }
            Vector3 next = target;
            if (path.Count > 2)
            {
                // The middle of the hero's cell first, unless already on the way to the next one.
                Vector3 here = new Vector3(path[0].x, path[0].y, 0f), then = new Vector3(path[1].x, path[1].y, 0f);
                Vector3 off = hero - here;
                off.z = 0f;
                Vector3 along = then - here;
                next = (off - along * Vector3.Dot(off, along)).magnitude > 0.1f ? here : then;
            }
            d = next - hero;
            d.z = 0f;
            d.Normalize();
            if (floor.GetTile(Cell(hero + d * 0.15f)) == null)
            {
                // A step that would leave the floor (cutting a corner, or following a mob into a
                // wall) is not taken.
                g.Run("axis Horizontal 0", "axis Vertical 0", "frames 2");
                continue;
            }
            g.Run("axis Horizontal " + Invariant(d.x), "axis Vertical " + Invariant(d.y), "frames 2");
        }
        g.Run("axis Horizontal 0", "axis Vertical 0");
    }

    /// <summary>
    /// Points the mouse at a world point, following it with the cursor while the camera leads
    /// towards it, until the hero faces it.
    /// </summary>
    static void Aim(GameSession g, Vector3 at)
    {
        for (int i = 0; i < 15; i++)
        {
            Vector3 s = Camera.main.WorldToScreenPoint(at);
            g.Run("mouse " + Invariant(s.x) + " " + Invariant(s.y));
        }
    }

    /// <summary>
    /// Goes to meet the nearest mob until one stands within reach with no wall between (mobs that
    /// see the hero come to meet it); returns that mob.
    /// </summary>
    static Mob Engage(GameSession g, float reach = 1f, Func<Mob, bool> which = null)
    {
        var floor = UnityEngine.Object.FindObjectOfType<Generation>().tilemap_Floor;
        PlayerController pc = Hero.GetComponent<PlayerController>();
        var skipped = new HashSet<Mob>();
        Func<Mob, bool> can = m => !skipped.Contains(m) && floor.GetTile(Cell(m.transform.position)) != null && (which == null || which(m));
        for (int tries = 0; tries < 8; tries++)
        {
            Mob mob = NearestMob(can);
            Walk(g, () => (mob = NearestMob(can)).transform.position, reach, 4f, () => !pc.ObstacleToTarget(mob.transform.position));
            Vector3 d = mob.transform.position - Hero.transform.position;
            d.z = 0f;
            if (d.magnitude < reach && !pc.ObstacleToTarget(mob.transform.position)) return mob;
            // Out of reach for now (or seen through a wall by the sight cache): another one.
            if (d.magnitude < reach) skipped.Add(mob);
        }
        throw new Exception("no mob came within reach: " + string.Join(", ", GameManager.Instance.mobsGo.Where(m => m && m.activeInHierarchy)
            .Select(m => m.name + " at " + (m.transform.position - Hero.transform.position).magnitude + (pc.ObstacleToTarget(m.transform.position) ? " behind a wall" : ""))));
    }

    static Mob NearestMob(Func<Mob, bool> which = null) =>
        GameManager.Instance.mobsGo.Where(m => m && m.activeInHierarchy).Select(m => m.GetComponent<Mob>())
            .Where(m => which == null || which(m))
            .OrderBy(m => (m.transform.position - Hero.transform.position).sqrMagnitude).First();

    // ---- generate a floor ---------------------------------------------------------------

    [Fact]
    public void AFloorIsBuiltForTheChosenHeroWithTheMobsOfItsDepth()
    {
        using var g = new GameSession(Play.NewGameProfile(("bld_arch", 1), ("curChar", 1)));
        Seed(4);
        g.Run("wait 3", "click ButtonNext", "wait 2", "click ButtonNext", "wait 4");
        GameManager gm = GameManager.Instance;
        Generation gen = UnityEngine.Object.FindObjectOfType<Generation>();
        Character hero = Hero;
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Character>());
        Assert.Equal(CharacterClasses.ARCHER, hero.charClass);
        Assert.NotNull(gen.tilemap_Floor.GetTile(Cell(hero.transform.position)));
        // Depth 1 of the catacombs: its first list only, levels held to 1..10, all counted.
        Assert.InRange(gm.mobsGo.Count, 1, 43);
        Assert.InRange(gm.mobsCount, gm.mobsGo.Count, 43);
        Assert.All(gm.mobsGo.Select(m => m.GetComponent<Mob>()), m =>
        {
            Assert.Contains(m.creatureID, new[] { "rat", "bat" });
            Assert.InRange(m.lvl, 1, 10);
        });
        UO_Stairs stairs = Assert.Single(UnityEngine.Object.FindObjectsOfType<UO_Stairs>());
        Assert.NotNull(gen.tilemap_Floor.GetTile(Cell(stairs.transform.position)));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Container>());
        // A container's rolled item that is too dear for it is not left lying at the origin.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ItemDrop>(), d => d.transform.position == Vector3.zero);
        // Without Ultimate no seed is kept to resume the floor.
        Assert.False(FileBasedPrefs.HasKey("SeedJSON"));
        g.AssertNoException();

        // A cave location: the cave generator places the same hero (moved, not made anew) among
        // the tomb's mobs.
        g.Run("scene floor_tomb", "wait 1");
        Assert.Same(hero, Assert.Single(UnityEngine.Object.FindObjectsOfType<Character>()));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Generation>().tilemap_Floor.GetTile(Cell(hero.transform.position)));
        Assert.NotEmpty(GameManager.Instance.mobsGo);
        Assert.All(GameManager.Instance.mobsGo, m => Assert.Contains(m.GetComponent<Mob>().creatureID, new[] { "mummy", "skeleton" }));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UO_Stairs>());
        // A cave grown cell by cell (this seed's) puts the stairs well away from the hero.
        DungeonPlay.Seed(1);
        g.Run("scene floor_tomb", "frames 2");
        Assert.True((UnityEngine.Object.FindObjectOfType<UO_Stairs>().transform.position - Hero.transform.position).magnitude >= 15f);
        g.AssertNoException();
    }

    // ---- move, run, aim, lock a target --------------------------------------------------

    [Fact]
    public void WalkRunAimAndLockTheNearestTarget()
    {
        using var g = OnFloor();
        Character hero = Hero;
        PlayerController pc = hero.GetComponent<PlayerController>();
        Camera cam = Camera.main;
        g.Run("wait 0.5");
        // Walking with the key: about 2.2 units a second, stamina untouched.
        Vector3 start = hero.transform.position;
        g.Run("key D 60");
        float walked = hero.transform.position.x - start.x;
        Assert.InRange(walked, 1.8f, 2.6f);
        Assert.Equal(hero.ST_max, hero.ST_cur, 1);
        Assert.False(pc.run);
        // Running (the run key held while moving) goes farther, widens the view and drains stamina.
        start = hero.transform.position;
        g.Run("axis Horizontal -1", "key LeftShift 60");
        Assert.True(pc.run);
        Assert.True(hero.ST_cur < hero.ST_max - 1f);
        Assert.Equal(hero.FOV_normal * 1.12f, cam.orthographicSize, 1);
        g.Run("axis Horizontal 0", "frames 2");
        Assert.True(start.x - hero.transform.position.x > walked);
        Assert.False(pc.run);
        Assert.Equal(0f, hero.GetComponent<Rigidbody2D>().velocity.magnitude, 2);
        // Walking into a wall stops the hero at the floor's edge.
        var floor = UnityEngine.Object.FindObjectOfType<Generation>().tilemap_Floor;
        g.Run("key W 600");
        Vector3 stopped = hero.transform.position;
        g.Run("key W 60");
        Assert.Equal(stopped.y, hero.transform.position.y, 2);
        Assert.NotNull(floor.GetTile(Cell(stopped)));
        Assert.Null(floor.GetTile(Cell(stopped + Vector3.up * 0.75f)));
        // The hero turns to the mouse.
        Vector3 up = hero.transform.position + Vector3.up * 2f;
        Aim(g, up);
        Assert.True(Vector3.Dot(hero.transform.right, Vector3.up) > 0.95f);
        Mob mob = Engage(g);
        // With the mouse, the (nearest) mob under the aim becomes the target (its highlight).
        Aim(g, mob.transform.position);
        Mob aimed = Assert.IsType<Mob>(pc.playerTarget);
        Assert.True((aimed.transform.position - hero.transform.position).magnitude <= (mob.transform.position - hero.transform.position).magnitude + 0.3f);
        // With a gamepad (chosen in the pause menu's settings), the target key lets go of the
        // target, then locks the nearest mob in reach, and the hero keeps turning to it.
        g.Run("click ButtonPause", "click ButtonInputGamepad", "click ButtonContinue");
        Assert.Equal(GameManager.InputTypes.GAMEPAD, GameManager.Instance.inputType);
        g.Run("key F");
        Assert.Null(pc.playerTarget);
        Engage(g, 2f);
        g.Run("key F", "frames 30");
        Mob locked = Assert.IsType<Mob>(pc.playerTarget);
        Assert.True(Vector3.Dot(hero.transform.right, (locked.transform.position - hero.transform.position).normalized) > 0.9f);
        g.AssertNoException();
    }

    // ---- attacks of each class ----------------------------------------------------------

    /// <summary>
    /// The projectiles in flight, counted frame by frame from the attack's trigger until the
    /// animation event has fired some.
    /// </summary>
    static ArrowController[] Shots(GameSession g)
    {
        for (int i = 0; i < 40; i++)
        {
            ArrowController[] shots = UnityEngine.Object.FindObjectsOfType<ArrowController>();
            if (shots.Length > 0) return shots;
            g.Run("frames 1");
        }
        return new ArrowController[0];
    }

    /// <summary>The damage an arrow carries, as the host's show prints it.</summary>
    static float ShotDamage(GameSession g) =>
        float.Parse(g.Run("show ArrowController.dmg").Split('=').Last().Trim(), CultureInfo.InvariantCulture);

    [Fact]
    public void WarriorSwingCostsLittleStaminaAndStrikeCostsItsPrice()
    {
        using var g = OnFloor();
        Character hero = Hero;
        Mob mob = Engage(g);
        Seed(26);
        Aim(g, mob.transform.position);
        float hp = mob.HP_cur, st = hero.ST_cur;
        g.Run("key Mouse0", "wait 0.25");
        Assert.True(mob.HP_cur < hp || !mob.gameObject.activeInHierarchy);
        Assert.InRange(st - hero.ST_cur, 1.5f, 3f);
        // The strength swing (right button) costs 1.2 times the attack's stamina price.
        g.Run("wait 0.5");
        st = hero.ST_cur;
        g.Run("key Mouse1", "wait 0.4");
        Assert.InRange(st - hero.ST_cur, hero.attackSTPrice * 1.2f - 1.6f, hero.attackSTPrice * 1.2f);
        g.AssertNoException();
    }

    [Fact]
    public void AHollowBlockAtLevelFifteenWalksAtFullSpeed()
    {
        // The third special skill, learned to level 15 on the character screen, keeps the walking
        // speed while blocking (half at level 0).
        using var g = InScene("_treasury1", ("curSkill0_spc", 2), ("skill_blockWalkable", 15));
        Walk(g, () => new Vector3(4.5f, 7.5f, 0f), 0.1f);
        float x = Hero.transform.position.x;
        g.Run("axis Horizontal 1", "frames 8");
        float free = Hero.transform.position.x - x;
        x = Hero.transform.position.x;
        g.Run("key Mouse2 8");
        float blocking = Hero.transform.position.x - x;
        g.Run("axis Horizontal 0");
        Assert.InRange(blocking, free * 0.9f, free * 1.2f);
        g.AssertNoException();
    }

    [Fact]
    public void WarriorBlastAtSkillFiveTakesHalfOfEveryNearMobsHealth()
    {
        using var g = OnFloor(("curSkill0_str", 1), ("skill_strAtck360", 5));
        Character hero = Hero;
        Mob mob = Engage(g, 1.2f);
        Seed(26);
        float hp = mob.HP_cur;
        g.Run("key Mouse1", "wait 0.3");
        // 1 % + 50 % of the mob's most HP (more from behind, or on an unaware mob), whatever it faced.
        Assert.True(!mob.gameObject.activeInHierarchy || hp - mob.HP_cur >= mob.HP_max * 0.45f,
            "lost " + (hp - mob.HP_cur) + " of " + mob.HP_max);
        // Each blast costs twice the price; below twice the price it is refused.
        int blasts = 1;
        while (hero.ST_cur > hero.attackSTPrice * 2f && blasts < 10)
        {
            g.Run("key Mouse1", "wait 0.4");
            blasts++;
        }
        Assert.InRange(blasts, 3, 6);
        float st = hero.ST_cur;
        g.Run("key Mouse1", "wait 0.4");
        Assert.True(hero.ST_cur >= st);
        g.AssertNoException();
    }

    [Fact]
    public void TheWarriorsThrownShieldComesBackWhenCalled()
    {
        // The third strength skill throws the shield; a second press calls it back to the hand.
        using var g = InScene("_treasury1", ("curSkill0_str", 2));
        Character hero = Hero;
        g.Run("key Mouse1");
        Assert.Single(Shots(g));
        Assert.Equal(Color.clear, hero.RightHandSprite.color);
        g.Run("frames 3", "key Mouse1", "wait 1.5");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ArrowController>());
        Assert.Equal(Color.white, hero.RightHandSprite.color);
        g.AssertNoException();
    }

    [Fact]
    public void ArcherVolleyShootsThreeArrowsAtThreeQuartersOfTheDamage()
    {
        using var g = OnFloor(("bld_arch", 1), ("curChar", 1), ("curSkill1_spd", 2), ("skill_spdArchMulti", 1));
        Character hero = Hero;
        Mob mob = Engage(g, 2f);
        Aim(g, mob.transform.position);
        float st = hero.ST_cur;
        g.Run("key Mouse0");
        Assert.Equal(3, Shots(g).Length);
        Assert.Equal((hero.Damage * 1.03f + hero.WeaponDamage) * 0.75f, ShotDamage(g), 3);
        Assert.InRange(st - hero.ST_cur, 2f, 3f);
        g.AssertNoException();
    }

    [Fact]
    public void HunterSingleShotFiresOneArrow()
    {
        using var g = OnFloor(("bld_hunt", 1), ("curChar", 3), ("curSkill3_str", 0));
        Mob mob = Engage(g, 2f);
        Aim(g, mob.transform.position);
        g.Run("key Mouse1");
        Assert.Single(Shots(g));
        g.AssertNoException();
    }

    [Fact]
    public void AWizardsLightballLeapsToTheNextMobAtFourFifthsOfItsDamage()
    {
        // The ambush's mobs close in on the hero, so a lightball that hits one finds another near.
        using var g = InScene("_ambush", ("bld_wzrd", 1), ("curChar", 2), ("curSkill2_spd", 1));
        var leaps = new List<float>();
        for (int shot = 0; shot < 10 && leaps.Count < 2; shot++)
        {
            Aim(g, NearestMob().transform.position);
            g.Run("key Mouse0");
            leaps.Clear();
            for (ArrowController[] balls = Shots(g); balls.Length > 0 && balls[0]; g.Run("frames 1"))
            {
                if (leaps.Count == 0 || leaps.Last() != ShotDamage(g)) leaps.Add(ShotDamage(g));
            }
            g.Run("wait 0.5");
        }
        Assert.Equal(leaps[0] * 0.8f, leaps[1], 3);
        g.AssertNoException();
    }

    // ---- take damage, effects, regen, die -----------------------------------------------

    /// <summary>
    /// A new game in the tutorial, its opening messages paged, and the mentor's first answer
    /// given (it unlocks the quick attack and makes the dummy a target).
    /// </summary>
    static GameSession AtTheDummy()
    {
        var g = new GameSession();
        Seed(1);
        g.Run("click ButtonEnglish", "click ButtonKeyboard", "wait 3");
        Assert.Equal("_tutorial_light", Host.ActiveScene);
        g.Run("key Space", "wait 1", "key Space", "wait 1", "key Space", "wait 1", "call LocationManager_TutorialLight.ChangeStateToAttackSpeed", "wait 2");
        return g;
    }

    [Fact]
    public void HitsFromTheSideAndFromBehindHurtMore()
    {
        using var g = AtTheDummy();
        Creature dummy = UnityEngine.Object.FindObjectOfType<LocationManager_TutorialLight>().Dummy;
        Vector3 at = dummy.transform.position;
        float Hit(Vector3 from)
        {
            Walk(g, () => from, 0.1f);
            Aim(g, at);
            Seed(27);
            float hp = dummy.HP_cur;
            g.Run("key Mouse0", "wait 0.3");
            return hp - dummy.HP_cur;
        }
        // The dummy faces right (+x).
        float front = Hit(at + new Vector3(0.7f, 0f, 0f));
        float side = Hit(at + new Vector3(0f, 0.7f, 0f));
        float behind = Hit(at + new Vector3(-0.7f, 0f, 0f));
        Assert.Equal(Hero.Damage * 1.03f, front, 2);
        Assert.Equal(front * 1.25f, side, 2);
        Assert.Equal(front * 1.5f, behind, 2);
        g.AssertNoException();
    }

    [Fact]
    public void AMobsBitesHurtTheHeroWhoHealsSlowlyAfterTheFight()
    {
        using var g = OnFloor();
        Character hero = Hero;
        PlayerInputManager hud = PlayerInputManager.Instance;
        Mob mob = Engage(g, 0.8f);
        Seed(27);
        // Standing still beside it, the hero is bitten: less health, the red flash, the bar.
        float full = hero.HP_cur;
        for (int i = 0; i < 300 && hero.HP_cur > full - 0.5f; i++) g.Run("frames 1");
        Assert.True(hero.HP_cur <= full - 0.5f);
        g.Run("frames 1");
        Assert.True(hud.damageScreen.color.a > 0f);
        Assert.Equal(hero.HP_cur / hero.HP_max, hud.HP_bar.fillAmount, 2);
        // The hero's hits show their damage as floating texts.
        string popups = "";
        for (int i = 0; i < 20 && mob.gameObject.activeInHierarchy; i++)
        {
            Aim(g, mob.transform.position);
            g.Run("key Mouse0", "wait 0.3");
            popups += g.Run("show Popups");
        }
        Assert.False(mob.gameObject.activeInHierarchy);
        Assert.Contains("PopupText(Clone): -", popups);
        // The fight over (the pause menu's cheat ends the others), health comes back at its
        // regeneration rate.
        g.Run("click ButtonPause", "click ButtonSettings", "click ButtonKillThemAll", "click ButtonSettingsClose", "click ButtonContinue", "wait 1.5");
        Assert.Empty(GameManager.Instance.mobsGo);
        float hp = hero.HP_cur;
        g.Run("wait 2.5");
        Assert.Equal(Math.Min(hero.HP_max, hp + 2.5f * hero.HP_reg), hero.HP_cur, 1);
        g.AssertNoException();
    }

    // ---- kills give XP and loot, the last one clears the floor ----------------------------

    /// <summary>Swings at a mob until it falls.</summary>
    static void Kill(GameSession g, Mob mob)
    {
        for (int i = 0; i < 30 && mob.gameObject.activeInHierarchy; i++)
        {
            Aim(g, mob.transform.position);
            g.Run("key Mouse0", "wait 0.3");
        }
        Assert.False(mob.gameObject.activeInHierarchy);
    }

    [Fact]
    public void KillsGiveXpAndLootAndTheLastOneClearsTheFloor()
    {
        using var g = OnFloor();
        Character hero = Hero;
        GameManager gm = GameManager.Instance;
        Mob mob = Engage(g);
        Mob[] alive = gm.mobsGo.Where(m => m.activeInHierarchy).Select(m => m.GetComponent<Mob>()).ToArray();
        int killed = FileBasedPrefs.GetInt("undeadKiller");
        float xp0 = hero.xp_cur;
        Kill(g, mob);
        Vector3 fell = mob.transform.position;
        g.Run("wait 1");
        // Their XP (x1.3 in late October), the loot on the floor where it fell, as many mobs
        // fewer (a swing, or a trap, may take more than one).
        Mob[] dead = alive.Where(m => !m.gameObject.activeInHierarchy).ToArray();
        int xp = dead.Sum(m => m.XP_price);
        Assert.InRange(hero.xp_cur - xp0, xp - 1f, xp * 1.3f + 1f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ItemDrop>(), d => (d.transform.position - fell).magnitude < 1.5f);
        Assert.Equal(killed + dead.Length, FileBasedPrefs.GetInt("KilledMonsters"));
        Assert.Equal(alive.Length - dead.Length, gm.mobsGo.Count(m => m.activeInHierarchy));
        Assert.Equal(0, FileBasedPrefs.GetInt("thisIsClear"));
        Assert.False(gm.HealButton.activeInHierarchy);
        // A gain while the last one still fills the bar adds just its own XP.
        float before = hero.xp_cur;
        g.Run("call Character.AddXP 20", "wait 2");
        float gain = hero.xp_cur - before;
        before = hero.xp_cur;
        g.Run("call Character.AddXP 20", "frames 10", "call Character.AddXP 20", "wait 2");
        Assert.Equal(2 * gain, hero.xp_cur - before, 1);

        // The rest (the pause menu's cheat): the floor is cleared.
        g.Run("click ButtonPause", "click ButtonSettings", "click ButtonKillThemAll", "click ButtonSettingsClose", "click ButtonContinue", "wait 1.5");
        Assert.Empty(gm.mobsGo);
        Assert.Equal(killed + alive.Length, FileBasedPrefs.GetInt("KilledMonsters"));
        Assert.Equal("FLOOR CLEARED", gm.messageText.text);
        Assert.Equal(1, FileBasedPrefs.GetInt("clearFloors"));
        Assert.Equal(1, FileBasedPrefs.GetInt("thisIsClear"));
        Assert.True(gm.HealButton.activeInHierarchy);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIArrowToTarget>());
        Assert.True(hero.lvl >= 1);
        // Cheap mobs' coin rolls: mostly single coins, now and then a bigger one.
        ItemDrop[] coins = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Where(d => d.effect == ItemDrop.DropEffect.ADD_GOLD).ToArray();
        Assert.Contains(coins, c => c.Value == 1);
        Assert.Contains(coins, c => c.Value > 1);
        g.AssertNoException();
    }

    // ---- pick up loot -------------------------------------------------------------------

    [Fact]
    public void CoinsAreCollectedByWalkingOverThem()
    {
        using var g = InScene("_treasury1");
        GameManager gm = GameManager.Instance;
        ItemDrop[] coins = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Where(d => d.effect == ItemDrop.DropEffect.ADD_GOLD).ToArray();
        Assert.Equal(170, coins.Sum(c => c.Value));
        // The row of coins at y 7.5, from x 5 to 9. Those within two units roll to the hero: from
        // below its middle the four inner ones are taken, the outer two stay.
        Walk(g, () => new Vector3(7f, 6.3f, 0f), 0.1f);
        g.Run("wait 2");
        Assert.Equal(4, coins.Count(c => !c.gameObject.activeInHierarchy));
        Walk(g, () => new Vector3(4.5f, 7.5f, 0f), 0.1f);
        Walk(g, () => new Vector3(9.5f, 7.5f, 0f), 0.1f);
        g.Run("wait 3");
        Assert.All(coins, c => Assert.False(c.gameObject.activeInHierarchy));
        Assert.Equal(170, gm.curMoney);
        Assert.Equal("170", gm.curMoneyText.text);
        g.AssertNoException();
    }

    [Fact]
    public void AnItemIsTakenAtOnceOrWithTheUseButtonWhenTheBagHasRoom()
    {
        using (var g = AtTheDummy())
        {
            // The mentor's answer after the dummy drops his axe; walked over, it is taken at once.
            g.Run("call LocationManager_TutorialLight.MentorDropAxe", "wait 1");
            ItemDrop axe = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Single(d => d.item.Name == "ironAxe");
            Walk(g, () => axe.transform.position, 0.2f);
            Assert.False(axe.gameObject.activeInHierarchy);
            Assert.Contains(Hero.inventory, i => i.Name == "ironAxe");
            Assert.Equal(LocationManager_TutorialLight.States.EquipAxeShowInventory, UnityEngine.Object.FindObjectOfType<LocationManager_TutorialLight>().state);
            g.AssertNoException();
        }
        // Without automatic pick-up, and a bag (the small one, 8) full of eight kinds of potion:
        // the use button offers the axe greyed, and Space leaves it on the floor.
        var prefs = new[] { "potionHP", "potionST", "antidote", "ressurection", "oblivion", "oblivionGreat", "addXP", "addXPGreat" }
            .Select(p => (p, (object)2)).Append(("main_autoGetDrop", (object)0)).Append(("lastRecipeTime", (object)5000f)).ToArray();
        using (var g = InScene("_tutorial_light", prefs))
        {
            // The last recipe's time, 5000 s into an earlier session, is cleared as the game
            // starts, so it holds back no recipe of this one.
            Assert.Equal(0f, FileBasedPrefs.GetFloat("lastRecipeTime"));
            g.Run("key Space", "wait 1", "key Space", "wait 1", "key Space", "wait 1");
            GameManager gm = GameManager.Instance;
            Assert.Equal(8, Hero.inventory.Count);
            g.Run("call LocationManager_TutorialLight.MentorDropAxe", "wait 1");
            ItemDrop axe = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Single(d => d.item.Name == "ironAxe");
            Vector3 spot = axe.transform.position;
            Walk(g, () => spot, 0.2f);
            Assert.True(gm.UseButton.gameObject.activeInHierarchy);
            Assert.StartsWith("Iron Axe", gm.UseButtonText.text);
            Assert.False(gm.UseButton.interactable);
            g.Run("key Space");
            Assert.True(axe.gameObject.activeInHierarchy);
            // One potion drunk, and back on the axe: now Space takes it.
            g.Run("key Tab", "click Slot0", "click ButtonUse", "click ButtonInventoryClose");
            Assert.Equal(7, Hero.inventory.Count);
            Walk(g, () => spot + new Vector3(-1.5f, 0f, 0f), 0.2f);
            Walk(g, () => spot, 0.2f);
            Assert.True(gm.UseButton.interactable);
            g.Run("key Space");
            Assert.False(axe.gameObject.activeInHierarchy);
            Assert.False(gm.UseButton.gameObject.activeInHierarchy);
            Assert.Contains(Hero.inventory, i => i.Name == "ironAxe");
            g.AssertNoException();
        }
    }

    // ---- break containers ---------------------------------------------------------------

    [Fact]
    public void ACoffinBreaksAfterItsHitsAndLetsOutItsLoot()
    {
        using var g = InScene("_treasury1");
        GameManager gm = GameManager.Instance;
        Container coffin = UnityEngine.Object.FindObjectsOfType<Container>().Single(c => c.coffin);
        Vector3 at = coffin.transform.position;
        Walk(g, () => at + new Vector3(0f, -0.7f, 0f), 0.1f);
        Aim(g, at);
        // The nearby coins of the room roll to the hero first.
        g.Run("wait 3");
        Seed(30);
        int drops = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Length, money = gm.curMoney;
        // Four points of health: a swing takes one.
        for (int i = 0; i < 3; i++) g.Run("key Mouse0", "wait 0.4");
        Assert.True(coffin != null && coffin.hp == 1f);
        Assert.Equal(drops, UnityEngine.Object.FindObjectsOfType<ItemDrop>().Length);
        g.Run("key Mouse0", "wait 1");
        Assert.True(coffin == null);
        Assert.Equal(1, FileBasedPrefs.GetInt("coffins"));
        // Its loot: on the floor around it, or (gold) already in the purse.
        g.Run("wait 2");
        Assert.True(UnityEngine.Object.FindObjectsOfType<ItemDrop>().Count(d => (d.transform.position - at).magnitude < 1.5f) > 0 || gm.curMoney > money);

        // In the shop, breaking the trader's barrel (two hits) turns the trader hostile.
        g.Run("scene _shop", "wait 1");
        NPC trader = UnityEngine.Object.FindObjectOfType<NPC>();
        Container barrel = UnityEngine.Object.FindObjectsOfType<Container>().OrderBy(b => b.transform.position.x).First();
        at = barrel.transform.position;
        Walk(g, () => at + new Vector3(0f, -0.7f, 0f), 0.1f);
        Aim(g, at);
        Assert.Equal(c.Factions.Human, trader.faction);
        g.Run("key Mouse0", "wait 0.4", "key Mouse0", "wait 1");
        Assert.True(barrel == null);
        Assert.Equal(c.Factions.HumanNoFriendly, trader.faction);

        // On a floor, an urn's burst poisons the hero who breaks it.
        Seed(30);
        g.Run("scene floor_catacombs", "wait 1");
        Container urn = UnityEngine.Object.FindObjectsOfType<Container>().Where(u => u.name.StartsWith("Urn"))
            .Select(u => (u, n: DungeonPlay.Path(Hero.transform.position, u.transform.position).Count)).Where(p => p.n > 0).OrderBy(p => p.n).First().u;
        at = urn.transform.position;
        Walk(g, () => at, 0.7f);
        Aim(g, at);
        g.Run("key Mouse0", "wait 0.4");
        Assert.True(urn == null);
        Assert.True(Hero.BuffsContainsType(DebuffTypes.Poison));
        g.AssertNoException();
    }

    // ---- use world objects --------------------------------------------------------------

    [Fact]
    public void DoorsTablesTorchesAndTeleportsAnswerTheUseButton()
    {
        using var g = AtTheDummy();
        GameManager gm = GameManager.Instance;
        UO_Door door = UnityEngine.Object.FindObjectOfType<LocationManager_TutorialLight>().door;
        Vector3 at = door.transform.position, before = at + new Vector3(-1.5f, 0f, 0f);
        // Locked: stepping up to it offers nothing, Space leaves it shut, and it stops the hero.
        Walk(g, () => at + new Vector3(-0.8f, 0f, 0f), 0.1f);
        Assert.False(gm.UseButton.gameObject.activeInHierarchy);
        g.Run("key Space");
        Assert.True(door.Closed.activeInHierarchy);
        Assert.False(door.Opened.activeInHierarchy);
        g.Run("key D 60");
        Assert.True(Hero.transform.position.x < at.x - 0.7f);
        // The mentor's answer that sends the hero to the rats unlocks and opens it.
        Walk(g, () => before, 0.1f);
        g.Run("call LocationManager_TutorialLight.KillRats", "wait 0.5");
        Assert.True(door.Opened.activeInHierarchy);
        Walk(g, () => at + new Vector3(-0.8f, 0f, 0f), 0.1f);
        Assert.True(gm.UseButton.gameObject.activeInHierarchy && gm.UseButton.interactable);
        g.Run("key Space");
        Assert.True(door.Closed.activeInHierarchy);
        Assert.False(door.Opened.activeInHierarchy);
        // The button stays for the next use.
        g.Run("key Space");
        Assert.True(door.Opened.activeInHierarchy);
        Assert.False(door.Closed.activeInHierarchy);
        // Stepping away takes the button away.
        Walk(g, () => before, 0.1f);
        Assert.False(gm.UseButton.gameObject.activeInHierarchy);
        // The hall's table shows its help page.
        Vector3 table = UnityEngine.Object.FindObjectOfType<UO_TableTutorial>().transform.position;
        Walk(g, () => table, 0.4f);
        g.Run("key Space");
        Assert.Equal("Move with W A S D. Hold Shift to run.", Play.Shown(g, "TextBox", "Message"));
        g.Run("click ButtonHelpClose");

        // Floors of the tomb, for a player with the map built (the minimap tab open): each is the
        // first from its seed on with what is used a few steps from the hero.
        FileBasedPrefs.SetInt("bld_map", 1);
        FileBasedPrefs.SetInt("RTB_state", 1);
        // A lit torch is taken: its drop gives the hero the torch to hold, which lights a dark one.
        Func<UO_Torch, bool> burning = t => t.activeTorch.activeInHierarchy;
        DungeonPlay.FloorWith(g, "floor_tomb", 1, () => DungeonPlay.Close(12, burning).Length > 0 && DungeonPlay.Close<UO_Torch>(12, t => !burning(t)).Length > 0);
        UO_Torch lit = DungeonPlay.Close(12, burning)[0], dark = DungeonPlay.Close<UO_Torch>(12, t => !burning(t))[0];
        SO_Item torch = Resources.Load<SO_Item>("Items/Usable/torch");
        var way = DungeonPlay.Path(Hero.transform.position, lit.transform.position);
        Vector3 aside = new Vector3(way[way.Count - 3].x, way[way.Count - 3].y, 0f);
        Walk(g, () => lit.transform.position, 0.4f);
        g.Run("key Space", "wait 1");
        Assert.False(lit.activeTorch.activeInHierarchy);
        // The drop lies under the hero: it is picked up on stepping onto it again.
        ItemDrop drop = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Single(d => d.item && d.item.Name == "torch");
        Walk(g, () => aside, 0.2f);
        Walk(g, () => drop.transform.position, 0.2f);
        Assert.True(Hero.InventoryContainsItem(torch) && Hero.torch);
        Walk(g, () => dark.transform.position, 0.4f);
        g.Run("key Space");
        Assert.True(dark.activeTorch.activeInHierarchy);
        Assert.False(Hero.InventoryContainsItem(torch));
        // A teleport sends the hero to another; both then rest, so nothing is offered there.
        DungeonPlay.FloorWith(g, "floor_tomb", 1, () => UnityEngine.Object.FindObjectsOfType<UO_RandomTeleport>().Length > 1 && DungeonPlay.Close<UO_RandomTeleport>(16).Length > 0);
        gm = GameManager.Instance;
        UO_RandomTeleport[] ports = UnityEngine.Object.FindObjectsOfType<UO_RandomTeleport>();
        UO_RandomTeleport from = DungeonPlay.Close<UO_RandomTeleport>(16)[0];
        Walk(g, () => from.transform.position, 0.3f);
        g.Run("key Space", "frames 2");
        UO_RandomTeleport to = Assert.Single(ports, p => (p.transform.position - Hero.transform.position).magnitude < 0.05f);
        Assert.NotSame(from, to);
        Assert.False(from.Condition(null) || to.Condition(null) || gm.UseButton.gameObject.activeInHierarchy);
        // The map table clears the minimap's fog and opens the map.
        DungeonPlay.FloorWith(g, "floor_tomb", 1, () => DungeonPlay.Close<UO_TableMap>(40).Length > 0);
        UI_RightTopBar bar = UnityEngine.Object.FindObjectOfType<UI_RightTopBar>();
        Assert.True(bar.FOW_go.activeInHierarchy);
        UO_TableMap map = DungeonPlay.Close<UO_TableMap>(40)[0];
        Walk(g, () => map.transform.position, 0.4f);
        g.Run("key Space");
        Assert.False(bar.FOW_go.activeInHierarchy);
        Assert.True(bar.MapFullscreen.activeInHierarchy);
        g.AssertNoException();
    }

    /// <summary>
    /// The floor cells the hero walks to a point (0 when there is no way).
    /// </summary>
    internal static int Cells(Vector3 to) => DungeonPlay.Path(Hero.transform.position, to).Count;

    // ---- dialogue with an NPC -----------------------------------------------------------

    [Fact]
    public void TheMentorsAnswersDriveTheTutorialAndTheTalkEndsWhenTheHeroWalksOff()
    {
        using var g = new GameSession();
        Seed(1);
        g.Run("click ButtonEnglish", "click ButtonKeyboard", "wait 3", "key Space", "wait 1", "key Space", "wait 1", "key Space", "wait 1");
        var tutorial = UnityEngine.Object.FindObjectOfType<LocationManager_TutorialLight>();
        DialogueSystem talk = UnityEngine.Object.FindObjectOfType<DialogueSystem>();
        Vector3 mentor = tutorial.Mentor.transform.position;
        // Coming up to the mentor opens his talk: his name, his words, the numbered answer.
        Walk(g, () => mentor, 1.2f);
        Assert.True(talk.show);
        string shown = g.Run("show DialogueSystem");
        Assert.Contains("NPC_Text: There you are.", shown);
        Assert.Contains("Answer: 1. Watch this.", shown);
        Assert.Contains("NPC_Name: Mentor", shown);
        // Key 1 gives the answer: its event starts the dummy fight, and the talk ends.
        g.Run("key Alpha1", "frames 2");
        Assert.Equal(LocationManager_TutorialLight.States.FightLightStrike, tutorial.state);
        Assert.False(talk.show);
        // Spoken to again (out of his reach and back, then the use button): the next words; the
        // talk closes once the hero is more than 2 units away.
        Walk(g, () => mentor + new Vector3(-2.5f, 0f, 0f), 0.1f);
        Walk(g, () => mentor, 0.9f);
        Assert.True(GameManager.Instance.UseButton.gameObject.activeInHierarchy);
        g.Run("key Space", "frames 2");
        Assert.True(talk.show);
        Assert.Contains("The dummy won't hit itself.", g.Run("show DialogueSystem"));
        Walk(g, () => mentor + new Vector3(-2.5f, 0f, 0f), 0.1f);
        Assert.False(talk.show);
        Assert.Equal(LocationManager_TutorialLight.States.FightLightStrike, tutorial.state);
        g.AssertNoException();
    }

    // ---- sell loot to a trader ----------------------------------------------------------

    [Fact]
    public void TheTraderBuysEquipmentForATenthOfItsPriceOnlyFromTraderLevelThree()
    {
        // A worn leather cap (price 300, +10 % for shop level 2) and two potions in the bag.
        (string, object)[] prefs = { ("bld_shop", 2), ("leatherCap", 120), ("potionHP", 3) };
        void ToTheTrader(GameSession g, string key)
        {
            Vector3 trader = UnityEngine.Object.FindObjectOfType<UO_Shop>().transform.position;
            Walk(g, () => trader + new Vector3(0f, -0.9f, 0f), 0.1f);
            Assert.True(GameManager.Instance.UseButton.gameObject.activeInHierarchy);
            // The gamepad's shop button shows beside the trader; it opens the sale as the use key does.
            Assert.DoesNotContain("no active object", g.Run("show ShopButton"));
            g.Run("key " + key);
            Assert.Equal(GameManager.ScreenStates.INVENTORY, GameManager.Instance.screenState);
            Assert.True(GameManager.Instance.Inventory.sell);
        }
        using (var g = InScene("_shop", prefs.Append(("bld_trader", 3)).ToArray()))
        {
            GameManager gm = GameManager.Instance;
            ToTheTrader(g, "Space");
            // Potions are not bought.
            g.Run("click Slot0");
            Assert.Equal("potionHP", Hero.inventory[0].Name);
            Assert.Contains("no active button ButtonSell", g.Run("click ButtonSell"));
            // The cap, taken off into the bag, is: 330 / 10 gold.
            g.Run("click EquipHead", "click ButtonEquip", "click Slot1");
            Assert.Equal("leatherCap", Hero.inventory[1].Name);
            Assert.Equal("Sell (33 gold)", Play.Shown(g, "ButtonSell", "itemStats_sell"));
            g.Run("click ButtonSell", "wait 0.1");
            Assert.Single(Hero.inventory);
            g.Run("click ButtonInventoryClose", "wait 2");
            Assert.Equal(33, gm.curMoney);
            // Opened from the bag key, the inventory sells nothing.
            g.Run("key Tab", "click Slot0");
            Assert.False(gm.Inventory.sell);
            Assert.Contains("no active button ButtonSell", g.Run("click ButtonSell"));
            g.AssertNoException();
        }
        // Below trader level 3, equipment is not bought.
        using (var g = InScene("_shop", prefs.Append(("bld_trader", 2)).ToArray()))
        {
            ToTheTrader(g, "JoystickButton3");
            // The gamepad's button opens the sale on whichever frame it is pressed (five frames
            // apart, the presses fall on each of six frames' places among the physics steps).
            for (int i = 0; i < 6; i++)
            {
                g.Run("click ButtonInventoryClose", "frames 3", "key JoystickButton3");
                Assert.Equal(GameManager.ScreenStates.INVENTORY, GameManager.Instance.screenState);
            }
            g.Run("click EquipHead", "click ButtonEquip", "click Slot1");
            Assert.Equal("leatherCap", Hero.inventory[1].Name);
            Assert.Contains("no active button ButtonSell", g.Run("click ButtonSell"));
            g.AssertNoException();
        }
    }

    // ---- hire a mercenary ---------------------------------------------------------------

    /// <summary>
    /// The shop's mercenary, kept (four culls in a row make the fifth stay), levelled to the floor
    /// and priced: walked up to and asked with the use button.
    /// </summary>
    static Mob AskTheMercenary(GameSession g)
    {
        Mob merc = UnityEngine.Object.FindObjectOfType<MercenaryController>().GetComponent<Mob>();
        Walk(g, () => merc.transform.position + new Vector3(0f, -0.8f, 0f), 0.1f);
        Assert.True(GameManager.Instance.UseButton.gameObject.activeInHierarchy);
        g.Run("key Space");
        Assert.True(GameManager.Instance.HiringScreen.activeInHierarchy);
        return merc;
    }

    [Fact]
    public void AMercenaryIsHiredForItsPriceAndFollowsTheHero()
    {
        using var g = InScene("_shop", ("mercenary_mercenary", 4), ("money", 2000));
        GameManager gm = GameManager.Instance;
        Mob merc = AskTheMercenary(g);
        // Kept, the cull count starts over; its level is the floor's (rounded to 5, at least 1),
        // its price rounded to 250.
        Assert.Equal(0, FileBasedPrefs.GetInt("mercenary_mercenary"));
        Assert.Equal(1, merc.lvl);
        Assert.Equal(0, merc.mobPrice % 250);
        Assert.InRange(merc.mobPrice, 250, 2000);
        Assert.Equal("Hire\n(" + merc.mobPrice.ToString("0,0") + " gold)", gm.HiringScreen.GetComponent<HiringController>().txt_Buy.text);
        g.Run("click ButtonHire", "wait 3");
        Assert.False(gm.HiringScreen.activeInHierarchy);
        Assert.Equal(2000 - merc.mobPrice, gm.curMoney);
        PlayerController pc = Hero.GetComponent<PlayerController>();
        Assert.True(pc.HasPet("mercenary"));
        Assert.Same(Hero.transform, merc.GetComponent<AIController>().followTarget);
        Assert.Equal(LayerMask.NameToLayer("Pets"), merc.gameObject.layer);
        Assert.False(merc.GetComponentInChildren<UsableObject>() != null && merc.GetComponentInChildren<UsableObject>().gameObject.activeInHierarchy);
        // It goes along to the next floor.
        g.Run("scene floor_catacombs", "wait 2");
        Assert.True(merc != null && merc.gameObject.activeInHierarchy);
        Assert.True((merc.transform.position - Hero.transform.position).magnitude < 3f);
        g.AssertNoException();
    }

    [Fact]
    public void WithoutTheGoldTheHireButtonIsShut()
    {
        using var g = InScene("_shop", ("mercenary_mercenary", 4), ("money", 600));
        GameManager gm = GameManager.Instance;
        Mob merc = AskTheMercenary(g);
        Assert.Contains("button ButtonHire is not interactable", g.Run("click ButtonHire"));
        // Nor does Confirm hire it.
        g.Run("key Space");
        Assert.False(Hero.GetComponent<PlayerController>().HasPet("mercenary"));
        Assert.Equal(600, gm.curMoney);
        g.AssertNoException();
    }

    [Fact]
    public void BeforeFloorFiveTheMercenaryMostlyLeavesAndItsCullsAreCounted()
    {
        using var g = new GameSession(Play.NewGameProfile(("mercenary_mercenary", 1)));
        g.Run("wait 3", "scene _shop");
        Seed(34);
        g.Run("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<MercenaryController>());
        Assert.Equal(2, FileBasedPrefs.GetInt("mercenary_mercenary"));
        g.AssertNoException();
    }

    // ---- companions ---------------------------------------------------------------------

    static Mob Companion(string id) =>
        UnityEngine.Object.FindObjectsOfType<Mob>().Single(m => m.creatureID == id && m.faction == c.Factions.Player);

    [Fact]
    public void TheChosenPetFollowsTheHeroFromFloorToFloor()
    {
        using var g = OnFloor(("pet0", "dog0"), ("dog0", 1));
        Character hero = Hero;
        Mob dog = Companion("dog");
        Assert.Equal(LayerMask.NameToLayer("Pets"), dog.gameObject.layer);
        Assert.Same(hero.transform, dog.GetComponent<AIController>().followTarget);
        g.Run("click ButtonRTB_Pets");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PetUI_stats>(), p => p.creature == dog);
        // It keeps up with the hero.
        Vector3 from = hero.transform.position;
        var floor = UnityEngine.Object.FindObjectOfType<Generation>().tilemap_Floor;
        Vector3 away = Enumerable.Range(0, 400).Select(i => new Vector3(i % 20 - 10, i / 20 - 10, 0f) + from)
            .Where(p => floor.GetTile(Cell(p)) != null && DungeonPlay.Path(from, p).Count > 6).OrderBy(p => DungeonPlay.Path(from, p).Count).First();
        Walk(g, () => away, 0.2f);
        g.Run("wait 2");
        Assert.True((dog.transform.position - hero.transform.position).magnitude < 3f);
        // And comes along to the next floor, beside the hero, on its panel again.
        g.Run("scene floor_catacombs", "wait 1");
        Assert.Same(dog, Companion("dog"));
        Assert.True((dog.transform.position - hero.transform.position).magnitude < 2f);
        // (the right-top panel remembers its tab)
        Assert.Equal(UI_RightTopBar.States.pets, UnityEngine.Object.FindObjectOfType<UI_RightTopBar>().cur_state);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PetUI_stats>(), p => p.creature == dog);
        g.AssertNoException();
    }

    [Fact]
    public void TheNecromancerRaisesSkeletonsUpToItsSkillsCap()
    {
        using var g = OnFloor(("bld_necr", 1), ("curChar", 5), ("curSkill5_spc", 0), ("skill_necrSpec_Skeletons", 6));
        Character hero = Hero;
        // The floor's mobs are cleared first (the cheat), so that no kill of the summons pays.
        g.Run("call GameManager.KillThemAll", "wait 2");
        Mob[] Skeletons() => UnityEngine.Object.FindObjectsOfType<Mob>().Where(m => m.creatureID == "skeleton" && m.faction == c.Factions.Player).ToArray();
        // The special (middle button) pressed and let go: a skeleton of its level, for 14 stamina.
        float st = hero.ST_cur;
        g.Run("key Mouse2", "wait 0.6");
        Mob first = Assert.Single(Skeletons());
        Assert.Equal(6, first.lvl);
        Assert.Same(hero.transform, first.GetComponent<AIController>().followTarget);
        Assert.InRange(st - hero.ST_cur, 12f, 14f);
        // Skill 6 keeps three; a fourth call makes room by ending the newest, which pays no XP,
        // drops nothing and is no kill.
        g.Run("wait 3", "key Mouse2", "wait 0.6", "wait 3", "key Mouse2", "wait 0.6");
        Assert.Equal(3, Skeletons().Length);
        float xp = hero.xp_cur;
        int drops = UnityEngine.Object.FindObjectsOfType<ItemDrop>().Length, killed = FileBasedPrefs.GetInt("undeadKiller");
        g.Run("wait 3", "key Mouse2", "wait 2");
        Assert.Equal(3, Skeletons().Length);
        Assert.Contains(first, Skeletons());
        Assert.Equal(xp, hero.xp_cur);
        Assert.Equal(drops, UnityEngine.Object.FindObjectsOfType<ItemDrop>().Length);
        Assert.Equal(killed, FileBasedPrefs.GetInt("undeadKiller"));
        g.AssertNoException();
    }
}
