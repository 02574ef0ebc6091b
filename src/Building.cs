/*
 * Keeps the fixed set of base buildings and a pool of razor-wire and tank-trap obstacles in static
 * arrays, loads their models, textures and shaders at init, updates building health effects each
 * frame and draws both. initbuildings must run before anything reads buildingarray: it calls
 * PrepareCircle for the selection marker, builds each slot in index order and stamps each
 * footprint into the shared inside grid that IsInside queries. updatebuildings ticks timers,
 * spawns damage effects, tracks the radar damage GameUI shows and fires one-time death effects,
 * and draw renders what still stands. initobstacles fills the pool with alternating kinds and a
 * draw order grouped by kind, and createobstacle reactivates a free slot of the asked-for kind.
 */
using System.Numerics;
using Raylib_cs;

namespace game3d
{
    /// <summary>
    /// One instance per building slot, with static members holding the whole set, the footprint
    /// grid and the shared selection-marker resources.
    /// </summary>
    class Building
    {
        //Building base position marker

        public static void PrepareCircle()
        {
            // Loads the selection marker model and its shader into the static c* fields. draw
            // needs them, so initbuildings calls this before building anything.
            cdiffuse = Program.atlas_diffuse;

            cmodel = Raylib.LoadModel("media/buildings/_bcircle.obj");
            UnloadHelper.AddModel(cmodel);
            cshader = Raylib.LoadShader("media/shaders/basicvertexshaderflag.vs",
                                          "media/shaders/basicpixelshadervariant.fs");
            // The flag is copied into the shader here from Program.debuglighting as it stands at
            // load time.
            var fl = Raylib.GetShaderLocation(cshader, "debuglighting");
            int tem = Program.debuglighting;
            unsafe
            {
                Raylib.SetShaderValueV(cshader, fl, &tem, ShaderUniformDataType.Int, 1);
            }
            UnloadHelper.AddShader(cshader);
            // The uniform locations are kept in static fields so that draw can pass them to
            // Ground.setuniforms and Ground.drawmodel each frame without looking them up again.
            cshadertex0 = Raylib.GetShaderLocation(cshader, "texture0");
            cmodelMatrix = Raylib.GetShaderLocation(cshader, "modelMatrix");
            cprojectionMatrix = Raylib.GetShaderLocation(cshader, "projectionMatrix");
            cviewMatrix = Raylib.GetShaderLocation(cshader, "viewMatrix");
            cflag = Raylib.GetShaderLocation(cshader, "flag");
            Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);
            unsafe
            {
                // Materials is a pointer to the model's material array, so this sets the shader on
                // the first material only.
                cmodel.Materials->Shader = cshader;
                Raylib.SetMaterialTexture(cmodel.Materials, MaterialMapIndex.Albedo, cdiffuse);
            }
            Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);



        }


        /// <summary>
        /// Reset to 0 at the start of each updatebuildings call and set to 1 only in the frame a
        /// building goes from standing to destroyed.
        /// </summary>
        public static int changed = 0;//State saving only needed on change
        public static int useshader = 1;
        /// <summary>
        /// Counts calls to updatebuildings.
        /// </summary>
        public static int frame;
        /// <summary>
        /// Slot 0 is built with no model, so slots 1 to 9 hold the real buildings. The file names
        /// put a "0" before the slot index, which keeps them two digits only while indices stay
        /// below 10.
        /// </summary>
        public static int maxbuildings = 10;

        public static Building[] buildingarray = new Building[maxbuildings];
        public float camdist;
        /// <summary>
        /// A 1000 by 1000 grid of building indices, one cell per world unit, covering x and z from
        /// -500 to 499. A cell holds the index of the building stamped there last, or 0.
        /// </summary>
        public static int[] inside = new int[1000000];
        public static float scale = 1f;
        public Vector3 rangepos;
        public Model model;
        public Model lod;
        public static Model cmodel;

        /// <summary>
        /// Vertex positions read from the building's obj file, used for the footprint centre and
        /// the inside grid.
        /// </summary>
        public UnitVertices vertices;

        public static Texture2D cdiffuse;
        /// <summary>
        /// Non-zero when the building is selected. updatebuildings, draw and the two-argument
        /// IsCategoryAlive read it.
        /// </summary>
        public int selected = 0;

        public Texture2D diffuse;
        public Texture2D specular;
        public Texture2D noisetex;
        public Shader shader;
        /// <summary>
        /// Centre of the model's footprint in model units, the midpoint of its x and z extents.
        /// draw multiplies it by the draw scale to place the marker.
        /// </summary>
        public float offx;
        public float offz;
        public static Shader cshader;

        public static int cshadertex0;
        public static int cmodelMatrix;
        public static int cprojectionMatrix;
        public static int cviewMatrix;
        public static int cflag;

        public int category;
        /// <summary>
        /// There is no constant for 5. A slot built with 5 is also a power generator and is given
        /// category 9, so category lookups only ever see 9.
        /// </summary>
        public const int POWERGENERATOR = 9;
        public const int SCIENCEFACILITY = 8;
        public const int ENGINEERING = 7;
        public const int RADAR = 6;
        public const int BARRACKS = 4;
        public const int AIRTRAFFICCONTROL = 3;
        public const int HEAVYVEHICLES = 2;
        public const int SPACECOMMS = 1;
        /// <summary>
        /// Counted down by ship.delta in updatebuildings while positive.
        /// </summary>
        public float strucktime;


        public int drawn;
        public string objfile;
        public string texfile;
        public string specfile;

        /// <summary>
        /// Rebuilt every updatebuildings call: 0 when no standing building is selected, otherwise
        /// the category of the selected standing building with the highest slot index.
        /// </summary>
        public static int categoryselected = 0;
        public string name;
        public float x;
        public float y;
        public float z;
        public Matrix4x4 transform;
        public int transformset;
        public int shadertex0;
        public int envmapping;
        public int healy;
        public int muzzle;
        public int ambientocclusion;
        public int shadertex1;
        public int shadertex2;
        public int modelMatrix;
        public int projectionMatrix;
        public int viewMatrix;
        public int eyepos;
        public int groundfog;
        public int glow;
        public int foga;
        public int fogr;
        public int fogg;
        public int fogb;


        public int shadow;
        public int night;
        /// <summary>
        /// ohp holds the hp seen on the last update. hp at or below 0 while ohp is still above 0
        /// marks the frame of destruction.
        /// </summary>
        public float hp;
        public float ohp;
        public float basehp;
        public float capacity;
        /// <summary>
        /// While 0 or more it grows each update. Past 50 it is parked at -1. Since it starts at 0,
        /// each building's bar runs once after it is built.
        /// </summary>
        public float healingbary;

       

        /// <summary>
        /// Slot index i picks the texture set, the name, the model files and the grid position.
        /// Index 0 is left with no model or shader but still gets hp 175.
        /// </summary>
        public Building(int i)
        {

           

            hp = 175;
            basehp = hp;
            capacity = 5f;

      
            if (i == 0) //Not Assigned
            {
               
            }
            else
            {
                // Only slot 1 loads the grime texture and later slots reuse it, so slot 1 must be
                // built before any higher slot, as initbuildings does by building in index order.
                if (i == 1)//First Building
                {
                    noisetex = Raylib.LoadTexture("media/fx/grime.png");
                    UnloadHelper.AddTexture(noisetex);
                }
                else
                {
                    noisetex = buildingarray[1].noisetex;
                }

                // type picks one of three shared texture sets (bld-01 to bld-03), while i picks
                // the model file. For example slots 3, 4, 5 and 8 all use the type 2 textures.
                int type = 0;
                switch (i)
                {
                    case SPACECOMMS:
                        {
                            type = 1;
                            name = "Space Comms and Factory";
                            break;
                        }
                    case HEAVYVEHICLES:
                        {
                            type = 1;
                            name = "Heavy Vehicle Factory";
                            break;
                        }
                    case AIRTRAFFICCONTROL:
                        {
                            type = 2;
                            name = "Air Traffic Control";
                            break;
                        }
                    case BARRACKS:
                        {
                            type = 2;
                            name = "Infantry Barracks";
                            break;
                        }
                    // Slot 5 uses the type 2 textures while slot 9, the other power generator,
                    // uses type 3.
                    case 5:
                        {
                            type = 2;
                            name = "Power Generator";
                            break;
                        }
                    case RADAR:
                        {
                            type = 1;
                            name = "Radar and Comms";
                            break;
                        }
                    case ENGINEERING:
                        {
                            type = 3;
                            name = "Engineering Bay";
                            break;
                        }
                    case SCIENCEFACILITY:
                        {
                            type = 2;
                            name = "Science Facility";
                            break;
                        }
                    case POWERGENERATOR:
                        {
                            type = 3;
                            name = "Power Generator";
                            break;
                        }
                }

                category = i;
                // Folds slot 5 into the power generator category.
                if (category == 5)
                {
                    category = POWERGENERATOR;
                }
                // Texture and model paths are built from the digits, e.g. slot 6 (type 1) gives
                // "bld-01-blue.png" and "bld-06-Constr-levels_obj.obj".
                diffuse = Raylib.LoadTexture("media/buildings/bld-0" + type + "-blue.png");
                UnloadHelper.AddTexture(diffuse);
                specular = Raylib.LoadTexture("media/buildings/bld-0" + type + "-spec.png");
                UnloadHelper.AddTexture(specular);
                model = Raylib.LoadModel("media/buildings/bld-0" + i + "-Constr-levels_obj.obj");
                lod = Raylib.LoadModel("media/buildings/bld-0" + i + "-lod.obj");
                vertices = new UnitVertices("media/buildings/bld-0" + i + "-Constr-levels_obj.obj", 0, 0);
                texfile = "media/buildings/bld-0" + type + "-blue.png";
                specfile = "media/buildings/bld-0" + type + "-spec.png";
                objfile = "media/buildings/bld-0" + i + "-Constr-levels_obj.obj";
                // Finds the x and z extents of the vertices to centre the marker. For example, x
                // from -2 to 4 gives offx = 0.5 * (-2 + 4) = 1.
                if (vertices != null)
                {
                    if (vertices.Vertices != null)
                    {
                        float count = 0;
                        // The starting extremes assume every vertex lies within ±10000 in x and z.
                        float minx = 10000;
                        float maxx = -10000;
                        float minz = 10000;
                        float maxz = -10000;

                        for (int pointnow = 0; pointnow < vertices.Vertices.Length; pointnow++)
                        {
                            count++;
                            if (vertices.Vertices[pointnow].X > maxx)
                            {
                                maxx = vertices.Vertices[pointnow].X;
                            }
                            if (vertices.Vertices[pointnow].Z > maxz)
                            {
                                maxz = vertices.Vertices[pointnow].Z;
                            }
                            if (vertices.Vertices[pointnow].X < minx)
                            {
                                minx = vertices.Vertices[pointnow].X;
                            }
                            if (vertices.Vertices[pointnow].Z < minz)
                            {
                                minz = vertices.Vertices[pointnow].Z;//The marker is off centre somehow
                            }
                        }
                        // With no vertices, offx and offz stay 0 and the marker sits at the
                        // building's origin.
                        if (count > 0)
                        {
                            offx = 0.5f * (minx + maxx);
                            offz = 0.5f * (minz + maxz);
                        }
                    }
                }


                UnloadHelper.AddModel(model);
                UnloadHelper.AddModel(lod);
                // Each building loads its own copy of the shader, so uniform locations are stored
                // per instance.
                if (useshader != 0)
                {
                    shader = Raylib.LoadShader("media/shaders/basicvertexshaderwithextras.vs",
                                               "media/shaders/diffusespecularpixelshader_withambientoption_a.fs");
                    var ssl = Raylib.GetShaderLocation(shader, "debuglighting");
                    int tem = Program.debuglighting;
                    unsafe
                    {
                        Raylib.SetShaderValueV(shader, ssl, &tem, ShaderUniformDataType.Int, 1);
                    }
                    UnloadHelper.AddShader(shader);
                    shadertex0 = Raylib.GetShaderLocation(shader, "texture0");
                    shadertex1 = Raylib.GetShaderLocation(shader, "texture1");
                    shadertex2 = Raylib.GetShaderLocation(shader, "texture2");
                    modelMatrix = Raylib.GetShaderLocation(shader, "modelMatrix");
                    projectionMatrix = Raylib.GetShaderLocation(shader, "projectionMatrix");
                    viewMatrix = Raylib.GetShaderLocation(shader, "viewMatrix");
                    eyepos = Raylib.GetShaderLocation(shader, "eyepos");
                    shadow = Raylib.GetShaderLocation(shader, "shadow");
                    ambientocclusion = Raylib.GetShaderLocation(shader, "ambientocclusion");
                    groundfog = Raylib.GetShaderLocation(shader, "groundfog");
                    envmapping = Raylib.GetShaderLocation(shader, "debugenvmapping");
                    healy = Raylib.GetShaderLocation(shader, "healy");
                    muzzle = Raylib.GetShaderLocation(shader, "muzzle");
                    fogr = Raylib.GetShaderLocation(shader, "fogr");
                    fogg = Raylib.GetShaderLocation(shader, "fogg");
                    fogb = Raylib.GetShaderLocation(shader, "fogb");
                    foga = Raylib.GetShaderLocation(shader, "foga");
                    glow = Raylib.GetShaderLocation(shader, "glow");
                    night = Raylib.GetShaderLocation(shader, "night");
                    unsafe
                    {
                        // Both the full model and the lod share one shader and the same three
                        // textures: diffuse as albedo, specular in the metalness slot and the
                        // grime texture in the normal slot, matching texture0, texture1 and
                        // texture2 below.
                        model.Materials->Shader = shader;
                        Raylib.SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, diffuse);
                        Raylib.SetMaterialTexture(model.Materials, MaterialMapIndex.Metalness, specular);
                        Raylib.SetMaterialTexture(model.Materials, MaterialMapIndex.Normal, noisetex);
                        lod.Materials->Shader = shader;
                        Raylib.SetMaterialTexture(lod.Materials, MaterialMapIndex.Albedo, diffuse);
                        Raylib.SetMaterialTexture(lod.Materials, MaterialMapIndex.Metalness, specular);
                        Raylib.SetMaterialTexture(lod.Materials, MaterialMapIndex.Normal, noisetex);
                    }
                    Raylib.SetShaderValueTexture(shader, shadertex0, diffuse);
                    Raylib.SetShaderValueTexture(shader, shadertex1, specular);
                    Raylib.SetShaderValueTexture(shader, shadertex2, noisetex);
                }
                // Lays slots 1 to 9 on a 3 by 3 grid 110 units apart. Columns come from (i - 1) %
                // 3 and rows from (i - 1) / 3. Slot 1 sits at (-110, -130), slot 5 at (0, -20) and
                // slot 9 at (110, 90).
                y = 0;
                x = 110 * (((i - 1) % 3) - 1);
                z = 110 * (((i - 1 - ((i - 1) % 3)) / 3)) - 130;//Stack def
            }
        }

        

        /// <summary>
        /// Returns the building index stamped in the grid cell under (x, z), or 0 when the point
        /// lies outside the grid. An empty cell also returns 0, so slot 0 can't be told apart from
        /// no building.
        /// </summary>
        public static int IsInside(float x, float z)
        {
            // The cast truncates toward zero, so x = -0.5 and x = 0.7 both land in column 500. For
            // example, (-110, -130) maps to column 390, row 370 and cell 390 + 370000.
            int posx = (int)x + 500;
            int posz = (int)z + 500;
            if (posx >= 0 && posz >= 0 && posx < 1000 && posz < 1000)
            {
                return inside[posx + 1000 * posz];
            }
            return 0;
        }


        /// <summary>
        /// Stamps building i into the grid at its own position and under each of its scaled
        /// vertices. It reads buildingarray[i], so the slot must already exist, and a later call
        /// overwrites cells an earlier one set. Only vertex cells are marked, not the area between
        /// them.
        /// </summary>
        public static void SetInside(int i, float x, float z)
        {
            int posx = (int)x + 500;
            int posz = (int)z + 500;
            // If the building's own position is off the grid, none of its vertices are stamped
            // either.
            if (posx >= 0 && posz >= 0 && posx < 1000 && posz < 1000)
            {
                inside[posx + 1000 * posz] = i;

                var vertices = buildingarray[i].vertices;
                // 2.55 * 2.5 = 6.375, the same scale draw uses, so the stamped cells line up with
                // the drawn model.
                float wid = 2.55f * 2.5f;
                var pos = new Vector3(buildingarray[i].x, buildingarray[i].y, buildingarray[i].z);
                if (vertices != null)
                {
                    if (vertices.Vertices != null)
                    {
                        for (int pointnow = 0; pointnow < vertices.Vertices.Length; pointnow++)
                        {
                            var p = vertices.Vertices[pointnow];
                            // The rotation angle is 0, so the vertex keeps its orientation,
                            // matching draw, which also uses angle 0.
                            p = Raymath.Vector3RotateByAxisAngle(p, new Vector3(0, 1, 0), 0);
                            p = Raymath.Vector3Scale(p, wid);
                            p = Raymath.Vector3Add(p, pos);

                            posx = (int)p.X + 500;
                            posz = (int)p.Z + 500;
                            if (posx >= 0 && posz >= 0 && posx < 1000 && posz < 1000)
                            {
                                inside[posx + 1000 * posz] = i;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Maps a category number to its display name. 5 and 9 both give "Power Generator".
        /// </summary>
        public static string CategoryName(int c)
        {


            string part = "";

            switch (c)
            {
                case SPACECOMMS:
                    {
                        part = "Space Comms and Factory";
                        break;
                    }
                case HEAVYVEHICLES:
                    {
                        part = "Heavy Vehicle Factory";
                        break;
                    }
                case AIRTRAFFICCONTROL:
                    {
                        part = "Air Traffic Control";
                        break;
                    }
                case BARRACKS:
                    {
                        part = "Infantry Barracks";
                        break;
                    }
                case 5:
                    {
                        part = "Power Generator";
                        break;
                    }
                case RADAR:
                    {
                        part = "Radar and Comms";
                        break;
                    }
                case ENGINEERING:
                    {
                        part = "Engineering Bay";
                        break;
                    }
                case SCIENCEFACILITY:
                    {
                        part = "Science Facility";
                        break;
                    }
                case POWERGENERATOR:
                    {
                        part = "Power Generator";
                        break;
                    }
            }




            if (part != "")
            {
                return part;
            }
            // Any number without a case, 0 included, returns "(error)".
            return "(error)";
        }

        /// <summary>
        /// Counts standing buildings (hp above 0) of category c over every slot, slot 0 included.
        /// Every slot must be filled, so this is only valid after initbuildings.
        /// </summary>
        public static int QtyCategoryAlive(int c)
        {
            int qty = 0;
            for (int i = 0; i < maxbuildings; i++)
            {
                if (buildingarray[i].hp > 0)
                {
                   
                    if (buildingarray[i].category == c)
                    {
                        qty += 1;
                    }
                }
            }

            return qty;
        }

        /// <summary>
        /// Returns 1 as soon as one standing building of category c is found, otherwise 0.
        /// </summary>
        public static int IsCategoryAlive(int c)
        {
            for (int i = 0; i < maxbuildings; i++)
            {
                if (buildingarray[i].hp > 0)
                {
                   

                    if (buildingarray[i].category == c)
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Like the one-argument form, but the building's selected value must also equal s, so s =
        /// 0 finds an unselected one.
        /// </summary>
        public static int IsCategoryAlive(int c,int s)
        {
            for (int i = 0; i < maxbuildings; i++)
            {
                if (buildingarray[i].hp > 0)
                {
                   

                    if (buildingarray[i].category == c && buildingarray[i].selected == s)
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Per-frame pass over all slots: standing buildings get timers, damage effects and radar
        /// tracking, and a building whose hp has just reached 0 gets its one-time death effects.
        /// radardamage is clamped to 0..1 at the end.
        /// </summary>
        public static void updatebuildings()
        {
            
            changed = 0;
            frame++;
            categoryselected = 0;
            for (int i = 0; i < maxbuildings; i++)
            {
                if (buildingarray[i].hp > 0)
                {
                    // Advances by ship.delta * 0.25 per call, so going from 0 past 50 takes a
                    // total delta of just over 200.
                    if (buildingarray[i].healingbary >= 0)
                    {
                        buildingarray[i].healingbary += ship.delta * 0.25f;
                        if (buildingarray[i].healingbary > 50)
                        {
                            buildingarray[i].healingbary = -1;
                        }
                    }
                    if (Program.damagelevel > 0)
                    {
                        // The +1 keeps the division defined if basehp is 0. At full health (175 of
                        // 175) amount is about 0.994.
                        float amount = buildingarray[i].hp / (buildingarray[i].basehp + 1);
                        if (amount < 0.8)
                        {

                            // c is uniform in [0, 0.75), so buildings with amount 0.75 or more
                            // never smoke. At hp 87.5, amount = 87.5 / 176 ≈ 0.497, so an
                            // explosion fires in about (0.75 - 0.497) / 0.75 ≈ 34% of frames, and
                            // the rate rises as hp falls.
                            float c = (float)ship.random.NextDouble();
                            c *= 0.75f;

                            if (c > amount)
                            {
                                // Random.Next excludes its upper bound: offsets run from -50 to
                                // 49, heights from 5 to 24, and sizes Next(3, 8) * 0.3 from 0.9 to
                                // 2.1.
                                explosion.createexplosiononground(buildingarray[i].x + ship.random.Next(-50, 50),
                                                                   ship.random.Next(5, 25),
                                                                   buildingarray[i].z + ship.random.Next(-50, 50),
                                                                    ship.random.Next(3, 8) * 0.3f);
                                // About a 5% chance (0 to 4 out of 0 to 99) that the explosion
                                // also throws light debris.
                                if (ship.random.Next(0, 100) < 5)
                                {
                                    debris.LightDebrisExplosion(buildingarray[i].x + ship.random.Next(-50, 50),
                                                                   buildingarray[i].y + ship.random.Next(-50, 50),
                                                                   buildingarray[i].z + ship.random.Next(-50, 50),
                                                                   1 + (float)ship.random.NextDouble() * 2);
                                }
                            }
                        }
                    }
                    if (buildingarray[i].selected != 0)
                    {
                        categoryselected = buildingarray[i].category;
                    }
                    // Recorded only while standing, so ohp keeps the last positive hp until the
                    // death branch clears it.
                    buildingarray[i].ohp = buildingarray[i].hp;
                    if (buildingarray[i].strucktime > 0)
                    {
                        buildingarray[i].strucktime -= ship.delta;
                    }
                    // Radar damage is 1 minus the health fraction, e.g. hp 105 of 175 gives 0.4.
                    // Values outside 0..1 are clamped after the loop.
                    if (buildingarray[i].category == RADAR)//radar desamge
                    {
                        var old = GameUI.radardamage;
                        GameUI.radardamage = 1f - buildingarray[i].hp / buildingarray[i].basehp;
                        var before = (int)(old * 10);
                        var after = (int)(GameUI.radardamage * 10);
                        // Damage is compared in tenths, truncated toward zero. The sound plays
                        // only when the tenth drops, e.g. 0.35 to 0.28 gives 3 to 2, and not while
                        // damage stays within one tenth.
                        if (before != after && after < before)
                        {
                            Audio.PlayUnitSound(1, Audio.LOSINGRADAR);//char
                        }
                    }
                }
                else
                {
                    // ohp is set to 0 right after, so score, debris, shake and sound happen once
                    // per destruction.
                    if (buildingarray[i].ohp > 0)
                    {
                        changed = 1;
                        Scoring.addtoscore(Scoring.BUILDINGDIE);
                        buildingarray[i].ohp = 0;
                        // Called twice with -1 and the slot index to double the debris burst.
                        debris.DebrisExplosion(-1, i);
                        debris.DebrisExplosion(-1, i);
                        //creates and extra explosion once die 
                        Program.camerashake = Program.maxcamshake;
                        //camera shakes once die
                        switch (buildingarray[i].category)
                        {
                            // Radar and science facility have no case here, so their destruction
                            // plays no loss sound.
                            case AIRTRAFFICCONTROL:
                                {
                                    Audio.PlayUnitSound(1, Audio.LOSTAIR);//char
                                    break;
                                }
                            case ENGINEERING:
                            case HEAVYVEHICLES:
                            case SPACECOMMS:
                                {
                                    Audio.PlayUnitSound(1, Audio.LOSTFACTORY);//char
                                    break;
                                }
                            case BARRACKS:
                                {
                                    Audio.PlayUnitSound(1, Audio.LOSTBARRACKS);
                                    break;
                                }
                            case POWERGENERATOR:
                                {
                                    Audio.PlayUnitSound(1, Audio.LOSTPOWER);
                                    break;
                                }
                        }
                        //death sounds
                    }
                    // A destroyed radar keeps the radar display fully damaged every frame.
                    if (buildingarray[i].category == RADAR)//radar desamge
                    {
                        GameUI.radardamage = 1;
                    }
                }
            }

            if (GameUI.radardamage < 0)
            {
                GameUI.radardamage = 0;
            }
            if (GameUI.radardamage > 1)
            {
                GameUI.radardamage = 1;
            }

        }
        // the standing buildings (0 is not assigned) at the scale RTSInput picks them by, and the base marker of a selected one
        public static void draw(Camera3D camera)
        {
            // 6.375 is the same factor as wid in SetInside, so the drawn model matches the stamped
            // grid cells.
            float sc = 6.375f;
            // The marker shader gets its camera uniforms once per frame, before any marker is
            // drawn. The -1 arguments are passed where the marker shader has no matching uniform
            // location stored.
            Ground.setuniforms(cshader, camera, cviewMatrix, cprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, -1);
            // Starts at 1 because slot 0 has no model or shader.
            for (int i = 1; i < maxbuildings; i++)
            {
                Building b = buildingarray[i];
                if (b.hp <= 0)
                {
                    continue;
                }
                Ground.setuniforms(b.shader, camera, b.viewMatrix, b.projectionMatrix, b.eyepos, b.groundfog, b.fogr, b.fogg, b.fogb, b.foga, b.night, -1, b.ambientocclusion);
                // Always draws the full model at angle 0; the lod model is loaded but not used
                // here.
                Ground.drawmodel(b.model, b.shader, b.modelMatrix, Ground.transform(new Vector3(b.x, b.y, b.z), 0, sc), Color.White);
                if (b.selected != 0)
                {
                    // The footprint centre is scaled by sc so the marker sits under the drawn
                    // model. y = 0.01 lifts it just above the ground plane.
                    Ground.drawmodel(cmodel, cshader, cmodelMatrix, Ground.transform(new Vector3(b.x + b.offx * sc, 0.01f, b.z + b.offz * sc), 0, sc), Color.White);
                }
            }
        }

        /// <summary>
        /// Reallocates the building array and builds every slot. It must run before
        /// updatebuildings, draw or any category query, since those read every slot.
        /// </summary>
        public static void initbuildings()
        {
            // Loads the marker first so its shader and model exist before draw runs.
            PrepareCircle();
            
            buildingarray = new Building[maxbuildings];
            for (int i = 0; i < maxbuildings; i++)
            {
                // Ascending order matters: slot 1 loads the grime texture that slots 2 to 9 copy
                // from buildingarray[1].
                buildingarray[i] = new Building(i);
                // Runs right after each slot is built, since SetInside reads that slot. Slot 0 has
                // no vertices and only stamps 0 at its own origin.
                SetInside(i, buildingarray[i].x, buildingarray[i].z);
                GameUI.Loading("Please Wait....Loading.....FX", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 5);
            }


        }


    }

    /// <summary>
    /// A fixed pool of obstacles. Even slots are tank traps and odd slots razor wire, and each kind
    /// shares one model, shader and texture pair.
    /// </summary>
    class Obstacle
    {
        public int drawn;
        /// <summary>
        /// Set to 1 by every createobstacle call.
        /// </summary>
        public static int any = 0;
        public float distfromedge;
        public static int useshader = 1;
        public Model model;
        public static int maxobstacles = 500;
        /// <summary>
        /// Slots never go away. A slot counts as in use while hp &gt; 0 and y &gt; 0, and
        /// createobstacle brings free ones back.
        /// </summary>
        public static Obstacle[] obstaclearray = new Obstacle[maxobstacles];
        /// <summary>
        /// Pool indices in draw order: all even slots, then all odd slots, so each kind is drawn in
        /// one run.
        /// </summary>
        public static int[] orderarray = new int[maxobstacles];
        public Texture2D diffuse;
        public Texture2D specular;
        public Shader shader;
        public float angle;
        public int razorwire;
        public int tanktrap;
        public static float scale = 1f;
        public int inview;

        public float x;
        public float y;
        public float z;
        public int sectorx;
        public int sectorz;
        public Vector3 position;
        public Matrix4x4 transform;
        public int transformset;
        public string objfile;
        public string texfile;
        public string specfile;
        public int shadertex0;
        public int envmapping;
        public int healy;
        public int muzzle;
        public int ambientocclusion;
        public int shadertex1;
        public int modelMatrix;
        public int projectionMatrix;
        public int viewMatrix;
        public int eyepos;
        public int shadow;
        public int glow;
        public int night;
        public int groundfog;
        public int foga;
        public int fogr;
        public int fogg;
        public int fogb;
        public int hp;
        public int basehp;
        /// <summary>
        /// Reactivates the first free slot whose kind matches otype: an odd otype picks razor wire
        /// and an even one a tank trap. If every matching slot is busy, or otype is negative (its
        /// remainder is 0 or -1, never 1), nothing is placed.
        /// </summary>
        public static void createobstacle(float x, float y, float z, int otype)
        {
            any = 1;
            for (int i = 0; i < maxobstacles; i++)
            {
                // A slot is free when its hp is used up or it has been put at or below ground.
                // Kind is taken from the slot's flags, so only slots of the matching parity are
                // considered.
                if ((obstaclearray[i].hp <= 0 || obstaclearray[i].y <= 0) && ((obstaclearray[i].razorwire == 1 && otype % 2 == 1) || (obstaclearray[i].tanktrap == 1 && otype % 2 == 0)))
                {
                    obstaclearray[i].transformset = 0;
                    obstaclearray[i].x = x;
                    // A height above 0 is what draw and the free-slot test treat as active. The
                    // stored position vector keeps y at 0.
                    obstaclearray[i].y = 0.01f;
                    obstaclearray[i].z = z;
                    obstaclearray[i].sectorx = Program.GetSectorX(x, z);
                    obstaclearray[i].sectorz = Program.GetSectorZ(x, z);
                    obstaclearray[i].position = new Vector3(x, 0, z);
                    obstaclearray[i].inview = 1;
                    // A random yaw in [0, 4π), which covers every direction.
                    obstaclearray[i].angle = (float)ship.random.NextDouble() * 3.14159f * 4f;
                    // Restores full health: 150 for a tank trap, 10 for razor wire.
                    obstaclearray[i].hp = obstaclearray[i].basehp;

                    return;
                }
            }
        }


        /// <summary>
        /// obstype 1 makes razor wire and any other value a tank trap. The slot starts with hp 0,
        /// so it is free and not drawn until createobstacle uses it.
        /// </summary>
        public Obstacle(int i, int obstype)
        {
            hp = 0;
            basehp = 150;
            tanktrap = 1;
            if (obstype == 1)
            {
                razorwire = 1;
                tanktrap = 0;
                basehp = 10;

            }

            // Looks through the lower slots for one of the same kind and shares its model, shader,
            // textures and file names. This needs slots 0 to i-1 built first, so only the first
            // slot of each kind loads resources.
            int found = 0;
            for (int e = 0; e < i; e++)
            {
                if (obstaclearray[e].tanktrap == tanktrap && obstaclearray[e].razorwire == razorwire)
                {
                    if (e < i)
                    {
                        found = 1;

                    }
                }

                if (found == 1)
                {
                    diffuse = obstaclearray[e].diffuse;
                    specular = obstaclearray[e].specular;
                    model = obstaclearray[e].model;
                    shader = obstaclearray[e].shader;
                    texfile = obstaclearray[e].texfile;
                    specfile = obstaclearray[e].specfile;
                    objfile = obstaclearray[e].objfile;
                    break;
                }
            }


            // Loads resources for the first slot of each kind.
            if (found == 0)
            {
                //Normal vertex object file + Specular map file
                if (razorwire == 1)
                {
                    // Razor wire uses the program-wide texture atlas, so only its model and shader
                    // are registered with UnloadHelper here.
                    diffuse = Program.atlas_diffuse;
                    specular = Program.atlas_specular;
                    model = Raylib.LoadModel("media/obstacles/_razorwire.obj");
                    UnloadHelper.AddModel(model);
                    shader = Raylib.LoadShader("media/shaders/basicvertexshaderwithextras.vs",
                                               "media/shaders/diffusespecularpixelshader_withambientoption_a.fs");
                    var ssl = Raylib.GetShaderLocation(shader, "debuglighting");
                    int tem = Program.debuglighting;
                    unsafe
                    {
                        Raylib.SetShaderValueV(shader, ssl, &tem, ShaderUniformDataType.Int, 1);
                    }
                    UnloadHelper.AddShader(shader);
                    objfile = "media/obstacles/razorwire.obj";
                    texfile = "media/obstacles/razorwire.png";
                    specfile = "media/obstacles/razorwire_spec.png";

                }
                else
                {
                    diffuse = Raylib.LoadTexture("media/obstacles/tanktrap.png");
                    UnloadHelper.AddTexture(diffuse);
                    specular = Raylib.LoadTexture("media/obstacles/tanktrap_spec.png");
                    UnloadHelper.AddTexture(specular);
                    model = Raylib.LoadModel("media/obstacles/_tanktrap.obj");
                    UnloadHelper.AddModel(model);
                    shader = Raylib.LoadShader("media/shaders/basicvertexshaderwithextras.vs",
                                              "media/shaders/diffusespecularpixelshader_withambientoption_a.fs");
                    var ssl = Raylib.GetShaderLocation(shader, "debuglighting");
                    int tem = Program.debuglighting;
                    unsafe
                    {
                        Raylib.SetShaderValueV(shader, ssl, &tem, ShaderUniformDataType.Int, 1);
                    }
                    UnloadHelper.AddShader(shader);
                    objfile = "media/obstacles/tanktrap.obj";
                    texfile = "media/obstacles/tanktrap.png";
                    specfile = "media/obstacles/tanktrap_spec.png";
                }
            }

            // Looked up again for every slot. Since slots of a kind share one shader, every slot
            // of that kind ends up with the same locations.
            shadertex0 = Raylib.GetShaderLocation(shader, "texture0");
            shadertex1 = Raylib.GetShaderLocation(shader, "texture1");
            modelMatrix = Raylib.GetShaderLocation(shader, "modelMatrix");
            projectionMatrix = Raylib.GetShaderLocation(shader, "projectionMatrix");
            viewMatrix = Raylib.GetShaderLocation(shader, "viewMatrix");
            eyepos = Raylib.GetShaderLocation(shader, "eyepos");
            shadow = Raylib.GetShaderLocation(shader, "shadow");
            ambientocclusion = Raylib.GetShaderLocation(shader, "ambientocclusion");
            groundfog = Raylib.GetShaderLocation(shader, "groundfog");
            envmapping = Raylib.GetShaderLocation(shader, "debugenvmapping");
            healy = Raylib.GetShaderLocation(shader, "healy");
            muzzle = Raylib.GetShaderLocation(shader, "muzzle");
            fogr = Raylib.GetShaderLocation(shader, "fogr");
            fogg = Raylib.GetShaderLocation(shader, "fogg");
            fogb = Raylib.GetShaderLocation(shader, "fogb");
            foga = Raylib.GetShaderLocation(shader, "foga");
            glow = Raylib.GetShaderLocation(shader, "glow");
            night = Raylib.GetShaderLocation(shader, "night");
            unsafe
            {
                // Slots of a kind share one Model, so this and the texture uniforms below are set
                // again on the same objects for each slot.
                model.Materials->Shader = shader;
            }
            Raylib.SetShaderValueTexture(shader, shadertex0, diffuse);
            Raylib.SetShaderValueTexture(shader, shadertex1, specular);
        }

        // the razor wire and tank traps in use (hp > 0 and not ruined below ground)
        public static void draw(Camera3D camera)
        {
            for (int i = 0; i < 2; i++) // the two kinds share a shader each
            {
                // Slot 0 is a tank trap and slot 1 razor wire, so setting camera uniforms on these
                // two shaders covers every obstacle.
                Obstacle o = obstaclearray[i];
                Ground.setuniforms(o.shader, camera, o.viewMatrix, o.projectionMatrix, o.eyepos, o.groundfog, o.fogr, o.fogg, o.fogb, o.foga, o.night, -1, o.ambientocclusion);
            }
            for (int j = 0; j < maxobstacles; j++)
            {
                // Goes through orderarray so that all tank traps are drawn before any razor wire,
                // with each model drawn at its own angle and the shared static scale.
                Obstacle o = obstaclearray[orderarray[j]];
                if (o.hp > 0 && o.y > 0)
                {
                    Ground.drawmodel(o.model, o.shader, o.modelMatrix, Ground.transform(new Vector3(o.x, o.y, o.z), o.angle, scale), Color.White);
                }
            }
        }

        /// <summary>
        /// Reallocates and builds the pool in ascending order, which the resource sharing in the
        /// constructor relies on, then fills orderarray.
        /// </summary>
        public static void initobstacles()
        {
            obstaclearray = new Obstacle[maxobstacles];
            for (int i = 0; i < maxobstacles; i++)
            {
                // i % 2 gives tank traps in even slots and razor wire in odd ones, matching the
                // parity test in createobstacle.
                obstaclearray[i] = new Obstacle(i, i % 2);
                if (i % 25 == 0)
                {
                    GameUI.Loading("Please Wait....Loading.....GROUND UNITS", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 2);
                }
            }

            // First pass (d = 0) takes the even slots and the second the odd ones, so
            // orderarray[0] = 0, orderarray[249] = 498, orderarray[250] = 1 and orderarray[499] =
            // 499, with a ending at 500.
            int a = 0;
            for (int d = 0; d < 2; d++)
            {
                for (int e = 0; e < maxobstacles; e++)
                {
                    if (e % 2 == d)
                    {
                        orderarray[a] = e;
                        a++;
                    }
                }
            }
        }



    }
}
