using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using std;

public partial class Game : IDisposable
{
    private Bitmap bitmap;

    private Graphics bitmapg;

    private PictureBox mainPicture;

    private Graphics maing;

    private Font deffont;

    /// <summary>
    /// A grid of 13 rows by 19 columns, indexed as col + 19 * row, so cell (9, 7) is index 142.
    /// </summary>
    private unsafe GridNode* nodes;

    private unsafe MonsterList* monsters;

    private unsafe CPac* pac;

    private bool updateThreadRunning;

    private bool drawThreadRunning;

    /// <summary>
    /// Modes used here: 0 ends the draw loop, 1 shows GET READY, 2 and above draw moving entities,
    /// and 4 shows GAME OVER.
    /// </summary>
    private int mode;

    private int maxmonster;

    private int lives;

    private int level;

    private int hilevel;

    private int bonus;

    private int score;

    private int hiscore;

    private bool demo;

    private bool startreq;

    private bool redrawreq;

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
    /// Flips on every bonus sound so that the two eat sounds alternate.
    /// </summary>
    private bool eatalt;

    private bool debugmode;

    private unsafe void destroy()
    {
        // pac is deleted without a null test, unlike monsters and nodes below.
        Module1.delete(pac);
        MonsterList* monsterList = monsters;
        if (monsterList != null)
        {
            Module1.bli(monsterList, 1u);
        }
        GridNode* gridNodes = nodes;
        if (gridNodes != null)
        {
            Module1.blj(gridNodes, 1u);
        }
    }

    public void setGraphRefs(Bitmap bitmap0, PictureBox mainPicture0)
    {
        bitmap = bitmap0;
        // bitmapg draws to the back buffer. maing paints the control, which is handed the finished
        // bitmap once per frame.
        bitmapg = Graphics.FromImage(bitmap);
        bitmapg.SmoothingMode = SmoothingMode.AntiAlias;
        mainPicture = mainPicture0;
        maing = mainPicture.CreateGraphics();
    }

