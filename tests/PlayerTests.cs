using System;
using System.IO;
using StubHost;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void BootRunsThroughTheGamesOwnCode()
    {
        Engine.Reset();
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try { Player.Run("Boot", 3); }
        finally { Console.SetOut(stdout); }
        // BootStart's BeforeSplashScreen initialiser shrinks the 1920x1080 screen to 96 %; its Start logs the size.
        Assert.Contains("[Log] Screen 1843:1036", log.ToString());
        Assert.Equal("Boot", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
