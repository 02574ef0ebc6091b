/*
 * Runs a pool of 400 flying debris pieces for both ground and space battles. Each explosion helper
 * first sets the shared static SPACE and SCALEMULTIPLIER and then calls createdebris, which reads
 * both values. createdebris places several pieces in free slots per call. updatedebris moves live
 * pieces, kills ground pieces when they reach the floor and spawns smoke and explosions from them.
 * draw renders only the pieces whose space flag matches the current game state.
 */
using Raylib_cs;
using System.Numerics;

using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;

namespace game3d
{
    internal class debris
    {
        /// <summary>
        /// Pool size. A slot counts as free once its lifetime is at or below zero, and nothing
        /// grows the pool, so requests are dropped while every slot is busy.
        /// </summary>
        public static int maxdebris = 400;
        public static debris[] debrisarray = new debris[maxdebris];

        public float x;
        public float y;
        public float z;
        public float vx;
        public float vy;
        public float vz;
        /// <summary>
        /// Per-update change in vy: -0.05 on the ground and -0.005 in space.
        /// </summary>
        public float ay;
        /// <summary>
        /// The piece's own draw scale, copied from SCALEMULTIPLIER at spawn and then changed per
        /// piece.
        /// </summary>
        public float scm;
        public float lifetime;

        /// <summary>
        /// A 1 or 0 flag that every helper sets before calling createdebris. Each new piece copies
        /// it into inspace.
        /// </summary>
        public static int SPACE;

        public Vector3 position;

        public int inspace;

        /// <summary>
        /// Shared spawn scale. It is overwritten by each helper except AnimalExplosion, which
        /// reuses whatever the previous caller left.
        /// </summary>
        public static float SCALEMULTIPLIER = 1.0f;

        public static Model[] model = new Model[12];
        public static Texture2D diffuse;

        public static Shader shader;
        public static int shadertex0;
        public static int modelMatrix;
        public static int projectionMatrix;
        public static int viewMatrix, ambient;

        /// <summary>
        /// Loads shapes 1.obj..12.obj into slots 0..11. All twelve share one texture and one
        /// shader. unsafe is needed to write the shader through the Materials pointer.
        /// </summary>
        public unsafe static void debrismodel()
        {
            diffuse = LoadTexture("media/fx/debris/debris0.png");
            UnloadHelper.AddTexture(diffuse);

            for (int n = 1; n <= 12; n++)
            {
                model[n - 1] = LoadModel("media/fx/debris/" + n.ToString() + ".obj");
                UnloadHelper.AddModel(model[n - 1]);
            }

            shader = LoadShader("media/shaders/simpleshader.vs", "media/shaders/simpleshader.fs");
            UnloadHelper.AddShader(shader);
            shadertex0 = GetShaderLocation(shader, "texture0");
            ambient = GetShaderLocation(shader, "ambientocclusion");

            modelMatrix = GetShaderLocation(shader, "modelMatrix");
            projectionMatrix = GetShaderLocation(shader, "projectionMatrix");
            viewMatrix = GetShaderLocation(shader, "viewMatrix");

            for (int n = 0; n < 12; n++)
            {
                model[n].Materials->Shader = shader;
                SetMaterialTexture(model[n].Materials, MaterialMapIndex.Albedo, diffuse);
            }

            SetShaderValueTexture(shader, shadertex0, diffuse);
        }


        public static void LightDebrisExplosion(float x, float y, float z, float radius)
        {
            if (Program.intromode != 0) return;
            if (Program.gamestate != Program.GROUNDBATTLE) return;
            // Only Next results of 96..99 pass, so about 4 calls in 100 make debris.
            if (ship.random.Next(0, 100) < 96) return;

            SCALEMULTIPLIER = 0.125f;
            // Next(10, 50) gives 10..49, so the scale ends between 0.076 and 0.115.
            SCALEMULTIPLIER -= ship.random.Next(10, 50) * 0.001f;
            SPACE = 0;
            // Ten spawn points are spread up to ±10×radius on each axis, because Next(-200,
            // 200)×0.05 lies in -10..9.95. Each createdebris call adds up to six pieces.
            for (int n = 0; n < 10; n++)
            {
                createdebris(x + ship.random.Next(-200, 200) * 0.05f * radius,
                   y + ship.random.Next(-200, 200) * 0.05f * radius,
                   z + ship.random.Next(-200, 200) * 0.05f * radius);

            }
        }

