using Xunit;

// The boot job: the start (host/) run in its own process, with its own data folder and a script, reaches
// the main menu.
public class BootTests
{
    [Fact]
    public void StartReachesMainMenuAndListsStartButton()
    {
        // The tap skips the intro. The Start button blinks (0.35 s), so the screen is looked at three times.
        string output = HostRun.Run("wait 3\ntap 667 500\nwait 1\nscreen\nwait 0.2\nscreen\nwait 0.2\nscreen\nquit\n");

        Assert.Contains("button PageMainMenu.NewGameButton \"Start\"", output);
    }
}
