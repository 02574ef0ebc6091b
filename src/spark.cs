/*
 * Runs a pool of 200 spark emitters with 50 particles each. createsparkemitter claims an idle
 * emitter. updatespark emits one particle per update while the emitter lives, moves every live
 * particle and marks an emitter reusable once all its particles have died. draw renders live
 * particles with additive blending and fades them by remaining lifetime. The shared fields
 * nextfreespark, highest and changed link these three steps.
 */
using System;
using System.Numerics;

using Raylib_cs;

using static Raylib_cs.Raylib;
using static Raylib_cs.Rlgl;
using static Raylib_cs.Raymath;

namespace game3d
{
    internal class spark
    {
        /// <summary>
        /// Index of one emitter that updatespark found fully dead, or -1. createsparkemitter clears
        /// it when used.
        /// </summary>
        public static int nextfreespark = -1;
        public static int maxspark = 200;
        /// <summary>
        /// One past the highest emitter index ever claimed. draw scans only below it, and it only
        /// grows until ReInit sets it back to 1.
        /// </summary>
        public static int highest = 1;
        public static spark[] sparks = new spark[maxspark];
        /// <summary>
        /// Set to 1 by updatespark when any particle moved or spawned during that update.
        /// </summary>
        public static int changed = 0;

        public static int maxp = 50;
        /// <summary>
        /// Overwritten for each processed particle, so it holds the sector of the last particle
        /// handled.
        /// </summary>
        public int sectorx, sectorz;

        public float emitter_x;
        public float emitter_y;
        public float emitter_z;
        public Vector3 position;
        public int inview;

        public float emitter_rate;
        public float emitter_life;

        public float[] x;

        /// <summary>
        /// One past the highest particle index used. It bounds the loops in draw and in the
        /// dying-emitter branch.
        /// </summary>
        public int maxpi;
        public float[] y;
        public float[] z;
        public float[] vx;
        public float[] vy;
        public float[] vz;
        public float[] ay;
        public float[] lifetime;

        public static Model cmodel;
        public static Texture2D cdiffuse;
        public static Shader cshader;
        public static int cshadertex0;
        public static int cmodelMatrix;
        public static int cprojectionMatrix;
        public static int cviewMatrix;
        public static int calpha;

        public float scale;

        public static Random random;

        public spark()
        {
            scale = 1.0f;
            x = new float[maxp];
            y = new float[maxp];
            z = new float[maxp];

            vx = new float[maxp];
            vy = new float[maxp];
            vz = new float[maxp];
            ay = new float[maxp];
            lifetime = new float[maxp];

        }


        public static void createsparkemitter(float x, float y, float z)
        {
            if (nextfreespark > -1)
            {
                int i = nextfreespark;
                nextfreespark = -1;
                // The remembered slot is used only if its emitter is still idle. Otherwise the
                // linear scan below runs.
                if (sparks[i].emitter_life <= 0)
                {
                    if (i >= highest) highest = i + 1;
                    sparks[i].inview = 1;
                    sparks[i].emitter_life = 5.0f;
                    sparks[i].emitter_y = y;
                    sparks[i].emitter_x = x;
                    sparks[i].emitter_z = z;
                    sparks[i].position = new Vector3(x, y, z);
                    sparks[i].emitter_rate = (0.25f + (float)random.NextDouble() * 0.25f);
                    for (int n = 0; n < maxp; n++)
                    {
                        // Resetting lifetimes ends any particles left in the slot, because the
                        // scan can claim an emitter whose particles are still flying.
                        sparks[i].lifetime[n] = -1;
                    }
                    return;
                }
            }
            for (int i = 0; i < maxspark; i++)
            {
                if (sparks[i].emitter_life <= 0)
                {
                    if (i >= highest) highest = i + 1;
                    sparks[i].inview = 1;
                    sparks[i].emitter_life = 5.0f;
                    sparks[i].emitter_y = y;
                    sparks[i].emitter_x = x;
                    sparks[i].emitter_z = z;
                    sparks[i].position = new Vector3(x, y, z);
                    sparks[i].emitter_rate = (0.25f + (float)random.NextDouble() * 0.25f);
                    for (int n = 0; n < maxp; n++)
                    {
                        sparks[i].lifetime[n] = -1;
                    }
                    return;
                }
            }
        }