        public static void SpaceDebris(int i)
        {
            if (Program.gamestate != Program.SPACEBATTLE) return;
            // SPACE is set before the index check, so an out-of-range i still leaves it at 1.
            SPACE = 1;
            if (i < 0 || i >= ship.maxships) return;
            float v0 = ship.shiparray[i].x;
            float v1 = ship.shiparray[i].y;
            float v2 = ship.shiparray[i].z;

            // The spawn point moves by a random walk, adding -6..5.7 per axis at each step, so the
            // 15 points drift away from the ship one after another.
            for (int n = 0; n < 15; n++)
            {
                v0 += ship.random.Next(-20, 20) * 0.3f;
                v1 += ship.random.Next(-20, 20) * 0.3f;
                v2 += ship.random.Next(-20, 20) * 0.3f;
                // 0.225×0.075 = 0.016875. createdebris multiplies space pieces by 6, giving a
                // drawn scale of about 0.101.
                SCALEMULTIPLIER = 0.225f * 0.075f;
                createdebris(v0, v1, v2);
            }

        }
        public static void LightSpaceDebris(int i)
        {
            if (Program.gamestate != Program.SPACEBATTLE) return;
            // Values 85..99 pass, so about 15 calls in 100 make debris.
            if (ship.random.Next(0, 100) < 85) return;
            SPACE = 1;
            if (i < 0 || i >= ship.maxships) return;
            float v0 = ship.shiparray[i].x;
            float v1 = ship.shiparray[i].y;
            float v2 = ship.shiparray[i].z;

            for (int n = 0; n < 8; n++)
            {
                v0 += ship.random.Next(-20, 20) * 0.3f;
                v1 += ship.random.Next(-20, 20) * 0.3f;
                v2 += ship.random.Next(-20, 20) * 0.3f;
                SCALEMULTIPLIER = 0.225f * 0.06f;
                createdebris(v0, v1, v2);
            }

        }
        /// <summary>
        /// i picks a unit and j picks a building, and a negative value skips either one. If both
        /// are given, the building block runs second and overwrites vt, scale and position. The
        /// building's angle stays 0.
        /// </summary>
        public static void DebrisExplosion(int i, int j)
        {
            if (Program.gamestate != Program.GROUNDBATTLE) return;
            SPACE = 0;
            UnitVertices vt = null;
            float angle = 0.0f;
            float scale = 0.0f;

            Vector3 pos = new Vector3(0, 0, 0);

            if (i >= 0)
            {
                vt = Unit.unitarray[i].vertices[0];
                // The unit's mesh comes from vertices[0], or from vertices[1] when slot 0 is null.
                if (vt == null) vt = Unit.unitarray[i].vertices[1];

                scale = Unit.GetUnitScale(i);
                angle = Unit.unitarray[i].angle;
                // Debris from a unit starts 20 units above it.
                pos = new Vector3(Unit.unitarray[i].x, Unit.unitarray[i].y + 20, Unit.unitarray[i].z);
                SCALEMULTIPLIER = 0.35f;
            }
            if (j >= 0)
            {
                vt = Building.buildingarray[j].vertices;
                // 1.7×7.5/2 = 6.375.
                scale = 1.7f * 7.5f / 2.0f;

                pos = new Vector3(Building.buildingarray[j].x, Building.buildingarray[j].y, Building.buildingarray[j].z);
                SCALEMULTIPLIER = 0.65f;
            }
            if (vt == null) return;
            if (vt.Vertices == null) return;
            // Uses every 20th vertex from a random start of 0..19, so each explosion samples a
            // different set of points on the mesh.
            int st = ship.random.Next(0, 20);

            for (int n = st; n < vt.Vertices.Length; n += 20)
            {
                Vector3 v = vt.Vertices[n];
                v = Vector3RotateByAxisAngle(v, new Vector3(0, 1, 0), angle);
                // The multiplier is 0.3+(r+0.4)×scale with r in [0,1). For a building this is
                // about 2.85 to 9.225, which spreads the points outward from the centre.
                v = Vector3Scale(v, 0.3f + ((float)ship.random.NextDouble() + 0.4f) * scale);
                v = Vector3Add(v, pos);
                createdebris(v.X, v.Y, v.Z);
            }
        }

