/*
 * Exercises Game, mainForm, CPac, CMonster and CNode through xUnit facts, reaching private fields
 * and methods by reflection with get, set and call. Most facts build a round with newRound, drive
 * single update calls and then read fields back. Facts that start threads poll with waitFor, which
 * gives up without signalling, so the asserts after it are what fail when a state never arrives.
 * Module1.monstertimer is static and set directly, so that value is shared by every fact.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrPac;
using Xunit;

public class GameTests
{
    /// <summary>
    /// GetField returns null for a wrong name, so a misspelt field surfaces as a
    /// NullReferenceException rather than as an assert failure.
    /// </summary>
    private static object get(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    private static void set(object o, string name, object value)
    {
        o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    }

    /// <summary>
    /// An exception thrown inside the invoked method reaches the test wrapped in a
    /// TargetInvocationException.
    /// </summary>
    private static void call(object o, string name, params object[] args)
    {
        o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    /// <summary>
    /// A game on a level 1 maze in play (mode 2), with the players at their start.
    /// </summary>
    private static Game newRound(bool demo)
    {
        Game game = new Game();
        set(game, "demo", demo);
        set(game, "lives", 3);
        game.initGrid();
        game.initPlayers();
        set(game, "mode", 2);
        return game;
    }

    /// <summary>
    /// Returns the first match in list order, or null if none. Callers dereference the result
    /// without a check.
    /// </summary>
    private static CNode findNode(Game game, bool power)
    {
        foreach (CNode node in (List<CNode>)get(game, "nodes"))
        {
            if (power ? node.hasPower() : node.hasDot())
            {
                return node;
            }
        }
        return null;
    }

    /// <summary>
    /// Polls every 50 ms, so 20 polls make a second. For example, seconds = 6 allows up to 120
    /// polls, about 6 s, before returning quietly.
    /// </summary>
    private static void waitFor(System.Func<bool> done, int seconds)
    {
        int i = 0;
        while (!done() && i < seconds * 20)
        {
            Thread.Sleep(50);
            i++;
        }
    }

    [Fact]
    public void startShowsTheMazeRunsTheDemoAndEscapeStopsBothThreads()
    {
        Game game = new Game();
        mainForm form = new mainForm();
        Assert.NotNull(form.Icon);
        Assert.NotNull(((PictureBox)get(form, "mainPicture")).Image);
        Assert.Equal(new Size(604, 422), form.ClientSize);
        form.setGameRef(game);
        call(form, "init");
        CPac pac = (CPac)get(game, "pac");
        // Waits until play has begun and pac has left (9, 8), which shows the demo moving it on
        // its own.
        waitFor(() => (int)get(game, "mode") == 2 && (pac.getX() != 9f || pac.getY() != 8f), 6);
        Assert.True(game.getUpdateThreadRunning() && game.getDrawThreadRunning());
        Assert.True((bool)get(game, "demo"));
        Assert.True(pac.getX() != 9f || pac.getY() != 8f);
        // 2 * 32 + 16 = 80, the centre of tile (2, 2) when tiles are 32 pixels. That spot is
        // expected to be drawn blue with no red.
        Color wall = ((Bitmap)get(form, "bitmap")).GetPixel(2 * 32 + 16, 2 * 32 + 16);
        Assert.True(wall.B > 0 && wall.R == 0);
        // Escape plus exit must end both threads; each Join gets 3 s and returns false if its
        // thread is still running.
        game.processInput(Keys.Escape);
        call(form, "exit");
        Assert.True(((Thread)get(form, "updateThread")).Join(3000));
        Assert.True(((Thread)get(form, "drawThread")).Join(3000));
    }

    [Fact]
    public void keysStartOnlyInTheDemoSteerOnlyInPlayAndToggleDebug()
    {
        Game game = new Game();
        CPac pac = (CPac)get(game, "pac");
        // In the demo, steering is ignored, so newdx stays 0, while S raises startreq.
        game.processInput(Keys.Left);
        Assert.Equal(0, pac.newdx);
        game.processInput(Keys.S);
        Assert.True((bool)get(game, "startreq"));
        set(game, "demo", false);
        // With demo cleared, arrows set the requested direction, and D switches debugmode on.
        game.processInput(Keys.Up);
        Assert.Equal(-1, pac.newdy);
        game.processInput(Keys.D);
        Assert.True((bool)get(game, "debugmode"));
    }

    [Fact]
    public void sInTheDemoStartsLevelOneWithAFreshScoreAndLivesAfterGetReady()
    {
        Game game = new Game();
        set(game, "score", 500);
        set(game, "level", 4);
        Thread thread = new Thread(game.updatethread);
        thread.Start();
        waitFor(() => (int)get(game, "mode") == 2, 4);
        game.processInput(Keys.S);
        // After S, the game is expected in mode 1 with score 0, lives 3 and level 1 before it
        // reaches play in mode 2.
        waitFor(() => !(bool)get(game, "demo"), 2);
        Assert.Equal(1, (int)get(game, "mode"));
        Assert.Equal(0, (int)get(game, "score"));
        Assert.Equal(3, (int)get(game, "lives"));
        Assert.Equal(1, (int)get(game, "level"));
        waitFor(() => (int)get(game, "mode") == 2, 4);
        Assert.Equal(2, (int)get(game, "mode"));
        game.setExit();
        // Join has no timeout, so this fact hangs if setExit does not end updatethread.
        thread.Join();
    }

    [Fact]
    public void thePieceTurnsAtTheNextOpenTileStopsAtWallsAndWraps()
    {
        List<CNode> nodes = new List<CNode>();
        for (int i = 0; i < Module1.MAP_W * Module1.MAP_H; i++)
        {
            nodes.Add(new CNode());
        }
        for (int col = 0; col < Module1.MAP_W; col++)
        {
            // Opens the run of nodes from index 19 as a corridor. Node 3 is one step above column
            // 3 when rows are 19 wide.
            nodes[col + 19].setPath();
        }
        nodes[3].setPath();
        CPac pac = new CPac();
        // Starting at (16, 1) heading right, 40 moves must carry pac past the edge and back in at
        // the left, still with dx 1.
        pac.init(16f, 1f);
        pac.setNewDirection(1, 0);
        for (int i = 0; i < 40; i++)
        {
            pac.move(nodes);
        }
        Assert.True(pac.getX() < 3f && pac.dx == 1);
        // The up request is held until column 3, where node 3 is open. Pac ends at (3, 0) with dy
        // cleared, stopped by the blocked tile past it.
        pac.setNewDirection(0, -1);
        for (int i = 0; i < 30; i++)
        {
            pac.move(nodes);
        }
        Assert.Equal(3f, pac.getX());
        Assert.Equal(0f, pac.getY());
        Assert.Equal(0, pac.dy);
    }

    [Fact]
    public void eatingDotsPillsAndBlueChasersScoresAndSounds()
    {
        Game game = newRound(false);
        CPac pac = (CPac)get(game, "pac");
        List<CMonster> monsters = (List<CMonster>)get(game, "monsters");
        int bonus = (int)get(game, "bonus");
        CNode dot = findNode(game, false);
        pac.init(dot.x, dot.y);
        // One update on a dot removes it, adds 10, lowers bonus by one and sets soundbonus.
        game.update();
        Assert.False(dot.hasDot());
        Assert.Equal(10, (int)get(game, "score"));
        Assert.Equal(bonus - 1, (int)get(game, "bonus"));
        Assert.True((bool)get(game, "soundbonus"));
        CNode pill = findNode(game, true);
        pac.init(pill.x, pill.y);
        // A pill makes every monster vulnerable and sets soundvul.
        game.update();
        Assert.True(monsters.TrueForAll(m => m.isVulnerable()));
        Assert.True((bool)get(game, "soundvul"));
        monsters[0].inHouse = false;
        monsters[0].init(pill.x, pill.y);
        // Touching a vulnerable monster turns it into a ghost. The score reaches 260 from the dot,
        // the pill and this kill.
        game.update();
        Assert.True(monsters[0].isGhost());
        Assert.Equal(260, (int)get(game, "score"));
        Assert.True((bool)get(game, "soundkill"));
        // Moving the timer 10 units back ends monsters[1]'s vulnerable period on the next update.
        monsters[1].timer = Module1.time() - 10;
        game.update();
        Assert.False(monsters[1].isVulnerable());
    }

    [Fact]
    public void chasersLeaveOneByOneChaseWithoutTurningBackAndEyesGoHome()
    {
        Game game = newRound(false);
        List<CMonster> monsters = (List<CMonster>)get(game, "monsters");
        Module1.monstertimer = Module1.time() - 5;
        monsters.ForEach(m => m.timer = Module1.time() - 5);
        // With every timer 5 units old, one update releases only monsters[0].
        game.update();
        Assert.False(monsters[0].isInHouse());
        Assert.True(monsters[1].isInHouse());
        List<CNode> open = new List<CNode>();
        for (int i = 0; i < Module1.MAP_W * Module1.MAP_H; i++)
        {
            open.Add(new CNode());
            open[i].setPath();
        }
        CMonster monster = new CMonster();
        monster.init(5f, 5f);
        monster.dx = 1;
        // The target lies behind a monster heading right. It is expected to turn up rather than
        // reverse, even though every tile is open.
        monster.setTarget(2, 5);
        monster.move(open);
        Assert.Equal(0, monster.dx);
        Assert.Equal(-1, monster.dy);
        monster.init(Module1.HOUSE_EXIT_X, Module1.HOUSE_EXIT_Y);
        monster.inHouse = false;
        monster.setGhost(true);
        // A ghost at the house exit is taken back into the house and stops being a ghost after one
        // move.
        monster.move(open);
        Assert.True(monster.isInHouse() && !monster.isGhost());
    }

    [Fact]
    public void aTouchKillsAndCostsALifeThenTheRoundRestarts()
    {
        Game game = newRound(false);
        CPac pac = (CPac)get(game, "pac");
        List<CMonster> monsters = (List<CMonster>)get(game, "monsters");
        monsters[3].inHouse = false;
        // Half a tile from pac counts as a touch and starts diemode.
        monsters[3].init(pac.getX() + 0.5f, pac.getY());
        game.update();
        Assert.True(pac.diemode);
        Assert.True((bool)get(game, "sounddie"));
        // ani = 1 fast-forwards the death animation. The next update takes a life, clears diemode
        // and returns the monster to the house.
        pac.ani = 1f;
        game.update();
        Assert.Equal(2, (int)get(game, "lives"));
        Assert.False(pac.diemode);
        Assert.True(monsters[3].isInHouse());
    }

    [Fact]
    public void theLastLifeEndsInGameOverKeepsTheHiscoreAndResumesTheDemo()
    {
        Game game = newRound(false);
        set(game, "lives", 1);
        set(game, "score", 500);
        set(game, "level", 3);
        CPac pac = (CPac)get(game, "pac");
        // Dying on the last life should copy score and level into hiscore and hilevel, return to
        // the demo and refill lives to 3.
        pac.setDieMode(true);
        pac.ani = 1f;
        game.update();
        Assert.Equal(500, (int)get(game, "hiscore"));
        Assert.Equal(3, (int)get(game, "hilevel"));
        Assert.True((bool)get(game, "demo"));
        Assert.Equal(3, (int)get(game, "lives"));
    }

    [Fact]
    public void theLastDotStartsTheNextLevelWithANewMaze()
    {
        Game game = newRound(false);
        CPac pac = (CPac)get(game, "pac");
        CNode dot = findNode(game, false);
        set(game, "bonus", 1);
        pac.init(dot.x, dot.y);
        game.update();
        Assert.Equal(2, (int)get(game, "level"));
        Assert.True((int)get(game, "bonus") > 0);
    }

    [Fact]
    public void initGridJoinsEveryPathAndHasFewerOpeningsAtHigherLevels()
    {
        Game game = new Game();
        List<CNode> nodes = (List<CNode>)get(game, "nodes");
        int[] open = new int[2];
        int[] levels = { 1, 5 };
        for (int l = 0; l < 2; l++)
        {
            set(game, "level", levels[l]);
            game.initGrid();
            int dots = 0;
            int pills = 0;
            for (int i = 0; i < nodes.Count; i++)
            {
                // Every node is either blocked or explored, so no open tile is cut off from the
                // rest.
                Assert.True(nodes[i].isBlocked() || nodes[i].isExplored());
                open[l] += nodes[i].isBlocked() ? 0 : 1;
                dots += nodes[i].hasDot() ? 1 : 0;
                pills += nodes[i].hasPower() ? 1 : 0;
            }
            for (int col = 0; col < 19; col++)
            {
                // 228 = 12 * 19, so each tile in the first row must match the one 12 rows on,
                // keeping wrapped edges aligned.
                Assert.Equal(nodes[col].isBlocked(), nodes[col + 228].isBlocked());
            }
            Assert.Equal(4, pills);
            Assert.Equal(dots, (int)get(game, "bonus"));
            // Node 142 is row 7, column 9 when rows are 19 wide, and it must be the house.
            Assert.Equal(Module1.NODE_HOUSE, nodes[142].type);
        }
        // Level 5 must open fewer tiles than level 1.
        Assert.True(open[1] < open[0]);
    }

    [Fact]
    public void calcWeightGivesOneWrappedCellTheWeightBuildWeightGives()
    {
        Game game = newRound(true);
        List<CNode> nodes = (List<CNode>)get(game, "nodes");
        List<CMonster> monsters = (List<CMonster>)get(game, "monsters");
        monsters[0].inHouse = false;
        monsters[0].init(3f, 3f);
        monsters[1].inHouse = false;
        monsters[1].vulnerable = true;
        monsters[1].init(15f, 9f);
        game.buildWeight();
        float[] weights = new float[nodes.Count];
        for (int i = 0; i < nodes.Count; i++)
        {
            weights[i] = nodes[i].getWeight();
            // 99 marks each weight so that a value calcWeight never writes would be caught.
            nodes[i].setWeight(99f);
        }
        for (int i = 0; i < nodes.Count; i++)
        {
            // x = i % 19 - 19 is always negative. For example, i = 20 gives (-18, 1), so every
            // cell is reached through wrapping and must get its buildWeight value.
            game.calcWeight(i % 19 - 19, i / 19, 1, 1);
            Assert.Equal(weights[i], nodes[i].getWeight());
        }
    }

    [Fact]
    public void statusShowsOneIconALifeAndTheDebugLine()
    {
        Game game = new Game();
        Bitmap bitmap = new Bitmap(608, 416);
        set(game, "bitmapg", Graphics.FromImage(bitmap));
        set(game, "lives", 2);
        set(game, "debugmode", true);
        game.drawStatus();
        // With 2 lives, icons are drawn at x 597 and 581, 16 pixels apart, and x 565 stays black.
        Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(597, 14).ToArgb());
        Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(581, 14).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(565, 14).ToArgb());
        bool text = false;
        // Any pixel on row 406 between x 8 and 59 with red above 128 is taken as debug text.
        for (int x = 8; x < 60; x++)
        {
            text = text || bitmap.GetPixel(x, 406).R > 128;
        }
        Assert.True(text);
    }
}
