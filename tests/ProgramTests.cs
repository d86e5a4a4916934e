// The program itself, started as the README says, plays the example command file from the main menu
// through the tutorial, the base, the character screen and the world map into the catacombs, fights,
// descends, leaves and comes back to the base.
using System;
using System.IO;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void ExampleWalksFromTheMainMenuIntoTheDungeonAndBack()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        string output = GameSession.RunProgram(folder, File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "example.txt")));
        Assert.DoesNotContain("Exception:", output);
        Assert.DoesNotContain("no active", output);
        Assert.Contains("scene name: _tutorial_light", output);
        Assert.Contains("GoldText: +400", output);
        Assert.Contains("ClassTitle: Warrior", output);
        Assert.Contains("Message: Catacombs lvl1", output);
        Assert.Contains("Message: FLOOR CLEARED", output);
        // The stairs lead to the second floor, or now and then to a detour room first.
        Assert.Matches(@"Message: Catacombs lvl2|scene name: (_shop|_ambush|_treasury1)\s", output);
        // The idle gold, and whatever coins rolled to the hero in the fight.
        Assert.Matches(@"CoinsText: (4\d\d|[5-9]\d\d|\d{4,})$", output.TrimEnd());
        Assert.True(File.Exists(Path.Combine(folder, "Persistent", "FileBasedPrefs.json")));
    }
}
