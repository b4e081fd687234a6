using UnityEngine;
using Xunit;

public class SmokeTests : EngineTest
{
    [Fact]
    public void OptionsSceneStarts()
    {
        ExampleScenes();
        EngineLoop.LoadScene("options");
        Frames(10);
        Assert.Equal("options", Application.loadedLevelName);
        AssertNoErrors();
    }
}
