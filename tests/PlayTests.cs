using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Playing the Default world through the start (host/), as a player would. The world camera shows the Hall
// (Room_0) centred on tile (4,3): tile (x,y) is at screen pixel (560 + (x-4)*94, 375 + (y-3)*94); in the
// Store (Room_1) it is centred on (13,3), in the Vault (Room_2) on (22,3).
public class PlayTests
{
    // From the main menu to the world: the tap skips the intro, then Start (it blinks, and takes taps while
    // off) and Normal.
    internal const string cStartNormalGame = "wait 3\ntap 667 500\nwait 0.5\ntap 200 205\nwait 0.5\ntap 667 615\nwait 3\n";

    // The door at (8,3): the player opens it and walks into the Store (Room_1), which autosaves.
    internal const string cLeaveHall = "tap 935 375\nwait 4\n";

    // The keeper at (2,5) talks; Next, then Done at (939,366) after the second line, which grants the quest.
    // The crate at (4,4) is pushed east. The chest at (6,5) gives a key card and two coins, each shown off
    // for a while. The door, then the Store's locked door at (17,3), which takes the key card, lead to the
    // Vault. Its slime at (20,2) bites the player who comes in, before it is hit; five taps on it hit it
    // (each bite stops the player a while) and, the last, pick up the coin it drops. Then the gem at (22,3):
    // the world's only collectible, so the 100% page opens once the gem's collected line is closed.
    private const string cFindTheGem = "tap 373 562\nwait 2\ntap 939 366\nwait 3\ntap 939 366\nwait 1\n" +
        "tap 560 469\nwait 2\ntap 748 562\nwait 12\n" + cLeaveHall + "tap 935 375\nwait 3\n" +
        "tap 372 281\nwait 1\ntap 372 281\nwait 1\ntap 372 281\nwait 1\ntap 372 281\nwait 1\ntap 372 281\nwait 1\n" +
        "tap 560 375\nwait 5\n";


    /// <summary>
    /// The saved player states (the SavedState element of the profile's player data), as XML text.
    /// </summary>
    private static string SavedState(string dataDir)
    {
        string save = HostRun.ReadSave(dataDir, "PlayerData_Online.xml");
        int start = save.IndexOf("<SavedState>") + "<SavedState>".Length;
        return WebUtility.HtmlDecode(save.Substring(start, save.IndexOf("</SavedState>") - start));
    }

    [Fact]
    public void StartNormalShowsTheWorldItsAreaNamesAndWritesANormalSaveSlot()
    {
        string dataDir = HostRun.NewDataDir();
        string[] screens = HostRun.Screens(HostRun.Run(cStartNormalGame + "screen\n" + cLeaveHall + "screen\nquit\n", dataDir));

        Assert.Contains("button PageLegendWorld.MenuButton", screens[1]);
        Assert.Contains("label \"Hall\"", screens[1]);
        Assert.Contains("label \"Store\"", screens[2]);
        string state = SavedState(dataDir);
        Assert.Contains("<SaveType>0</SaveType>", state);
        Assert.Contains("<CurrentWorld>Default</CurrentWorld>", state);
        Directory.Delete(dataDir, true);
    }

    [Fact]
    public void TapsWalkCollectAndBuyAndLeavingTheRoomSavesThem()
    {
        string dataDir = HostRun.NewDataDir();
        string script = cStartNormalGame +
            // The coin at (4,2): a tap on its open tile walks there and picks it up.
            "tap 560 281\nwait 2\n" + cLeaveHall +
            // The Store's heart at (11,4) costs two coins: with one, it is refused.
            "tap 372 469\nwait 0.5\nscreen\n" +
            // West to the Hall, its chest at (6,5) (two coins), and back: the heart is bought.
            "tap 185 375\nwait 4\ntap 748 562\nwait 12\n" + cLeaveHall + "tap 372 469\nwait 0.5\nscreen\n" +
            // West again, which saves.
            "tap 185 375\nwait 4\nquit\n";
        string[] screens = HostRun.Screens(HostRun.Run(script, dataDir));

        Assert.Contains("label \"Not enough coins\"", screens[1]);
        Assert.Contains("sound UI.PurchaseFail", screens[1]);
        Assert.Contains("sound UI.PurchaseSuccess", screens[2]);
        Assert.Contains("sound HeartPickup", screens[2]);
        string state = SavedState(dataDir);
        Assert.Contains("<Coins>1</Coins>", state);
        Assert.Contains("<string>Default|Room_0|Coin|4,2</string>", state);
        Assert.Contains("<string>Default|Room_1|Heart|11,4</string>", state);
        Directory.Delete(dataDir, true);
    }

