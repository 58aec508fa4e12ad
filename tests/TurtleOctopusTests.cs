/*
 * Plays two scenes through a Host. In TurtleScene, blocks hang from a joint and drop on a mouse
 * press; landed blocks raise the crane and the score, and a miss ends the game. In OctopusScene,
 * the helpers read the bubble field keyed by FieldCoords, repaint chosen cells after clearing the
 * rest, and push the projectile into HandleNewBubble directly. This lets group merging,
 * destruction scoring, falling bubbles, new rows and game over be checked on known layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OctopusGame;
using Turtle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TurtleOctopusTests
{
    /// <summary>
    /// Takes the body on the first Joint2D found, which is the block currently hanging from the
    /// crane.
    /// </summary>
    private static Rigidbody2D Hanging() => Object.FindObjectsOfType<Joint2D>()[0].connectedBody;

    [Fact]
    public void DroppedBlocksStackRaiseTheCraneAndAMissEndsTheGame()
    {
        var host = new Host("TurtleScene");
        var crane = Host.GameObject("Crane").transform;
        host.Run("frames 2");
        var first = Hanging();
        Assert.Equal(3, first.transform.position.y, 3);
        host.Run("frames 20");
        // With no input the hanging block stays at y 3 even after 20 more frames.
        Assert.Equal(3, first.transform.position.y, 3);
        // Each press at the screen point and 150 frames lets the block land; the crane then rises
        // one unit, from 4 to 5 over two blocks.
        host.Run("mouse 360 640", "frames 1", "unmouse", "frames 150");
        Assert.NotSame(first, Hanging());
        Assert.Equal(4, crane.position.y, 3);
        Assert.Equal(1, Host.Score());
        host.Run("mouse 360 640", "frames 1", "unmouse", "frames 150");
        Assert.Equal(2, Host.Score());
        Assert.Equal(5, crane.position.y, 3);
        // Three more drops end the game with 4 points recorded.
        for (int i = 0; i < 3; i++) host.Run("mouse 360 640", "frames 1", "unmouse", "frames 150");
        Assert.True(Host.Active("GameOver"));
        Assert.Contains("GameOverScore: 4 очков", host.Run("show"));

        host = new Host("TurtleScene");
        host.Run("frames 2");
        // Moving the block to x 9 before the drop makes it miss, and the game ends within 80
        // frames.
        Hanging().transform.position = new Vector3(9, 3);
        host.Run("mouse 360 640", "frames 1", "unmouse", "frames 80");
        Assert.True(Host.Active("GameOver"));
    }

    /// <summary>
    /// Maps each bubble by FieldCoords so tests can reach a cell by column and row.
    /// </summary>
    private static Dictionary<Vector2, Bubble> Field()
    {
        var field = new Dictionary<Vector2, Bubble>();
        BubbleManager.GetInstance().ForEachBubble(b => field[b.FieldCoords] = b);
        return field;
    }

    /// <summary>An empty field but for the given cells (column, row) painted with a colour's prefab.</summary>
    private static Dictionary<Vector2, Bubble> Paint(params (int x, int y, int color)[] cells)
    {
        var manager = BubbleManager.GetInstance();
        var field = Field();
        // Every cell is cleared first; CheckConnectivity then recomputes the flags for the painted
        // layout alone.
        foreach (var bubble in field.Values) bubble.UpdateColor(manager.EmptyBubble, int.MaxValue);
        foreach (var (x, y, color) in cells) field[new Vector2(x, y)].UpdateColor(manager.Bubbles.First(b => b.Color == color), int.MaxValue);
        manager.CheckConnectivity();
        return field;
    }

    /// <summary>
    /// Places the existing projectile on the target cell and hands it over as if it had landed
    /// there, skipping its flight.
    /// </summary>
    private static void Shoot(Bubble at, int color)
    {
        var projectile = Object.FindObjectsOfType<BubbleProjectile>()[0];
        projectile.Color = color;
        projectile.transform.position = at.transform.position;
        BubbleManager.GetInstance().HandleNewBubble(projectile);
    }

    [Fact]
    public void AimingShootingAndFillingTheBottomRowEndTheGame()
    {
        var host = new Host("OctopusScene");
        host.Run("frames 2", "mouse 0 10", "frames 2");
        var line = Host.GameObject("Aim").GetComponent<LineRenderer>();
        Assert.True(Host.Active("Aim"));
        // Aiming low at the screen point turns the aim line red; releasing then leaves the
        // projectile at y -6.5.
        Assert.Equal(Color.red.g, line.startColor.g);
        var projectile = Object.FindObjectsOfType<BubbleProjectile>()[0];
        host.Run("unmouse", "frames 20");
        Assert.Equal(-6.5f, projectile.transform.position.y, 3);
        var filled = Field().Values.Count(b => b.Color != 0);
        host.Run("mouse 360 1100", "frames 2");
        Assert.Equal(Color.white.g, line.startColor.g);
        host.Run("unmouse", "frames 200");
        Assert.True(projectile == null);
        // A shot either adds one filled cell or removes a group, which raises TotalRating.
        Assert.True(Field().Values.Count(b => b.Color != 0) == filled + 1 || BubbleRatingManager.GetInstance().TotalRating > 0);
        // Filling cell (3, 11) in the bottom row ends the game.
        Shoot(Field()[new Vector2(3, 11)], 1);
        host.Run("frames 100");
        Assert.True(Host.Active("GameOver"));
    }

    [Fact]
    public void BubbleGroupOverTheMaximumIsDestroyedAndScored()
    {
        var host = new Host("OctopusScene");
        host.Run("frames 2");
        var field = Paint((0, 0, 1), (1, 0, 1), (3, 0, 2));
        Assert.Same(field[new Vector2(0, 0)].Group, field[new Vector2(1, 0)].Group);
        // Colour 2 at (2,0) joins (3,0) into a group of 2, which is kept and not scored.
        Shoot(field[new Vector2(2, 0)], 2);
        Assert.Equal(0, BubbleRatingManager.GetInstance().TotalRating);
        Assert.Equal(2, field[new Vector2(3, 0)].Group.Size);
        // A third colour-2 bubble makes a group of 3 that is destroyed for 3 × 10 = 30, while the
        // colour-1 pair stays.
        Shoot(field[new Vector2(4, 0)], 2);
        Assert.Equal(30, BubbleRatingManager.GetInstance().TotalRating);
        Assert.Equal(0, field[new Vector2(3, 0)].Color);
        Assert.Equal(1, field[new Vector2(0, 0)].Color);
    }

    [Fact]
    public void BubblesCutOffFromTheTopRowFallAndScoreMore()
    {
        var host = new Host("OctopusScene");
        host.Run("frames 2");
        var field = Paint((0, 0, 1), (1, 0, 1), (1, 1, 3), (1, 2, 3), (5, 0, 2));
        Assert.True(field[new Vector2(1, 2)].Connectivity);
        // Three colour-1 bubbles are destroyed for 30; the colour-3 pair below loses its top-row
        // link and falls for 2 × 20 = 40.
        Shoot(field[new Vector2(2, 0)], 1);
        Assert.Equal(3 * 10 + 2 * 20, BubbleRatingManager.GetInstance().TotalRating);
        Assert.Equal(0, field[new Vector2(1, 2)].Color);
        Assert.Equal(2, field[new Vector2(5, 0)].Color);
    }

    [Fact]
    public void NewRowLinksToTheCellsThatTouchIt()
    {
        // A fixed seed makes the colours of the new row repeatable.
        UnityEngine.Random.InitState(7);
        var host = new Host("OctopusScene");
        host.Run("frames 2");
        var manager = BubbleManager.GetInstance();
        var oldTop = Field()[new Vector2(2, 0)];
        host.Run("mouse 360 1100", "frames 1", "unmouse");
        // Calling OnDestructionComplete NewLineFrequency times adds a row, moving the old top row
        // down, so (2,0) becomes (2,1).
        for (int i = 0; i < manager.NewLineFrequency; i++) manager.OnDestructionComplete();
        host.Run("frames 1");
        Assert.Equal(new Vector2(2, 1), oldTop.FieldCoords);
        var bubbles = Field().Values.Where(b => b.Color != 0).ToList();
        // Same-coloured bubbles closer than 1.2 units must share one group, so the new row is
        // joined to its neighbours.
        foreach (var a in bubbles)
        foreach (var b in bubbles.Where(b => b.Color == a.Color && Vector2.Distance(a.transform.position, b.transform.position) < 1.2f))
            Assert.Same(a.Group, b.Group);
        Assert.True(Field().Values.Where(b => b.FieldCoords.y == 0).All(b => b.Connectivity));
    }
}
