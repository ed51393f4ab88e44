using System;
using System.Collections.Generic;
using Xunit;

// The game's own pieces: the config console commands. The player's taps through its AI are the play
// job's test (PlayTests), through the start.
public class PiecesTests
{
    [Fact]
    public void ConfigCommandsSetAKeyAndReportABadOne()
    {
        FConsole.Init();
        List<string> errors = new List<string>();
        Action<string> onError = text => errors.Add(text);
        FConsoleCore.ErrorEvent += onError;
        try
        {
            FConsoleCore.Execute("SetConfig PNGScreenshots true", false);
            Assert.True(FConfig.PNGScreenshots);
            Assert.Empty(errors);

            FConsoleCore.Execute("SetConfig NoSuchKey 1", false);
            FConsoleCore.Execute("SetConfig PNGScreenshots maybe", false);
            Assert.Equal(2, errors.Count);
            Assert.True(FConfig.PNGScreenshots);
        }
        finally
        {
            FConsoleCore.ErrorEvent -= onError;
            FConfig.PNGScreenshots = false;
        }
    }
}
