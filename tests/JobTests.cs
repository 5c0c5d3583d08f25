using System.IO;
using Xunit;

public class JobTests
{
    [Fact]
    public void StartLoadsTablesSaveAndShowsTheStage()
    {
        Game game = new Game();
        game.Start();
        string loading = game.Run("frames 60\nshow m_StartLoading");
        Assert.Contains("m_StartLoadingText \"LOADING...\"", loading);
        Assert.True(File.Exists(Path.Combine(game.Data, "Data.db")));
        string shown = game.Run("frames 150\nshow");
        Assert.Contains("m_CurStageLabel \"STAGE 1\"", shown);
        Assert.DoesNotContain("m_StartLoading", shown);
    }
}