    public unsafe void processInput(Keys key)
    {
        // During the demo only S affects play, and steering keys are ignored. D and Escape work in
        // both states.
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
                    // Offsets are (dx, dy) with y growing downward, so Up is (0, -1).
                    Module1.bgy(pac, -1, 0);
                    break;
                case Keys.Right:
                    Module1.bgy(pac, 1, 0);
                    break;
                case Keys.Up:
                    Module1.bgy(pac, 0, -1);
                    break;
                case Keys.Down:
                    Module1.bgy(pac, 0, 1);
                    break;
            }
        }
        if (key == Keys.D)
        {
            debugmode = !debugmode;
        }
        if (key == Keys.Escape)
        {
            // Mode 0 ends the draw loop. The form also closes on Escape.
            mode = 0;
        }
    }

    /// <summary>
    /// Counts chasers the same way as buildWeight, then passes only (x, y) and its four neighbours
    /// to calcWeight. On an edge cell a neighbour lies outside 0..18 or 0..12.
    /// </summary>
    public unsafe void buildWeight2(int x, int y)
    {
        int normalCount = 0;
        int vulnerableCount = 0;
        int i = 0;
        // A chaser is counted only when both ayw and ayy are false. ayx then decides which of the
        // two counts it joins.
        while (i < (int)Module1.blp(monsters))
        {
            if (!Module1.ayw(Module1.blq(monsters, (uint)i)) && !Module1.ayy(Module1.blq(monsters, (uint)i)))
            {
                if (!Module1.ayx(Module1.blq(monsters, (uint)i)))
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
    /// Scores every cell from its own flags, open neighbours and the distance to each counted
    /// chaser.
    /// </summary>
    public unsafe void buildWeight()
    {
        int normalCount = 0;
        int vulnerableCount = 0;
        int i = 0;
        while (i < (int)Module1.blp(monsters))
        {
            if (!Module1.ayw(Module1.blq(monsters, (uint)i)) && !Module1.ayy(Module1.blq(monsters, (uint)i)))
            {
                if (!Module1.ayx(Module1.blq(monsters, (uint)i)))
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
                // Cells where bfe is true get a flat -10 and skip the neighbour and chaser terms.
                if (Module1.bfe(Module1.bhf(nodes, (uint)(col + 19 * row))))
                {
                    weight = -10f;
                }
                else
                {
                    // Base score is 2 if bff plus 10 if bfg, so 0, 2, 10 or 12.
                    weight = (Module1.bff(Module1.bhf(nodes, (uint)(col + 19 * row))) ? 1 : 0) * 2 + (Module1.bfg(Module1.bhf(nodes, (uint)(col + 19 * row))) ? 1 : 0) * 10;
                    // Each neighbour failing checkNode costs 0.5, so at most 2 for all four.
                    if (!Module1.checkNode(col, row + 1, nodes))
                    {
                        weight = (float)((double)weight - 0.5);
                    }
                    if (!Module1.checkNode(col, row - 1, nodes))
                    {
                        weight = (float)((double)weight - 0.5);
                    }
                    if (!Module1.checkNode(col + 1, row, nodes))
                    {
                        weight = (float)((double)weight - 0.5);
                    }
                    if (!Module1.checkNode(col - 1, row, nodes))
                    {
                        weight = (float)((double)weight - 0.5);
                    }
                    i = 0;
                    while (i < (int)Module1.blp(monsters))
                    {
                        if (!Module1.ayw(Module1.blq(monsters, (uint)i)) && !Module1.ayy(Module1.blq(monsters, (uint)i)))
                        {
                            // Distance is compressed as sqrt(d / 5) * 5: d = 20 gives 10 and d =
                            // 80 gives 20, so far chasers add less than linearly.
                            float distance = (float)(Module1.sqrtf((float)((double)Module1.getMinDist(col, row, Module1.aus((CEnt*)Module1.blq(monsters, (uint)i)), Module1.aut((CEnt*)Module1.blq(monsters, (uint)i))) / 5.0)) * 5.0);
                            // Neither divisor can be zero here, because this chaser passed the
                            // same tests that counted it. Normal chasers raise the score and
                            // vulnerable ones lower it: distance 10 with 2 normal chasers adds 10.
                            if (!Module1.ayx(Module1.blq(monsters, (uint)i)))
                            {
                                weight = (float)((double)weight + (double)distance / (double)(float)normalCount * 2.0);
                            }
                            else
                            {
                                weight = (float)((double)weight - (double)distance / (double)(float)vulnerableCount);
                            }
                        }
                        i = i + 1;
                    }
                }
                // The centre cell (9, 6) always takes a further -2, including the -10 case, which
                // gives -12.
                if (col == 9 && row == 6)
                {
                    weight = (float)((double)weight - 2.0);
                }
                Module1.bfi(Module1.bhf(nodes, (uint)(col + 19 * row)), weight);
                col = col + 1;
            }
            row = row + 1;
        }
    }

    /// <summary>
    /// Rebuilds the layout at random. How many cells are picked depends on level, so level must
    /// already be set.
    /// </summary>
    public unsafe void initGrid()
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
                // an odd row gets bex.
                Module1.beu(Module1.bhf(nodes, (uint)(col + 19 * row)));
                Module1.bev(Module1.bhf(nodes, (uint)(col + 19 * row)), col, row);
                if (col % 2 == 1 && row % 2 == 1)
                {
                    Module1.bex(Module1.bhf(nodes, (uint)(col + 19 * row)));
                }
                col++;
            }
            row++;
        }
        // Fixed block around the centre: 104 is (9, 5), 121..125 are (7..11, 6), 141..143 are
        // (8..10, 7), 159..163 are (7..11, 8) and 180 is (9, 9). Cell 142 gets only bfa.
        Module1.bfa(Module1.bhf(nodes, 142u));
        Module1.bex(Module1.bhf(nodes, 104u));
        Module1.bfa(Module1.bhf(nodes, 104u));
        Module1.bex(Module1.bhf(nodes, 123u));
        Module1.bfa(Module1.bhf(nodes, 123u));
        Module1.bex(Module1.bhf(nodes, 124u));
        Module1.bfa(Module1.bhf(nodes, 124u));
        Module1.bex(Module1.bhf(nodes, 122u));
        Module1.bfa(Module1.bhf(nodes, 122u));
        Module1.bex(Module1.bhf(nodes, 125u));
        Module1.bfa(Module1.bhf(nodes, 125u));
        Module1.bex(Module1.bhf(nodes, 121u));
        Module1.bfa(Module1.bhf(nodes, 121u));
        Module1.bex(Module1.bhf(nodes, 143u));
        Module1.bfa(Module1.bhf(nodes, 143u));
        Module1.bex(Module1.bhf(nodes, 141u));
        Module1.bfa(Module1.bhf(nodes, 141u));
        Module1.bex(Module1.bhf(nodes, 161u));
        Module1.bfa(Module1.bhf(nodes, 161u));
        Module1.bex(Module1.bhf(nodes, 162u));
        Module1.bfa(Module1.bhf(nodes, 162u));
        Module1.bex(Module1.bhf(nodes, 160u));
        Module1.bfa(Module1.bhf(nodes, 160u));
        Module1.bex(Module1.bhf(nodes, 163u));
        Module1.bfa(Module1.bhf(nodes, 163u));
        Module1.bex(Module1.bhf(nodes, 159u));
        Module1.bfa(Module1.bhf(nodes, 159u));
        Module1.bex(Module1.bhf(nodes, 180u));
        Module1.bfa(Module1.bhf(nodes, 180u));
        // Level 1 asks for 68 true results, and level 35 or above asks for none. Only calls that
        // return true are counted.
        int target = 70 - level * 2;
        int count = 0;
        while (count < target)
        {
            // Odd column 1..17 with even row 2..10, which is the cell between two odd/odd cells in
            // a column.
            col = (int)(random.NextDouble() * 18.0 / 2.0) * 2 + 1;
            row = (int)(random.NextDouble() * 10.0 / 2.0) * 2 + 2;
            if (Module1.checkPos(col, row) && Module1.bex(Module1.bhf(nodes, (uint)(col + 19 * row))))
            {
                count++;
            }
            // Even column 2..16 with odd row 1..11, which is the cell between two odd/odd cells in
            // a row.
            col = (int)(random.NextDouble() * 16.0 / 2.0) * 2 + 2;
            row = (int)(random.NextDouble() * 12.0 / 2.0) * 2 + 1;
            if (Module1.checkPos(col, row) && Module1.bex(Module1.bhf(nodes, (uint)(col + 19 * row))))
            {
                count++;
            }
        }
        // Cells (11, 7) and (7, 7) get bew after the random pass.
        Module1.bew(Module1.bhf(nodes, 144u));
        Module1.bew(Module1.bhf(nodes, 140u));
        // Number of edge pairs: level 1 gives 4, and level 8 or above gives 1.
        target = (10 - level) / 2;
        if (target < 1)
        {
            target = 1;
        }
        count = 0;
        while (count < target)
        {
            col = (int)(random.NextDouble() * 18.0 / 2.0) * 2 + 1;
            // A true result on top-row cell col repeats the call on the same column of row 12,
            // since 228 = 19 * 12.
            if (Module1.checkPos(col, row) && Module1.bex(Module1.bhf(nodes, (uint)col)))
            {
                Module1.bex(Module1.bhf(nodes, (uint)(col + 228)));
                count++;
            }
        }
        count = 0;
        while (count < target)
        {
            row = (int)(random.NextDouble() * 12.0 / 2.0) * 2 + 1;
            // The same pairing applies to column 0 (index row * 19) and column 18 of the same row.
            if (Module1.checkPos(col, row) && Module1.bex(Module1.bhf(nodes, (uint)(row * 19))))
            {
                Module1.bex(Module1.bhf(nodes, (uint)(row * 19 + 18)));
                count++;
            }
        }
        // fill starts from the centre (9, 6). The pass after it runs bew on every cell where both
        // bfe and bfl are false.
        fill(9, 6);
        row = 0;
        while (row < 13)
        {
            col = 0;
            while (col < 19)
            {
                if (!Module1.bfe(Module1.bhf(nodes, (uint)(col + 19 * row))) && !Module1.bfl(Module1.bhf(nodes, (uint)(col + 19 * row))))
                {
                    Module1.bew(Module1.bhf(nodes, (uint)(col + 19 * row)));
                }
                col++;
            }
            row++;
        }
        Module1.bey(Module1.bhf(nodes, 142u));
        count = 0;
        while (count < 4)
        {
            // Column takes odd values 1..19 and row takes odd values 1..13, one past the last
            // index of each, and checkPos is tested first. Four true bez calls are needed, each on
            // a cell at least 6 from (9, 6) in column or row.
            col = (int)(random.NextDouble() * 19.0 / 2.0) * 2 + 1;
            row = (int)(random.NextDouble() * 13.0 / 2.0) * 2 + 1;
            if (Module1.checkPos(col, row) && !Module1.bfe(Module1.bhf(nodes, (uint)(col + 19 * row))))
            {
                if (Module1.abs(col - 9) > 5 || Module1.abs(row - 6) > 5)
                {
                    if (Module1.bez(Module1.bhf(nodes, (uint)(col + 19 * row)), 2))
                    {
                        count++;
                    }
                }
            }
        }
        // Ends as the count of cells where bfe is false and bff is true.
        bonus = 0;
        row = 0;
        while (row < 13)
        {
            col = 0;
            while (col < 19)
            {
                if (!Module1.bfe(Module1.bhf(nodes, (uint)(col + 19 * row))) && Module1.bff(Module1.bhf(nodes, (uint)(col + 19 * row))))
                {
                    bonus = bonus + 1;
                }
                col++;
            }
            row++;
        }
    }

    /// <summary>
    /// Blocks the calling thread for 2 s in mode 1, then switches to mode 2. Each switch requests a
    /// full repaint.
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
    /// Blocks for 5 s in mode 4, then returns to mode 2 without a redraw request.
    /// </summary>
    public void doGameOver()
    {
        mode = 4;
        redrawreq = true;
        Thread.Sleep(5000);
        mode = 2;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool getUpdateThreadRunning()
    {
        return updateThreadRunning;
    }

    /// <summary>
    /// Full repaint: all 247 cells with flag true, then pac, then the chasers from last to first,
    /// so index 0 is drawn on top.
    /// </summary>
    public unsafe void firstDisplay()
    {
        int row = 0;
        while (row < 13)
        {
            int col = 0;
            while (col < 19)
            {
                Module1.bfh(Module1.bhf(nodes, (uint)(col + 19 * row)), bitmapg, true);
                col++;
            }
            row++;
        }
        Module1.bhe(pac, bitmapg);
        int i = (int)Module1.blp(monsters) - 1;
        while (i >= 0)
        {
            Module1.ayz(Module1.blq(monsters, (uint)i), bitmapg);
            i--;
        }
    }

    /// <summary>
    /// Runs until mode is 0. Each pass does either a full repaint on request or an incremental one.
    /// </summary>
    public unsafe void drawthread()
    {
        Stopwatch stopwatch = new Stopwatch();
        drawThreadRunning = true;
        while (mode != 0)
        {
            stopwatch.Start();
            if (redrawreq)
            {
                redrawreq = false;
                firstDisplay();
                drawStatus();
            }
            else
            {
                // An incremental frame repaints only the cells under moving entities. A fractional
                // position straddles two cells, so x = 3.4 repaints columns 3 and 4.
                if (mode >= 2)
                {
                    float posX;
                    float posY;
                    int i = 0;
                    while (i < (int)Module1.blp(monsters))
                    {
                        posX = Module1.auu((CEnt*)Module1.blq(monsters, (uint)i));
                        posY = Module1.auv((CEnt*)Module1.blq(monsters, (uint)i));
                        if (Module1.auw((CEnt*)Module1.blq(monsters, (uint)i)))
                        {
                            drawNode(posX, posY);
                            if (posX > (float)(int)posX)
                            {
                                drawNode((float)((double)posX + 1.0), posY);
                            }
                            if (posY > (float)(int)posY)
                            {
                                drawNode(posX, (float)((double)posY + 1.0));
                            }
                        }
                        i++;
                    }
                    posX = Module1.auu((CEnt*)pac);
                    posY = Module1.auv((CEnt*)pac);
                    if (Module1.auw((CEnt*)pac))
                    {
                        drawNode(posX, posY);
                        if (posX > (float)(int)posX)
                        {
                            drawNode((float)((double)posX + 1.0), posY);
                        }
                        if (posY > (float)(int)posY)
                        {
                            drawNode(posX, (float)((double)posY + 1.0));
                        }
                    }
                }
                // pac is drawn before the chasers, so the chasers cover it.
                Module1.bhe(pac, bitmapg);
                if (mode >= 2)
                {
                    // Cell (9, 7) is repainted with flag false on every frame in mode 2 or above.
                    Module1.bfh(Module1.bhf(nodes, 142u), bitmapg, false);
                    int j = (int)Module1.blp(monsters) - 1;
                    while (j >= 0)
                    {
                        Module1.ayz(Module1.blq(monsters, (uint)j), bitmapg);
                        j--;
                    }
                    drawStatus();
                }
            }
            maing.DrawImage(bitmap, 0, 0);
            // At most one sound plays per frame, in this priority. Lower flags stay set and play
            // on later frames. The start and game-over flags are cleared without any sound.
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
                // If sound 1 is unavailable, sound 2 plays every time, and eatalt still flips.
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
            // Taken before the wait, so it covers drawing only.
            redrawTime = stopwatch.ElapsedMilliseconds;
            // Sleeps at least once, then until 25 ms have passed, which caps the loop near 40
            // frames per second. Slow frames are not shortened.
            Thread.Sleep(1);
            while (stopwatch.ElapsedMilliseconds < 25)
            {
                Thread.Sleep(1);
            }
            stopwatch.Reset();
        }
        drawThreadRunning = false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool getDrawThreadRunning()
    {
        return drawThreadRunning;
    }

    /// <summary>
    /// Repaints the status areas on the back buffer only. The draw thread copies that buffer to the
    /// screen.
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
                    RectangleF layoutRectangle = levelrect;
                    // {0,2} pads to two places: level 5 shows "LEVEL 5" with a space.
                    bitmapg.DrawString(string.Format("LEVEL{0,2}", level), deffont, textBrush, layoutRectangle);
                    textBrush.Color = Color.White;
                    bitmapg.FillRectangle(backBrush, scorerect);
                    layoutRectangle = scorerect;
                    // A score of 42 shows as "SCORE   42". Wider values are not cut.
                    bitmapg.DrawString(string.Format("SCORE{0,5}", score), deffont, textBrush, layoutRectangle);
                    bitmapg.FillRectangle(backBrush, hiscorerect);
                    layoutRectangle = hiscorerect;
                    bitmapg.DrawString(string.Format("HISCORE{0,5}({1})", hiscore, hilevel), deffont, textBrush, layoutRectangle);
                    // Centre text priority is demo, then mode 1, then mode 4. Other modes leave
                    // cenrect as it was.
                    if (demo)
                    {
                        bitmapg.FillRectangle(backBrush, cenrect);
                        layoutRectangle = cenrect;
                        bitmapg.DrawString("Press S to start", deffont, textBrush, layoutRectangle, stringFormat);
                    }
                    else if (mode == 1)
                    {
                        bitmapg.FillRectangle(backBrush, cenrect);
                        using (SolidBrush readyBrush = new SolidBrush(Color.Yellow))
                        {
                            layoutRectangle = cenrect;
                            bitmapg.DrawString("GET READY!", deffont, readyBrush, layoutRectangle, stringFormat);
                        }
                    }
                    else if (mode == 4)
                    {
                        bitmapg.FillRectangle(backBrush, cenrect);
                        using (SolidBrush gameOverBrush = new SolidBrush(Color.Red))
                        {
                            layoutRectangle = cenrect;
                            bitmapg.DrawString("GAME OVER", deffont, gameOverBrush, layoutRectangle, stringFormat);
                        }
                    }
                    Point location = new Point(590, 2);
                    uint startAngle = 135u;
                    uint sweepAngle = 90u;
                    // Cleared first so that losing a life erases the extra icon.
                    bitmapg.FillRectangle(backBrush, livesrect);
                    int i = 0;
                    // Icons run right to left from x 590, 16 px apart. Each is a 15 px yellow disc
                    // with a black 90° wedge starting at 135°, giving a mouth facing left. Zero or
                    // negative lives draw nothing.
                    while (i < lives)
                    {
                        textBrush.Color = Color.Yellow;
                        bitmapg.FillEllipse(textBrush, location.X, location.Y, 15, 15);
                        textBrush.Color = Color.Black;
                        bitmapg.FillPie(textBrush, location.X, location.Y, 15, 15, (int)startAngle, (int)sweepAngle);
                        location.X -= 16;
                        i++;
                    }
                    if (debugmode)
                    {
                        bitmapg.FillRectangle(backBrush, debugrect);
                        layoutRectangle = debugrect;
                        // textBrush is black after the lives loop, so a fixed white brush is used
                        // here.
                        bitmapg.DrawString($"{updateTime} {redrawTime}", deffont, Brushes.White, layoutRectangle);
                    }
                }
            }
        }
    }

    public void setExit()
    {
        mode = 0;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // destroy runs only on an explicit Dispose, never when disposing is false.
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
