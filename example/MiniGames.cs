// The mini-games' scenes, one builder for a game and its super variant: the character with its
// body and collider, the level's sequences as small prefabs, the camera, and the game-over UI.
using System;
using System.Linq;
using CatGame;
using CharScreen;
using Common;
using DuckGame;
using Hypo;
using OctopusGame;
using prefabs.Hypo;
using Runner;
using Turtle;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// With a parent, (x, y) is a local position; with a null parent it is the world position. The
    /// collider keeps its zero offset, so it spans width by height centred there: at (0, 4), 6 by 8
    /// spans -3..3 across and 0..8 up. The extra component types are added after the collider, in
    /// the order given.
    /// </summary>
    private static GameObject Box(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
    {
        var go = Obj(name, parent);
        go.transform.localPosition = new Vector3(x, y);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Makes a root-level 0.9 by 0.9 body. The Rigidbody2D, CollisionListeningObject and Animator
    /// already exist when the script T is added last; T is then returned so its fields can be set.
    /// </summary>
    private static T Character<T>(string name, float x, float y) where T : Component
    {
        var ch = Box(name, null, x, y, 0.9f, 0.9f, typeof(Rigidbody2D), typeof(CollisionListeningObject), typeof(Animator));
        return ch.AddComponent<T>();
    }

    /// <summary>
    /// Every child name starts with the given name, so the two panels' buttons differ, as
    /// "GameOverRestart" and "HeroicGameOverRestart". This matters because Program.Find takes the
    /// first object with a name. Both panels' buttons call the same GameUiManager handlers.
    /// </summary>
    private static GameOverPanel OverPanel(string name, GameUiManager ui)
    {
        var panel = Obj(name, ui.transform).AddComponent<GameOverPanel>();
        panel.GameOverScoreText = Label(name + "Score", panel.transform);
        panel.RewardText = Label(name + "Reward", panel.transform);
        panel.GameOverEnergyPanel = Obj(name + "Energy", panel.transform).AddComponent<GameOverEnergyPanel>();
        panel.GameOverEnergyPanel.EnergyBar = Bar(name + "EnergyBar", panel.GameOverEnergyPanel.transform);
        panel.GameOverEnergyPanel.NoEnergyPanel = Obj(name + "NoEnergy", panel.GameOverEnergyPanel.transform);
        Label(name + "NoEnergyText", panel.GameOverEnergyPanel.NoEnergyPanel.transform, "No energy left: feed your hero");
        Btn(name + "Restart", panel.transform, ui.OnRestartButtonClick);
        Btn(name + "Back", panel.transform, ui.OnBackButtonClick);
        return panel;
    }

    /// <summary>
    /// The super and plain scenes get the same camera, UI and level; isSuper only reaches
    /// MiniGameInfo.IsSuper.
    /// </summary>
    private static void MiniGame(RatingGameType game, bool isSuper)
    {
        var cam = MainCamera(new Vector3(0, 0, -10));
        var info = Obj("MiniGame").AddComponent<MiniGameInfo>();
        info.RatingGameType = game;
        info.IsSuper = isSuper;
        // These are the scene names RegisterAll registers, so any name the loader picks has a
        // builder.
        info.gameObject.AddComponent<MiniGameLoader>().Char2SceneMapping = Mapping();
        // The brackets are listed in rising Rating order: 0, 10 and 50.
        info.gameObject.AddComponent<RewardRules>().Brackets = new[]
        {
            new RewardRules.RewardBracket {Rating = 0, EnergyReward = 0, ExpReward = 5},
            new RewardRules.RewardBracket {Rating = 10, EnergyReward = 1, ExpReward = 20},
            new RewardRules.RewardBracket {Rating = 50, EnergyReward = 2, ExpReward = 50}
        };
        var ui = Obj("GameUi").AddComponent<GameUiManager>();
        ui.ScoreText = Label("Score", ui.transform, "0");
        ui.RecordText = Label("Record", ui.transform);
        ui.GameOverPanel = OverPanel("GameOver", ui);
        ui.GameOverHeroicPanel = OverPanel("HeroicGameOver", ui);
        // A game type with no case here gets no level at all, and only Octopus receives the score
        // label.
        switch (game)
        {
            case RatingGameType.Cat:
                CatLevel(cam);
                break;
            case RatingGameType.Duck:
                DuckLevel(cam);
                break;
            case RatingGameType.Hypo:
                HypoLevel(cam);
                break;
            case RatingGameType.Runner:
                RunnerLevel(cam);
                break;
            case RatingGameType.Turtle:
                TurtleLevel(cam);
                break;
            case RatingGameType.Octopus:
                OctopusLevel(cam, ui.ScoreText);
                break;
        }
    }

    /// <summary>A camera that follows the character forward on one axis, with a deadly edge behind it as wide as a fall can lean.</summary>
    private static void Follow(GameObject cam, Transform target, bool vertical)
    {
        var flow = cam.AddComponent<CameraFlow>();
        flow.Target = target;
        flow.FlowSpeed = 0.1f;
        // Vertical games lock X, so the camera moves only up and down; horizontal games lock Y
        // instead.
        flow.LockX = vertical;
        flow.LockY = !vertical;
        // As a child of the camera, the Abyss moves with it. At local y -7 it spans -7.5..-6.5,
        // just under the view's bottom edge at -5 for the default size 5.
        if (vertical) Box("Abyss", cam.transform, 0, -7, 100000, 1, typeof(Obstacle));
    }

    /// <summary>Cat: two walls a sequence, spikes on one of them.</summary>
    private static GameObject CatSeq(string name, float spikeX, float spikeY, bool floor)
    {
        var seq = Obj(name);
        // The walls span y 0..10, with inner faces at x ±2, leaving a shaft 4 units wide.
        Box("WallL", seq.transform, -2.5f, 5, 1, 10, typeof(Wall));
        Box("WallR", seq.transform, 2.5f, 5, 1, 10, typeof(Wall));
        // Only the start sequence gets a floor, with its top at 0, bridging the two walls. The
        // others get a 0.5 spike square instead: SpikesLeft at x -1.75 spans -2..-1.5, flush with
        // the left wall, and SpikesRight mirrors it.
        if (floor) Box("Floor", seq.transform, 0, -0.5f, 6, 1);
        else Box("Spikes", seq.transform, spikeX, spikeY, 0.5f, 0.5f, typeof(Obstacle));
        return seq;
    }

    private static void CatLevel(GameObject cam)
    {
        // The start sequence stays a scene object, while pool entries go through Engine.Prefab.
        // One bracket, from rating 1, holds both spiked sequences.
        var generator = Obj("Sequences").AddComponent<CatSequenceGenerator>();
        generator.StartSeq = CatSeq("CatStart", 0, 0, true);
        generator.SeqPoolBrackets = new[]
        {
            new AbstractSequenceGenerator.SeqPoolBracket
            {
                RatingFrom = 1,
                SeqPool = new[] {Engine.Prefab(CatSeq("SpikesLeft", -1.75f, 6, false)), Engine.Prefab(CatSeq("SpikesRight", 1.75f, 3, false))}
            }
        };
        var cat = Character<CatCharacter>("Cat", -1, 1);
        cat.JumpForce = new Vector2(250, 400);
        cat.targetGraphic = Obj("CatGraphic", cat.transform);
        cat.targetGraphic.AddComponent<SpriteRenderer>().sprite = Blank("Cat");
        Follow(cam, cat.transform, true);
    }

    /// <summary>Duck: blocks to bounce on, one sequence above the other.</summary>
    private static GameObject DuckSeq(string name, params float[] blocks)
    {
        var seq = Obj(name);
        Box("Border", seq.transform, 0, 4, 6, 8, typeof(SequenceBordrer)).GetComponent<BoxCollider2D>().isTrigger = true;
        // The values come as (x, y, strength) triples, and an unfinished triple is dropped, so
        // seven values give two blocks.
        for (int i = 0; i + 2 < blocks.Length; i += 3)
        {
            var block = Box("Block", seq.transform, blocks[i], blocks[i + 1], 2, 0.5f).AddComponent<Block>();
            block.Strength = (int) blocks[i + 2];
            // The strength is truncated to an int. A strength of 0 selects the 1.3 jump
            // multiplier, and any other strength keeps 1.
            block.JumpForceMultiplier = block.Strength == 0 ? 1.3f : 1;
            Obj("BlockTrigger", block.transform).AddComponent<BlockTrigger>();
        }
        return seq;
    }

    private static void DuckLevel(GameObject cam)
    {
        var generator = Obj("Sequences").AddComponent<DuckSequenceGenerator>();
        // Only the lowest start block, at (0, 1), has strength 0.
        generator.StartSeq = DuckSeq("DuckStart", 0, 1, 0, 1.5f, 3, 2, -1.5f, 5, 2, 1, 7, 2);
        // Springs has strength-0 blocks at x 0 and x 2, and Steps has none.
        generator.SeqPoolBrackets = new[]
        {
            new AbstractSequenceGenerator.SeqPoolBracket
            {
                RatingFrom = 1,
                SeqPool = new[]
                {
                    Engine.Prefab(DuckSeq("Steps", -1.5f, 1, 2, 1.5f, 3, 2, -1.5f, 5, 1, 1.5f, 7, 2)),
                    Engine.Prefab(DuckSeq("Springs", 0, 1, 0, -2, 3.5f, 2, 2, 6, 0))
                }
            }
        };
        var duck = Character<DuckCharacter>("Duck", 0, 2.5f);
        Follow(cam, duck.transform, true);
    }

    /// <summary>Hypo and Runner: sequences side by side, each with its border box.</summary>
    private static GameObject FlatSeq(string name, float height, params float[] obstacles)
    {
        var seq = Obj(name);
        // The border spans x 0..10 and y 0..height. The ground below it is just as wide, with its
        // top at 0.
        Box("Border", seq.transform, 5, height / 2, 10, height, typeof(SequenceBordrer)).GetComponent<BoxCollider2D>().isTrigger = true;
        Box("Ground", seq.transform, 5, -0.5f, 10, 1, typeof(Surface));
        // The values come as (x, y) pairs, and a trailing odd value is dropped. The 0.5 lift makes
        // y the rock's bottom, so y 0 rests on the ground.
        for (int i = 0; i + 1 < obstacles.Length; i += 2)
            Box("Rock", seq.transform, obstacles[i], obstacles[i + 1] + 0.5f, 1, 1, typeof(Obstacle));
        return seq;
    }

    private static void HypoLevel(GameObject cam)
    {
        // Hypo uses the same generator type as Runner. Its rocks sit at x 5 in OneRock, and at x 2
        // and x 8 in TwoRocks.
        var generator = Obj("Sequences").AddComponent<RunneerSequenceGenerator>();
        generator.StartSeq = FlatSeq("HypoStart", 8);
        generator.SeqPoolBrackets = new[]
        {
            new AbstractSequenceGenerator.SeqPoolBracket
                {RatingFrom = 1, SeqPool = new[] {Engine.Prefab(FlatSeq("OneRock", 8, 5, 0)), Engine.Prefab(FlatSeq("TwoRocks", 8, 2, 0, 8, 0))}}
        };
        var hypo = Character<HypoCharacter>("Hypo", 2, 0.5f);
        hypo.MinJumpForce = new Vector2(100, 250);
        hypo.MaxJumpForce = new Vector2(250, 450);
        hypo.MaxChargeTime = 1;
        Follow(cam, hypo.transform, false);
        // This is set after Follow, so the camera starts at the hypo's x of 2.
        cam.transform.position = new Vector3(2, 3, -10);
    }

    private static GameObject RunnerSeq(string name, float rockX, float rockY, bool walkers)
    {
        var seq = FlatSeq(name, 8, rockX, rockY);
        // The ceiling spans y 8..9 on top of the 8-high border, leaving a corridor from 0 to 8.
        Box("Ceiling", seq.transform, 5, 8.5f, 10, 1);
        if (!walkers) return seq;
        var spawner = Obj("WalkerNest", seq.transform).AddComponent<PathMovingObjectSpawner>();
        spawner.transform.localPosition = new Vector3(9, 7);
        spawner.SleepDistanceX = 8;
        spawner.SleepDistanceY = 0;
        spawner.SpawnFrequency = 2;
        // The path runs right to left along the ground, from x 9 to x 0 at height 0.5. A 0.8-high
        // walker centred there has its bottom 0.1 above the ground.
        var first = Obj("PathStart", seq.transform).AddComponent<PathNode>();
        first.transform.localPosition = new Vector3(9, 0.5f);
        first.NextNode = Obj("PathEnd", seq.transform).AddComponent<PathNode>();
        first.NextNode.transform.localPosition = new Vector3(0, 0.5f);
        spawner.Target = first;
        // The walker becomes a prefab together with its Obstacle, then gets PathMovingObject,
        // which becomes the spawner's Spawnee.
        spawner.Spawnee = Engine.Prefab(Box("Walker", null, 0, 0, 0.8f, 0.8f, typeof(Obstacle))).AddComponent<PathMovingObject>();
        spawner.Spawnee.Velocity = 6;
        return seq;
    }

    private static void RunnerLevel(GameObject cam)
    {
        var generator = Obj("Sequences").AddComponent<RunneerSequenceGenerator>();
        // The start's rock at (0, 9) spans y 9..10, above the ceiling and outside the corridor.
        generator.StartSeq = RunnerSeq("RunnerStart", 0, 9, false);
        // In Walkers, the rock at (3, 6.5) spans y 7..8, hanging from the ceiling's underside.
        generator.SeqPoolBrackets = new[]
        {
            new AbstractSequenceGenerator.SeqPoolBracket
                {RatingFrom = 1, SeqPool = new[] {Engine.Prefab(RunnerSeq("LowRock", 5, 0, false)), Engine.Prefab(RunnerSeq("Walkers", 3, 6.5f, true))}}
        };
        var runner = Character<RunnerCharacter>("Runner", 2, 3);
        runner.Velocity = 0.01f;
        runner.MaxVerticalSpeed = 3;
        Follow(cam, runner.transform, false);
        cam.transform.position = new Vector3(2, 4, -10);
        // This is a 1-wide Obstacle wall spanning y -6..14 at x -6, left of the runner's start at
        // x 2, with direction (1.5, 0).
        Box("ChasingDeath", null, -6, 4, 1, 20, typeof(Obstacle)).AddComponent<ChasingDeath>().direction = new Vector3(1.5f, 0);
    }

    private static TurtleBlock TurtleBlockPrefab(string name, float width, float offset = 0)
    {
        var block = Engine.Prefab(Box(name, null, 0, 0, width, 1, typeof(Rigidbody2D))).AddComponent<TurtleBlock>();
        // The offset moves only the collider: OffCentreBlock's 1-wide collider at offset 3 spans x
        // 2.5..3.5 from the block's origin.
        block.GetComponent<BoxCollider2D>().offset = new Vector2(offset, 0);
        block.gameObject.AddComponent<SpriteRenderer>().sprite = Blank(name, width, 1);
        return block;
    }

    /// <summary>
    /// Turtle: blocks hang from the crane and are dropped onto a stack on the ground. The held block
    /// does not swing here, so the later blocks hang off-centre and one of them misses the stack.
    /// </summary>
    private static void TurtleLevel(GameObject cam)
    {
        // Size 8 gives a view from -8 to 8, and the ground fills its bottom unit, -8..-7.
        cam.GetComponent<Camera>().orthographicSize = 8;
        Box("Ground", null, 0, -7.5f, 20, 1, typeof(Ground));
        var crane = Obj("Crane");
        crane.transform.position = new Vector3(0, 3);
        crane.AddComponent<LineRenderer>();
        crane.AddComponent<Animator>();
        // The TurtleCharacter, its Joint2D and its spawnPos all sit on the crane at (0, 3); the
        // turtle sprite is a separate root object.
        var turtle = crane.AddComponent<TurtleCharacter>();
        turtle.xOffset = 1.5f;
        turtle.Joint = crane.AddComponent<Joint2D>();
        turtle.spawnPos = crane.transform;
        turtle.turtle = Obj("Turtle");
        turtle.turtle.AddComponent<SpriteRenderer>().sprite = Blank("Turtle");
        turtle.Brackets = new[]
        {
            new TurtleCharacter.TurtleBlockBracket {Rating = 0, BlockPull = new[] {TurtleBlockPrefab("WideBlock", 3.4f)}},
            new TurtleCharacter.TurtleBlockBracket {Rating = 3, BlockPull = new[] {TurtleBlockPrefab("OffCentreBlock", 1, 3)}}
        };
    }

    private static Bubble BubblePrefab(string name, int color, RuntimeAnimatorController popping)
    {
        // Each bubble is a 0.9 square prefab. Color is 0 for Empty and 1 to 3 for Red, Green and
        // Blue, and all four graphics share one popping controller.
        var bubble = Engine.Prefab(Box(name, null, 0, 0, 0.9f, 0.9f)).AddComponent<Bubble>();
        bubble.Color = color;
        var graphic = Obj(name + "Graphic", bubble.transform);
        graphic.AddComponent<BubbleGraphicHolder>();
        graphic.AddComponent<SpriteRenderer>().sprite = Blank(name);
        graphic.AddComponent<Animator>().runtimeAnimatorController = popping;
        graphic.AddComponent<BubbleDestructor>();
        return bubble;
    }

    /// <summary>Octopus: a hex field of bubbles under a ceiling, walls on both sides ending above the shooter, the shooter below.</summary>
    private static void OctopusLevel(GameObject cam, UnityEngine.UI.Text score)
    {
        cam.GetComponent<Camera>().orthographicSize = 8;
        // The ceiling spans x -4.5..4.5 and is a trigger, while the walls stay solid colliders.
        Box("Ceiling", null, 0, 8, 9, 1, typeof(Border)).GetComponent<BoxCollider2D>().isTrigger = true;
        foreach (var x in new[] {-4.5f, 4.5f})
            Box(x < 0 ? "WallLeft" : "WallRight", null, x, 1.5f, 1, 13, typeof(Border)).GetComponent<Border>().Horizontal = false;
        var pop = new AnimationClip {name = "Pop"};
        // The clip calls OnDestroyComplete 0.1 seconds in, and the controller plays it under the
        // "destroy" name.
        pop.AddEvent(new AnimationEvent {time = 0.1f, functionName = "OnDestroyComplete"});
        var popping = new RuntimeAnimatorController {clips = {["destroy"] = pop}};
        var manager = Obj("Bubbles").AddComponent<BubbleManager>();
        manager.transform.position = new Vector3(-3, 7);
        manager.EmptyBubble = BubblePrefab("Empty", 0, popping);
        manager.Bubbles = new[] {BubblePrefab("Red", 1, popping), BubblePrefab("Green", 2, popping), BubblePrefab("Blue", 3, popping)};
        manager.Width = 7;
        manager.Height = 12;
        manager.RowsFilledAtStart = 4;
        manager.MaxGroupSize = 2;
        manager.NewLineFrequency = 5;
        Obj("Destruction").AddComponent<DestructionManager>().Speed = 0.05f;
        var rating = Obj("BubbleRating").AddComponent<BubbleRatingManager>();
        rating.BubbleCost = 10;
        rating.DisconnectedBubbleCost = 20;
        // This is the same Text as GameUiManager.ScoreText, passed in from MiniGame.
        rating.RatingText = score;
        var octopus = Obj("Octopus").AddComponent<OctopusCharacter>();
        octopus.transform.position = new Vector3(0, -6.5f);
        Obj("Aim", octopus.transform).AddComponent<LineRenderer>();
        var projectile = Engine.Prefab(Box("Projectile", null, 0, 0, 0.8f, 0.8f, typeof(Rigidbody2D))).AddComponent<BubbleProjectile>();
        projectile.Speed = 10;
        // Zero gravity keeps the projectile from falling, and the trigger lets it overlap other
        // colliders without a physical bounce. Its graphic child gets a holder but no sprite.
        projectile.GetComponent<Rigidbody2D>().gravityScale = 0;
        projectile.GetComponent<BoxCollider2D>().isTrigger = true;
        Obj("ProjectileGraphic", projectile.transform).AddComponent<BubbleGraphicHolder>();
        octopus.Projectile = projectile;
    }
}
