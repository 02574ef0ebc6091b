/*
 * Collects frame timing for an on-screen debug overlay. Each call to drawdebuginfo stops a
 * stopwatch, reads the milliseconds since the last non-menu call, and updates the min, max and a
 * 600-slot rolling average before restarting the timer. updatedebugdata copies the current update
 * and render times into separate 600-slot rings. dumpdebugdata writes those rings to a text file
 * when dumpdebug is set.
 */
using Raylib_cs;
using System;
using System.Buffers.Text;
using System.Diagnostics;
using System.IO;
using System.Numerics;
using System.Runtime.Versioning;
using System.Text.Json.Nodes;
using static game3d.GameUI;

namespace game3d
{
    class Profile
    {
        public static int dumpdebug = 0;
        public static long updatetime;
        public static long rendertime;
        public static int ortime;
        /// <summary>
        /// Ring indexed by frame % 600. The average always divides by 600, so slots not yet filled
        /// count as zero: after 60 frames of 16 ms the average shows 960/600 = 1.
        /// </summary>
        public static long[] frametimes = new long[600];
        public static long guitime = 0;
        /// <summary>
        /// -1 means timing has not started; it stays -1 while the game is on the menu, because the
        /// increment below is gated the same way.
        /// </summary>
        public static int frame = -1;
        /// <summary>
        /// Once frame reaches this, no more samples are taken and frame stops counting.
        /// </summary>
        public static int endframe = 18000;
        public static long frametime = 0;
        public static int pauseuntil = -1;
        public static long[] shadertime = new long[20];
        public static long minframetime;
        public static long maxframetime;
        public static int debugon = 0;
        public static long avgframetime = 0;
        public static int stresstest = 0;
        public static string message = "";
        public static long[] updatetimes = new long[600];
        public static long[] rendertimes = new long[600];
        public static Stopwatch timer;
        public static Stopwatch ftimer;
        public static void updatedebugdata()
        {
            // The index advances before writing, so the first sample lands in slot 1, and slot 599
            // wraps to 0.
            ortime++;
            ortime %= 600;
            rendertimes[ortime] = rendertime;
            updatetimes[ortime] = updatetime;
        }
        public static void dumpdebugdata()
        {
            if (dumpdebug != 0)
            {
                // Clearing the flag first makes the dump happen once per request. Lines are
                // written in slot order, not in time order.
                dumpdebug = 0;
                string s = "";
                for (int i = 0; i < 600; i++)
                {
                    s += "Update:" + updatetimes[i] + " - - - Render:" + rendertimes[i] + System.Environment.NewLine;
                }
                System.IO.File.WriteAllText("debugdump.txt", s);
            }
        }
        public static void drawdebuginfo()
        {
            if (frame == -1)
            {
                if (Program.gamestate != Program.MENU)
                {
                    ftimer = new Stopwatch();
                    ftimer.Start();
                    // Extreme starting values let the first sample replace both.
                    minframetime = 100000;
                    maxframetime = -100000;
                }
            }
            else
            {
                // The timer is stopped on every call but restarted only outside the menu, so time
                // spent in the menu is left out of the next reading.
                ftimer.Stop();
                if (frame < endframe)
                {
                    if (Program.gamestate != Program.MENU)
                    {
                        frametime = ftimer.ElapsedMilliseconds;
                        // Min, max and message restart every 600 frames and cover only the current
                        // block, while the average always spans the last 600 samples.
                        if (frame % 600 == 0)
                        {
                            minframetime = 100000;
                            maxframetime = -100000;
                            message = "";
                        }
                        if (frametime < minframetime)
                        {
                            minframetime = frametime;
                        }
                        if (frametime > maxframetime)
                        {
                            maxframetime = frametime;
                        }
                        frametimes[frame % 600] = frametime;
                        long sum = 0;
                        for (int i = 0; i < 600; i++)
                        {
                            sum += frametimes[i];
                        }
                        avgframetime = sum / 600;
                        ftimer.Reset();
                        ftimer.Start();
                    }
                }
            }
            if (Program.gamestate != Program.MENU)
            {
                if (frame < endframe)
                {
                    frame++;
                }
            }
            // Statistics are still gathered when the overlay is hidden.
            if (debugon == 0)
            {
                return;
            }
            DrawText("Min Frame Time:" + minframetime, 900, 200, 20, Color.White);
            DrawText("Max Frame Time:" + maxframetime, 900, 230, 20, Color.White);
            DrawText("Avg Frame Time:" + avgframetime, 900, 260, 20, Color.White);
            DrawText("Frame Time:" + frametime, 900, 300, 20, Color.White);
            DrawText("Info:" + message, 900, 330, 20, Color.White);

        }
    }
}
