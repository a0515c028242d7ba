using Xunit;

public class SmokeTest : GameTest
{
    [Fact]
    public void StageOneLoadsWithThePlayersTank()
    {
        PlayStage(1);
        Assert.Contains("P", Commands.Field());
        Assert.Equal("MainGameScene", UnityEngine.Host.SceneName);
    }
}
