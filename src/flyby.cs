/*
 * Holds eleven ships that fly over the ground battlefield. Slots 0..2 form a fixed group with a
 * set heading. Slots 3..10 are passes that start on a circle of radius 2000 and head for the
 * origin. ReInit sets positions, velocities and which friendly ship model each slot uses. draw
 * reads those values to show the slots that are active.
 */
using System;

namespace game3d
{
    internal class flyby
    {
        public static float[] x = new float[11];
        public static float[] y = new float[11];
        public static float[] z = new float[11];
        /// <summary>
        /// Index into ship.shiparray that supplies the model, shader and scale for each slot.
        /// </summary>
        public static int[] id = new int[11];
        /// <summary>
        /// Non-zero marks slots 3..10 as flying. ReInit sets every one to 0.
        /// </summary>
        public static int[] airstrike = new int[11];
        public static float[] vx = new float[11];
        public static float[] vz = new float[11];
        public static float[] vy = new float[11];

        // the friendly ships flying over the battlefield, turned along their course, at ship scale
        public static void draw(Camera3D camera)
        {
            for (int i = 0; i < 11; i++)
            {
                // Slots 0..2 are drawn while x < 3000. Slot 0 starts at exactly 3000, so it stays
                // hidden until its x changes.
                if ((i < 3 && x[i] < 3000) || airstrike[i] != 0)
                {
                    ship s = ship.shiparray[id[i]];
                    // The group uses the fixed heading atan2(3, 1) ≈ 1.25 radians. Other slots
                    // face along their velocity.
                    float angle = i < 3 ? (float)Math.Atan2(3, 1) : (float)Math.Atan2(vx[i], vz[i]);
                    Ground.setuniforms(s.shader, camera, s.viewMatrix, s.projectionMatrix, s.eyepos, -1, -1, -1, -1, -1, s.night, -1, s.ambientocclusion);
                    Ground.drawmodel(s.model, s.shader, s.modelMatrix, Ground.transform(new System.Numerics.Vector3(x[i], y[i], z[i]), angle, s.scale), Color.White);
                }
            }
        }

        public static void ReInit()
        {
            for (int i = 0; i < 3; i++)
            {
                x[i] = 3000 - i * 100;
                y[i] = 45;
                z[i] = 3000;
            }

            for (int i = 0; i < 3; i++)
            {
                for (int n = 0; n < ship.maxships; n++)
                {
                    // Slot i takes the first race-1 ship above index 0 with shiptype i+1. If none
                    // matches, id keeps its earlier value.
                    if (ship.shiparray[n].race == 1 && ship.shiparray[n].shiptype == i + 1 && n > 0)
                    {
                        id[i] = n; break;
                    }
                }
            }

            //these fly over periodically
            for (int i = 3; i < 11; i++)
            {
                float v = (float)ship.random.NextDouble() * 12.0f;
                y[i] = 45.0f + (float)ship.random.NextDouble() * 10.0f;
                x[i] = 2000.0f * (float)Math.Sin(v);
                z[i] = 2000.0f * (float)Math.Cos(v);

                vy[i] = 0.0f;
                // The speed is always 3.2, aimed at the origin. For example, v = 0 gives x = 0 and
                // z = 2000, so vz = -3.2 and vx = 0.
                vz[i] = 0.80f * (-z[i] / 2000.0f) * 4.0f;
                vx[i] = 0.80f * (-x[i] / 2000.0f) * 4.0f;
                airstrike[i] = 0;

                for (int n = 0; n < ship.maxships; n++)
                {
                    // Slots 3..6 use shiptype 2 and slots 7..10 use shiptype 3.
                    if (ship.shiparray[n].race == 1 && ((ship.shiparray[n].shiptype == 2 && i < 7) || (ship.shiparray[n].shiptype == 3 && i >= 7)) && n > 0)
                    {
                        id[i] = n; break;
                    }
                }
            }
        }
    }
}
