/*
 * Plays the pet screen through Host's typed commands and checks the cat's stats in CharStats, the
 * inventory, bar fills and what "show" prints for animators, sounds, texts and scenes. The
 * commands are clicks, drags of food clones to a screen point, taps and frames. Each test builds a
 * new Host, then sets the cat's energy and experience before the first frame.
 */
using CharScreen;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterTests
{
    /// <summary>
    /// Writes the given stats into the shared cat CharStats after the scene is built and before any
    /// frame runs, then opens the cat's screen and its food panel.
    /// </summary>
    private static Host CatScreen(int energy = 6, int exp = 0)
    {
        var host = new Host();
        var stats = CharStats.GetForChar(RatingGameType.Cat);
        stats.Energy = energy;
        stats.Expirience = exp;
        host.Run("frames 1", "click CatButton", "click CatFeed", "frames 1");
        return host;
    }

    [Fact]
    public void FeedingByDragRaisesStatsMovesBarsAndUsesUpTheFood()
    {
        var host = CatScreen(energy: 3);
        host.Find<UiBar>("CatEnergyBar").FillSpeed = 5;
        var shown = host.Run("drag Apple(Clone) 360 640", "frames 30", "show");
        var stats = CharStats.GetForChar(RatingGameType.Cat);
        // Energy 3 plus one for the apple is 4 of 6, the 4/6 fill below. The apple's 10 experience
        // over a 200 maximum is the 0.05 fill, and the two apples at the start leave one.
        Assert.Equal(4, stats.Energy);
        Assert.Equal(10, stats.Expirience);
        Assert.Equal(0.05f, host.Find<Image>("CatExpBarFill").fillAmount, 2);
        Assert.Equal(4f / 6, host.Find<Image>("CatEnergyBarFill").fillAmount, 3);
        Assert.Contains("AppleCount: 1", shown);
        Assert.Contains("animator CatChar: onFeed", shown);
        // The second apple, the only fish and the only milk empty the inventory, so the no-food
        // notice shows.
        shown = host.Run("drag Apple(Clone) 360 640", "drag Fish(Clone) 360 640", "drag Milk(Clone) 360 640", "frames 1", "show");
        Assert.Null(Host.GameObject("Apple(Clone)"));
        Assert.Empty(Inventory.GetInstance().GetItemInstaces());
        Assert.True(Host.Active("CatNoFood"));
    }

    [Fact]
    public void FoodDroppedBesideTheCharacterIsNotEaten()
    {
        var host = CatScreen(energy: 3);
        // A drop at (40, 40) misses the character: energy stays 3, both apples remain and no
        // ItemView clone is left.
        host.Run("drag Apple(Clone) 40 40", "frames 1");
        Assert.Equal(3, CharStats.GetForChar(RatingGameType.Cat).Energy);
        Assert.Equal(2, Host.GameObject("Apple(Clone)").GetComponent<Item>().GetQuantity());
        Assert.Null(Host.GameObject("ItemView(Clone)"));
    }

    [Fact]
    public void AtFullStatsTheFullMessageShowsAndTheItemStays()
    {
        // At 200 experience the fish is refused, so the full message plays and the single fish is
        // still counted.
        var host = CatScreen(exp: 200);
        var shown = host.Run("drag Fish(Clone) 360 640", "frames 1", "show");
        Assert.Contains("animator CatFullMsg: onShow", shown);
        Assert.Contains("FishCount: 1", shown);
    }

    [Fact]
    public void PremiumFoodShowsTheFavouriteMessageAndATapAnimates()
    {
        var host = CatScreen(energy: 1);
        Inventory.GetInstance().CreateItem(10);
        var shown = host.Run("drag Cake(Clone) 360 640", "tap CatChar", "frames 1", "show");
        Assert.Contains("animator CatFavoriteMsg: onShow", shown);
        Assert.Contains("animator CatChar: onFeed, onTap", shown);
    }

    [Fact]
    public void CharacterAnimationsPlayTheSleepTapAndEatSounds()
    {
        var host = CatScreen(energy: 0);
        Assert.Contains("audio CatChar: CatSleep", host.Run("frames 2", "show"));
        Assert.Contains("audio CatChar: CatTap1", host.Run("tap CatChar", "frames 2", "show"));
        // After 30 more frames the next tap plays the second tap sound rather than the first.
        Assert.Contains("audio CatChar: CatTap2", host.Run("frames 30", "tap CatChar", "frames 2", "show"));
        Assert.Contains("audio CatChar: CatEat", host.Run("drag Apple(Clone) 360 640", "frames 2", "show"));
    }

    [Fact]
    public void ProgressInventoryRatingsAndSettingsSurviveARestart()
    {
        var host = new Host();
        PersistenceManager.SaveRating(RatingGameType.Duck, 17);
        host.RunProcess("frames 1\ntype VolumeSlider 0.3\nclick CatButton\nclick CatFeed\ndrag Milk(Clone) 360 640\nframes 1\n");
        var shown = host.RunProcess("frames 1\nclick CatButton\nclick CatFeed\nframes 1\nshow\n");
        Assert.Contains("AppleCount: 2", shown);
        Assert.DoesNotContain("MilkCount", shown);
        Assert.Contains("volume 0.3", shown);
        // The Host on a fresh folder comes in between, so the last one must read back from the
        // first folder. It checks the cat's 20 experience, from the milk eaten in the first child
        // process, and the duck's 17.
        new Host();
        new Host(dataPath: host.DataPath);
        Assert.Equal(20, CharStats.GetForChar(RatingGameType.Cat).Expirience);
        Assert.Equal(17, PersistenceManager.GetCurrentRating(RatingGameType.Duck));
    }

    [Fact]
    public void PlayWithoutEnergyShowsTheHungryPanel()
    {
        var host = CatScreen(energy: 0);
        var shown = host.Run("click CatPlay", "frames 1", "show");
        Assert.Contains("CatHungryText: Feed me first!", shown);
        Assert.Contains("animator CatHungryMsg: onShow", shown);
        Assert.True(Host.Active("CatHungryFx"));
    }

    [Fact]
    public void PlayStartsTrainingAndSpendsEnergy()
    {
        var host = CatScreen(energy: 2);
        var shown = host.Run("click CatPlay", "frames 1", "show");
        Assert.Contains("scene: CatScene", shown);
        Assert.DoesNotContain("Exception", shown);
        Assert.Equal(1, CharStats.GetForChar(RatingGameType.Cat).Energy);
    }

    [Fact]
    public void FullExperienceOpensTheHeroPopUpOnceAndTheLevelPanelOffersSuper()
    {
        var host = CatScreen(exp: 190);
        // 190 plus the apple's 10 reaches 200 and opens the hero pop-up, which stays shut after
        // closing it and reopening the screen.
        host.Run("drag Apple(Clone) 360 640", "frames 1");
        Assert.True(Host.Active("CatHeroPopUp"));
        host.Run("click CatHeroPopUpClose", "click CatBack", "click CatButton");
        Assert.False(Host.Active("CatHeroPopUp"));
        host.Run("click CatPlay");
        Assert.True(Host.Active("CatLevelPanel"));
        Assert.Contains("scene: CatSuperScene", host.Run("click CatSuper", "frames 1", "show"));
        // Energy 6, which the apple cannot raise, minus one for the super game gives 5.
        Assert.Equal(5, CharStats.GetForChar(RatingGameType.Cat).Energy);
    }
}
