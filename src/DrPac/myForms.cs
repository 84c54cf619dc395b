/*
 * Models a tile maze game, with a player, chasers and floor tiles, on a 19 by 13 grid that wraps
 * at every edge. CEnt holds a position in tile units shared by CPac and CMonster. On each move
 * call a CEnt subclass slides SPEED tiles toward the whole tile in nextx/nexty, and on reaching it
 * picks the next tile by asking Module1.checkNode about the flat CNode list. Module1.validatePos
 * wraps positions and Module1.getMinDist measures distance across the wrap. Each draw method
 * paints onto a caller's Graphics back buffer at TILE pixels per tile. Main builds a Game and a
 * mainForm, passes the game to the form and runs it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrPac
{
    /// <summary>
    /// Position is kept in tile units as floats, so x = 2.5 lies halfway between tiles 2 and 3.
    /// </summary>
    public class CEnt
    {
        public float x;
        public float y;
        public float oldx;
        public float oldy;
        /// <summary>
        /// Unit step per move; in the subclasses at most one of dx and dy is nonzero, and each is
        /// -1, 0 or 1.
        /// </summary>
        public int dx;
        public int dy;
        /// <summary>
        /// Whole tile the entity is heading to; move snaps x,y onto it when within SPEED.
        /// </summary>
        public int nextx;
        public int nexty;
        /// <summary>
        /// Forces the next needsRedraw call to report true even if the entity has not moved.
        /// </summary>
        public bool redraw;
        public int col;
        /// <summary>
        /// Animation phase from 0 to 1; only CPac.draw advances it.
        /// </summary>
        public float ani;

        public CEnt()
        {
            x = 0f;
            y = 0f;
            oldx = x;
            oldy = y;
            nextx = Module1.HOUSE_EXIT_X;
            nexty = Module1.HOUSE_EXIT_Y;
            dx = 0;
            dy = 0;
            ani = 0f;
            redraw = true;
        }

        /// <summary>
        /// Sets the next tile to the start tile truncated, so a fractional start such as 2.5 gives
        /// next tile 2.
        /// </summary>
        public void init(float x0, float y0)
        {
            x = x0;
            y = y0;
            dx = 0;
            dy = 0;
            nextx = (int)x;
            nexty = (int)y;
            redraw = true;
        }

        public float getX()
        {
            return x;
        }

        public float getY()
        {
            return y;
        }

        public float getOldX()
        {
            return oldx;
        }

        public float getOldY()
        {
            return oldy;
        }

        /// <summary>
        /// Compares whole pixel positions, so a change of less than a pixel is ignored. For
        /// example, x going from 3.0 to 3.01 gives 96 and 96.32, both truncating to 96. A true
        /// result copies the position into oldx/oldy and clears redraw, so a second call with no
        /// movement returns false.
        /// </summary>
        public bool needsRedraw()
        {
            int px = (int)(x * Module1.TILE);
            int py = (int)(y * Module1.TILE);
            int opx = (int)(oldx * Module1.TILE);
            int opy = (int)(oldy * Module1.TILE);
            if (redraw || px != opx || py != opy)
            {
                redraw = false;
                oldx = x;
                oldy = y;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The chaser steers toward targetx/targety. Its timer is a whole-second stamp from
    /// Module1.time, set by reset and setVulnerable and read by draw for flashing.
    /// </summary>
    public class CMonster : CEnt
    {
        public int targetx;
        public int targety;
        public bool vulnerable;
        public bool ghost;
        public bool inHouse;
        public long timer;

        public CMonster()
            : base()
        {
            reset();
            col = Module1.COL_RED;
        }

        /// <summary>
        /// Puts the chaser on the house tile, one row below the exit, and leaves nextx/nexty and
        /// col as they were. After a ghost's return, nextx/nexty still hold the exit tile.
        /// </summary>
        public void reset()
        {
            x = Module1.HOUSE_X;
            y = Module1.HOUSE_Y;
            targetx = Module1.HOUSE_X;
            targety = Module1.HOUSE_Y;
            dx = 0;
            dy = 0;
            vulnerable = false;
            ghost = false;
            inHouse = true;
            timer = Module1.time();
        }

        /// <summary>
        /// The exit (9,6) sits directly above the house (9,7), so the move goes straight up. move
        /// snaps onto the exit and then starts choosing turns.
        /// </summary>
        public void leaveHouse()
        {
            inHouse = false;
            nextx = Module1.HOUSE_EXIT_X;
            nexty = Module1.HOUSE_EXIT_Y;
            dx = 0;
            dy = -1;
        }

        /// <summary>
        /// A ghost ignores the given target and heads for the house exit, where move resets it.
        /// </summary>
        public void setTarget(int targetx0, int targety0)
        {
            if (ghost)
            {
                targetx = Module1.HOUSE_EXIT_X;
                targety = Module1.HOUSE_EXIT_Y;
            }
            else
            {
                targetx = targetx0;
                targety = targety0;
            }
        }

        public void setColor(int col0)
        {
            col = col0;
        }

        /// <summary>
        /// Has no effect on a ghost. Otherwise it restarts the timer even when vul0 is false.
        /// </summary>
        public void setVulnerable(bool vul0)
        {
            if (!ghost)
            {
                timer = Module1.time();
                vulnerable = vul0;
            }
        }

        /// <summary>
        /// Clears vulnerable, so a chaser turned into a ghost is drawn and steered as a ghost only.
        /// </summary>
        public void setGhost(bool ghost0)
        {
            ghost = ghost0;
            vulnerable = false;
        }

        public bool isInHouse()
        {
            return inHouse;
        }

        public bool isVulnerable()
        {
            return vulnerable;
        }

        public bool isGhost()
        {
            return ghost;
        }

        /// <summary>
        /// Like CPac.move, but the chaser turns by itself on whole tiles: to the open neighbour
        /// nearest the target, or a random way while vulnerable, and back only at a dead end. A
        /// ghost that reaches the house exit goes back into the house.
        /// </summary>
        public void move(List<CNode> nodes)
        {
            // getMinDist wraps, so arrival is detected even when the next tile lies across the map
            // edge.
            if (Module1.getMinDist(x, y, nextx, nexty) < Module1.SPEED)
            {
                x = nextx;
                y = nexty;
                // The return skips the step at the end, so the chaser stays on the house tile this
                // frame.
                if (ghost && nextx == Module1.HOUSE_EXIT_X && nexty == Module1.HOUSE_EXIT_Y)
                {
                    reset();
                    return;
                }
                int tx = targetx;
                int ty = targety;
                // A random unit offset from the reached tile, e.g. tile 4 with offset -1 gives
                // target 3. The nearest open neighbour to that tile is then chosen, which gives a
                // roughly random turn.
                if (vulnerable)
                {
                    Module1.getRandD(out tx, out ty);
                    tx = tx + nextx;
                    ty = ty + nexty;
                }
                // Order is up, left, down, right. Because the comparison is strict, ties go to the
                // earlier direction.
                int[] dirx = { 0, -1, 0, 1 };
                int[] diry = { -1, 0, 1, 0 };
                // Reversing is the fallback, kept only when no forward or side neighbour is open.
                int newdx = -dx;
                int newdy = -dy;
                // 100 is above any wrapped distance on a 19 by 13 map, which is at most about
                // 11.5, so the first open neighbour always wins.
                float min = 100f;
                for (int i = 0; i < 4; i++)
                {
                    // When dx and dy are both 0 no listed direction matches, so none of the four
                    // is excluded.
                    bool back = dirx[i] == -dx && diry[i] == -dy;
                    if (!back && Module1.checkNode(nextx + dirx[i], nexty + diry[i], nodes))
                    {
                        float dist = Module1.getMinDist(nextx + dirx[i], nexty + diry[i], tx, ty);
                        if (dist < min)
                        {
                            min = dist;
                            newdx = dirx[i];
                            newdy = diry[i];
                        }
                    }
                }
                dx = newdx;
                dy = newdy;
                nextx = nextx + dx;
                nexty = nexty + dy;
                // Wraps only the target tile here; x and y are wrapped after the step below.
                Module1.validatePos(ref nextx, ref nexty);
            }
            // At SPEED 0.1 and TILE 32 this is 3.2 pixels per call, so ten calls cross a tile.
            x = x + dx * Module1.SPEED;
            y = y + dy * Module1.SPEED;
            Module1.validatePos(ref x, ref y);
        }

        public void draw(Graphics bitmapg)
        {
            using (SolidBrush brush = new SolidBrush(Color.Yellow))
            {
                switch (col)
                {
                    case Module1.COL_RED:
                        brush.Color = Color.Red;
                        break;
                    case Module1.COL_PINK:
                        brush.Color = Color.Pink;
                        break;
                    case Module1.COL_CYAN:
                        brush.Color = Color.Cyan;
                        break;
                    case Module1.COL_ORANGE:
                        brush.Color = Color.Orange;
                        break;
                }

                // Centre of the tile in pixels, e.g. x = 2 gives 2.5 * 32 + 1 = 81. The 30 by 15
                // rectangle below the centre fills the lower half of the 30-pixel circle, giving a
                // flat bottom.
                Point center = new Point((int)((x + 0.5) * Module1.TILE + 1d), (int)((y + 0.5) * Module1.TILE));
                Point leftEye = new Point(center.X - 10, center.Y - 5);
                Point rightEye = new Point(center.X, center.Y - 5);
                Rectangle body = new Rectangle(center.X - 16, center.Y, 30, 15);

                // A ghost skips the body, so only its eyes are drawn.
                if (!ghost)
                {
                    if (vulnerable)
                    {
                        // Time difference is in whole seconds. The body is blue for the first 7
                        // seconds, then blue on even seconds and its own colour on odd ones, so it
                        // flashes.
                        if (Module1.getTimeDif(timer) < 7 || Module1.getTimeDif(timer) % 2 == 0)
                        {
                            brush.Color = Color.Blue;
                        }
                    }
                    bitmapg.FillEllipse(brush, center.X - 16, center.Y - 16, 30, 30);
                    bitmapg.FillRectangle(brush, body);
                }

                brush.Color = Color.White;
                bitmapg.FillEllipse(brush, leftEye.X, leftEye.Y, 7, 7);
                bitmapg.FillEllipse(brush, rightEye.X, rightEye.Y, 7, 7);

                // Moves each 5-pixel pupil one pixel in to centre it in the 7-pixel eye, then
                // nudges it one pixel toward the travel direction.
                leftEye.X += dx + 1;
                leftEye.Y += dy + 1;
                rightEye.X += dx + 1;
                rightEye.Y += dy + 1;

                brush.Color = Color.Black;
                bitmapg.FillEllipse(brush, leftEye.X, leftEye.Y, 5, 5);
                bitmapg.FillEllipse(brush, rightEye.X, rightEye.Y, 5, 5);
            }
        }
    }

    /// <summary>
    /// newdx/newdy hold a requested turn until a tile where it is possible. lastdx/lastdy keep the
    /// facing while stopped.
    /// </summary>
    public class CPac : CEnt
    {
        public int newdx;
        public int newdy;
        public int lastdx;
        public int lastdy;
        public bool diemode;

        public CPac()
            : base()
        {
            reset();
            col = Module1.COL_YELLOW;
        }

        public void reset()
        {
            // Start tile (9,8) is just below the house tile (9,7).
            x = 9f;
            y = 8f;
            newdx = 0;
            newdy = 0;
            dx = 0;
            dy = 0;
            // Faces left before the first move, so draw has a mouth direction.
            lastdx = -1;
            lastdy = 0;
            diemode = false;
        }

        public void setNewDirection(int newdx0, int newdy0)
        {
            newdx = newdx0;
            newdy = newdy0;
        }

        public void setDieMode(bool diemode0)
        {
            diemode = diemode0;
            ani = 0f;
        }

        /// <summary>
        /// True only after the dying animation in draw has reached 1, where draw clamps it.
        /// </summary>
        public bool isDead()
        {
            return diemode && ani >= 1f;
        }

        /// <summary>
        /// Snaps onto the next tile along the moving axis once within SPEED, then on a tile or
        /// while stopped picks a new next tile. It tries the requested turn first, then straight
        /// on, and otherwise stays put.
        /// </summary>
        public void move(List<CNode> nodes)
        {
            bool snapped = false;
            if (dx != 0 && Math.Abs(nextx - x) < Module1.SPEED)
            {
                x = nextx;
                snapped = true;
            }
            if (dy != 0 && Math.Abs(nexty - y) < Module1.SPEED)
            {
                y = nexty;
                snapped = true;
            }

            if (snapped || dx == 0 && dy == 0)
            {
                // An open requested tile consumes the request. A blocked one is kept and tried
                // again at each later tile, so a turn can be pressed early.
                if (newdx != 0 || newdy != 0)
                {
                    nextx = (int)x + newdx;
                    nexty = (int)y + newdy;
                    if (Module1.checkNode(nextx, nexty, nodes))
                    {
                        newdx = 0;
                        newdy = 0;
                    }
                }
                else
                {
                    nextx = (int)x + dx;
                    nexty = (int)y + dy;
                }

                if (!Module1.checkNode(nextx, nexty, nodes))
                {
                    nextx = (int)x + dx;
                    nexty = (int)y + dy;
                }
                // Both tried tiles blocked means the target becomes the current tile. dx and dy
                // then come out 0, and the next call re-evaluates.
                if (!Module1.checkNode(nextx, nexty, nodes))
                {
                    nextx = (int)x;
                    nexty = (int)y;
                }

                // Direction comes from the unwrapped next tile, which is why validatePos runs
                // afterwards. For example, at x = 0 heading left, nextx = -1 gives dx = -1, then
                // nextx wraps to 18. x becomes -0.1 and wraps to 18.9.
                dx = 0;
                dy = 0;
                if (nextx > x)
                {
                    dx = 1;
                }
                else if (nextx < x)
                {
                    dx = -1;
                }
                else if (nexty > y)
                {
                    dy = 1;
                }
                else if (nexty < y)
                {
                    dy = -1;
                }
                Module1.validatePos(ref nextx, ref nexty);
            }

            x = x + dx * Module1.SPEED;
            y = y + dy * Module1.SPEED;
            Module1.validatePos(ref x, ref y);
        }

        public void draw(Graphics bitmapg)
        {
            // Top-left corner of the sprite. The yellow disc is drawn whole, then a black pie is
            // painted over it as the mouth or dying wedge.
            Point pos = new Point((int)(x * Module1.TILE), (int)(y * Module1.TILE));
            using (SolidBrush brush = new SolidBrush(Color.Yellow))
            {
                bitmapg.FillEllipse(brush, pos.X, pos.Y, 30, 30);
                int start;
                int sweep;
                if (!diemode)
                {
                    int facex;
                    int facey;
                    // While stopped the last travel direction is reused, so the mouth keeps facing
                    // the same way.
                    if (dx != 0 || dy != 0)
                    {
                        facex = dx;
                        facey = dy;
                        lastdx = dx;
                        lastdy = dy;
                    }
                    else
                    {
                        facex = lastdx;
                        facey = lastdy;
                    }

                    // GDI+ pie angles run clockwise from the positive x axis with y pointing down,
                    // so 90 faces down and 270 faces up.
                    int angle;
                    if (facex == 1)
                    {
                        angle = 0;
                    }
                    else if (facey == 1)
                    {
                        angle = 90;
                    }
                    else if (facex == -1)
                    {
                        angle = 180;
                    }
                    else
                    {
                        angle = 270;
                    }

                    float open;
                    // open rises from 0 to 1 and back as ani goes 0 to 1. For example, ani 0.3
                    // gives open 0.6, and facing right that gives start -27 and sweep 54.
                    if (ani <= 0.5)
                    {
                        open = (float)(2d * ani);
                    }
                    else
                    {
                        open = (float)(2d * (1d - ani));
                    }

                    start = (int)(angle - 45d * open);
                    sweep = (int)(90d * open);
                    brush.Color = Color.Black;
                    bitmapg.FillPie(brush, pos.X, pos.Y, 30, 30, start, sweep);
                    // The mouth advances per draw call, not per unit of time, taking about 11
                    // calls per cycle.
                    ani = ani + 0.1f;
                    if (ani > 1f)
                    {
                        ani = 0f;
                    }
                }
                else
                {
                    // The wedge stays centred on 90 degrees, straight down, since start plus half
                    // the sweep is 90. It grows until it covers the whole disc at ani 1 after 50
                    // draws.
                    start = (int)(90d - 180d * ani);
                    sweep = (int)(360d * ani);
                    brush.Color = Color.Black;
                    bitmapg.FillPie(brush, pos.X, pos.Y, 30, 30, start, sweep);
                    ani = ani + 0.02f;
                    if (ani >= 1f)
                    {
                        ani = 1f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A single maze tile. type is wall, path or house, ptype is the pill on it, and fade is its
    /// brightness from 0 to 1.
    /// </summary>
    public class CNode
    {
        public int x;
        public int y;
        public int type;
        public int ptype;
        public float fade;
        public float weight;
        public bool explored;

        public CNode()
        {
            x = 0;
            y = 0;
            type = Module1.NODE_WALL;
            ptype = Module1.PILL_NONE;
            fade = 0f;
            weight = 0f;
            explored = false;
        }

        public void reset()
        {
            type = Module1.NODE_WALL;
            ptype = Module1.PILL_NONE;
            fade = 0f;
            weight = 0f;
            explored = false;
        }

        public void init(int x0, int y0)
        {
            x = x0;
            y = y0;
        }

        /// <summary>
        /// Each setter returns whether the tile changed. A new path tile gets a dot, while wall and
        /// house tiles lose their pill.
        /// </summary>
        public bool setWall()
        {
            if (type != Module1.NODE_WALL)
            {
                type = Module1.NODE_WALL;
                ptype = Module1.PILL_NONE;
                return true;
            }
            return false;
        }

        public bool setPath()
        {
            if (type != Module1.NODE_PATH)
            {
                type = Module1.NODE_PATH;
                ptype = Module1.PILL_DOT;
                return true;
            }
            return false;
        }

        public bool setHouse()
        {
            if (type != Module1.NODE_HOUSE)
            {
                type = Module1.NODE_HOUSE;
                ptype = Module1.PILL_NONE;
                return true;
            }
            return false;
        }

        public bool setPill(int ptype0)
        {
            // Only walls refuse a pill, so a house tile can hold one.
            if (type != Module1.NODE_WALL && ptype != ptype0)
            {
                ptype = ptype0;
                return true;
            }
            return false;
        }

        public bool clearPill()
        {
            if (ptype != Module1.PILL_NONE)
            {
                ptype = Module1.PILL_NONE;
                return true;
            }
            return false;
        }

        public void fadeIn(bool all)
        {
            // Steps of 0.05 take 20 calls to go from 0 to 1, unless all finishes it at once.
            fade = fade + 0.05f;
            if (fade > 1f || all)
            {
                fade = 1f;
            }
        }

        public void fadeOut(bool all)
        {
            fade = fade - 0.05f;
            if (fade < 0f || all)
            {
                fade = 0f;
            }
        }

        public bool isFadedIn()
        {
            return fade >= 1f;
        }

        /// <summary>
        /// House tiles count as blocked too, so checkNode treats them like walls. A chaser leaves
        /// the house by leaveHouse's fixed upward move, not by a checked turn.
        /// </summary>
        public bool isBlocked()
        {
            return type != Module1.NODE_PATH;
        }

        public bool hasDot()
        {
            return ptype == Module1.PILL_DOT;
        }

        public bool hasPower()
        {
            return ptype == Module1.PILL_POWER;
        }

        /// <summary>
        /// Paints the tile on the back buffer. The flag goes to fadeIn, so a full repaint shows the
        /// tile at once and a repaint on every frame fades it in.
        /// </summary>
        public void draw(Graphics bitmapg, bool all)
        {
            fadeIn(all);
            // For example, fade 0.5 gives shade 127, so a wall is blue 84, a house is grey 42 and
            // a path stays black.
            int shade = (int)(fade * 255f);
            using (SolidBrush brush = new SolidBrush(Color.Black))
            {
                if (type == Module1.NODE_WALL)
                {
                    brush.Color = Color.FromArgb(0, 0, shade * 2 / 3);
                }
                else if (type == Module1.NODE_HOUSE)
                {
                    brush.Color = Color.FromArgb(shade / 3, shade / 3, shade / 3);
                }
                bitmapg.FillRectangle(brush, x * Module1.TILE, y * Module1.TILE, Module1.TILE, Module1.TILE);
                brush.Color = Color.FromArgb(shade, shade, shade);
                if (ptype == Module1.PILL_DOT)
                {
                    // Offsets centre the pill in a 32-pixel tile: 13 + 6/2 = 16 and 8 + 16/2 = 16.
                    bitmapg.FillEllipse(brush, x * Module1.TILE + 13, y * Module1.TILE + 13, 6, 6);
                }
                else if (ptype == Module1.PILL_POWER)
                {
                    bitmapg.FillEllipse(brush, x * Module1.TILE + 8, y * Module1.TILE + 8, 16, 16);
                }
            }
        }

        public void setWeight(float w0)
        {
            weight = w0;
        }

        public float getWeight()
        {
            return weight;
        }

        /// <summary>
        /// Marks the tile and returns the earlier state, so the first call gives false and later
        /// calls give true.
        /// </summary>
        public bool explore()
        {
            bool was = explored;
            explored = true;
            return was;
        }

        public bool isExplored()
        {
            return explored;
        }
    }

    internal partial class Module1
    {
        /// <summary>
        /// The node list must hold MAP_W * MAP_H = 247 tiles, indexed x + y * MAP_W.
        /// </summary>
        internal const int MAP_W = 19;
        internal const int MAP_H = 13;
        internal const int HOUSE_EXIT_X = 9;
        internal const int HOUSE_EXIT_Y = 6;
        internal const int HOUSE_X = 9;
        internal const int HOUSE_Y = 7;
        /// <summary>
        /// SPEED is in tiles per move call, and TILE is the pixel size of one tile.
        /// </summary>
        internal const float SPEED = 0.1f;
        internal const int TILE = 32;
        internal const int RADIUS = 15;

        internal const int COL_RED = 1;
        internal const int COL_PINK = 2;
        internal const int COL_CYAN = 3;
        internal const int COL_ORANGE = 4;
        internal const int COL_YELLOW = 5;

        internal const int NODE_WALL = 0;
        internal const int NODE_PATH = 1;
        internal const int NODE_HOUSE = 2;

        internal const int PILL_NONE = 0;
        internal const int PILL_DOT = 1;
        internal const int PILL_POWER = 2;

        internal static long monstertimer;

        private static readonly Random random = new Random();

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, with the fraction truncated.
        /// </summary>
        internal static long time()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        internal static long getTimeDif(long timer)
        {
            return time() - timer;
        }

        [STAThread]
        internal static int Main(string[] args)
        {
            Game game = null;
            mainForm form = null;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            game = new Game();
            form = new mainForm();
            form.setGameRef(game);
            Application.Run(form);
            return 0;
        }

        internal static bool checkPos(int x, int y)
        {
            return x >= 0 && x < MAP_W && y >= 0 && y < MAP_H;
        }

        /// <summary>
        /// Shifts by one map width or height, which covers single-tile steps: -1 becomes 18, and 19
        /// becomes 0 for x.
        /// </summary>
        internal static void validatePos(ref int x, ref int y)
        {
            if (x < 0)
            {
                x = x + MAP_W;
            }
            if (x >= MAP_W)
            {
                x = x - MAP_W;
            }
            if (y < 0)
            {
                y = y + MAP_H;
            }
            if (y >= MAP_H)
            {
                y = y - MAP_H;
            }
        }

        /// <summary>
        /// Same wrap for fractional positions, e.g. x = -0.1 becomes 18.9.
        /// </summary>
        internal static void validatePos(ref float x, ref float y)
        {
            if (x < 0f)
            {
                x = x + MAP_W;
            }
            if (x >= MAP_W)
            {
                x = x - MAP_W;
            }
            if (y < 0f)
            {
                y = y + MAP_H;
            }
            if (y >= MAP_H)
            {
                y = y - MAP_H;
            }
        }

        /// <summary>
        /// Two coin flips give one of four unit directions, each with equal chance.
        /// </summary>
        internal static void getRandD(out int dx, out int dy)
        {
            bool horizontal = random.NextDouble() > 0.5;
            bool positive = random.NextDouble() > 0.5;
            dx = 0;
            dy = 0;
            if (horizontal)
            {
                if (positive)
                {
                    dx = 1;
                }
                else
                {
                    dx = -1;
                }
            }
            else if (positive)
            {
                dy = 1;
            }
            else
            {
                dy = -1;
            }
        }

        /// <summary>
        /// Wraps the tile before indexing, so neighbours across an edge are looked up correctly.
        /// Returns true only for path tiles.
        /// </summary>
        internal static bool checkNode(int x0, int y0, List<CNode> nodes)
        {
            int x = x0;
            int y = y0;
            validatePos(ref x, ref y);
            return !nodes[x + y * MAP_W].isBlocked();
        }

        /// <summary>
        /// Uses the same wrapped index as checkNode.
        /// </summary>
        internal static float getWeight(int x0, int y0, List<CNode> nodes)
        {
            int x = x0;
            int y = y0;
            validatePos(ref x, ref y);
            return nodes[x + y * MAP_W].getWeight();
        }

        /// <summary>
        /// Takes the smallest straight-line distance to the target and its eight copies shifted by
        /// the map size, so paths over an edge count as short. For example, x = 0 and tx = 18 on
        /// one row gives 18 directly, but 1 to the copy at -1.
        /// </summary>
        internal static float getMinDist(float x, float y, float tx, float ty)
        {
            float min = 100f;
            for (int j = 1; j >= -1; j--)
            {
                for (int i = 1; i >= -1; i--)
                {
                    float dist = (float)Math.Sqrt(Math.Pow(x - (tx + i * MAP_W), 2d) + Math.Pow(y - (ty + j * MAP_H), 2d));
                    if (dist < min)
                    {
                        min = dist;
                    }
                }
            }
            return min;
        }
    }
}
