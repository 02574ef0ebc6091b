/*
 * Queues blood marks in a pool of 1000 entries and paints each one as a single pixel into the
 * render texture Ground.bloodtex. CreateSplatter maps a world position to texture coordinates and
 * claims a free entry, UpdateSplatter paints and frees every pending one, and ClearSplatter
 * restores the terrain image; init must fill the pool first.
 */
using System.Numerics;  // Vector3
using System.Runtime.InteropServices; // Marshal
using Raylib_cs;

namespace game3d
{
    internal class BloodSplatter
    {
        public static int maxblood = 1000;
        public static BloodSplatter[] splats = new BloodSplatter[maxblood];
        public float x, z;
        /// <summary>
        /// drawn is -1 for a free entry and 0 for one waiting for UpdateSplatter to paint it.
        /// </summary>
        public int drawn;
        public static float scale;
        public static void init()
        {
            scale = 1.0f;
            splats = new BloodSplatter[maxblood];
            for (int i = 0; i < maxblood; i++)
            {
                splats[i] = new BloodSplatter(0, 0);
                splats[i].drawn = -1;
            }
        }
        public static void CreateSplatter(float x, float z)
        {
            // Shifts world coordinates by 1024 so -1024 to 1023 map to 0 to 2047, then scales;
            // marks outside that square are dropped. Example with scale 1: x = -24, z = 100
            // becomes 1000, 1124, stored as z = 2047 - 1124 = 923 because z is flipped.
            x += 1024.0f; z += 1024.0f;
            x *= scale;
            z *= scale;
            if (x < 0) return;
            if (x > 2047.0f * scale) return;
            if (z < 0) return;
            if (z > 2047.0f * scale) return;

            for (int i = 0; i < maxblood; i++)
            {
                // Takes the first free entry; with all 1000 entries pending, the mark is lost.
                if (splats[i].drawn == -1)
                {
                    splats[i].drawn = 0;
                    splats[i].x = x;
                    splats[i].z = 2047.0f*scale - z;
                    break;
                }
            }
        }

        public static void ClearSplatter()
        {
            {
                Raylib.BeginTextureMode(Ground.bloodtex);// Enable drawing to texture
                Raylib.ClearBackground(new Color(255, 255, 255, 255));
                // Redraws the terrain over a white clear, which wipes all painted blood.
                Raylib.DrawTextureEx(Ground.terrain,new Vector2(0,0),0,1,Color.White);
                Raylib.EndTextureMode();
            }
        }

        public static void UpdateSplatter()
        {
            Raylib.BeginTextureMode(Ground.bloodtex);// Enable drawing to texture
            for (int i = 0; i < maxblood; i++)
            {
                if (splats[i].drawn == 0)
                {
                    Color c = new Color(180, 24, 32, 255);
                    // The second roll overrides the first: about 25% get the second tint, about
                    // 19% (0.75 × 0.25) the first, and the rest keep the base red.
                    if (Unit.random.Next(0, 100) < 25) c = new Color(240, 100, 100, 255);

                    if (Unit.random.Next(0, 100) < 25) c = new Color(230, 50, 100, 255);

                    // Freeing the entry right after drawing lets CreateSplatter reuse it.
                    splats[i].drawn = -1;
                    Raylib.DrawRectangle((int)splats[i].x, (int)splats[i].z, 1, 1, c);
                }
            }
            Raylib.EndTextureMode();
        }



        public BloodSplatter(float x, float z)
        {
            drawn = -1;
        }


    }
}
