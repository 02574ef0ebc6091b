/*
 * Moves 300 raindrops along one shared wind vector and respawns each drop at a random point in the
 * sky once it falls below the ground.
 */
using Raylib_cs;

namespace game3d
{
    internal class rain
    {
        public static int maxrain = 300;

        public static float[] x = new float[maxrain];
        public static float[] y = new float[maxrain];
        public static float[] z = new float[maxrain];
        public static float dx = -0.75f;
        public static float dz = -0.35f;
        public static float dy = -0.9f;
        public static void update()
        {
            for (int n = 0; n < maxrain; n++)
            {
                x[n] += dx * ship.delta;
                y[n] += dy * ship.delta;
                z[n] += dz * ship.delta;
                // Drops start at 0, so the first update with positive delta respawns all of them
                // to heights 45..59 and x and z in -500..499.
                if (y[n] < 0.0f)
                {
                    y[n] = ship.random.Next(45, 60);
                    x[n] = ship.random.Next(-500, 500);
                    z[n] = ship.random.Next(-500, 500);
                }
            }
        }
    }
}
