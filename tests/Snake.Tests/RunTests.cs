// Run tests: a run from the home screen through the host's input (play, steer, hit, pickups, death), seed 7.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests
{
    static GamingScene Scene { get { return WEntry.instance.GetLogic<GamingScene>(); } }
    static Ball Head { get { return Scene.playerBall; } }
    static SceneRowData Row { get { return Scene.sceneLoader.sceneRowData; } }
    static GamingCamera Cam { get { return Head.gamingCamera; } }
    static float X { get { return Head.transform.position.x; } }
    static float Y { get { return Head.transform.position.y; } }
    /// <summary>
    /// The collider radius times the world x scale gives the head's radius in world units; for
    /// example, radius 0.5 at scale 0.4 gives 0.2.
    /// </summary>
    static float Radius { get { return Head.circleCollider2D.radius * Head.circleCollider2D.transform.lossyScale.x; } }

    /// <summary>Runs frames until the condition holds; false if it still fails after max frames.</summary>
    static bool Until(Func<bool> condition, int max)
    {
        // The condition is checked before each of at most max frames, and once more at the end, so
        // a condition met on the last frame still counts.
        for (int i = 0; i < max && !condition(); i++) Game.Run("wait 1");
        return condition();
    }

    /// <summary>Boots, taps play and steps through the help panel of the first play.</summary>
    static void Play(Action beforePlay = null)
    {
        Game.Boot();
        // beforePlay runs after boot and before play is tapped, so data set there, such as coins
        // and best scores, is already in place when the run starts.
        if (beforePlay != null) beforePlay();
        Game.Run("tap Button_play_home");
        Assert.True(Until(() => Game.Shown("Button_helpnext"), 300));
        // Four taps step through the four help steps, and the run starts after the last one.
        for (int i = 0; i < 4; i++) Game.Run("tap Button_helpnext");
    }

    /// <summary>The world's grid entities (blocks, walls, props) on the world canvas.</summary>
    static List<SnakeEntity> World()
    {
        // Only active children of the world canvas that map to an entity count here, and the
        // chain's balls are dropped.
        return Scene.canvas.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => Scene.GetEntityByChildren<SnakeEntity>(t)).Where(e => e != null && !(e is Ball)).ToList();
    }

    static int VisibleBalls()
    {
        // This counts active canvas children that are balls, which is the part of the chain shown
        // on screen.
        return Scene.canvas.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && Scene.GetEntityByChildren<Ball>(t) != null);
    }

    /// <summary>Drags so the head moves dx: each frame it goes 40% of 4 times the dragged world distance.</summary>
    static void Steer(float dx, int frames = 5)
    {
        // The drag moves the head 0.4 × 4 = 1.6 times the dragged world distance, so dx is divided
        // by 1.6 × pixel2WorldUnit to get pixels; for example, dx 1 at 0.01 units per pixel gives
        // 62.5. Invariant formatting keeps the decimal point a dot.
        Game.Run(FormattableString.Invariant($"drag {dx / (1.6f * Cam.pixel2WorldUnit)} {frames}"));
    }

    /// <summary>A wall's height: its centre lies half of it above its first row.</summary>
    static float WallHeight(Wall w) { return MathF.Round(2 * (w.transform.position.y / Row.blockSize.y - w.row)) * Row.blockSize.y; }

    static string OverText(string name)
    {
        return GameObject.Find("over_panel").GetComponentsInChildren<Text>().First(t => t.name == name).text;
    }

    /// <summary>
    /// This takes the file name up to its first dot, so a path ending in hit.prefab gives hit; that
    /// is the form of clip names and of the prefix of "(Clone)" names.
    /// </summary>
    static string AssetName(string path) { return Path.GetFileName(path).Split('.')[0]; }

    /// <summary>A block's colour by its number: the sheet colours of the ranges around it, blended.</summary>
    static Color SheetColor(int num)
    {
        var rows = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ColorSheetData>().key2RowDataDict.Values.OrderBy(r => r.range).ToList();
        var right = rows.FirstOrDefault(r => r.range >= num) ?? rows.Last();
        // Rows are sorted by range. right is the first row whose range is at least num, or the
        // last row when num is above every range; left is the last row below num, or else right.
        // For example, with ranges 10 and 20, num 15 blends halfway, and num 5 gets the colour of
        // range 10.
        var left = rows.LastOrDefault(r => r.range < num) ?? right;
        Color c = left == right ? right.color : Color.Lerp(left.color, right.color, (num - left.range) / (float)(right.range - left.range));
        c.a = 1;
        return c;
    }

    [Fact]
    public void PlayStartsARunThatClimbsThroughGeneratedSections()
    {
        Game.Boot();
        Game.Run("tap Button_play_home");
        Assert.True(Until(() => Game.Shown("Button_helpnext") && Game.Shown("game_panel"), 300));
        Assert.False(Game.Shown("home_panel"));
        Assert.Equal("0", Game.Text("Text_score"));
        Assert.Equal("0", Game.Text("Text_coin"));
        // The chain starts as long as the ball's sheet row says.
        Assert.Equal(Head.rowData.length, Head.nodeLength);
        // The run waits while help shows its 4 steps; the chain comes out meanwhile.
        float y0 = Y;
        for (int i = 0; i < 3; i++)
        {
            Game.Run("tap Button_helpnext", "wait 20");
            Assert.True(Game.Shown("help_panel"));
        }
        // The head has not moved, because the run waits while the help panel is open.
        Assert.Equal(y0, Y);
        Assert.Equal(Head.rowData.length, VisibleBalls());
        Game.Run("tap Button_helpnext");
        Assert.False(Game.Shown("help_panel"));
        Assert.Contains("startLevellevel_1", Game.Log);

        y0 = Y;
        Game.Run("wait 60");
        // Sixty frames move the head by Row.speed, compared to one decimal place.
        Assert.Equal(Row.speed, Y - y0, 1);
        // The camera stays between the head and the head plus cameraOffset.
        Assert.InRange(Cam.transform.position.y, Y, Y + Row.cameraOffset);

        // Aim at the weakest block of the first full row, then climb past it. Blocks are numbered
        // before they come into view; what leaves the view is released.
        var firstRow = World().OfType<FullBlock>().Where(b => b.num > 0).GroupBy(b => b.row).OrderBy(g => g.Key).First().ToList();
        Steer(firstRow.OrderBy(b => b.num).First().transform.position.x - X);
        float half = Cam.view_rect.height / 2;
        Assert.True(Until(() =>
        {
            float camY = Cam.transform.position.y;
            foreach (var e in World())
            {
                float h = e is Wall ? WallHeight((Wall)e) : Row.blockSize.y;
                // Each entity's top edge may lie at most 0.1 below the view's bottom edge.
                Assert.True(e.transform.position.y + h / 2 >= camY - half - 0.1f, e.transform.name + " below the view");
                if (e is Block && e.transform.position.y - h / 2 < camY + half) Assert.True(((Block)e).num > 0, e.transform.name + " shown without a number");
            }
            // The climb ends once the head is two rows past the first full row.
            return Head.row > firstRow[0].row + 1;
        }, 600));
        Assert.Contains("finishLevellevel_1", Game.Log);
        Assert.Contains("startLevellevel_2", Game.Log);

        // Sections: one full row each, sectionLength apart; scattered blocks never side by side;
        // props on free cells of scattered rows.
        var world = World();
        var fullRows = world.OfType<FullBlock>().Where(b => b.row > Head.row).GroupBy(b => b.row).OrderBy(g => g.Key).ToList();
        Assert.True(fullRows.Count >= 1);
        Assert.All(fullRows, g => Assert.Equal(Row.horizontallMaxNum, g.Count()));
        // Consecutive full rows are sectionLength or sectionLength + 1 rows apart.
        for (int i = 1; i < fullRows.Count; i++) Assert.InRange(fullRows[i].Key - fullRows[i - 1].Key, Row.sectionLength, Row.sectionLength + 1);
        var scattered = world.OfType<ScatteredBlock>().ToList();
        Assert.NotEmpty(scattered);
        // No two scattered blocks in one row are less than two columns apart.
        Assert.All(scattered, a => Assert.DoesNotContain(scattered, b => b != a && b.row == a.row && Math.Abs(b.column - a.column) < 2));
        var props = world.OfType<Prop>().ToList();
        Assert.NotEmpty(props);
        Assert.All(props, p =>
        {
            Assert.DoesNotContain(world.OfType<Block>(), b => b.row == p.row && (b is FullBlock || b.column == p.column));
            // A prop never lies in a row a wall covers, from the wall's first row upwards.
            Assert.DoesNotContain(world.OfType<Wall>(), w => w.row <= p.row && p.row < w.row + WallHeight(w));
            Assert.True(p.length > 0);
        });

        // The speed rises by increase every preRow rows, up to maxSpeed.
        Head.transform.position = new Vector3(X, 4 * Row.preRow * Row.blockSize.y + 0.2f, 0);
        y0 = Y;
        Game.Run("wait 1");
        Assert.Equal(Mathf.Min(Row.speed + 4 * Row.increase, Row.maxSpeed) * Time.smoothDeltaTime, Y - y0, 4);
        // This is the number of steps to reach maxSpeed plus one, so the speed is past the cap;
        // with the example above, (8 − 5) / 0.5 + 1 = 7 steps would give 8.5, held at 8.
        int capped = Mathf.CeilToInt((Row.maxSpeed - Row.speed) / Row.increase) + 1;
        Head.transform.position = new Vector3(X, capped * Row.preRow * Row.blockSize.y + 0.2f, 0);
        y0 = Y;
        Game.Run("wait 1");
        Assert.Equal(Row.maxSpeed * Time.smoothDeltaTime, Y - y0, 3);
    }

    [Fact]
    public void DragSteersTheHeadUntilAnEdgeWallOrBlock()
    {
        Play();
        // The head's centre is kept one radius inside each side of the view.
        float maxX = Cam.view_rect.xMax - Radius, minX = Cam.view_rect.xMin + Radius;
        // A drag far past the edge stops within 0.05 of maxX.
        Steer(10, 10);
        Assert.InRange(X, maxX - 0.05f, maxX + 1e-4f);
        Steer(-20, 10);
        Assert.InRange(X, minX - 1e-4f, minX + 0.05f);
        Steer(-X, 10);

        // Once a wall and a block stand beside the head (and one on its left), a drag towards each
        // stops against it.
        bool wallDone = false, blockDone = false, leftDone = false;
        Assert.True(Until(() =>
        {
            foreach (var e in World().Where(e => e is Wall || e is ScatteredBlock))
            {
                bool isWall = e is Wall;
                float halfW = isWall ? Row.wallSize.x / 2 : Row.blockSize.x / 2;
                float halfH = isWall ? WallHeight((Wall)e) / 2 : Row.blockSize.y / 2;
                float dx = e.transform.position.x - X, dy = Y - e.transform.position.y;
                // A kind already tested is skipped, unless the case on the left is still missing
                // and this entity lies to the left.
                if ((isWall ? wallDone : blockDone) && (leftDone || dx > 0)) continue;
                // The entity must be no more than 0.6 from touching the head sideways without
                // touching it yet, and level with the head: dy runs from 0.1 − halfH to halfH −
                // 0.45.
                if (Math.Abs(dx) <= halfW + Radius || Math.Abs(dx) > halfW + Radius + 0.6f || dy < 0.1f - halfH || dy > halfH - 0.45f) continue;
                Steer(Math.Sign(dx) * 3, 6);
                // After a 3-unit drag towards it, the head stops with its edge against the
                // entity's side, within 0.05.
                Assert.InRange(Math.Abs(e.transform.position.x - X), halfW + Radius - 1e-3f, halfW + Radius + 0.05f);
                if (isWall) wallDone = true; else blockDone = true;
                leftDone |= dx < 0;
                break;
            }
            // The run must not end while the search goes on.
            Assert.False(Game.Shown("over_panel"));
            return wallDone && blockDone && leftDone;
        }, 1500));
    }

    [Fact]
    public void HitBlockCostsABallAFrameSpanApartUntilItBursts()
    {
        Play();
        List<FullBlock> row = null;
        // row is reassigned inside the lambda on each frame until every block in the lowest full
        // row has a number.
        Assert.True(Until(() => (row = World().OfType<FullBlock>().GroupBy(b => b.row).OrderBy(g => g.Key).First().ToList()).All(b => b.num > 0), 300));
        // The strongest block below the chain's length is chosen, so the chain outlives every hit,
        // with at least 2 so that more than one hit happens.
        var target = row.Where(b => b.num >= 2 && b.num < Head.nodeLength).OrderByDescending(b => b.num).First();
        Steer(target.transform.position.x - X);
        Vector3 at = target.transform.position;
        var audioRow = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(Head.rowData.hitsound);
        var effects = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<EffectSheetData>();
        int hits = 0, lastHit = -100, num = target.num, startNum = target.num;
        Assert.True(Until(() =>
        {
            int score = Head.score, length = Head.nodeLength;
            // num keeps the block's last number from before its release, so it can be compared
            // after the frame.
            num = target.isReleased ? num : target.num;
            Game.Run("wait 1");
            if (Head.score != score)
            {
                hits++;
                // Hits are at least 4 frames apart.
                Assert.True(Time.frameCount - lastHit >= 4);
                lastHit = Time.frameCount;
                Assert.Equal(score + 1, Head.score);
                Assert.Equal(length - 1, Head.nodeLength);
                Assert.Equal(Head.score.ToString(), Game.Text("Text_score"));
                // The ball's hit sound must be playing on one of WEntry's audio sources.
                Assert.Contains(WEntry.instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == AssetName(audioRow.path));
                if (!target.isReleased)
                {
                    Assert.Equal(num - 1, target.num);
                    Color c = target.spriteRender.color, e = SheetColor(target.num);
                    // The r, g and b differences must sum to less than 1e-3 against the blended
                    // sheet colour for the new number.
                    Assert.True(Math.Abs(c.r - e.r) + Math.Abs(c.g - e.g) + Math.Abs(c.b - e.b) < 1e-3f, "colour of " + target.num);
                }
            }
            return target.isReleased;
        }, 600));
        // Each hit takes one from the block, so the hits equal its starting number.
        Assert.Equal(startNum, hits);
        Game.Run("wait 2");
        // The hit effect appears as an active clone under the head.
        Assert.Contains(Head.transform.Cast<Transform>(), t => t.gameObject.activeSelf && t.name == AssetName(effects.GetRowData(Head.rowData.hiteffect).resPath) + "(Clone)");
        // The burst effect is found by its clone name and sits at the block's height.
        var burst = GameObject.Find(AssetName(effects.GetRowData(target.rowData.bloom).resPath) + "(Clone)");
        Assert.NotNull(burst);
        Assert.Equal(at.y, burst.transform.position.y, 3);
        Assert.True(Until(() => Head.row > target.row, 60));
    }

    [Fact]
    public void PickupsGrowTheChainAndAddCoinsWhicheverBallTakesThem()
    {
        Play();
        // A grow prop: its balls join the tail one after another.
        var grow = World().OfType<GrowProp>().Where(p => p.row > Head.row).OrderBy(p => p.row).First();
        int length = Head.nodeLength;
        Steer(grow.transform.position.x - X);
        Assert.True(Until(() => grow.isReleased, 300));
        Assert.Equal(length + grow.length, Head.nodeLength);
        // With more than one ball to add, the balls join one after another, so the shown chain
        // lags behind nodeLength.
        if (grow.length > 1) Assert.True(VisibleBalls() < Head.nodeLength);

        // A coin beside a column edge: the head jumps over it from the edge and a body ball takes it.
        var coin = World().OfType<CoinProp>().Where(p => p.row > Head.row + 2 && Math.Abs(Math.Abs(p.transform.position.x) - Row.blockSize.x) < 0.01f).OrderBy(p => p.row).First();
        Vector3 at = coin.transform.position;
        float side = Math.Sign(at.x);
        Steer(side * 10, 10);
        Assert.True(Until(() => Y >= at.y - 0.1f, 300));
        // Once the head reaches the coin's height, a one-frame drag of 300 the other way makes it
        // jump across.
        Game.Run(FormattableString.Invariant($"drag {-side * 300} 1"));
        Assert.True(Until(() => coin.isReleased, 30));
        // The head ends more than a diameter from the coin, so a body ball must have taken it.
        Assert.True(Math.Abs(X - at.x) > Radius * 2);
        // These are the run's first coins, so the total equals the coin's value.
        Assert.Equal(coin.length, Head.coin);
        Assert.Equal(coin.length.ToString(), Game.Text("Text_coin"));

        // A coin the head takes adds to the run's coins.
        int coins = Head.coin;
        coin = World().OfType<CoinProp>().Where(p => p.row > Head.row + 1).OrderBy(p => p.row).First();
        Steer(coin.transform.position.x - X);
        Assert.True(Until(() => coin.isReleased, 300));
        Assert.Equal(coins + coin.length, Head.coin);
        Assert.Equal(Head.coin.ToString(), Game.Text("Text_coin"));
        // By now the whole chain is shown.
        Assert.Equal(Head.nodeLength, VisibleBalls());
    }

    [Fact]
    public void DeathShowsScoreSavesItAndRestartsOrGoesHome()
    {
        Play();
        // Without steering, the run ends within 3000 frames.
        Assert.True(Until(() => Game.Shown("over_panel"), 3000));
        int score = Head.score, coins = Head.coin;
        Assert.True(score > 0);
        Assert.Equal(score.ToString(), OverText("Text_score"));
        Assert.Equal("+ " + coins, OverText("Text_coinadd"));
        // A fresh save has no best score, so any positive score is a record.
        Assert.True(Game.Shown("NewRecord"));
        // No coins and no video: no revive, the restart view at once, the run saved.
        Assert.False(Game.Shown("Relive"));
        Assert.False(Game.Shown("Button_ad"));
        Assert.True(Game.Shown("Button_restart"));
        Assert.Equal(coins, DataRecord.Coins);
        // Coins and score are saved as soon as the over panel shows.
        Assert.Equal(score, DataRecord.BestScoreArray[0]);

        Game.Run("tap Button_restart");
        Assert.False(Game.Shown("over_panel"));
        Assert.True(Head.machine.isInState<BallLeadState>());
        Assert.Equal(0, Head.score);
        Assert.Equal("0", Game.Text("Text_score"));
        // After restart the head is back near the start.
        Assert.InRange(Y, 0, 0.5f);
        Game.Run("wait 60");
        Assert.True(Y > 1);

        Assert.True(Until(() => Game.Shown("over_panel"), 3000));
        Game.Run("tap Button_backHome", "wait 30");
        Assert.False(Game.Shown("over_panel"));
        Assert.True(Game.Shown("home_panel"));
        Assert.Equal(DataRecord.BestScoreArray[0].ToString(), Game.Text("Text_score_home"));
    }

    [Fact]
    public void WithCoinsDeathOffersARevivePaidWith100Coins()
    {
        // The coins allow a revive, and the preset best score of 1000 keeps the run from setting a
        // record.
        Play(() => { DataRecord.Coins = 150; DataRecord.AddNewScore(1000); });
        Assert.True(Until(() => Game.Shown("over_panel"), 3000));
        int coins = Head.coin;
        Assert.False(Game.Shown("NewRecord"));
        Assert.True(Game.Shown("Button_pay"));
        Assert.False(Game.Shown("Button_ad"));
        Assert.False(Game.Shown("Button_restart"));
        // The countdown runs out: the restart view, the coins saved.
        Assert.True(Until(() => Game.Shown("Button_restart"), 330));
        Assert.True(Game.Shown("over_panel"));
        // The coins are saved: the 150 preset plus those taken in the run.
        Assert.Equal(150 + coins, DataRecord.Coins);

        Game.Run("tap Button_restart");
        Assert.True(Until(() => Game.Shown("over_panel"), 3000));
        int score = Head.score, deadRow = Mathf.FloorToInt(Y / Row.blockSize.y);
        Game.Run("tap Button_pay");
        Assert.False(Game.Shown("over_panel"));
        // The revive costs 100 coins.
        Assert.Equal(50 + coins, DataRecord.Coins);
        Assert.True(Head.machine.isInState<BallLeadState>());
        Assert.Equal(score, Head.score);
        // The revive keeps the score and restores the chain to its starting length.
        Assert.Equal(Head.rowData.length, Head.nodeLength);
        // The five rows above the row of death are emptied of blocks.
        Assert.DoesNotContain(World().OfType<Block>(), b => b.row > deadRow && b.row <= deadRow + 5);
        float y = Y;
        Game.Run("wait 30");
        Assert.True(Y > y + 1);
    }
}
