/*
 * Keeps one on-screen tooltip in static fields shared by all callers. CreateToolTip replaces any
 * current tip and restarts a 180 countdown, UpdateToolTip subtracts Program.delta from it, and
 * DrawToolTip draws it.
 */
using Raylib_cs;

namespace game3d
{
    class ToolTip
    {
        public static string txt = "";
        public static int x;
        public static int y;
        public static int w;
        public static int h;
        public static float t;
        public static int over;

        public static void CreateToolTip(string tx,int xx, int yy, int ww, int hh)
        {
            txt = tx;
            x = xx;
            y = yy;
            w = ww;
            h = hh;
            t = 180;
            over = 1;
        }

        public static void UpdateToolTip()
        {
            if (t > 0)
            {
                t -= Program.delta;
            }
            else
            {
                over = 0;
                // Clamps the overshoot from the last subtraction so the timer rests at zero.
                t = 0;
            }
        }

        public static void DrawToolTip()
        {
            // Fully visible above 100, so the fade covers the last 100 of the countdown.
            if (t > 100)
            {
                Raylib.DrawRectangle(x, y, w, h, new Color(32, 32, 32, 32));
                GameUI.DrawText(txt, x, y, GameUI.smallfont, Color.White);
            }
            else
            {
                if (t > 0)
                {
                    // Alpha scales linearly with t, e.g. t = 50 gives background alpha 16 and text
                    // alpha 127.
                    Raylib.DrawRectangle(x, y, w, h, new Color(32, 32, 32, (int)(32 * t / 100f)));
                    GameUI.DrawText(txt, x, y, GameUI.smallfont, new Color(255, 255, 255, (int)(255 * t / 100f)));
                }
            }
        }
    }
}