    [Fact]
    public void ThePickerTheCycleAndTheWeaponButtonSwitchCharacters()
    {
        // The head button opens the picker: Robin (599,483), then Select. The cycle button swaps back to
        // Hopper. In the picker again, Mike (735,483) pressed twice closes it; his weapon button puts him
        // on his bike.
        string dataDir = HostRun.NewDataDir();
        string output = HostRun.Run(cStartNormalGame + "tap 1278 206\nwait 1\ntap 599 483\nwait 0.5\nscreen\n" +
            "tap 1139 139\nwait 1\nscreen\ntap 1278 318\nwait 1\nscreen\n" +
            "tap 1278 206\nwait 1\ntap 735 483\nwait 0.5\ntap 735 483\nwait 1\ntap 1174 206\nwait 1\nscreen\n" +
            cLeaveHall + "quit\n", dataDir);
        string[] screens = HostRun.Screens(output);

        Assert.Contains("label \"Runner\"", screens[1]);
        Assert.Contains("ChangeCharButton \"\" (1230,158)-(1326,254) Button001.png Robin_Icon_Head.png", screens[2]);
        Assert.Contains("ChangeCharButton \"\" (1230,158)-(1326,254) Button001.png Hopper_Icon_Head.png", screens[3]);
        Assert.Contains("CharacterWeapon \"\" (1126,158)-(1222,254) Button003.png Mike_Icon_Weapon.png", screens[4]);
        Assert.Contains("<CurrentCharacter>Mike</CurrentCharacter><LastCharacter>Hopper</LastCharacter>", SavedState(dataDir));
        Directory.Delete(dataDir, true);
    }

    [Fact]
    public void TheKeepersQuestItsReportsTheHundredPercentPageItsShareAndTheInventory()
    {
        // The gem's collected line, Done; the 100% page: readouts in its left cover, Share beside Continue,
        // Continue. The inventory: the gem among the quest items (147,133), then the Hearts, Gnomes and
        // Waffles tabs, Close. Back in the Hall (the west edges at 185,375), the keeper takes the gem, then only thanks; the door
        // leads out again, which saves.
        string dataDir = HostRun.NewDataDir();
        string output = HostRun.Run(cStartNormalGame + cFindTheGem + "screen\ntap 939 366\nwait 3\n" +
            "screen\ntap 715 112\nwait 2\ntap 539 112\nwait 3\n" +
            "tap 1178 422\nwait 1\ntap 147 133\nwait 0.5\nscreen\ntap 518 692\nwait 0.5\nscreen\ntap 816 692\nwait 0.5\nscreen\n" +
            "tap 1114 692\nwait 0.5\nscreen\ntap 1139 139\nwait 1\nscreen\n" +
            "tap 185 375\nwait 5\ntap 185 375\nwait 5\ntap 373 562\nwait 3\nscreen\ntap 939 366\nwait 6\n" +
            "tap 373 562\nwait 3\nscreen\ntap 939 366\nwait 1\n" + cLeaveHall + "quit\n", dataDir);
        string[] screens = HostRun.Screens(output);

        // The gem reports its achievement, the quest's (not yet done), the leaderboard and the analytics.
        Assert.Contains("Social: progress achievement_found_the_gem = 100", screens[0]);
        Assert.Contains("Social: progress achievement_keepers_quest = 0", screens[0]);
        Assert.Matches("Social: score [0-9]+ on leaderboard_hundred_percent", screens[0]);
        Assert.Contains("GameAnalytics progression event: Complete Collectibles:Gem:First score 0", screens[0]);
        Assert.Contains("GameAnalytics progression event: Complete Quests:FindTheGem:GemFound score 0", screens[0]);
        Assert.Contains("GameAnalytics progression event: Complete Collectibles:All: score 100", screens[0]);
        Assert.Contains("label \"You found the gem. Bring it to the keeper.\"", screens[1]);
        Assert.Contains("label \"100%\"", screens[2]);
        Assert.Contains("label \"100% complete\"", screens[2]);
        Assert.Contains("button PageDungeonComplete.CloseButton \"Continue\"", screens[2]);
        Assert.Contains("NativeShare: " + Path.Combine(dataDir, "LatestScreenshot.jpg"), screens[2]);
        Assert.Contains("sprite PageDungeonComplete.HealthSprite (68,500)-(164,596)", screens[2]);
        Assert.Contains("button PageDungeonComplete.FacebookButton \"\" (667,64)-(763,160)", screens[2]);
        Assert.True(File.Exists(Path.Combine(dataDir, "LatestScreenshot.jpg")));
        Assert.Contains("label \"Find the keeper's gem in the vault.\"", screens[3]);
        Assert.Contains("label \"0 of 0 heart pieces found.", screens[4]);
        Assert.Contains("label \"Gnomes hidden around the world.\"", screens[5]);
        Assert.Contains("label \"Waffles and film reels found on the way.\"", screens[6]);
        Assert.DoesNotContain("PageInventory", screens[7]);
        Assert.Contains("label \"My gem! Thank you.\"", screens[8]);
        Assert.Contains("label \"Thank you again for finding my gem.\"", screens[9]);
        // The slime bit twice before it was killed.
        string state = SavedState(dataDir);
        Assert.Contains("<CompletedQuests><int>1</int></CompletedQuests>", state);
        Assert.Contains("<string>Default|Room_2|Slime|20,2</string>", state);
        Assert.Contains("<Health>3</Health>", state);
        Directory.Delete(dataDir, true);
    }

