/*
 * Hosts the game window, a fixed-size form filled by a picture box. Five seconds after start the
 * one-shot timer calls init, which hands the game fresh 608 by 416 bitmaps and starts its update
 * and draw threads, so setGameRef must have been called before then. Key presses go to the game,
 * and Escape also closes the form. Closing the form stops both threads before it is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DrPac
{
    public class mainForm : Form
    {
        private PictureBox mainPicture;

        private IContainer components;

        private System.Windows.Forms.Timer startTimer;

        private Thread updateThread;

        private Thread drawThread;

        private Bitmap bitmap;

        private Game game;

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(mainForm));
            mainPicture = new PictureBox();
            startTimer = new System.Windows.Forms.Timer(components);
            ((ISupportInitialize)mainPicture).BeginInit();
            SuspendLayout();
            mainPicture.BackColor = SystemColors.Control;
            mainPicture.Dock = DockStyle.Fill;
            mainPicture.Image = (Image)componentResourceManager.GetObject("mainPicture.Image");
            mainPicture.Location = new Point(0, 0);
            mainPicture.Name = "mainPicture";
            mainPicture.Size = new Size(604, 422);
            mainPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            mainPicture.TabIndex = 0;
            mainPicture.TabStop = false;
            startTimer.Enabled = true;
            startTimer.Interval = 5000;
            startTimer.Tick += new EventHandler(startTimer_Tick);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(604, 422);
            base.Controls.Add(mainPicture);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = "mainForm";
            Text = "Dr. Pac";
            FormClosing += new FormClosingEventHandler(mainForm_FormClosing);
            KeyDown += new KeyEventHandler(mainForm_KeyDown);
            ((ISupportInitialize)mainPicture).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        public mainForm()
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                // Runs the Dispose override on the partly built state, then rethrows the original
                // exception.
                base.Dispose(true);
                throw;
            }
        }

        public void setGameRef(Game game0)
        {
            game = game0;
        }

        private void disposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void init()
        {
            mainPicture.Image = new Bitmap(608, 416);
            bitmap = new Bitmap(608, 416);
            game.setGraphRefs(bitmap, mainPicture);
            updateThread = new Thread(game.updatethread);
            updateThread.Start();
            drawThread = new Thread(game.drawthread);
            drawThread.Start();
        }

        private void exit()
        {
            int attempts = 0;
            bool aborted = false;
            // setExit is repeated on each pass because doGetReady and doGameOver write mode again
            // after their sleeps and can undo a single call. After eleven waits of about 1 ms, any
            // thread still running is aborted.
            while ((game.getUpdateThreadRunning() || game.getDrawThreadRunning()) && !aborted)
            {
                game.setExit();
                if (attempts > 10)
                {
                    if (game.getDrawThreadRunning())
                    {
                        drawThread.Abort();
                    }
                    if (game.getUpdateThreadRunning())
                    {
                        updateThread.Abort();
                    }
                    aborted = true;
                }
                Thread.Sleep(1);
                attempts++;
            }
        }

        private void startTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the five-second tick runs init only once.
            startTimer.Stop();
            init();
        }

        private void mainForm_KeyDown(object sender, KeyEventArgs e)
        {
            game.processInput(e.KeyCode);
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void mainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            exit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeComponents();
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                        // The picture box image is the other bitmap made in init, so it is freed
                        // together with the game's drawing bitmap.
                        mainPicture.Image.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
    }
}