        /// <summary>
        /// Uses the mesh of the animal's current animation frame, aframe cast to int. There is no
        /// game-state check here, and SPACE and SCALEMULTIPLIER are left as earlier callers set
        /// them.
        /// </summary>
        public static void AnimalExplosion(int i)
        {
            UnitVertices vt = null;
            float angle = 0.0f;
            float scale = 0.0f;
            int n = i >= 0 ? (int)Unit.animals[i].aframe : 0;
            Vector3 pos = new Vector3(0, 0, 0);

            if (i >= 0)
            {
                vt = Unit.animals[i].vertices[n];

                scale = 7.5f;
                angle = Unit.animals[i].angle;
                pos = new Vector3(Unit.animals[i].x, Unit.animals[i].y, Unit.animals[i].z);
            }

            if (vt == null) return;
            if (vt.Vertices == null) return;


            for (n = 0; n < vt.Vertices.Length; n += 20)
            {
                Vector3 v = vt.Vertices[n];
                v = Vector3RotateByAxisAngle(v, new Vector3(0, 1, 0), angle);
                // The multiplier is 0.3 plus up to 7.5.
                v = Vector3Scale(v, 0.3f + ((float)ship.random.NextDouble()) * scale);
                v = Vector3Add(v, pos);
                createdebris(v.X, v.Y, v.Z);
            }
        }

        // live debris pieces, model by index, on the ground or in space
        public static void draw(Camera3D camera)
        {
            Ground.setuniforms(shader, camera, viewMatrix, projectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, ambient);
            for (int i = 0; i < maxdebris; i++)
            {
                // Space pieces draw only during SPACEBATTLE and ground pieces only outside it.
                // Slot i always uses shape i%12.
                if (debrisarray[i].lifetime > 0 && debrisarray[i].inspace == (Program.gamestate == Program.SPACEBATTLE ? 1 : 0))
                {
                    Ground.drawmodel(model[i % 12], shader, modelMatrix, Ground.transform(debrisarray[i].position, 0, debrisarray[i].scm), Color.White);
                }
            }
        }

        public static void init()
        {

            debrismodel();
            for (int i = 0; i < maxdebris; i++)
            {
                debrisarray[i] = new debris();
                if (i % 25 == 0) GameUI.Loading("Please Wait....Loading.....FX", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 2.0f);
            }
        }

        public static void ReInit()
        {
            for (int i = 0; i < maxdebris; i++)
            {
                // Clears lifetimes only, so models and slots loaded by init are reused.
                debrisarray[i].lifetime = 0.0f;
            }
        }


