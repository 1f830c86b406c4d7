using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    [Fact]
    public void LaunchCreatesTheSaveCountsTheVisitAndShowsTheTitleAfterLoading()
    {
        using (Game game = new Game())
        {
            game.Wait(6);

            Assert.True(File.Exists(Path.Combine(game.DataPath, "playerUser.dat")));
            Assert.Equal(1, M_DataManager.Instance.dbUser.visitCount);
            Assert.Equal("111%", Game.Find<M_TitleUIManager>().loadingText.GetComponent<Text>().text);
            Assert.True(Game.Find<M_TitleUIManager>().titlePanel.activeInHierarchy);
            Assert.Equal("0", Game.Object("TopScoreText").GetComponent<Text>().text);
            Assert.True(M_SoundManager.Instance.BGM.isPlaying);
        }
    }
}
