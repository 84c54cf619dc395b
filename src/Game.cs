/*
 * Runs a maze-chase game on two threads that share this object's fields. updatethread advances
 * play every 25 ms: it builds a 19 by 13 maze indexed col + 19 * row, moves the piece and four
 * chasers, and scores eating and collisions. It also steps through modes 1 (get ready), 2 (play),
 * 4 (game over) and 0 (stop). drawthread, on its own 25 ms beat, repaints changed cells and
 * sprites into an off-screen bitmap, copies it to the picture box and plays one pending sound,
 * driven by redrawreq and the flags that update sets. setGraphRefs must run before drawthread
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using DrPac;

public partial class Game : IDisposable
{
    private Bitmap bitmap;

    private Graphics bitmapg;

    private PictureBox mainPicture;

    private Graphics maing;

    private Font deffont;

    /// <summary>
    /// Board cells, addressed as col + 19 * row by every loop in this class.
    /// </summary>
    private List<CNode> nodes;

    private List<CMonster> monsters;

    private CPac pac;

    /// <summary>
    /// Set and cleared by the thread methods themselves; mainForm polls these getters to know when
    /// shutdown is done.
    /// </summary>
    private bool updateThreadRunning;

    private bool drawThreadRunning;

    /// <summary>
    /// 0 ends both thread loops, 1 is the get-ready screen, 2 is play and 4 is game over;
    /// drawthread redraws sprites only when mode is 2 or more.
    /// </summary>
    private int mode;

    private int maxmonster;

    private int lives;

    private int level;

    private int hilevel;

    /// <summary>
    /// Dots left on the board; a new level starts when update brings this to 0. Power pills are not
    /// counted.
    /// </summary>
    private int bonus;

    private int score;

    private int hiscore;

    /// <summary>
    /// In demo mode the cell weights steer the piece and the arrow keys are ignored.
    /// </summary>
    private bool demo;

    /// <summary>
    /// Requests between threads: S in the demo asks the update thread for a real game, and each
    /// get-ready step asks the draw thread for a full repaint.
    /// </summary>
    private bool startreq;

    private bool redrawreq;

    /// <summary>
    /// Sound flags set by update and cleared by drawthread, which handles at most one of them per
    /// frame.
    /// </summary>
    private bool soundstart;

    private bool soundgameover;

    private bool sounddie;

    private bool soundkill;

    private bool soundvul;

    private bool soundbonus;

    private Point cenpos;

    private Rectangle scorerect;

    private Rectangle hiscorerect;

    private Rectangle livesrect;

    private Rectangle levelrect;

    private Rectangle cenrect;

    private Rectangle debugrect;

    /// <summary>
    /// Milliseconds of work in the last update pass and the last draw pass, shown while debugmode
    /// is on.
    /// </summary>
    private long updateTime;

    private long redrawTime;

    private SoundPlayer eatSound1;

    private SoundPlayer eatSound2;

    private SoundPlayer eatvulSound;

    private SoundPlayer eatghostSound;

    private SoundPlayer dieSound;

    private bool eatSound1Ok;

    private bool eatSound2Ok;

    private bool eatvulSoundOk;

    private bool eatghostSoundOk;

    private bool dieSoundOk;

    /// <summary>
    /// Flips on every dot sound so the two eat sounds take turns.
    /// </summary>
    private bool eatalt;

    private bool debugmode;

    public Game()
    {
        nodes = new List<CNode>();
        int i = 0;
        while (i < Module1.MAP_W * Module1.MAP_H)
        {
            nodes.Add(new CNode());
            i++;
        }
        monsters = new List<CMonster>();
        // One chaser per colour, so maxmonster ends as 4.
        int[] colors = { Module1.COL_RED, Module1.COL_PINK, Module1.COL_CYAN, Module1.COL_ORANGE };
        i = 0;
        while (i < colors.Length)
        {
            CMonster monster = new CMonster();
            monster.setColor(colors[i]);
            monsters.Add(monster);
            i++;
        }
        maxmonster = monsters.Count;
        pac = new CPac();
        deffont = new Font(FontFamily.GenericMonospace, 11f, FontStyle.Bold);
        levelrect = new Rectangle(8, 2, 100, 16);
        scorerect = new Rectangle(150, 2, 140, 16);
        hiscorerect = new Rectangle(320, 2, 200, 16);
        // Room for three lives icons, drawn leftward from x 590.
        livesrect = new Rectangle(558, 2, 48, 16);
        // cenpos is the centre of the message box; cenrect spans 90 px on each side of it and 10
        // px above and below.
        cenpos = new Point(304, 304);
        cenrect = new Rectangle(cenpos.X - 90, cenpos.Y - 10, 180, 20);
        debugrect = new Rectangle(8, 398, 160, 16);
        level = 1;
        // The program opens in demo mode, and the first newGame call in updatethread also passes
        // true.
        demo = true;
        mode = 1;
        eatSound1 = loadSound("eat1.wav", out eatSound1Ok);
        eatSound2 = loadSound("eat2.wav", out eatSound2Ok);
        eatvulSound = loadSound("eatvul.wav", out eatvulSoundOk);
        eatghostSound = loadSound("eatghost.wav", out eatghostSoundOk);
        dieSound = loadSound("die.wav", out dieSoundOk);
    }

    /// <summary>
    /// Sounds lie in the sounds folder beside the program. ok stays false when the file does not
    /// load, and that sound is then never played.
    /// </summary>
    private static SoundPlayer loadSound(string name, out bool ok)
    {
        SoundPlayer player = new SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sounds", name));
        ok = false;
        try
        {
            // Load reads the file now, so a missing or bad file fails here and not when the sound
            // is first played.
            player.Load();
            ok = true;
        }
        catch (Exception)
        {
        }
        return player;
    }

    /// <summary>
    /// Drops the board and sprite lists and frees the two Graphics objects. maing is created
    /// together with bitmapg in setGraphRefs, so one null test covers both.
    /// </summary>
    private void destroy()
    {
        // pac is dropped without a null test, unlike monsters and nodes below.
        pac = null;
        List<CMonster> monsterList = monsters;
        if (monsterList != null)
        {
            monsters = null;
        }
        List<CNode> gridNodes = nodes;
        if (gridNodes != null)
        {
            nodes = null;
        }
        if (bitmapg != null)
        {
            bitmapg.Dispose();
            maing.Dispose();
        }
    }

    public void setGraphRefs(Bitmap bitmap0, PictureBox mainPicture0)
    {
        bitmap = bitmap0;
        // bitmapg draws into the off-screen bitmap, while maing draws onto the picture box and
        // receives each finished frame.
        bitmapg = Graphics.FromImage(bitmap);
        bitmapg.SmoothingMode = SmoothingMode.AntiAlias;
        mainPicture = mainPicture0;
        maing = mainPicture.CreateGraphics();
    }

    /// <summary>
    /// Called from the form's key handler on the UI thread; it only sets fields that the update
    /// thread reads on its next pass.
    /// </summary>
    public void processInput(Keys key)
    {
        if (demo)
        {
            if (key == Keys.S)
            {
                startreq = true;
            }
        }
        else
        {
            switch (key)
            {
                case Keys.Left:
                    pac.setNewDirection(-1, 0);
                    break;
                case Keys.Right:
                    pac.setNewDirection(1, 0);
                    break;
                case Keys.Up:
                    pac.setNewDirection(0, -1);
                    break;
                case Keys.Down:
                    pac.setNewDirection(0, 1);
                    break;
            }
        }
        // D and Escape act in both demo and play. Escape ends both thread loops.
        if (key == Keys.D)
        {
            debugmode = !debugmode;
        }
        if (key == Keys.Escape)
        {
            mode = 0;
        }
    }

    /// <summary>
    /// Refreshes weights only for tile (x, y) and its four neighbours, which is all the demo
    /// steering in update reads. The counts are taken first, so each chaser's distance term is
    /// divided by the size of its group. A chaser that adds a term is itself counted, so the
    /// divisor used is at least 1.
    /// </summary>
    public void buildWeight2(int x, int y)
    {
        int normalCount = 0;
        int vulnerableCount = 0;
        int i = 0;
        // A chaser is counted only when both isInHouse and isGhost are false. isVulnerable then
        // decides which of the two counts it joins.
        while (i < monsters.Count)
        {
            if (!monsters[i].isInHouse() && !monsters[i].isGhost())
            {
                if (!monsters[i].isVulnerable())
                {
                    normalCount = normalCount + 1;
                }
                else
                {
                    vulnerableCount = vulnerableCount + 1;
                }
            }
            i = i + 1;
        }
        calcWeight(x, y, normalCount, vulnerableCount);
        calcWeight(x + 1, y, normalCount, vulnerableCount);
        calcWeight(x - 1, y, normalCount, vulnerableCount);
        calcWeight(x, y + 1, normalCount, vulnerableCount);
        calcWeight(x, y - 1, normalCount, vulnerableCount);
    }

    /// <summary>
    /// Sets the weight of one cell by the rules of buildWeight, on wrapped coordinates.
    /// </summary>
    public void calcWeight(int x, int y, int normalCount, int vulnerableCount)
    {
        // Wrapping maps a neighbour past an edge to the cell on the far side, which the edge
        // tunnels rely on.
        Module1.validatePos(ref x, ref y);
        CNode node = nodes[x + 19 * y];
        float weight = -10f;
        if (!node.isBlocked())
        {
            weight = (node.hasDot() ? 2 : 0) + (node.hasPower() ? 10 : 0);
            weight = weight - (Module1.checkNode(x, y + 1, nodes) ? 0f : 0.5f) - (Module1.checkNode(x, y - 1, nodes) ? 0f : 0.5f);
            weight = weight - (Module1.checkNode(x + 1, y, nodes) ? 0f : 0.5f) - (Module1.checkNode(x - 1, y, nodes) ? 0f : 0.5f);
            int i = 0;
            while (i < monsters.Count)
            {
                CMonster monster = monsters[i];
                if (!monster.isInHouse() && !monster.isGhost())
                {
                    // Square-root scaling makes far chasers add less per tile: a minimum distance
                    // of 5 gives 5 and 20 gives 10. One normal chaser 20 away adds 10 / 1 * 2 =
                    // 20, while a vulnerable one subtracts its distance. Cells far from normal
                    // chasers and near vulnerable ones therefore score higher.
                    float distance = (float)(Math.Sqrt((float)(Module1.getMinDist(x, y, monster.getX(), monster.getY()) / 5.0)) * 5.0);
                    if (monster.isVulnerable())
                    {
                        weight = (float)(weight - distance / (double)vulnerableCount);
                    }
                    else
                    {
                        weight = (float)(weight + distance / (double)normalCount * 2.0);
                    }
                }
                i++;
            }
        }
        // Cell (9, 6) above the house always loses 2 more, blocked or not, so it ranks below an
        // otherwise equal neighbour.
        if (x == 9 && y == 6)
        {
            weight = weight - 2f;
        }
        node.setWeight(weight);
    }

    /// <summary>
    /// Applies the calcWeight formula to all 19 by 13 cells at once. initPlayers calls it so that
    /// weights exist before the first demo move.
    /// </summary>
    public void buildWeight()
    {
        int normalCount = 0;
        int vulnerableCount = 0;
        int i = 0;
        while (i < monsters.Count)
        {
            if (!monsters[i].isInHouse() && !monsters[i].isGhost())
            {
                if (!monsters[i].isVulnerable())
                {
                    normalCount = normalCount + 1;
                }
                else
                {
                    vulnerableCount = vulnerableCount + 1;
                }
            }
            i = i + 1;
        }
        int row = 0;
        while (row < 13)
        {
            int col = 0;
            while (col < 19)
            {
                float weight;
                // Cells where isBlocked is true get a flat -10 and skip the neighbour and chaser
                // terms.
                if (nodes[col + 19 * row].isBlocked())
                {
                    weight = -10f;
                }
                else
                {
                    // Base score is 2 if hasDot plus 10 if hasPower, so 0, 2, 10 or 12.
                    weight = (nodes[col + 19 * row].hasDot() ? 1 : 0) * 2 + (nodes[col + 19 * row].hasPower() ? 1 : 0) * 10;
                    // Each of the four neighbours for which checkNode is false costs 0.5, so a
                    // dead end with three closed sides loses 1.5.
                    if (!Module1.checkNode(col, row + 1, nodes))
                    {
                        weight = weight - 0.5f;
                    }
                    if (!Module1.checkNode(col, row - 1, nodes))
                    {
                        weight = weight - 0.5f;
                    }
                    if (!Module1.checkNode(col + 1, row, nodes))
                    {
                        weight = weight - 0.5f;
                    }
                    if (!Module1.checkNode(col - 1, row, nodes))
                    {
                        weight = weight - 0.5f;
                    }
                    i = 0;
                    while (i < monsters.Count)
                    {
                        if (!monsters[i].isInHouse() && !monsters[i].isGhost())
                        {
                            float distance = (float)(Math.Sqrt((float)(Module1.getMinDist(col, row, monsters[i].getX(), monsters[i].getY()) / 5.0)) * 5.0);
                            if (!monsters[i].isVulnerable())
                            {
                                weight = (float)(weight + distance / (double)normalCount * 2.0);
                            }
                            else
                            {
                                weight = (float)(weight - distance / (double)vulnerableCount);
                            }
                        }
                        i = i + 1;
                    }
                }
                if (col == 9 && row == 6)
                {
                    weight = weight - 2f;
                }
                nodes[col + 19 * row].setWeight(weight);
                col = col + 1;
            }
            row = row + 1;
        }
    }

    /// <summary>
    /// Builds a new random maze for the current level. Cells with an odd column and odd row start
    /// open as rooms, random connectors join them, edge tunnels are added, and a flood fill from
    /// the centre walls off every cell it does not reach. Four power pills are then placed and the
    /// dots are counted into bonus.
    /// </summary>
    public void initGrid()
    {
        Random random = new Random();
        int col = 0;
        int row = 0;
        while (row < 13)
        {
            col = 0;
            while (col < 19)
            {
                // Every cell is reset and given its coordinates. Every cell with an odd column and
                // an odd row gets setPath.
                nodes[col + 19 * row].reset();
                nodes[col + 19 * row].init(col, row);
                if (col % 2 == 1 && row % 2 == 1)
                {
                    nodes[col + 19 * row].setPath();
                }
                col++;
            }
            row++;
        }
        // Fixed block around the centre: 104 is (9, 5), 121..125 are (7..11, 6), 141..143 are
        // (8..10, 7), 159..163 are (7..11, 8) and 180 is (9, 9). Cell 142 gets only clearPill.
        nodes[142].clearPill();
        nodes[104].setPath();
        nodes[104].clearPill();
        nodes[123].setPath();
        nodes[123].clearPill();
        nodes[124].setPath();
        nodes[124].clearPill();
        nodes[122].setPath();
        nodes[122].clearPill();
        nodes[125].setPath();
        nodes[125].clearPill();
        nodes[121].setPath();
        nodes[121].clearPill();
        nodes[143].setPath();
        nodes[143].clearPill();
        nodes[141].setPath();
        nodes[141].clearPill();
        nodes[161].setPath();
        nodes[161].clearPill();
        nodes[162].setPath();
        nodes[162].clearPill();
        nodes[160].setPath();
        nodes[160].clearPill();
        nodes[163].setPath();
        nodes[163].clearPill();
        nodes[159].setPath();
        nodes[159].clearPill();
        nodes[180].setPath();
        nodes[180].clearPill();
        // Level 1 asks for 68 connectors and each later level asks for 2 fewer, so mazes thin out
        // as levels rise. Only setPath calls that return true are counted.
        int target = 70 - level * 2;
        int count = 0;
        while (count < target)
        {
            // First pick: odd column 1..17 and even row 2..10, a cell between two rooms one above
            // the other. Example: NextDouble 0.5 gives (int)4.5 * 2 + 1 = 9.
            col = (int)(random.NextDouble() * 18.0 / 2.0) * 2 + 1;
            row = (int)(random.NextDouble() * 10.0 / 2.0) * 2 + 2;
            if (Module1.checkPos(col, row) && nodes[col + 19 * row].setPath())
            {
                count++;
            }
            // Second pick: even column 2..16 and odd row 1..11, a cell between two rooms side by
            // side.
            col = (int)(random.NextDouble() * 16.0 / 2.0) * 2 + 2;
            row = (int)(random.NextDouble() * 12.0 / 2.0) * 2 + 1;
            if (Module1.checkPos(col, row) && nodes[col + 19 * row].setPath())
            {
                count++;
            }
        }
        // Cells (11, 7) and (7, 7) get setWall after the random pass.
        nodes[144].setWall();
        nodes[140].setWall();
        // Tunnel pairs per direction: (10 - level) / 2 with a floor of 1. That gives 4 at level 1
        // and 1 from level 7 on.
        target = (10 - level) / 2;
        if (target < 1)
        {
            target = 1;
        }
        count = 0;
        while (count < target)
        {
            col = (int)(random.NextDouble() * 18.0 / 2.0) * 2 + 1;
            // nodes[col] is (col, 0) on the top row, and col + 228 is (col, 12) on the bottom row
            // because 228 = 19 * 12. Both open together, so a passage joins across the top and
            // bottom edges.
            if (Module1.checkPos(col, row) && nodes[col].setPath())
            {
                nodes[col + 228].setPath();
                count++;
            }
        }
        count = 0;
        while (count < target)
        {
            row = (int)(random.NextDouble() * 12.0 / 2.0) * 2 + 1;
            // row * 19 is (0, row) and row * 19 + 18 is (18, row), a pair of openings on the left
            // and right edges at the same odd row.
            if (Module1.checkPos(col, row) && nodes[row * 19].setPath())
            {
                nodes[row * 19 + 18].setPath();
                count++;
            }
        }
        // fill starts from the centre (9, 6). The pass after it runs setWall on every cell where
        // both isBlocked and isExplored are false.
        fill(9, 6);
        row = 0;
        while (row < 13)
        {
            col = 0;
            while (col < 19)
            {
                if (!nodes[col + 19 * row].isBlocked() && !nodes[col + 19 * row].isExplored())
                {
                    nodes[col + 19 * row].setWall();
                }
                col++;
            }
            row++;
        }
        // Cell (9, 7), which earlier got only clearPill, is marked with setHouse; drawthread
        // repaints this cell on every frame.
        nodes[142].setHouse();
        count = 0;
        while (count < 4)
        {
            // Column takes odd values 1..19 and row takes odd values 1..13, one past the last
            // index of each, and checkPos is tested first. Four true setPill calls are needed, each
            // on a cell at least 6 from (9, 6) in column or row.
            col = (int)(random.NextDouble() * 19.0 / 2.0) * 2 + 1;
            row = (int)(random.NextDouble() * 13.0 / 2.0) * 2 + 1;
            if (Module1.checkPos(col, row) && !nodes[col + 19 * row].isBlocked())
            {
                if (Math.Abs(col - 9) > 5 || Math.Abs(row - 6) > 5)
                {
                    if (nodes[col + 19 * row].setPill(Module1.PILL_POWER))
                    {
                        count++;
                    }
                }
            }
        }
        // Ends as the count of cells where isBlocked is false and hasDot is true.
        bonus = 0;
        row = 0;
        while (row < 13)
        {
            col = 0;
            while (col < 19)
            {
                if (!nodes[col + 19 * row].isBlocked() && nodes[col + 19 * row].hasDot())
                {
                    bonus = bonus + 1;
                }
                col++;
            }
            row++;
        }
    }

    /// <summary>
    /// Marks every open cell reachable from (x, y) as explored, across the edges as well.
    /// </summary>
    public void fill(int x, int y)
    {
        // Wrapping first lets the fill pass through the edge openings that initGrid made.
        Module1.validatePos(ref x, ref y);
        if (Module1.checkNode(x, y, nodes) && !nodes[x + 19 * y].explore())
        {
            fill(x + 1, y);
            fill(x - 1, y);
            fill(x, y + 1);
            fill(x, y - 1);
        }
    }

    /// <summary>
    /// The piece and every chaser go back to their start, and the chasers' leaving begins anew.
    /// </summary>
    public void initPlayers()
    {
        pac.reset();
        int i = 0;
        while (i < monsters.Count)
        {
            monsters[i].reset();
            i++;
        }
        // Restarts the shared release clock, so the first chaser waits a full 3 getTimeDif units
        // before leaving.
        Module1.monstertimer = Module1.time();
        buildWeight();
    }

    /// <summary>
    /// Runs on the update thread and blocks it for 2 seconds, so nothing moves while the get-ready
    /// screen shows (or the start prompt, in the demo). Each mode write comes with redrawreq, so
    /// drawthread repaints the whole board both before and after the pause.
    /// </summary>
    public void doGetReady()
    {
        initPlayers();
        mode = 1;
        redrawreq = true;
        Thread.Sleep(2000);
        mode = 2;
        redrawreq = true;
    }

    /// <summary>
    /// Shows GAME OVER for 5 seconds on the update thread. It returns with mode 2 and no redraw
    /// request; the newGame that follows in update makes one through doGetReady.
    /// </summary>
    public void doGameOver()
    {
        mode = 4;
        redrawreq = true;
        Thread.Sleep(5000);
        mode = 2;
    }

    /// <summary>
    /// Runs until mode is 0, one pass each 25 ms. It begins with a demo.
    /// </summary>
    public void updatethread()
    {
        Stopwatch stopwatch = new Stopwatch();
        updateThreadRunning = true;
        // The opening demo goes through doGetReady, so this thread first blocks for 2 seconds.
        newGame(true);
        while (mode != 0)
        {
            stopwatch.Start();
            // A start request replaces that pass's update, and soundstart is left for drawthread
            // to clear.
            if (startreq)
            {
                startreq = false;
                soundstart = true;
                newGame(false);
            }
            else if (mode == 2)
            {
                update();
            }
            updateTime = stopwatch.ElapsedMilliseconds;
            // Every pass sleeps at least 1 ms and then tops up to 25 ms. A pass with 6 ms of work
            // waits about 19 ms more, while one with 30 ms of work waits only the 1 ms.
            Thread.Sleep(1);
            while (stopwatch.ElapsedMilliseconds < 25)
            {
                Thread.Sleep(1);
            }
            stopwatch.Reset();
        }
        updateThreadRunning = false;
    }

    /// <summary>
    /// A demo or a game starts at level 1 with a fresh score and lives and a new maze.
    /// </summary>
    private void newGame(bool demo0)
    {
        demo = demo0;
        score = 0;
        lives = 3;
        level = 1;
        initGrid();
        doGetReady();
    }

    /// <summary>
    /// One pass of play: moves the piece and the chasers, then applies the rules. In the demo the
    /// piece takes the open neighbour with the highest weight on each whole tile.
    /// </summary>
    public void update()
    {
        // While dying, nothing moves; each pass only checks isDead until the piece's death
        // sequence has finished.
        if (pac.diemode)
        {
            if (pac.isDead())
            {
                // Losing the last life ends a real game with a high-score check and 5 seconds of
                // GAME OVER. In both demo and play it then starts a new demo.
                lives = lives - 1;
                if (lives > 0)
                {
                    doGetReady();
                }
                else
                {
                    soundgameover = true;
                    // A demo leaves the high score alone and goes straight on to the next demo.
                    if (!demo)
                    {
                        if (score > hiscore)
                        {
                            hiscore = score;
                            hilevel = level;
                        }
                        doGameOver();
                    }
                    newGame(true);
                }
            }
            return;
        }
        // The whole tile the piece is on or about to reach; nextx is stale while it stands.
        int tx = pac.nextx;
        int ty = pac.nexty;
        if (pac.dx == 0 && pac.dy == 0)
        {
            tx = (int)pac.getX();
            ty = (int)pac.getY();
        }
        // Steering happens only in the demo, and only once the piece is within SPEED of the tile,
        // so one choice is made per tile reached.
        if (demo && Module1.getMinDist(pac.getX(), pac.getY(), tx, ty) < Module1.SPEED)
        {
            buildWeight2(tx, ty);
            float best = -1000f;
            // Directions are tried in the order up, left, down, right. A later one wins only with
            // a strictly higher weight, so ties keep the earlier direction. best starts at -1000,
            // so any open neighbour weighing more than that replaces it.
            int[] dirx = { 0, -1, 0, 1 };
            int[] diry = { -1, 0, 1, 0 };
            int d = 0;
            while (d < 4)
            {
                float weight = Module1.getWeight(tx + dirx[d], ty + diry[d], nodes);
                if (Module1.checkNode(tx + dirx[d], ty + diry[d], nodes) && weight > best)
                {
                    best = weight;
                    pac.setNewDirection(dirx[d], diry[d]);
                }
                d++;
            }
        }
        pac.move(nodes);
        // Rounds to the nearest tile: x 4.6 gives (int)5.1 = 5 and x 4.4 gives 4. validatePos then
        // wraps the result at the edges.
        int px = (int)(pac.getX() + 0.5f);
        int py = (int)(pac.getY() + 0.5f);
        Module1.validatePos(ref px, ref py);
        CNode node = nodes[px + 19 * py];
        if (node.hasDot())
        {
            // A dot scores 10 and counts bonus down. A power pill scores 50, leaves bonus alone
            // and makes every chaser vulnerable.
            node.clearPill();
            score = score + 10;
            bonus = bonus - 1;
            soundbonus = true;
        }
        else if (node.hasPower())
        {
            node.clearPill();
            score = score + 50;
            int j = 0;
            while (j < monsters.Count)
            {
                monsters[j].setVulnerable(true);
                j++;
            }
            soundvul = true;
        }
        // Clearing the last dot builds the next level's maze at once and returns before the
        // chasers move in this pass.
        if (bonus == 0)
        {
            level = level + 1;
            initGrid();
            doGetReady();
            return;
        }
        int i = 0;
        while (i < monsters.Count)
        {
            CMonster monster = monsters[i];
            // Blue lasts until 3 s after the flicker that CMonster.draw starts at 7 s.
            if (monster.isVulnerable() && Module1.getTimeDif(monster.timer) >= 10)
            {
                monster.setVulnerable(false);
            }
            if (monster.isInHouse())
            {
                // One chaser leaves at a time, each once it has waited its turn.
                if (Module1.getTimeDif(Module1.monstertimer) >= 3 && Module1.getTimeDif(monster.timer) >= 3)
                {
                    monster.leaveHouse();
                    Module1.monstertimer = Module1.time();
                }
            }
            else
            {
                // Chasers aim at the piece's rounded tile.
                monster.setTarget(px, py);
                monster.move(nodes);
            }
            // getMinDist times TILE is compared with RADIUS * 2, so a hit needs the pair closer
            // than two radii. The diemode test stops a second chaser from killing the piece again
            // in the same pass.
            if (!pac.diemode && Module1.getMinDist(pac.getX(), pac.getY(), monster.getX(), monster.getY()) * Module1.TILE < Module1.RADIUS * 2)
            {
                if (monster.isVulnerable())
                {
                    // Each vulnerable chaser caught scores 200 and becomes a ghost. Ghosts and
                    // chasers still in the house do no harm.
                    monster.setGhost(true);
                    score = score + 200;
                    soundkill = true;
                }
                else if (!monster.isGhost() && !monster.isInHouse())
                {
                    pac.setDieMode(true);
                    sounddie = true;
                }
            }
            i++;
        }
    }

    public bool getUpdateThreadRunning()
    {
        return updateThreadRunning;
    }

    /// <summary>
    /// Paints every cell with draw(bitmapg, true), then the piece and the chasers, into the
    /// off-screen bitmap only; drawthread copies the result to the screen afterwards.
    /// </summary>
    public void firstDisplay()
    {
        int row = 0;
        while (row < 13)
        {
            int col = 0;
            while (col < 19)
            {
                nodes[col + 19 * row].draw(bitmapg, true);
                col++;
            }
            row++;
        }
        pac.draw(bitmapg);
        // Chasers are drawn from last to first, so monsters[0] ends up on top wherever they
        // overlap.
        int i = monsters.Count - 1;
        while (i >= 0)
        {
            monsters[i].draw(bitmapg);
            i--;
        }
    }

    public void drawthread()
    {
        Stopwatch stopwatch = new Stopwatch();
        drawThreadRunning = true;
        while (mode != 0)
        {
            stopwatch.Start();
            // A requested full repaint replaces the partial one. Otherwise only the cells under
            // each sprite's old position are repainted, and the sprites are then drawn again over
            // them.
            if (redrawreq)
            {
                redrawreq = false;
                firstDisplay();
                drawStatus();
            }
            else
            {
                if (mode >= 2)
                {
                    float posX;
                    float posY;
                    int i = 0;
                    while (i < monsters.Count)
                    {
                        posX = monsters[i].getOldX();
                        posY = monsters[i].getOldY();
                        if (monsters[i].needsRedraw())
                        {
                            drawNode(posX, posY);
                            // A fractional old X means the sprite straddled two cells, so the cell
                            // to its right is repainted too; a fractional Y does the same for the
                            // cell below. Example: an old position of (4.5, 3) repaints (4, 3) and
                            // (5, 3).
                            if (posX > (int)posX)
                            {
                                drawNode(posX + 1f, posY);
                            }
                            if (posY > (int)posY)
                            {
                                drawNode(posX, posY + 1f);
                            }
                        }
                        i++;
                    }
                    posX = pac.getOldX();
                    posY = pac.getOldY();
                    if (pac.needsRedraw())
                    {
                        drawNode(posX, posY);
                        if (posX > (int)posX)
                        {
                            drawNode(posX + 1f, posY);
                        }
                        if (posY > (int)posY)
                        {
                            drawNode(posX, posY + 1f);
                        }
                    }
                }
                // The piece is drawn even in mode 1, but the house cell, the chasers and the
                // status line only from mode 2 on.
                pac.draw(bitmapg);
                if (mode >= 2)
                {
                    // The house cell is repainted on every frame, before the chasers are drawn
                    // over it.
                    nodes[142].draw(bitmapg, false);
                    int j = monsters.Count - 1;
                    while (j >= 0)
                    {
                        monsters[j].draw(bitmapg);
                        j--;
                    }
                    drawStatus();
                }
            }
            // The frame is copied to the picture box on every pass, whether or not anything was
            // repainted.
            maing.DrawImage(bitmap, 0, 0);
            // Flags are checked in a fixed order and only the first one set is handled; the others
            // stay set for later frames. soundstart and soundgameover are cleared without playing
            // anything.
            if (soundstart)
            {
                soundstart = false;
            }
            else if (soundgameover)
            {
                soundgameover = false;
            }
            else if (sounddie)
            {
                sounddie = false;
                if (dieSoundOk)
                {
                    dieSound.Play();
                }
            }
            else if (soundkill)
            {
                soundkill = false;
                if (eatghostSoundOk)
                {
                    eatghostSound.Play();
                }
            }
            else if (soundvul)
            {
                soundvul = false;
                if (eatvulSoundOk)
                {
                    eatvulSound.Play();
                }
            }
            else if (soundbonus)
            {
                soundbonus = false;
                // When both eat sounds loaded they take turns. If only the first loaded, it plays
                // on every other dot.
                if (eatSound1Ok && eatalt)
                {
                    eatSound1.Play();
                }
                else if (eatSound2Ok)
                {
                    eatSound2.Play();
                }
                eatalt = !eatalt;
            }
            // Same 25 ms pacing as updatethread; redrawTime is the work part, shown in debug mode.
            redrawTime = stopwatch.ElapsedMilliseconds;
            Thread.Sleep(1);
            while (stopwatch.ElapsedMilliseconds < 25)
            {
                Thread.Sleep(1);
            }
            stopwatch.Reset();
        }
        drawThreadRunning = false;
    }

    /// <summary>
    /// Repaints the board cell under (x, y), wrapped like checkNode.
    /// </summary>
    public void drawNode(float x, float y)
    {
        // Truncation picks the cell that holds the point: (4.7, 3.2) draws cell (4, 3).
        int col = (int)x;
        int row = (int)y;
        Module1.validatePos(ref col, ref row);
        nodes[col + 19 * row].draw(bitmapg, false);
    }

    public bool getDrawThreadRunning()
    {
        return drawThreadRunning;
    }

    /// <summary>
    /// Fills each field's box with black before writing it, so shorter text leaves no trace of the
    /// old. The level is yellow, and the score and high score are white. The centre message is the
    /// start prompt whenever demo is on; otherwise it is GET READY in mode 1 or GAME OVER in mode
    /// 4.
    /// </summary>
    public void drawStatus()
    {
        using (StringFormat stringFormat = new StringFormat())
        {
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            using (SolidBrush textBrush = new SolidBrush(Color.Yellow))
            {
                using (SolidBrush backBrush = new SolidBrush(Color.Black))
                {
                    bitmapg.FillRectangle(backBrush, levelrect);
                    bitmapg.DrawString(string.Format("LEVEL{0,2}", level), deffont, textBrush, levelrect);
                    textBrush.Color = Color.White;
                    bitmapg.FillRectangle(backBrush, scorerect);
                    // {0,5} right-aligns the number in 5 characters, so a score of 120 follows two
                    // spaces.
                    bitmapg.DrawString(string.Format("SCORE{0,5}", score), deffont, textBrush, scorerect);
                    bitmapg.FillRectangle(backBrush, hiscorerect);
                    // The level at which the high score was reached follows in brackets.
                    bitmapg.DrawString(string.Format("HISCORE{0,5}({1})", hiscore, hilevel), deffont, textBrush, hiscorerect);
                    if (demo)
                    {
                        bitmapg.FillRectangle(backBrush, cenrect);
                        bitmapg.DrawString("Press S to start", deffont, textBrush, cenrect, stringFormat);
                    }
                    else if (mode == 1)
                    {
                        bitmapg.FillRectangle(backBrush, cenrect);
                        using (SolidBrush readyBrush = new SolidBrush(Color.Yellow))
                        {
                            bitmapg.DrawString("GET READY!", deffont, readyBrush, cenrect, stringFormat);
                        }
                    }
                    else if (mode == 4)
                    {
                        bitmapg.FillRectangle(backBrush, cenrect);
                        using (SolidBrush gameOverBrush = new SolidBrush(Color.Red))
                        {
                            bitmapg.DrawString("GAME OVER", deffont, gameOverBrush, cenrect, stringFormat);
                        }
                    }
                    // Lives are drawn right to left from x 590, 16 px apart, so three lives sit at
                    // 590, 574 and 558, inside livesrect. Each is a 15 px yellow disc with a black
                    // wedge cut from 135 to 225 degrees, a mouth opening to the left.
                    Point location = new Point(590, 2);
                    int startAngle = 135;
                    int sweepAngle = 90;
                    bitmapg.FillRectangle(backBrush, livesrect);
                    int i = 0;
                    while (i < lives)
                    {
                        textBrush.Color = Color.Yellow;
                        bitmapg.FillEllipse(textBrush, location.X, location.Y, 15, 15);
                        textBrush.Color = Color.Black;
                        bitmapg.FillPie(textBrush, location.X, location.Y, 15, 15, startAngle, sweepAngle);
                        location.X -= 16;
                        i++;
                    }
                    if (debugmode)
                    {
                        bitmapg.FillRectangle(backBrush, debugrect);
                        bitmapg.DrawString($"{updateTime} {redrawTime}", deffont, Brushes.White, debugrect);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both thread loops test mode, so each ends after its current pass. A doGetReady or doGameOver
    /// that is still sleeping can set mode again afterwards.
    /// </summary>
    public void setExit()
    {
        mode = 0;
    }

    /// <summary>
    /// State is freed through destroy only when disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            destroy();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