        public static void createdebris(float x, float y, float z)
        {
            if (Program.autooptimise > 2)
            {
                // Skips the whole call with a chance that grows as fps falls below targetfps. At a
                // target of 60 and 30 fps, Next values 31..59 return, which is about 29 calls in
                // 60.
                if (ship.random.Next(0, Program.targetfps) > Program.fps) return;
            }

            // Each pass takes the first free slot, so one call adds 6 - autooptimise pieces, six
            // at level 0. Passes that find no free slot add nothing.
            for (int m = 0; m < 6 - Program.autooptimise; m++)
            {
                for (int i = 0; i < maxdebris; i++)
                {
                    if (debrisarray[i].lifetime <= 0)
                    {
                        debrisarray[i].inspace = SPACE;
                        // Next(-20, 20)×2 puts the piece within -40..38 times SCALEMULTIPLIER of
                        // the requested point on x and z.
                        debrisarray[i].x = x + ship.random.Next(-20, 20) * 2.0f * SCALEMULTIPLIER;
                        debrisarray[i].y = y;
                        debrisarray[i].z = z + ship.random.Next(-20, 20) * 2.0f * SCALEMULTIPLIER;
                        debrisarray[i].scm = SCALEMULTIPLIER;
                        debrisarray[i].lifetime = 90;
                        debrisarray[i].ay = -0.05f;
                        if (SPACE == 1)
                        {
                            debrisarray[i].ay = -0.005f;
                            debrisarray[i].scm *= 6.0f;
                            if (ship.random.Next(0, 100) < 30)
                            {
                                // 30% of space pieces live longer, by 45 to 180 extra, for a total
                                // of 135..270.
                                debrisarray[i].lifetime += 45 * ship.random.Next(1, 5);
                            }
                        }
                        debrisarray[i].vx = (float)(ship.random.NextDouble() - 0.5) * 1.5f;
                        debrisarray[i].vy = (float)(ship.random.NextDouble() - 0.5) * 1.5f;
                        debrisarray[i].vz = (float)(ship.random.NextDouble() - 0.5) * 1.5f;
                        if (SPACE == 1)
                        {

                            debrisarray[i].vx *= 1.0f; debrisarray[i].vy *= 1.0f; debrisarray[i].vz *= 1.0f;
                        }
                        // There are two separate 2-in-30 boosts. A piece that gets both moves 8.75
                        // times faster, and the 3.5× boost also shrinks it to 0.65 of its size.
                        if (ship.random.Next(0, 30) < 2)
                        {
                            debrisarray[i].vx *= 2.5f; debrisarray[i].vy *= 2.5f; debrisarray[i].vz *= 2.5f;
                        }
                        if (ship.random.Next(0, 30) < 2)
                        {
                            debrisarray[i].vx *= 3.5f; debrisarray[i].vy *= 3.5f; debrisarray[i].vz *= 3.5f;
                            debrisarray[i].scm *= 0.65f;
                        }
                        break;
                    }
                }
            }
        }

        public static void updatedebris()
        {
            int fx = 0;
            for (int i = 0; i < maxdebris; i++)
            {
                if (debrisarray[i].lifetime > 0)
                {
                    // Position and lifetime scale with ship.delta, but ay is added to vy once per
                    // call.
                    debrisarray[i].lifetime -= ship.delta;
                    debrisarray[i].x += debrisarray[i].vx * ship.delta;
                    debrisarray[i].y += debrisarray[i].vy * ship.delta;
                    debrisarray[i].z += debrisarray[i].vz * ship.delta;

                    debrisarray[i].vy += debrisarray[i].ay;
                    debrisarray[i].position = new Vector3(debrisarray[i].x, debrisarray[i].y, debrisarray[i].z);

                    // A ground piece dies when it reaches the floor, with a 30% chance of leaving
                    // smoke. It still passes through the branch below in the same update.
                    if (debrisarray[i].y < 0.01 && debrisarray[i].inspace == 0)
                    {
                        debrisarray[i].lifetime = 0;
                        if (ship.random.Next(0, 100) < 30)
                        {
                            smoke.createsmokeemitter(debrisarray[i].x, debrisarray[i].z);
                        }
                    }
                    if (debrisarray[i].inspace == 0)
                    {
                        if (ship.random.Next(0, 100) < 30)
                        {
                            explosion.createexplosiononground(debrisarray[i].x, debrisarray[i].y, debrisarray[i].z, (float)ship.random.NextDouble() * 1.2f + 1.5f);
                        }
                        // Writes at most eight positions per update, taking ground pieces whose
                        // index is a multiple of 4. Entries past fx keep their earlier values.
                        if (fx < 8 && i % 4 == 0)
                        {
                            Program.explosion_effects[fx] = new Vector3(debrisarray[i].x, debrisarray[i].y, debrisarray[i].z);
                            fx++;
                        }
                    }
                    else
                    {
                        if (ship.random.Next(0, 1500) < 5)
                        {
                            explosion.createexplosion(debrisarray[i].x, debrisarray[i].y, debrisarray[i].z, 0.01f * (1.0f + (float)ship.random.NextDouble() * 1.5f), 0.01f * (1.0f + (float)ship.random.NextDouble() * 1.5f));
                        }
                        // Space pieces shrink each update. After 28 updates the scale is 0.975^28
                        // ≈ 0.49 of its start.
                        debrisarray[i].scm *= 0.975f;
                    }
                }

            }
        }
    }
}