    [Fact]
    public void TheQuestsReminderOpensWhenTheWorldLoadsAgainAndItsMarkerIsOnTheMap()
    {
        // The keeper grants the quest; out of the Hall, which saves. At the next start the world loads with
        // the quest open: the keeper's reminder, Done, then the map button.
        string dataDir = HostRun.NewDataDir();
        HostRun.Run(cStartNormalGame + "tap 373 562\nwait 2\ntap 939 366\nwait 3\ntap 939 366\nwait 1\n" + cLeaveHall + "quit\n", dataDir);
        string[] screens = HostRun.Screens(HostRun.Run(cStartNormalGame + "screen\ntap 939 366\nwait 1\ntap 1278 422\nwait 1\nscreen\nquit\n", dataDir));
        Directory.Delete(dataDir, true);

        Assert.Contains("label \"Don't forget my gem: it is in the vault, behind the locked door.\"", screens[1]);
        Assert.Contains("label \"Keeper\"", screens[1]);
        Assert.Contains("sprite QuestMarker", screens[2]);
    }

    [Fact]
    public void TheInventoryClosesFromTheTabItOpensOn()
    {
        // The Inventory tab's quest-items list reaches under Close (bottom right); Close takes the tap.
        string[] screens = HostRun.Screens(HostRun.Run(cStartNormalGame + "tap 1178 422\nwait 1\nscreen\ntap 1139 139\nwait 1\nscreen\nquit\n"));

        Assert.Contains("label \"Quest items\"", screens[1]);
        Assert.DoesNotContain("PageInventory", screens[2]);
    }

    [Fact]
    public void TheWorldMapShowsTheRoomsVisitedAndClosesBackToTheWorld()
    {
        // In the Store, the map button; taps at its bottom left; a drag on the map; Close (bottom right).
        // The map keeps the scale that fits it to the screen, its zoom limits being both 1: the taps
        // leave the rooms where they were.
        string output = HostRun.Run(cStartNormalGame + cLeaveHall + "tap 1278 422\nwait 1\nscreen\n" +
            "tap 160 64\nwait 0.5\ntap 64 64\nwait 0.5\nscreen\n" +
            "press 600 400\nmove 650 420\nmove 700 440\nrelease 700 440\nwait 1\ntap 1206 64\nwait 1\nscreen\nquit\n");
        string[] screens = HostRun.Screens(output);
        string[] places = Regex.Matches(screens[1], "sprite Default,Room_. at \\(\\d+,\\d+\\)").Cast<Match>().Select(m => m.Value).ToArray();

        Assert.Contains("button PageWorldMap.CloseButton \"Close\"", screens[1]);
        Assert.Contains("sprite Default,Room_0", screens[1]);
        Assert.Contains("sprite Default,Room_1", screens[1]);
        Assert.DoesNotContain("sprite Default,Room_2", screens[1]);
        Assert.Contains("sprite Hopper_Head", screens[1]);
        Assert.Equal(2, places.Length);
        Assert.All(places, place => Assert.Contains(place, screens[2]));
        Assert.DoesNotContain("PageWorldMap", screens[3]);
        Assert.DoesNotContain("sprite Default,Room_0", screens[3]);
        Assert.Contains("button PageLegendWorld.MapButton", screens[3]);
    }

    [Fact]
    public void EscapePausesATapResumesAndQuittingFromThePauseMenuDiscardsWhatWasNotSaved()
    {
        // The coin at (4,2) is picked up; Escape pauses, a tap outside the menu resumes; the menu button
        // (top right) pauses, Quit game (667,577), Yes (815,199). The game again, then out of the Hall.
        string dataDir = HostRun.NewDataDir();
        string output = HostRun.Run(cStartNormalGame + "tap 560 281\nwait 2\nkey Escape\nwait 1\nscreen\ntap 300 600\nwait 1\nscreen\n" +
            "tap 1278 694\nwait 1\ntap 667 577\nwait 1\ntap 815 199\nwait 2\nscreen\n" + cStartNormalGame + cLeaveHall + "quit\n", dataDir);
        string[] screens = HostRun.Screens(output);

        Assert.Contains("label \"Paused\"", screens[1]);
        Assert.DoesNotContain("Paused", screens[2]);
        Assert.Contains("button PageMainMenu.NewGameButton", screens[3]);
        Assert.DoesNotContain("PageLegendWorld", screens[3]);
        string state = SavedState(dataDir);
        Assert.Contains("<Coins>0</Coins>", state);
        Assert.DoesNotContain("Coin|4,2", state);
        Directory.Delete(dataDir, true);
    }
}
