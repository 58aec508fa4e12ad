/*
 * Checks the main screen and its windows through Host commands and direct calls. It covers screen
 * switching and the error screen, the rating window, the hidden winner button, the saved player
 * name, the timed hello pop-up, the rate-app window, saved volume and the rating server left off.
 * Several tests reload MechnicsScene with Engine.LoadSceneNow to see what was kept and what shows
 * only once.
 */
using System.Linq;
using System.Threading;
using CharScreen;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainScreenTests
{
    [Fact]
    public void ScreensOpenFromTheirButtonsAndTheErrorScreenReturns()
    {
        var host = new Host();
        host.Run("frames 1");
        Assert.True(Host.Active("MainScreen"));
        host.Run("click CatButton");
        Assert.True(Host.Active("CatUi") && Host.Active("CatChar") && !Host.Active("MainScreen") && !Host.Active("DuckChar"));
        host.Run("click CatShop");
        Assert.True(Host.Active("Shop") && !Host.Active("CatUi"));
        // The error screen is opened by a direct call; clicking it brings back the main screen.
        LayerManager.GetInstance().ShowErrorScreen("Oops");
        Assert.Contains("ErrorText: Oops", host.Run("show"));
        host.Run("click Error");
        Assert.True(Host.Active("MainScreen") && !Host.Active("Error"));
    }

    [Fact]
    public void RatingWindowShowsLocalBestExperienceFrameAndNoTopList()
    {
        var host = new Host();
        PersistenceManager.SaveRating(RatingGameType.Cat, 42);
        var shown = host.Run("frames 1", "click CatButton", "click CatRating", "show");
        Assert.Contains("RatingUserScore: 42", shown);
        Assert.Contains("RatingUpdateText: Все призы получены!", shown);
        Assert.True(Host.Active("RatingNoExp") && !Host.Active("RatingPersonal"));
        Assert.Empty(Object.FindObjectsOfType<CharRatingBar>());
        // A raw -1 in the cat's rating preference makes the reopened window show no connection;
        // saving 42 again clears it.
        PlayerPrefs.SetInt("Cat_RATING_SCORE", -1);
        host.Run("click RatingClose", "click CatRating");
        Assert.True(Host.Active("RatingNoConnection"));
        PersistenceManager.SaveRating(RatingGameType.Cat, 42);
        host.Run("click RatingClose", "click CatRating");
        Assert.False(Host.Active("RatingNoConnection"));
    }

    [Fact]
    public void WinnerButtonStaysHiddenWithoutCodes()
    {
        var host = new Host();
        host.Run("frames 1");
        Assert.True(Host.Active("WinnerWindow") && !Host.Active("WinnerButton"));
        // Clicking an inactive object only prints a notice.
        Assert.Contains("No active object WinnerButton", host.Run("click WinnerButton"));
    }

    [Fact]
    public void TypedNameIsKeptAcrossARestartAndAnEmptyOneIgnored()
    {
        var host = new Host();
        host.Run("frames 1", "click NameButton", "type NameInput Masha", "click NameOk");
        new Host();
        // The fresh-folder Host in between makes this one read the name back from the first
        // folder.
        new Host(dataPath: host.DataPath).Run("frames 1");
        Assert.Equal("Masha", PlayerPrefs.GetString("PLAYER_NAME"));
        // The last entry types an empty name, which leaves the earlier name in place.
        host.Run("click NameButton", "type NameInput Pasha", "click NameOk", "click NameButton", "type NameInput", "click NameOk");
        Assert.Equal("Pasha", RatingClient.GetName());
    }

    [Fact]
    public void PopUpShowsOncePausesAfterItsDelayAndResumesWhenClosed()
    {
        var host = new Host();
        Assert.Contains("HelloText", host.Run("frames 10", "show"));
        Assert.Equal(1f, Time.timeScale);
        // After 60 frames the pop-up's delay has passed and time is paused; 55 frames after
        // closing it, time runs again.
        host.Run("frames 50");
        Assert.Equal(0f, Time.timeScale);
        host.Run("click HelloPopUpClose", "frames 55");
        Assert.Equal(1f, Time.timeScale);
        Engine.LoadSceneNow("MechnicsScene");
        // The reload does not show the pop-up a second time.
        Assert.DoesNotContain("HelloText", host.Run("frames 1", "show"));
    }

    [Fact]
    public void RateAppAppearsOnceAfterTheThresholdAndLinksOpen()
    {
        var host = new Host();
        host.Run("frames 1");
        Assert.False(Host.Active("RateAppWindow"));
        // Duck experience of 20 makes the rate-app window appear on the next load; once shown, it
        // does not come back.
        CharStats.GetForChar(RatingGameType.Duck).Expirience = 20;
        Engine.LoadSceneNow("MechnicsScene");
        host.Run("frames 1");
        Assert.True(Host.Active("RateAppWindow"));
        Assert.Contains("OpenURL: itms-apps://", host.Run("click RateAppRate"));
        Assert.Contains("OpenURL: https://retailer.example/promo/", host.Run("click SiteLinkButton"));
        Engine.LoadSceneNow("MechnicsScene");
        host.Run("frames 1");
        Assert.False(Host.Active("RateAppWindow"));
    }

    [Fact]
    public void VolumeIsSavedAndAppliedToMusicAndCharacterSounds()
    {
        var host = new Host();
        Assert.Contains("audio Music: MainTheme volume 0.4", host.Run("frames 1", "type VolumeSlider 0.4", "frames 1", "show"));
        Engine.LoadSceneNow("MechnicsScene");
        host.Run("frames 1", "click CatButton");
        Assert.Equal(0.4f, host.Find<Slider>("VolumeSlider").value);
        // The 0.4 is kept across the reload, in the slider and in the cat's sound source.
        Assert.Equal(0.4f, host.Find<AudioSource>("CatChar").volume);
    }

    [Fact]
    public void ServerSwitchStaysOffAndTheSignInFailsCleanly()
    {
        var host = new Host();
        host.Run("frames 1");
        var manager = RatingManager.GetInstance();
        Assert.Empty(manager.GetTopRatings(RatingGameType.Cat));
        Assert.Empty(manager.GetWinnerCodes());
        QrInfoAnswer answer = QrInfoAnswer.Error;
        manager.SendQrInfo("any", a => answer = a);
        // With the server off, top ratings and winner codes are empty and the QR answer is OK at
        // once.
        Assert.Equal(QrInfoAnswer.OK, answer);
        var output = host.Run("click CatButton", "click CatRating");
        // The refusal arrives later, so a frame is run every 100 ms, up to 50 times, until it is
        // printed.
        for (int i = 0; i < 50 && !output.Contains("Connection refused"); i++)
        {
            Thread.Sleep(100);
            output += host.Run("frames 1");
        }
        Assert.Contains("Connection refused", output);
        Assert.DoesNotContain("Exception", output);
        // After the failed sign-in the update time stays -1, while a device id has been stored.
        Assert.Equal(-1, manager.GetRatingUpdateTime());
        Assert.NotEmpty(PlayerPrefs.GetString("DEVICE_ID_KEY"));
    }
}