        public static void updatespark()
        {
            changed = 0;
            for (int n = 0; n < maxspark; n++)
            {
                if (sparks[n].emitter_life > 0)
                {
                    // Emission stops when emitter_life reaches 0. With a delta of 1, life goes
                    // 5→4→3→2→1→0, so four particles are emitted.
                    sparks[n].emitter_life -= ship.delta;
                    if (sparks[n].emitter_life > 0)
                    {
                        int nnew = 1;
                        for (int i = 0; i < maxp; i++)
                        {

                            if (sparks[n].lifetime[i] > 0)
                            {
                                sparks[n].lifetime[i] -= ship.delta;
                                sparks[n].x[i] += sparks[n].vx[i] * ship.delta;
                                sparks[n].y[i] += sparks[n].vy[i] * ship.delta;
                                sparks[n].z[i] += sparks[n].vz[i] * ship.delta;
                                sparks[n].sectorx = Program.GetSectorX(sparks[n].x[i], sparks[n].z[i]);
                                sparks[n].sectorz = Program.GetSectorZ(sparks[n].x[i], sparks[n].z[i]);
                                sparks[n].vy[i] += sparks[n].ay[i];
                                if (i >= sparks[n].maxpi) sparks[n].maxpi = i + 1;
                                changed = 1;
                            }
                            else
                            {
                                // nnew allows only the first free particle slot in each update to
                                // spawn.
                                if (nnew == 1)
                                {
                                    sparks[n].lifetime[i] = 120;
                                    sparks[n].x[i] = sparks[n].emitter_x;
                                    sparks[n].y[i] = sparks[n].emitter_y;
                                    sparks[n].z[i] = sparks[n].emitter_z;
                                    sparks[n].sectorx = Program.GetSectorX(sparks[n].x[i], sparks[n].z[i]);
                                    sparks[n].sectorz = Program.GetSectorZ(sparks[n].x[i], sparks[n].z[i]);
                                    // Each velocity component lies in [-0.5, 0.5), and gravity
                                    // then lowers vy by 0.025 per update.
                                    sparks[n].vx[i] = (float)(ship.random.NextDouble() - 0.5) * 2.0f * 0.5f;
                                    sparks[n].vy[i] = (float)(ship.random.NextDouble() - 0.5) * 2.0f * 0.5f;
                                    sparks[n].vz[i] = (float)(ship.random.NextDouble() - 0.5) * 2.0f * 0.5f;
                                    sparks[n].ay[i] = -0.025f;
                                    changed = 1;
                                    if (i >= sparks[n].maxpi) sparks[n].maxpi = i + 1;
                                    nnew = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    int anyalive = 0;
                    for (int i = 0; i < sparks[n].maxpi; i++)
                    {
                        if (sparks[n].lifetime[i] > 0)
                        {
                            anyalive = 1;
                            sparks[n].lifetime[i] -= ship.delta;
                            sparks[n].x[i] += sparks[n].vx[i] * ship.delta;
                            sparks[n].y[i] += sparks[n].vy[i] * ship.delta;
                            sparks[n].z[i] += sparks[n].vz[i] * ship.delta;
                            sparks[n].vy[i] += sparks[n].ay[i];
                            sparks[n].sectorx = Program.GetSectorX(sparks[n].x[i], sparks[n].z[i]);
                            sparks[n].sectorz = Program.GetSectorZ(sparks[n].x[i], sparks[n].z[i]);
                            changed = 1;
                        }
                    }
                    // The last fully dead emitter in the scan becomes nextfreespark.
                    if (anyalive == 0)
                    {
                        nextfreespark = n;
                    }
                }

            }
        }


        // the live sparks of every emitter, fading with their lifetime
        public static void draw(Camera3D camera)
        {
            Ground.setuniforms(cshader, camera, cviewMatrix, cprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, -1);
            BeginBlendMode(BlendMode.Additive);
            for (int n = 0; n < highest; n++)
            {
                for (int i = 0; i < sparks[n].maxpi; i++)
                {
                    if (sparks[n].lifetime[i] > 0)
                    {
                        // Alpha is lifetime/120, so a particle at 60 draws at half strength. The
                        // value goes both to the shader uniform and to the tint.
                        float alpha = sparks[n].lifetime[i] / 120.0f;
                        SetShaderValue(cshader, calpha, alpha, ShaderUniformDataType.Float);
                        Ground.drawmodel(cmodel, cshader, cmodelMatrix, Ground.transform(new Vector3(sparks[n].x[i], sparks[n].y[i], sparks[n].z[i]), 0, sparks[n].scale), ColorAlpha(Color.White, alpha));
                    }
                }
            }
            EndBlendMode();
        }

        public static unsafe void init()
        {
            random = new Random();

            sparks = new spark[maxspark];
            for (int n = 0; n < maxspark; n++)
            {
                sparks[n] = new spark();
                // Updates the loading message every 25 emitters.
                if (n % 25 == 0) GameUI.Loading("Please Wait....Loading.....FX", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 1.0f);
            }

            cdiffuse = Program.atlas_diffuse;

            cmodel = LoadModel("media/fx/_spark.obj");
            UnloadHelper.AddModel(cmodel); 
            cshader = LoadShader("media/shaders/basicvertexshaderwithalpha.vs", "media/shaders/basicpixelshaderwithalpha.fs");
            var loc = GetShaderLocation(cshader, "debuglighting");
            int g = Program.debuglighting;
            // unsafe is needed to pass the debuglighting setting to the shader by pointer.
            SetShaderValueV(cshader, loc, &g, ShaderUniformDataType.Int, 1);
            UnloadHelper.AddShader(cshader);

            cshadertex0 = GetShaderLocation(cshader, "texture0");
            cmodelMatrix = GetShaderLocation(cshader, "modelMatrix");
            cprojectionMatrix = GetShaderLocation(cshader, "projectionMatrix");
            cviewMatrix = GetShaderLocation(cshader, "viewMatrix");
            calpha = GetShaderLocation(cshader, "alpha");
            SetShaderValueTexture(cshader, cshadertex0, cdiffuse);

            cmodel.Materials->Shader = cshader;
            SetMaterialTexture(cmodel.Materials, MaterialMapIndex.Albedo, cdiffuse);

            SetShaderValueTexture(cshader, cshadertex0, cdiffuse);
        }

        public static void ReInit()
        {
            // nextfreespark is left as it is. createsparkemitter checks emitter_life before using
            // it, so a stale index just falls through to the scan.
            highest = 1;
            for (int n = 0; n < maxspark; n++)
            {
                sparks[n].emitter_y = 0;
                sparks[n].emitter_x = 0;
                sparks[n].emitter_z = 0;
                sparks[n].position = new Vector3(0, 0, 0);
                sparks[n].emitter_life = 0;
                sparks[n].maxpi = 0;
                for (int i = 0; i < maxp; i++)
                {
                    sparks[n].lifetime[i] = -1;
                    sparks[n].x[i] = 0; sparks[n].z[i] = 0; sparks[n].y[i] = 0;
                }
            }
        }
    }
}
