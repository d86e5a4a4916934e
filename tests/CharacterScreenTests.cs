// The character screen (classes, skills, shop, pets, exchange) and the world map.
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class CharacterScreenTests
{
    /// <summary>A profile at the character screen (base, then its "next" button).</summary>
    static GameSession AtCharacters(params (string key, object value)[] prefs)
    {
        var g = new GameSession(Play.NewGameProfile(prefs));
        g.Run("wait 3", "click ButtonNext", "wait 2");
        Assert.Equal("characters", Host.ActiveScene);
        return g;
    }

    [Fact]
    public void ChooseClassSkillsAndSpendPoints()
    {
        using var g = AtCharacters(("curPoints0", 2), ("bld_arch", 1), ("bld_necr", 1));
        Assert.Equal("skill points: 2", Play.Shown(g, "Canvas", "SkillPoints"));
        g.Run("click ButtonUpgradeSkill");
        Assert.Equal(2, FileBasedPrefs.GetInt("skill_spdAtck"));
        Assert.Equal(1, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal("Quick strike (lvl 2)", Play.Shown(g, "SkillPanel", "SkillTitle"));
        // A skill without a level is shown but not chosen; once learned, it becomes the speed skill.
        g.Run("click Skill_spdAtckStun");
        Assert.Equal(0, FileBasedPrefs.GetInt("curSkill0_spd"));
        g.Run("click ButtonUpgradeSkill", "click Skill_spdAtckStun");
        Assert.Equal(1, FileBasedPrefs.GetInt("skill_spdAtckStun"));
        Assert.Equal(1, FileBasedPrefs.GetInt("curSkill0_spd"));
        Assert.Contains("button ButtonUpgradeSkill is not interactable", g.Run("click ButtonUpgradeSkill"));
        // Classes open with their building.
        g.Run("click ButtonARCHER");
        Assert.Equal(1, FileBasedPrefs.GetInt("curChar"));
        Assert.Equal("Archer", Play.Shown(g, "Canvas", "ClassTitle"));
        Assert.Contains("button ButtonHUNTER is not interactable", g.Run("click ButtonHUNTER"));
        // Each skill shows what its next level changes: a block lets less of a blow through and
        // sends more back; skeletons come in greater numbers by tiers.
        g.Run("click ButtonWARRIOR", "click Skill_block");
        Assert.Equal("Next level: | 87% of the blow blocked (now 86% of the blow blocked) | 29 % of the blow sent back (now 27)", Play.Shown(g, "SkillPanel", "SkillUpgrade"));
        g.Run("click ButtonNECROMANCER", "click Skill_necrSpec_Skeletons");
        Assert.Equal("Next level: | skeletons: 2 (now skeletons: 1)", Play.Shown(g, "SkillPanel", "SkillUpgrade"));
        g.AssertNoException();
    }

    [Fact]
    public void BuyEquipAndTakeOffEquipment()
    {
        using (var g = AtCharacters(("NewHead", 1)))
        {
            g.Run("click ButtonHead", "wait 0.3");
            Assert.Equal(0, FileBasedPrefs.GetInt("NewHead"));
            Assert.Contains("is not interactable", Play.Press(g, Play.Row(1)));
            Play.Press(g, Play.Row(0));
            Assert.Contains("Buy for 30 gems?", g.Run("show BuyWarning"));
            g.Run("click ButtonBuyConfirm");
            Assert.Equal(20, FileBasedPrefs.GetInt("gems"));
            Assert.Equal(120, FileBasedPrefs.GetInt("leatherCap"));
            Assert.Equal("20/20", Play.Shown(g, "ButtonHead", "Durability"));
            // An owned item is taken off and put on again, keeping its durability.
            g.Run("click ButtonHead", "wait 0.3");
            Play.Press(g, Play.Row(0));
            Assert.Equal(-20, FileBasedPrefs.GetInt("leatherCap"));
            g.Run("click ButtonHead", "wait 0.3");
            Play.Press(g, Play.Row(0));
            Assert.Equal(120, FileBasedPrefs.GetInt("leatherCap"));
            Assert.Equal(20, FileBasedPrefs.GetInt("gems"));
            g.AssertNoException();
        }
        // Worn out (100) it must be bought again; the berserker has no second weapon.
        using (var g = AtCharacters(("leatherCap", 100), ("bld_bers", 1)))
        {
            Assert.Equal(1, FileBasedPrefs.GetInt("leatherCap"));
            g.Run("click ButtonHead", "wait 0.3");
            Assert.Equal("30", Play.Shown(g, Play.Row(0), "Price"));
            g.Run("click ButtonShopClose", "click ButtonBERSERKER");
            Assert.Contains("button ButtonSecondWeapon is not interactable", g.Run("click ButtonSecondWeapon"));
            g.AssertNoException();
        }
    }

    [Fact]
    public void BuyConsumablesIntoTheStashAndSellThemBack()
    {
        using var g = AtCharacters();
        var db = Object.FindObjectOfType<ItemsDataBase>();
        g.Run("click TabUsables", "click TabUsables", "wait 0.3");
        Play.Press(g, Play.Row(0));
        Assert.Contains("Buy for 5 gems?", g.Run("show BuyWarning"));
        g.Run("click ButtonBuyConfirm");
        Assert.Equal(45, FileBasedPrefs.GetInt("gems"));
        Assert.Equal(2, FileBasedPrefs.GetInt("potionHP"));
        Assert.Equal("potionHP", Assert.Single(db.items).Name);
        // A filled stash slot sells the item back for what it cost.
        g.Run("click Slot0", "click ButtonBuyConfirm");
        Assert.Equal(50, FileBasedPrefs.GetInt("gems"));
        Assert.Equal(1, FileBasedPrefs.GetInt("potionHP"));
        Assert.Empty(db.items);
        // A passive item can be owned once.
        g.Run("click TabPassives", "wait 0.3");
        Play.Press(g, Play.Row(0));
        g.Run("click ButtonBuyConfirm");
        Assert.Equal(10, FileBasedPrefs.GetInt("gems"));
        Assert.Equal(2, FileBasedPrefs.GetInt("luckyCoin"));
        g.Run("click TabPassives", "wait 0.3");
        Assert.Contains("is not interactable", Play.Press(g, Play.Row(0)));
        g.AssertNoException();
        // The stash is the next run's starting inventory: it is kept across a restart.
        g.Run("quit");
        Assert.Contains("Buy back for 40 gems?", GameSession.RunProgram(g.Folder, "wait 3", "click ButtonNext", "wait 2", "click TabUsables", "click Slot0", "show BuyWarning"));
    }

    [Fact]
    public void ShopServicesAddLevelsAndResetSkills()
    {
        using var g = AtCharacters(("gems", 350), ("skill_spdAtck", 3));
        g.Run("click TabUsables", "click TabUsables", "wait 0.3");
        // The pets' reset needs a pet.
        Assert.Contains("is not interactable", Play.Press(g, Play.Row(4)));
        Play.Press(g, Play.Row(6));
        g.Run("click ButtonBuyConfirm");
        Assert.Equal(1, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal(310, FileBasedPrefs.GetInt("gems"));
        Assert.Equal("skill points: 1", Play.Shown(g, "Canvas", "SkillPoints"));
        // The great oblivion gives the levels above the start back as points.
        g.Run("click TabUsables", "wait 0.3");
        Play.Press(g, Play.Row(5));
        g.Run("click ButtonBuyConfirm");
        Assert.Equal(1, FileBasedPrefs.GetInt("skill_spdAtck"));
        Assert.Equal(3, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal(250, FileBasedPrefs.GetInt("gems"));
        // The pets' reset gives the points spent on the pet back to the class.
        g.Run("click TabPets", "click ButtonPetsList", "wait 0.3");
        Play.Press(g, Play.Row(0));
        g.Run("click ButtonBuyConfirm", "click ButtonPetUpgradeHp", "click ButtonPetUpgradeHp");
        Assert.Equal(0, FileBasedPrefs.GetInt("curPoints0"));
        g.Run("click TabUsables", "click TabUsables", "wait 0.3");
        Play.Press(g, Play.Row(4));
        g.Run("click ButtonBuyConfirm");
        Assert.Equal(3, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal(70, FileBasedPrefs.GetInt("gems"));
        Assert.Contains("no active object BuyWarning", g.Run("show BuyWarning"));
        g.AssertNoException();
    }

    [Fact]
    public void BuyAPetAndUpgradeIt()
    {
        using var g = AtCharacters(("gems", 200), ("curPoints0", 2));
        g.Run("click TabPets");
        Assert.Contains("no active object PetStats", g.Run("show PetStats"));
        g.Run("click ButtonPetsList", "wait 0.3");
        Play.Press(g, Play.Row(0));
        Assert.Contains("Buy for 150 gems?", g.Run("show BuyWarning"));
        g.Run("click ButtonBuyConfirm");
        Assert.Equal(50, FileBasedPrefs.GetInt("gems"));
        Assert.Equal(1, FileBasedPrefs.GetInt("dog0"));
        Assert.Equal("dog0", FileBasedPrefs.GetString("pet0"));
        Assert.Equal("Health: 60.0", Play.Shown(g, "PetHp", "Value"));
        // An upgrade costs its level in points and reaches the pet's stats.
        g.Run("click ButtonPetUpgradeHp");
        Assert.Equal(1, FileBasedPrefs.GetInt("curPoints0"));
        Assert.Equal("+7%", Play.Shown(g, "PetHp", "Percent"));
        Assert.Equal("Health: 64.2", Play.Shown(g, "PetHp", "Value"));
        // ... and the save.
        g.Run("click ButtonBack", "wait 2", "click ButtonSettings", "click ButtonLocalSave");
        string save = Directory.GetFiles(Path.Combine(g.Folder, "Data"), "*.prs", SearchOption.AllDirectories).Single();
        JsonElement dog = JsonDocument.Parse(File.ReadAllText(save)).RootElement.GetProperty("allPets")[0].GetProperty("pets")[0];
        Assert.Equal(1, dog.GetProperty("hp").GetInt32());
        g.AssertNoException();
        // Each hero's pets keep their own upgrades: the archer's dog raised, the warrior's lynx
        // is as it was bought.
        using var a = AtCharacters(("bld_arch", 1), ("curChar", 1), ("dog1", 1), ("pet1", "dog1"), ("curPoints1", 1));
        a.Run("click TabPets", "click ButtonPetUpgradeHp");
        Assert.Equal("+7%", Play.Shown(a, "PetHp", "Percent"));
        a.Run("click ButtonWARRIOR", "click TabPets", "click ButtonPetsList", "wait 0.3");
        Assert.StartsWith("Health: 45.0", Play.Shown(a, Play.Row(1), "Description"));
        a.AssertNoException();
    }

    [Fact]
    public void BuyGoldWithGemsButNotGemsWithGold()
    {
        using var g = AtCharacters(("gems", 150), ("money", 20000));
        g.Run("click TabCrystals");
        Assert.Contains("no active button ButtonBuyGemsByGold", g.Run("click ButtonBuyGemsByGold"));
        g.Run("click ButtonBuyGold", "click ButtonBuyGoldConfirm");
        Assert.Equal(50, FileBasedPrefs.GetInt("gems"));
        Assert.Equal(35000, FileBasedPrefs.GetInt("money"));
        Assert.Equal("35,000", Play.Shown(g, "Canvas", "CoinsText"));
        Assert.Contains("button ButtonBuyGold is not interactable", g.Run("click ButtonBuyGold"));
        g.AssertNoException();
    }

    [Fact]
    public void WorldMapEntryFeeAndEndlessStart()
    {
        // Before the catacombs' boss the map leads straight into the catacombs.
        using (var g = AtCharacters())
        {
            g.Run("click ButtonNext", "wait 4");
            Assert.Equal("floor_catacombs", Host.ActiveScene);
            g.AssertNoException();
        }
        using (var g = AtCharacters(("catacombsBoss", 1), ("prison", 1), ("catacombsEndless", 5), ("money", 10000)))
        {
            g.Run("click ButtonNext", "wait 3");
            Assert.Equal("worldMap", Host.ActiveScene);
            Assert.Equal("Catacombs", Play.Shown(g, "LocationInfo", "LocationTitle"));
            Assert.Equal("-10% gold", Play.Shown(g, "LocationInfo", "LocationPrice"));
            // The gamepad's pick of a location scrolls the map to it; once there, the map stays
            // where the player scrolls it.
            WorldManager world = UnityEngine.Object.FindObjectOfType<WorldManager>();
            g.Run("call WorldManager.GamepadSelectLocation 3", "wait 3");
            world.VerticalMap.value = 0.8f;
            g.Run("frames 3");
            Assert.Equal(0.8f, world.VerticalMap.value);
            // A fee of 500 or more asks first; cancel keeps the gold.
            g.Run("click ButtonNext");
            Assert.Contains("The entry costs 1000 gold.", g.Run("show EntryWarning"));
            g.Run("click ButtonCancel");
            Assert.Equal(10000, FileBasedPrefs.GetInt("money"));
            // Endless: no fee, and the later start floors are Ultimate's.
            g.Run("click Location_catacombsEndless");
            Assert.Equal("Endless", Play.Shown(g, "LocationInfo", "LocationPrice"));
            Assert.Contains("button ButtonFloor5 is not interactable", g.Run("click ButtonFloor5"));
            // Back to the characters, remembering the location.
            g.Run("key Escape", "wait 3");
            Assert.Equal("characters", Host.ActiveScene);
            Assert.Equal(1, FileBasedPrefs.GetInt("CurLocation"));
            g.AssertNoException();
        }
        using (var g = AtCharacters(("catacombsBoss", 1), ("prison", 1), ("money", 10000)))
        {
            g.Run("click ButtonNext", "wait 3", "click Location_prison", "click ButtonNext", "click ButtonContinue");
            Assert.Equal(8500, FileBasedPrefs.GetInt("money"));
            Assert.Equal(3, FileBasedPrefs.GetInt("CurLocation"));
            Assert.Equal(0, FileBasedPrefs.GetInt("Endless"));
            g.Run("wait 4");
            Assert.Equal("floor_prison", Host.ActiveScene);
            g.AssertNoException();
        }
    }
}
