/*
 * Keeps a fixed pool of dead unit bodies lying on the ground battlefield. init fills every slot
 * with a random body type, position and heading. The constructor maps that type to a death
 * animation frame and to a unit index whose model is borrowed for drawing. draw renders every slot
 * on each call, and update sometimes starts smoke at walker bodies.
 */
using System.Numerics;

namespace game3d
{
    internal class bodies
    {
        public static int maxbodies = 100;
        /// <summary>
        /// init fills every slot, and draw and update read all maxbodies entries without an empty
        /// check, so init must run first.
        /// </summary>
        public static bodies[] deadbodies = new bodies[maxbodies];

        public float x, z, y;
        public float angle;
        public int unittype;

        public int animframe;
        public int uid;
        public Vector3 pos;

        public static void update()
        {
            // Bodies give no smoke at all when auto-optimisation is 1 or higher or potato is
            // non-zero.
            if (Program.autooptimise >= 1) return;
            if (Program.potato != 0) return;
            for (int i = 0; i < maxbodies; i++)
            {
                if (deadbodies[i].unittype == 5)//walker
                {
                    // Next(0, 2000) < 2 gives each walker a 1-in-1000 chance per call. The smoke
                    // lands within -20..19 of the body on x and z.
                    if (ship.random.Next(0, 2000) < 2)
                        smoke.createsmokeemitter(deadbodies[i].x + ship.random.Next(-20, 20), deadbodies[i].z + ship.random.Next(-20, 20));
                }
            }
        }

        // the dead lying on the field: their unit's model at its death frame
        public static void draw(Camera3D camera)
        {
            for (int i = 0; i < maxbodies; i++)
            {
                Unit u = Unit.unitarray[deadbodies[i].uid];
                Ground.drawmodel(u.model[deadbodies[i].animframe], u.shader, u.modelMatrix, Ground.transform(new Vector3(deadbodies[i].x, deadbodies[i].y, deadbodies[i].z), deadbodies[i].angle, Unit.GetUnitScale(deadbodies[i].uid)), Color.White);
            }
        }

        public static void init()
        {
            deadbodies = new bodies[maxbodies];
            for (int i = 0; i < maxbodies; i++)
            {
                int t = ship.random.Next(0, 5);
                int tp = 1;
                // Five outcomes map to four types, and type 5 takes two of them, so about two
                // bodies in five are walkers.
                switch (t)
                {
                    case 0: tp = 1; break;
                    case 1: tp = 11; break;
                    case 2: tp = 21; break;
                    case 3: tp = 5; break;
                    case 4: tp = 5; break;

                }
                deadbodies[i] = new bodies(
                    tp,
                    ship.random.Next(-700, 700), ship.random.Next(-700, 700),
                    (float)ship.random.NextDouble() * 12.0f);
            }
        }
        public static void ReInit()
        {
            init();
        }

        public bodies(int u, float x, float z, float angle)
        {

            this.x = x; this.z = z; y = 0.01f;
            pos = new Vector3(x, 0, z);
            this.angle = angle;
            // Any type other than 5 or one ending in 1 becomes 1, so animframe is always set by
            // one of the cases below.
            if (u % 10 != 1 && u != 5) u = 1;
            unittype = u;
            switch (u)
            {
                case 1: animframe = 259; break;//trooper
                case 11: animframe = 2235; break;//assault
                case 21: animframe = 259; break;//shielded
                case 5: animframe = 840; break;//walker
            }
            // Takes the last index above 0 whose shiptype matches. If nothing matches, uid stays
            // 0.
            for (int i = 0; i < Unit.maxunits; i++)
            {
                if (Unit.unitarray[i].shiptype == u && i > 0)
                {
                    uid = i;
                }
            }
        }
    }
}
