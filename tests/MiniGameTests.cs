/*
 * Plays the four mini-games through Host commands and checks movement, collisions and game over,
 * then the game-over and heroic screens reached from the pet screen. Until runs one frame at a
 * time and checks a condition after each. Pool narrows the first sequence generator's first pool
 * bracket to one prefab, so the obstacles that come next are of a known kind.
 */
using System;
using System.Linq;
using CatGame;
using CharScreen;
using Common;
using DuckGame;
using Runner;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MiniGameTests
{
    private static Transform T(string name) => Host.GameObject(name).transform;

    /// <summary>Runs frames until the condition holds; false if it never did.</summary>
    private static bool Until(Host host, Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            host.Run("frames 1");
            if (condition()) return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces the pool array with only the entries of that name; a name that matches none leaves
    /// it empty.
    /// </summary>
    private static void Pool(string prefab) =>
        Object.FindObjectsOfType<AbstractSequenceGenerator>()[0].SeqPoolBrackets[0].SeqPool =
            Object.FindObjectsOfType<AbstractSequenceGenerator>()[0].SeqPoolBrackets[0].SeqPool.Where(p => p.name == prefab).ToArray();

    [Fact]
    public void CatJumpsBetweenWallsClimbsAndDiesOnSpikes()
    {
        var host = new Host("CatScene");
        host.Run("frames 5", "key d", "frames 1", "release d");
        // One press of d sends the cat right, past x = 1 within 100 frames.
        Assert.True(Until(host, () => T("Cat").position.x > 1, 100));
        Assert.Contains("animator Cat: onJump", host.Run("show"));
        Pool("SpikesLeft");
        // With the pool left to SpikesLeft, holding a for 60 frames keeps the cat left of x = -1.
        // The run later ends on game over with onFail recorded.
        host.Run("key a", "frames 60");
        Assert.True(T("Cat").position.x < -1);
        Assert.True(GameCharacter.GetInstance().GetRating() > 0);
        Assert.True(Object.FindObjectsOfType<Wall>().Length >= 6);
        Assert.True(Until(host, () => Host.Active("GameOver")));
        Assert.Contains("onFail", Host.GameObject("Cat").GetComponent<Animator>().TakeRecord());
    }

    [Fact]
    public void DuckBouncesByTheMultiplierPassesUpThroughBlocksAndBreaksThem()
    {
        var host = new Host("DuckScene");
        var duck = Host.GameObject("Duck").GetComponent<Rigidbody2D>();
        Assert.True(Until(host, () => duck.velocity.y > 0, 100));
        // The first bounce is 7 times the 1.3 multiplier, about 9.1 upward.
        Assert.Equal(7 * 1.3f, duck.velocity.y, 1);
        duck.transform.position = new Vector3(1, 5.5f);
        duck.velocity = new Vector2(0, 8);
        // Placed at y 5.5 with speed 8 upward, the duck passes up through the block at y 7, which
        // is then destroyed.
        Assert.True(Until(host, () => duck.transform.position.y > 7.7f, 40));
        var block = Object.FindObjectsOfType<Block>().First(b => b.transform.position.y == 7);
        Assert.True(Until(host, () => block == null, 200));
        host.Run("key d");
        Assert.True(Until(host, () => Host.Active("GameOver")));
    }

    [Fact]
    public void HypoChargesJumpsFromTheGroundOnlyAndStopsAtARock()
    {
        var host = new Host("HypoScene");
        var hypo = Host.GameObject("Hypo").GetComponent<Rigidbody2D>();
        host.Run("frames 5", "key space", "frames 25");
        // While space is held Hypo only charges, so its x speed stays 0; releasing jumps with x
        // above 3 and y above 6.
        Assert.Equal(0, hypo.velocity.x);
        host.Run("release space", "frames 1");
        Assert.True(hypo.velocity.x > 3 && hypo.velocity.y > 6);
        host.Run("key space", "frames 10", "release space", "frames 1");
        // Pressing again in the air starts no new jump, so the y speed is below 6.
        Assert.True(hypo.velocity.y < 6);
        Assert.True(Until(host, () => hypo.velocity == Vector2.zero, 200));
        var rest = hypo.transform.position.x;
        host.Run("frames 50");
        // Stopped at a rock, it stays put for 50 frames with no game over. Charged jumps, at most
        // 20, are then tried until the game ends with a score of 9 or more.
        Assert.Equal(rest, hypo.transform.position.x, 3);
        Assert.False(Host.Active("GameOver"));
        for (int i = 0; i < 20 && !Host.Active("GameOver"); i++) host.Run("key space", "frames 30", "release space", "frames 100");
        Assert.True(Host.Active("GameOver"));
        Assert.True(Host.Score() >= 9);
    }

    [Fact]
    public void RunnerFliesSpeedsAndMeetsWalkers()
    {
        var host = new Host("RunnerScene");
        Pool("Walkers");
        var runner = Host.GameObject("Runner").GetComponent<Rigidbody2D>();
        host.Run("frames 2", "key space", "frames 40");
        // Holding space for 40 frames lifts the runner above 4.5 with upward speed at most 3,
        // while it moves right faster than 0.5.
        Assert.True(runner.transform.position.y > 4.5f && runner.velocity.y <= 3);
        Assert.True(runner.velocity.x > 0.5f);
        host.Run("release space");
        Assert.True(Until(host, () =>
        {
            // Short taps keep it flying until a Walker clone appears, which then falls.
            host.Run("key space", "frames 1", "release space", "frames 3");
            return Host.GameObject("Walker(Clone)") != null;
        }, 400));
        var walker = T("Walker(Clone)");
        var start = walker.position.y;
        host.Run("frames 10");
        Assert.True(walker.position.y < start);
        Assert.True(Until(host, () => Host.Active("GameOver")));
    }

    [Fact]
    public void RunnerThatKeepsToTheGroundIsCaughtByTheChasingDeath()
    {
        var host = new Host("RunnerScene");
        Assert.True(Until(host, () => Host.Active("GameOver"), 400));
        // Without space the runner stays on the ground and is caught with 2 points at most.
        Assert.True(Host.Score() <= 2);
    }

    [Fact]
    public void GameOverRewardsRestartsAndReturns()
    {
        var host = new Host();
        host.Run("frames 1", "click CatButton", "click CatPlay", "frames 1");
        // Play costs one of the 6 energy.
        Assert.Equal(5, CharStats.GetForChar(RatingGameType.Cat).Energy);
        Pool("SpikesLeft");
        host.Run("key a");
        Assert.True(Until(host, () => Host.Active("GameOver")));
        var score = Host.Score();
        var reward = RewardRules.GetInstance().GetBracketForRating(score);
        Assert.False(Host.Active("Cat"));
        var shown = host.Run("release a", "show");
        Assert.Contains("GameOverScore: " + score + " очков", shown);
        Assert.Contains("GameOverReward: " + reward.ExpReward, shown);
        Assert.True(Host.Active("GameOverEnergyBar"));
        Assert.Equal(reward.ExpReward, CharStats.GetForChar(RatingGameType.Cat).Expirience);
        Assert.Contains("scene: CatScene", host.Run("click GameOverRestart", "frames 1", "show"));
        // Restart costs another one, so 5 less 1 plus the bracket's energy reward given at game
        // over.
        Assert.Equal(4 + reward.EnergyReward, CharStats.GetForChar(RatingGameType.Cat).Energy);
    }

    [Fact]
    public void SuperGameKeepsTheRecordOnTheHeroicPanelAndNoEnergyBlocksRestart()
    {
        var host = new Host();
        var stats = CharStats.GetForChar(RatingGameType.Cat);
        stats.Expirience = 200;
        stats.Energy = 1;
        PersistenceManager.SaveRating(RatingGameType.Cat, 3);
        host.Run("frames 1", "click CatButton", "click CatPlay", "click CatSuper", "frames 1");
        Pool("SpikesLeft");
        host.Run("key a");
        Assert.True(Until(host, () => Host.Active("HeroicGameOver")));
        var score = Host.Score();
        // Beating the saved 3 makes the score the new record, both shown and saved, and the normal
        // game-over panel stays hidden.
        Assert.True(score > 3);
        Assert.Contains("Record: " + score, host.Run("release a", "show"));
        Assert.Equal(score, PersistenceManager.GetCurrentRating(RatingGameType.Cat));
        Assert.False(Host.Active("GameOver"));
        Assert.Equal(CharStats.GetForChar(RatingGameType.Cat).Energy <= 0, Host.Active("HeroicGameOverNoEnergy"));
        CharStats.GetForChar(RatingGameType.Cat).Energy = 0;
        // With energy at 0 the restart is refused and a message says why.
        Assert.Contains("because char has no energy", host.Run("click HeroicGameOverRestart", "frames 1"));
        Assert.Contains("scene: MechnicsScene", host.Run("click HeroicGameOverBack", "frames 1", "show"));
    }
}
