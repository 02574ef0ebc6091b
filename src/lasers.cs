/*
 * Keeps a fixed pool of projectile slots that serves space-battle lasers, beams and homing
 * rockets, as well as ground lasers and orbital bombardment shots. initlasers must run first: it
 * loads the two laser models and shaders and fills every slot of laserarray, which holds nulls
 * until then. Each create method claims the first slot whose lifetime is at or below zero and
 * returns at once; when no slot is free the shot is dropped, though any sound, spark or damage
 * issued before the search still happens. updatelasers moves every live slot once per call and
 * settles hits against ships, buildings and units. drawall draws the space shots (onground 0) and
 * drawground draws the rest (onground 1 or 2).
 */
using Raylib_cs;
using System;
using System.Numerics;

namespace game3d
{
    /// <summary>
    /// Each instance is one projectile slot. The static members hold the shared pool, the render
    /// resources and values that tune the next created shot.
    /// </summary>
    internal class lasers
    {
        /// <summary>
        /// Created in initlasers and used for ground-laser heading jitter and explosion scatter;
        /// the hit and chance rolls use ship.random instead.
        /// </summary>
        public static Random random;

        /// <summary>
        /// Set to 1 for shots aimed at buildings in orbitalbombardment and to SMOKETRAIL for ground
        /// lasers; the unit bombardment path leaves the value the slot already had.
        /// </summary>
        public int smoketrail;
        /// <summary>
        /// For space shots x, y, z are the integrated position, copied into position every update;
        /// for ground shots they keep only the launch point while position moves on.
        /// </summary>
        public float x;
        public float y;
        public float z;
	/// <summary>
	/// OFFX, OFFZ and STARTY shift the start of the next ground laser and of every space laser;
	/// creategroundlaser resets OFFX and OFFZ to 0 and STARTY and ENDY to 6 after using them, while
	/// createlaser reads them without resetting.
	/// </summary>
	public static float OFFX;
	public static float STARTY;
	public static float ENDY;
	public static float OFFZ;
        /// <summary>
        /// Per-update velocity for space shots, applied as v * delta. Ground shots get these set as
        /// well, but they move along direction instead.
        /// </summary>
        public float vx;
        public float vy;
        public float vz;
        /// <summary>
        /// The point used for drawing and for ground collision; for beams it is the start point
        /// scaled by 0.1.
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// Its meaning depends on the kind of shot: the beam's end point for beams, a unit heading
        /// for lasers and rockets, and a step of length 2.5 for ground and bombardment shots.
        /// </summary>
        public Vector3 direction;
        /// <summary>
        /// Selects the update and draw path: 0 is a space shot, 1 a ground laser, 2 an orbital
        /// bombardment shot.
        /// </summary>
        public int onground;
        /// <summary>
        /// The owning race for lasers, beams and ground shots; for rockets it holds the index of
        /// the target ship in ship.shiparray.
        /// </summary>
        public int race;
        /// <summary>
        /// A slot counts as free when this is at or below zero; updatelasers lowers it by delta
        /// each call and sets it to 0 on a hit.
        /// </summary>
        public float lifetime;
        public float damage;
        public int isbeam;
        public int isrocket;

	    /// <summary>
	    /// rmodel draws race 1 shots and gmodel draws every other race; drawall also uses
	    /// rmodel.Transform as the scratch matrix for both.
	    /// </summary>
	    public static Model rmodel;
	    public static Model gmodel;

	    /// <summary>
	    /// The r and g sets are two separate shader instances built from the same source files,
	    /// each with its own uniform locations, so their uniforms can be set apart.
	    /// </summary>
	    public static Texture2D rdiffuse;
	    public static Shader rshader;
	    public static int rshadertex0;
	    public static int rmodelMatrix;
	    public static int rprojectionMatrix;
	    public static int rviewMatrix;
	    public static int rambient;

	    public static Texture2D gdiffuse;
	    public static Shader gshader;
	    public static int gshadertex0;
	    public static int gmodelMatrix;
	    public static int gprojectionMatrix;
	    public static int gviewMatrix;
	    public static int gambient;

	    /// <summary>
	    /// Set to 0 at the start of each drawall call.
	    /// </summary>
	    public static int AMBIENT = 0;

        /// <summary>
        /// Pool size. laserarray is sized from this value in the static initializer, so changing it
        /// later does not resize the array.
        /// </summary>
        public static int maxlaser = 500;

        public static lasers[] laserarray = new lasers[maxlaser];

        /// <summary>
        /// Unsafe because it writes the shader through the model's Materials pointer. Uniform
        /// locations are looked up before SetShaderValueTexture needs them, and every model and
        /// shader is registered with UnloadHelper right after loading.
        /// </summary>
        public unsafe static void initlasers()
        {
            rmodel = Raylib.LoadModel("media/humaninfantry/_redlaser.obj"); UnloadHelper.AddModel(rmodel);
            gmodel = Raylib.LoadModel("media/humaninfantry/_greenlaser.obj"); UnloadHelper.AddModel(gmodel);

            rshader = Raylib.LoadShader("media/shaders/simpleshader.vs","media/shaders/simpleshader.fs"); UnloadHelper.AddShader(rshader);
            gshader = Raylib.LoadShader("media/shaders/simpleshader.vs","media/shaders/simpleshader.fs"); UnloadHelper.AddShader(gshader);

            // Both colours sample the shared atlas texture owned by Program; only the models
            // differ.
            rdiffuse = Program.atlas_diffuse;
            gdiffuse = Program.atlas_diffuse;

            rambient = Raylib.GetShaderLocation(rshader, "ambientocclusion");
            gambient = Raylib.GetShaderLocation(gshader, "ambientocclusion");

            rshadertex0 = Raylib.GetShaderLocation(rshader, "texture0");
            gshadertex0 = Raylib.GetShaderLocation(gshader, "texture0");

            rmodelMatrix = Raylib.GetShaderLocation(rshader, "modelMatrix");
            gmodelMatrix = Raylib.GetShaderLocation(gshader, "modelMatrix");

            rprojectionMatrix = Raylib.GetShaderLocation(rshader, "projectionMatrix");
            gprojectionMatrix = Raylib.GetShaderLocation(gshader, "projectionMatrix");

            rviewMatrix = Raylib.GetShaderLocation(rshader, "viewMatrix");
            gviewMatrix = Raylib.GetShaderLocation(gshader, "viewMatrix");

            // Binding the shader and albedo texture to the material lets DrawMesh in drawall and
            // drawground pick them up without passing them again.
            rmodel.Materials->Shader = rshader;
            Raylib.SetMaterialTexture(rmodel.Materials, MaterialMapIndex.Albedo, rdiffuse);

            gmodel.Materials->Shader = gshader;
            Raylib.SetMaterialTexture(gmodel.Materials, MaterialMapIndex.Albedo, gdiffuse);

            Raylib.SetShaderValueTexture(rshader, rshadertex0, rdiffuse);
            Raylib.SetShaderValueTexture(gshader, gshadertex0, gdiffuse);


            random = new Random();
            // Every slot starts with lifetime 0, so the whole pool is free at the start.
            for (int i=0;i< maxlaser; i++)
            {
                laserarray[i] = new lasers();
                laserarray[i].position = new Vector3(0, 0, 0);
                laserarray[i].direction = new Vector3(0, 0, 0);

                // Refreshes the loading screen every 25 slots: 20 times for 500 slots, at i = 0,
                // 25, …, 475.
                if (i%25==0)
                {
                    GameUI.Loading("Please Wait....Loading.....SPACE SHIPS", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 1);
                }
            }
        }



        /// <summary>
        /// A beam does not move (velocity 0). Its start goes into position scaled by 0.1, while
        /// direction stores the raw end point ex, ey, ez, which updatelasers tests against ship
        /// positions.
        /// </summary>
        public static void createbeam(float x,float y,float z, float ex,float ey,float ez,int race,float damage)
        {
// The chatter sound plays before the slot search, so it is heard even when the pool is full.
Audio.PlayUnitSound(Audio.PILOTCHATTER,Audio.PILOTCHATTER);
            for (int i=0;i<maxlaser;i++)
            {
                if (laserarray[i].lifetime <= 0)
                {
                    laserarray[i].onground = 0;
                    laserarray[i].isbeam = 1;
                    laserarray[i].isrocket = 0;
                    laserarray[i].x = x;
                    laserarray[i].y = y;
                    laserarray[i].z = z;
                    laserarray[i].vx = 0;
                    laserarray[i].vy = 0;
                    laserarray[i].vz = 0;
                    // Only the start is scaled here; the end point in direction is left unscaled.
                    laserarray[i].position = new Vector3(x * 0.1f, y * 0.1f, z * 0.1f);
                    laserarray[i].direction = new Vector3(ex, ey, ez);
                    laserarray[i].race = race;
                    laserarray[i].damage = damage;
                    // Lifetime 3: with delta 1 the beam is live for three updates and can do
                    // damage at most once, since a hit sets lifetime to 0.
                    laserarray[i].lifetime = 3;
                    return;
                }
            }
        }

        public static int SHOOTER_i = -1;

        /// <summary>
        /// Each call has a 2% chance to fire. It hits at most one target: the first building, or
        /// failing that the first eligible unit, that passes its chance roll and finds a free slot,
        /// because the method returns right after filling that slot.
        /// </summary>
        public static void orbitalbombardment()
        {
            // Returns on about 98% of calls, when NextDouble is above 0.02.
            if (ship.random.NextDouble() > 0.02) return;

            for (int i=0;i<Building.maxbuildings;i++)
            {
                // Each living building gets a 40% roll in index order; the first that wins it,
                // given a free slot, ends the call.
                if (Building.buildingarray[i].hp>0 && ship.random.NextDouble()<0.4)
                {
                    Vector3 bp = new Vector3(Building.buildingarray[i].x, Building.buildingarray[i].y, Building.buildingarray[i].z);
                    // The shot starts 1500 units from the target, since the offset (-1000, 1000,
                    // -500) has length sqrt(1000²+1000²+500²) = 1500. The heading is then (1000,
                    // -1000, 500)/1500 * 2.5 ≈ (1.67, -1.67, 0.83).
                    Vector3 ppos = Raymath.Vector3Add(bp, new Vector3(-1000, 1000, -500));
                    Vector3 dir = Raymath.Vector3Scale(Raymath.Vector3Normalize(Raymath.Vector3Subtract(bp, ppos)), 2.5f);

                    // Damage is dealt at launch rather than on impact, and before the slot search,
                    // so a building still loses 4 hp when no slot is free; the loop then goes on
                    // to the next building.
                    Building.buildingarray[i].hp -= 4;
                    // Clamps hp to 0 and raises the loss message, sounds and voice alert once hp
                    // reaches 0 or below.
                    if (Building.buildingarray[i].hp <= 0)
                    {
                        Building.buildingarray[i].hp = 0;
                        GameUI.msgtime = 120;
                        GameUI.msg = "Building Lost";
                        Audio.Notification();
                        // The death sound is attenuated by distance to the building, and
                        // distance_multiplier is then put back to 1.0 so later sounds play at full
                        // level.
                        Audio.CalculateDistanceMultiplier(Program.demomode, Building.buildingarray[i].x, Building.buildingarray[i].y, Building.buildingarray[i].z);
                        Audio.Building_Death();
                        Audio.VoiceNotify(Audio.ALERT_BUILDINGLOST);
                        Audio.distance_multiplier = 1.0f;

                        // A portrait message already showing is not replaced.
                        if (GameUI.portraitmsg == "")
                        {
                            GameUI.portraittime = 360;
                            GameUI.portraitmsg = "Building Lost";
                            GameUI.portraiton = GameUI.waveportraitid;
                        }
                    }
                    Building.buildingarray[i].strucktime = 75;

                    for (int j = 0; j < maxlaser; j++)
                        {
                            if (laserarray[j].lifetime <= 0)
                            {
                                laserarray[j].onground = 2;

                                laserarray[j].smoketrail = 1;
    
                                laserarray[j].isbeam = 0;
                                laserarray[j].isrocket = 0;
                                laserarray[j].x = ppos.X;
                                laserarray[j].y = ppos.Y;
                                laserarray[j].z = ppos.Z;
                                laserarray[j].vx = dir.X;
                                laserarray[j].vy = dir.Y;
                                laserarray[j].vz = dir.Z;
                                laserarray[j].position = ppos;
                                laserarray[j].direction = dir;
                                laserarray[j].race = 2;
                                laserarray[j].damage = 5;
                                // Lifetime 2000 far exceeds the flight time. updatelasers moves
                                // ground shots by direction * 3, which is 7.5 units per call, so a
                                // target at y 0 is reached after about 200 calls; the shot then
                                // ends when its Y drops below -10, which takes (1000 + 10) / 5 =
                                // 202 calls.
                                laserarray[j].lifetime = 2000;


                            return;
                        }
                    }

                }
            }


            for (int i = 0; i < Unit.maxunits; i++)
            {
                // Only living race 1 units are targeted. The hit chance is 0.05 * (shiptype %
                // 10)²: shiptype 3 gives 0.45, shiptype 4 gives 0.8, shiptype 5 or higher
                // remainder exceeds 1 and always hits, and a remainder of 0 never does.
                if (Unit.unitarray[i].hp > 0 && ship.random.NextDouble() < 0.05*(Unit.unitarray[i].shiptype%10)*(Unit.unitarray[i].shiptype % 10) && Unit.unitarray[i].race == 1)
                {
                    Vector3 bp = new Vector3(Unit.unitarray[i].x, Unit.unitarray[i].y, Unit.unitarray[i].z);
                    Vector3 ppos = Raymath.Vector3Add(bp, new Vector3(-1000, 1000, -500));
                    Vector3 dir = Raymath.Vector3Scale(Raymath.Vector3Normalize(Raymath.Vector3Subtract(bp, ppos)), 2.5f);

                    Unit.unitarray[i].hp -= 2;
                    // With cheat on, a race 1 unit whose hp went strictly below zero is restored
                    // to basehp; a unit left at exactly 0 still dies below.
                    if (Program.cheat != 0) { if (Unit.unitarray[i].race == 1 && Unit.unitarray[i].hp < 0) Unit.unitarray[i].hp = Unit.unitarray[i].basehp; }


                    if (Unit.unitarray[i].hp <= 0)
                    {
                        Unit.deadunit(i);
                    }




                    for (int j = 0; j < maxlaser; j++)
                    {
                        if (laserarray[j].lifetime <= 0)
                        {
                            laserarray[j].onground = 2;
                            laserarray[j].isbeam = 0;
                            laserarray[j].isrocket = 0;
                            laserarray[j].x = ppos.X;
                            laserarray[j].y = ppos.Y;
                            laserarray[j].z = ppos.Z;
                            laserarray[j].vx = dir.X;
                            laserarray[j].vy = dir.Y;
                            laserarray[j].vz = dir.Z;
                            laserarray[j].position = ppos;
                            laserarray[j].direction = dir;
                            // Race 2 makes updatelasers test these shots against buildings and
                            // against units of any race other than 2.
                            laserarray[j].race = 2;
                            laserarray[j].damage = 5;
                            laserarray[j].lifetime = 2000;


                            return;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// startpos and endpos are copies, so the Y overrides and offsets applied here leave the
        /// caller's vectors untouched.
        /// </summary>
        public static void creategroundlaser(Vector3 startpos, Vector3 endpos, int race, float damage)
        {
            // The heights are forced to STARTY and ENDY, which are 6 after any previous call, so
            // the path is level unless a caller changes them just before calling.
            startpos.Y = STARTY;
            endpos.Y = ENDY;

            startpos.X += OFFX;
            startpos.Z += OFFZ;
            OFFX = 0;
            OFFZ = 0;

            STARTY = 6;
            ENDY = 6;
            
            // Random.Next(-12, 12) returns -12 to 11, so each horizontal axis of the aim point
            // shifts by up to 12 units.
            endpos.X += ship.random.Next(-12, 12);
            endpos.Z += ship.random.Next(-12, 12);

            // A spark emitter goes up within ±7.5 units of the aim point on each axis, before the
            // slot search, so it appears even when no slot is free.
            spark.createsparkemitter(endpos.X + 15 * ((float)(ship.random.NextDouble()) - 0.5f), endpos.Y + 15 * ((float)(ship.random.NextDouble()) - 0.5f), endpos.Z + 15 * ((float)(ship.random.NextDouble()) - 0.5f));


            // The heading has length 2.5; X and Z are then scaled by a factor in [0.9625, 1.0375),
            // which bends the heading slightly and changes its length by up to about 3.75%.
            Vector3 dir = Raymath.Vector3Scale(Raymath.Vector3Normalize(Raymath.Vector3Subtract(endpos, startpos)), 2.5f);
            dir.X *= 1 + (float)(random.NextDouble() * 0.075 - 0.0375);
            dir.Z *= 1 + (float)(random.NextDouble() * 0.075 - 0.0375);

            for (int i = 0; i < maxlaser; i++)
            {
                if (laserarray[i].lifetime <= 0)
                {
                    laserarray[i].onground = 1;
                    laserarray[i].isbeam = 0;
                    laserarray[i].isrocket = 0;
                    laserarray[i].x = startpos.X;
                    laserarray[i].y = startpos.Y;
                    laserarray[i].z = startpos.Z;
                    laserarray[i].vx = dir.X;
                    laserarray[i].vy = dir.Y;
                    laserarray[i].vz = dir.Z;
                    laserarray[i].position = startpos;
                    laserarray[i].direction = dir;
                    laserarray[i].race = race;
                    laserarray[i].damage = damage;
                    // Lifetime 40 at 7.5 units per update (direction * 3) gives at most about 300
                    // units of travel, and less inside grass cover, where lifetime drops twice as
                    // fast.
                    laserarray[i].lifetime = 40;
                    laserarray[i].smoketrail = SMOKETRAIL;
                    return;
                }
            }
        }

        /// <summary>
        /// vx, vy, vz are given in unscaled units: the stored velocity is 2.5 times the input, and
        /// direction keeps the input's normalized heading for drawing.
        /// </summary>
        public static void createlaser(float x, float y, float z, float vx, float vy, float vz, int race, float damage)
        {
            float scaling = 2.5f;

            Audio.PlayUnitSound(Audio.PILOTCHATTER,Audio.PILOTCHATTER);

            // game dimension scaling
            for (int i = 0; i < maxlaser; i++)
            {
                if (laserarray[i].lifetime <= 0)
                {
                    laserarray[i].onground = 0;
                    laserarray[i].isbeam = 0;
                    laserarray[i].isrocket = 0;
                    // STARTY and the offsets are added without being reset here, so their current
                    // values apply to every space laser created until creategroundlaser resets
                    // them.
                    laserarray[i].x = x + OFFX;
                    laserarray[i].y = y + STARTY;
                    laserarray[i].z = z + OFFZ;
                    laserarray[i].vx = vx * scaling;
                    laserarray[i].vy = vy * scaling;
                    laserarray[i].vz = vz * scaling;
                    laserarray[i].position = new Vector3(laserarray[i].x, laserarray[i].y, laserarray[i].z);
                    laserarray[i].direction = new Vector3(vx, vy, vz);
                    laserarray[i].direction = Raymath.Vector3Normalize(laserarray[i].direction);

                    laserarray[i].race = race;
                    laserarray[i].damage = damage;

                    // With delta 1 a laser lives for 250 updates, covering 250 times its scaled
                    // speed.
                    laserarray[i].lifetime = 250;
                    return;
                }
            }
        }

        /// <summary>
        /// target is stored in race and read by updatelasers as a ship index to home on. Damage is
        /// multiplied by 5, and the velocity is scaled by 0.67 instead of the 2.5 used for lasers.
        /// </summary>
        public static void createrocket(float x, float y, float z, float vx, float vy, float vz, int target, float damage)
        {
            float scaling = 0.67f;

            Audio.PlayUnitSound(Audio.PILOTCHATTER,Audio.PILOTCHATTER);

            // game dimension scaling

            for (int i = 0; i < maxlaser; i++)
            {
                if (laserarray[i].lifetime <= 0)
                {
                    laserarray[i].onground = 0;
                    laserarray[i].isbeam = 0;
                    laserarray[i].isrocket = 1;
                    laserarray[i].x = x;
                    laserarray[i].y = y;
                    laserarray[i].z = z;
                    laserarray[i].vx = vx * scaling;
                    laserarray[i].vy = vy * scaling;
                    laserarray[i].vz = vz * scaling;
                    laserarray[i].position = new Vector3(x, y, z);
                    laserarray[i].direction = new Vector3(vx, vy, vz);
                    laserarray[i].direction = Raymath.Vector3Normalize(laserarray[i].direction);

                    laserarray[i].race = target;
                    laserarray[i].damage = damage*5;
                    laserarray[i].lifetime = 600;
                    return;
                }
            }
        }



        /// <summary>
        /// Draws only in SPACEBATTLE and only onground 0 shots, with additive blending: bolts and
        /// rockets as oriented meshes, beams as cylinders.
        /// </summary>
        public unsafe static void drawall(Camera3D camera)
        {
            Color col = new Color(255, 255, 255, 255);

            if (Program.gamestate != Program.SPACEBATTLE) return;

            float scal = 0.2f;

            AMBIENT = 0;


            Vector3 axis = new Vector3(0, 0, 0);
            Vector3 yaxis = new Vector3(0, 0, 0);
            Vector3 direction = new Vector3(0, 0, 0);
            Raylib.BeginBlendMode(BlendMode.Additive);

            for (int i = 0; i < maxlaser; i++)
            {
                if (laserarray[i].lifetime > 0 && laserarray[i].onground == 0)
                {
                    // Red is the default; only race 2 switches to green. This colour is used only
                    // by the beam cylinder, since the meshes are tinted by their material.
                    col.R = 255;
                    col.G = 50;
                    col.B = 50;
                    col.A = 255;

                    switch (laserarray[i].race)
                    {
                        case 1: col.R = 255; col.G = 50; col.B = 50; col.A = 255; break;
                        case 2: col.R = 50; col.B = 50; col.G = 255; col.A = 255; break;
                    }

                    if (laserarray[i].isbeam == 0)
                    {
                        int show = 1;

                        Vector3 pos = laserarray[i].position;


                        if (show == 1)
                        {
                            // Skips shots behind the camera (dot ≤ 0), and also those more than 50
                            // units away that lie outside a cone of about 53° around the view
                            // direction, since acos 0.6 ≈ 53.1°. Beams are never culled this way.
                            Vector3 dif = Raymath.Vector3Normalize(Raymath.Vector3Subtract(pos, camera.Position));
                            Vector3 dir = Raymath.Vector3Normalize(Raymath.Vector3Subtract(camera.Target, camera.Position));
                            float dot = Raymath.Vector3DotProduct(dif, dir);
                            if (dot <= 0) show = 0;
                            if (dot < 0.6 && Raymath.Vector3Distance(pos, camera.Position) > 50) show = 0;

                        }


                        if (show == 0) continue;

                        direction.X = laserarray[i].direction.X;
                        direction.Y = laserarray[i].direction.Y;
                        direction.Z = laserarray[i].direction.Z;

                        // The basis is built from world up and the shot heading: axis = up ×
                        // direction gives the side vector, and the three vectors fill the rotation
                        // part of m4.
                        direction = Raymath.Vector3Normalize(direction);
                        yaxis.X = 0.0f;
                        yaxis.Y = 1.0f;
                        yaxis.Z = 0.0f;
                        yaxis = Raymath.Vector3Normalize(yaxis);

                        axis = Raymath.Vector3CrossProduct(yaxis, direction);
                        axis = Raymath.Vector3Normalize(axis);

                        Matrix4x4 m4 = new Matrix4x4();
                        m4.M11 = axis.X;
                        m4.M12 = yaxis.X;
                        m4.M13 = direction.X;
                        m4.M14 = 0;
                        m4.M21 = axis.Y;
                        m4.M22 = yaxis.Y;
                        m4.M23 = direction.Y;
                        m4.M24 = 0;
                        m4.M31 = axis.Z;
                        m4.M32 = yaxis.Z;
                        m4.M33 = direction.Z;
                        m4.M34 = 0;
                        m4.M41 = 0;
                        m4.M42 = 0;
                        m4.M43 = 0;
                        m4.M44 = 1;

                        float sc = 1;

                        

                        // Builds the transform as identity, then scale (1 here), then translation
                        // to the shot position, then rotation by m4; rmodel.Transform holds the
                        // result for both colours.
                        rmodel.Transform = Raymath.MatrixIdentity();
                        rmodel.Transform = Raymath.MatrixMultiply(Raymath.MatrixScale(sc, sc, sc), rmodel.Transform);
                        rmodel.Transform = Raymath.MatrixMultiply(Raymath.MatrixTranslate(laserarray[i].position.X/ sc, laserarray[i].position.Y / sc, laserarray[i].position.Z / sc),rmodel.Transform);
                        rmodel.Transform = Raymath.MatrixMultiply(m4,rmodel.Transform);

                        // The model matrix is uploaded to the shader of the matching colour, and
                        // the mesh is then drawn with its material, which carries that shader
                        // since initlasers.
                        if (laserarray[i].race == 1)
                        {
                            Raylib.BeginShaderMode(rshader);
                            Raylib.SetShaderValueMatrix(rshader, rmodelMatrix, rmodel.Transform);
                            Raylib.EndShaderMode();
                            Raylib.DrawMesh(*rmodel.Meshes, *rmodel.Materials, rmodel.Transform);
                        }
                        else
                        {
                            Raylib.BeginShaderMode(gshader);
                            Raylib.SetShaderValueMatrix(gshader, gmodelMatrix, rmodel.Transform);
                            Raylib.EndShaderMode();
                            Raylib.DrawMesh(*gmodel.Meshes, *gmodel.Materials, rmodel.Transform);
                        }

                    }
                    else // Draw beam
                    {
                        // direction holds the beam's end point here, so this difference is the
                        // full beam vector.
                        Vector3 beamend = Raymath.Vector3Subtract(laserarray[i].direction, laserarray[i].position);
                        float beamlength = Raymath.Vector3Length(beamend);

                        // The drawn length follows the frame counter: (frame % 100)/100 grows from
                        // 0 to 0.99 and then wraps, so at frame 237 the beam shows 37% of its
                        // length.
                        beamlength *= ((int)ship.frame % 100) / 100.0f;
                        beamend = Raymath.Vector3Add(Raymath.Vector3Scale(Raymath.Vector3Normalize(beamend),beamlength),laserarray[i].position);

                        // A five-sided cylinder from the start, with radius 0.066 at the start and
                        // 0.0132 at the tip (0.33 and 0.066 times scal 0.2).
                        Raylib.DrawCylinderEx(laserarray[i].position, beamend, 0.33f * scal, 0.066f * scal, 5, col);
                    }
                }
            }
            Raylib.EndBlendMode();
            

        }



        // the ground lasers (onground 1) and bombardment rockets (onground 2) that drawall leaves out, along their direction
        public static void drawground(Camera3D camera)
        {
            // Sets the view and projection uniforms of both shaders once per call; the -1
            // arguments pass no location for the other uniforms.
            Ground.setuniforms(rshader, camera, rviewMatrix, rprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, rambient);
            Ground.setuniforms(gshader, camera, gviewMatrix, gprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, gambient);
            Raylib.BeginBlendMode(BlendMode.Additive);
            for (int i = 0; i < maxlaser; i++)
            {
                if (laserarray[i].lifetime > 0 && laserarray[i].onground >= 1)
                {
                    // up = direction × axis is at right angles to both, so this basis stays
                    // orthonormal for any heading that is not vertical.
                    Vector3 direction = Raymath.Vector3Normalize(laserarray[i].direction);
                    Vector3 axis = Raymath.Vector3Normalize(Raymath.Vector3CrossProduct(new Vector3(0, 1, 0), direction));
                    Vector3 up = Raymath.Vector3CrossProduct(direction, axis);
                    Matrix4x4 m4 = new Matrix4x4(axis.X, up.X, direction.X, 0, axis.Y, up.Y, direction.Y, 0, axis.Z, up.Z, direction.Z, 0, 0, 0, 0, 1);
                    // The rotation is applied first and then the translation to position, both in
                    // unscaled ground coordinates.
                    Matrix4x4 t = Raymath.MatrixMultiply(m4, Raymath.MatrixTranslate(laserarray[i].position.X, laserarray[i].position.Y, laserarray[i].position.Z));
                    if (laserarray[i].race == 1)
                    {
                        Ground.drawmodel(rmodel, rshader, rmodelMatrix, t, Color.White);
                    }
                    else
                    {
                        Ground.drawmodel(gmodel, gshader, gmodelMatrix, t, Color.White);
                    }
                }
            }
            Raylib.EndBlendMode();
        }

        /// <summary>
        /// Copied into each new ground laser's smoketrail at creation; callers set it beforehand.
        /// </summary>
        public static int SMOKETRAIL = 0;

        /// <summary>
        /// Step size per update for lifetime and for space movement; ground shots move a fixed
        /// direction * 3 per call whatever its value.
        /// </summary>
        public static float delta = 1;
        
        
        
        /// <summary>
        /// Advances every live slot once. Ground and bombardment shots (onground ≥ 1) move by
        /// direction * 3 and are tested against buildings and the unit grid; space shots integrate
        /// their velocity and are tested against ships according to their kind. The two branches
        /// never both run for one slot.
        /// </summary>
        public static void updatelasers()
        {



            // Multiplies each ship's maxvel * scale to give its hit radius.
            float scaling = 160;


            // Limits writes to Program.explosion_effects to indices 0 to 3 within one call.
            int numexplosions = 0;

            for (int i=0;i<maxlaser;i++)
            {
                if (laserarray[i].lifetime>0 && laserarray[i].onground>=1)
                {
                    laserarray[i].lifetime -= delta;
                    laserarray[i].position = Raymath.Vector3Add(laserarray[i].position,Raymath.Vector3Scale(laserarray[i].direction,3));

                    // Inside grass cover lifetime drops a second time, so the shot lives half as
                    // long there.
                    if (Grass.incover(laserarray[i].position.X, laserarray[i].position.Z) != 0) laserarray[i].lifetime -= delta;
                    // Below Y -10 the shot ends; only bombardment shots (onground 2) explode
                    // there, with size 6, at a spot moved by -10 to 9 units on X and Z.
                    if (laserarray[i].position.Y<-10)
                    {
                        laserarray[i].lifetime = 0;
                        if (laserarray[i].onground == 2)
                            explosion.createexplosiononground(laserarray[i].position.X + random.Next(-10, 10), 0.01f, laserarray[i].position.Z + random.Next(-10, 10), 3 * laserarray[i].onground);
                    }

                    // Only race 2 shots test buildings. The first living building within 30 units
                    // ends the shot; no hp is taken here, since orbitalbombardment took it at
                    // launch.
                    if (laserarray[i].race == 2)
                    {
                        for (int j=0;j<Building.maxbuildings;j++)
                        {
                            if (Building.buildingarray[j].hp>0)
                            {
                                Vector3 bp = new Vector3(Building.buildingarray[j].x, Building.buildingarray[j].y, Building.buildingarray[j].z);
                                if (Raymath.Vector3Distance(bp, laserarray[i].position) < 30)
                                {
                                    laserarray[i].lifetime = 0;
                                    // The explosion chance is 0.2 * onground: 20% for ground
                                    // lasers and 40% for bombardment shots, with size 2 *
                                    // onground.
                                    if (ship.random.NextDouble() < 0.2 * laserarray[i].onground)
                                    {
                                        explosion.createexplosiononground(laserarray[i].position.X + random.Next(-10, 10), 0.01f, laserarray[i].position.Z + random.Next(-10, 10), 2 * laserarray[i].onground);
                                        // Only slots whose index is a multiple of 4 record an
                                        // effect, and at most four per call.
                                        if (numexplosions < 4 && i % 4 == 0)
                                        {
                                            Program.explosion_effects[numexplosions] = new Vector3(laserarray[i].position.X, 0.01f, laserarray[i].position.Z);
                                            numexplosions++;
                                        }
                                  }
                                    break;
                                }
                            }
                        }

                    }

                    // A negative result from GetCell means no unit in the cell. A living unit of
                    // another race there ends the shot, but no damage is applied here.
                    int h = Unit.GetCell(laserarray[i].position.X, laserarray[i].position.Z);
                    if (h>=0)
                    {
                     if (Unit.unitarray[h].race!=laserarray[i].race && Unit.unitarray[h].hp>0)
                        {
                            laserarray[i].lifetime = 0;
                        }
                    }




                }
                // Space shots: lifetime and position both advance by delta.
                if (laserarray[i].lifetime>0 && laserarray[i].onground==0)
                {
                    laserarray[i].lifetime -= delta;
                    laserarray[i].x += laserarray[i].vx * delta;
                    laserarray[i].y += laserarray[i].vy * delta;
                    laserarray[i].z += laserarray[i].vz * delta;
                    laserarray[i].position = new Vector3(laserarray[i].x, laserarray[i].y, laserarray[i].z);

                    if (laserarray[i].isrocket != 0)
                    {
                        // For rockets, race is a target index; values outside 0 to maxships-1 give
                        // no homing and no hit test, so the rocket flies straight until its
                        // lifetime runs out.
                        if (laserarray[i].race >= 0 && laserarray[i].race < ship.maxships)
                        {
                            int targeti = laserarray[i].race;
                            if (ship.shiparray[targeti].hp>0)
                            {
                                // seek
                                Vector3 target = new Vector3(ship.shiparray[targeti].x, ship.shiparray[targeti].y, ship.shiparray[targeti].z);
                                // Steering keeps the speed and turns toward the target: new
                                // velocity = normalize(v̂ + 0.5 * toTarget) * |v|. A target at
                                // right angles turns the rocket by atan(0.5) ≈ 26.6° in one
                                // update.
                                Vector3 seek = Raymath.Vector3Normalize(Raymath.Vector3Subtract(target,laserarray[i].position));
                                Vector3 veloc = new Vector3(laserarray[i].vx, laserarray[i].vy, laserarray[i].vz);
                                float veloclength = Raymath.Vector3Length(veloc);
                                veloc = Raymath.Vector3Normalize(veloc);
                                Vector3 res = Raymath.Vector3Scale(Raymath.Vector3Normalize(Raymath.Vector3Add(veloc, Raymath.Vector3Scale(seek, 0.5f))), veloclength);
                                laserarray[i].vx = res.X;
                                laserarray[i].vy = res.Y;
                                laserarray[i].vz = res.Z;

                                // The ISROCKET flag is set just around this call, so that the
                                // trail puff is created as a rocket effect and later explosions
                                // are not.
                                explosion.ISROCKET = 1;
                                explosion.createexplosion(laserarray[i].x, laserarray[i].y, laserarray[i].z, 0.1f, 0.005f);
                                explosion.ISROCKET = 0;
                            }

                            // Tests only the target ship. The race check compares the ship with
                            // itself, so in effect only its hp must be above zero.
                            for (int j=targeti;j<=targeti;j++)
                            {
                                Vector3 dif = new Vector3(laserarray[i].x - ship.shiparray[j].x, laserarray[i].y - ship.shiparray[j].y, laserarray[i].z - ship.shiparray[j].z);
                                float lengths = Raymath.Vector3Length(dif);
                                if (ship.shiparray[j].hp > 0 && ship.shiparray[j].race == ship.shiparray[targeti].race)
                                {
                                    // The hit radius is maxvel * scale * 160; with maxvel * scale
                                    // = 0.5 that is 80 units.
                                    if (lengths < ship.shiparray[j].maxvel * ship.shiparray[j].scale * 1 * scaling)
                                    {
                                        // Next(0, 6) returns 0 to 5, so the armour roll succeeds
                                        // with chance armour/6 (certain at 6 or more); a success
                                        // then quarters the damage 75% of the time.
                                        if (ship.random.Next(0, 6) < ship.shiparray[j].armour)
                                        {
                                            if (ship.random.NextDouble() < 0.75)
                                            {
                                                laserarray[i].damage /= 4;
                                            }
                                        }

                                        laserarray[i].lifetime = 0;
                                        if (ship.shiparray[j].race == 1)
                                        {
                                            if (ship.random.NextDouble() < 0.2)
                                            {
                                                laserarray[i].damage = 0;
                                            }

                                        }
                                        else  // cheat increase enemy damage
                                        {
                                        if (ship.random.NextDouble() < 0.2)
                                                {
                                                laserarray[i].damage +=1;
                                                }
                                        }

                                        // With spacesuperior set, race 1 ships take a quarter of
                                        // the damage.
                                        if (GameUI.spacesuperior!=0 && ship.shiparray[j].race==1)
                                        {
                                            ship.shiparray[j].hp -= laserarray[i].damage*0.25f;
                                        }
                                        else
                                        {
                                        ship.shiparray[j].hp -= laserarray[i].damage;
                                        }

                                        ship.ship_explosion(j, 3.5f);

                                        // Death effects start at hp ≤ 1, not 0; shiptype 1 ships
                                        // get an extra large explosion.
                                        if (ship.shiparray[j].hp <= 1)
                                        {
                                            ship.ship_explosion(j, 4);
                                            for (int k=0;k<2;k++) ship.ship_explosion(j, 2.5f);
                                            if (ship.shiparray[j].shiptype == 1)
                                            {
                                                explosion.createexplosion(ship.shiparray[j].x, ship.shiparray[j].y, ship.shiparray[j].z, ship.shiparray[j].scale, 4);
                                                for (int k = 0; k < 2; k++) ship.ship_explosion(j, 2f);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }



                    // A beam hits the first living enemy ship of shiptype 1 within 250 units of
                    // its end point (stored in direction), taking its full damage once and then
                    // ending.
                    if (laserarray[i].isbeam != 0)
                    {
                        for (int j=0;j<ship.maxships;j++)
                        {
                            if (ship.shiparray[j].hp>0 && ship.shiparray[j].race!=laserarray[i].race && ship.shiparray[j].shiptype==1)
                            {
                                Vector3 target = new Vector3(ship.shiparray[j].x,ship.shiparray[j].y,ship.shiparray[j].z);
                                float dist = Raymath.Vector3Distance(target, laserarray[i].direction);
                                if (dist<250)
                                {
                                    laserarray[i].lifetime = 0;
                                    // With spacesuperior set, race 1 ships take half the beam
                                    // damage.
                                    if (GameUI.spacesuperior != 0 && ship.shiparray[j].race == 1)
                                    {
                                        ship.shiparray[j].hp -= laserarray[i].damage * 0.5f;
                                    }
                                    else
                                    {
                                    ship.shiparray[j].hp -= laserarray[i].damage;
                                     }
                                    // A hit shows a small explosion only 30% of the time.
                                    if (ship.random.NextDouble() < 0.3)
                                    {
                                        ship.ship_explosion(j, 2);
                                    }

                                    if (ship.shiparray[j].hp <= 20 && ship.shiparray[j].shiptype == 1 && Program.followichangetime <= 0)
                                    {
                                        if (ship.random.NextDouble() < 0.1)
                                        {
                                        }
                                    }
                                    if (ship.shiparray[j].hp <= 1)
                                    {
                                        ship.ship_explosion(j, 1);
                                        for (int k = 0; k < 2; k++) ship.ship_explosion(j, 2);
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // Plain lasers: every ship checked gets a glow near the shot, and the first
                    // living enemy within range is hit.
                    if (laserarray[i].isbeam == 0 && laserarray[i].isrocket == 0)
                    {
                        // laser collision with ship

                        for (int j=0;j<ship.maxships;j++)
                        {
                            Vector3 dif = new Vector3(laserarray[i].x - ship.shiparray[j].x, laserarray[i].y - ship.shiparray[j].y, laserarray[i].z - ship.shiparray[j].z);
                            float lengths = Raymath.Vector3Length(dif);

                            // prox = (3 - L / (128 * maxvel * scale)) * 0.25. With maxvel * scale
                            // = 1: L = 0 gives 0.75, L = 128 gives 0.5, and L ≥ 384 gives 0 after
                            // the clamp below.
                            float prox = (3-lengths / (ship.shiparray[j].maxvel * ship.shiparray[j].scale * 0.1f * scaling*8))*0.25f;
                            if (prox < 0) prox = 0;

                            // laserbright goes up by prox and is kept within 1 to 10. Ships after
                            // the one hit are not brightened by this shot, since the loop breaks.
                            ship.shiparray[j].laserbright += prox;
                            if (ship.shiparray[j].laserbright < 1) ship.shiparray[j].laserbright = 1;
                            if (ship.shiparray[j].laserbright > 10) ship.shiparray[j].laserbright = 10;
                            if (ship.shiparray[j].hp>0 && ship.shiparray[j].race!=laserarray[i].race)
                            {


                                // Hit radius maxvel * scale * 2.25 * 160 = 360 * maxvel * scale;
                                // for 0.5 that is 180 units.
                                if (lengths < ship.shiparray[j].maxvel * ship.shiparray[j].scale * 2.25f * scaling)
                                {
                                    // Armour roll succeeds with chance armour/6; a success
                                    // deflects the shot half the time, zeroing damage and setting
                                    // armourdeflected to -30.
                                    if (ship.random.Next(0, 6) < ship.shiparray[j].armour)
                                    {
                                        if (ship.random.NextDouble() < 0.5)
                                        { 
                                            laserarray[i].damage = 0; 
                                            ship.shiparray[j].armourdeflected = -30;
                                        }
                                    }

                                    laserarray[i].lifetime = 0;
                                    if (ship.shiparray[j].race==1)
                                    {
                                        if (ship.random.NextDouble() < 0.2)
                                        {
                                            laserarray[i].damage = 0;
                                        }

                                    }
                                    else  // cheat
                                    {
                                        if (ship.random.NextDouble() < 0.2)
                                        {
                                            laserarray[i].damage += 1;
                                        }
                                    }

                                    // Next(0, 10) < 5 holds for 0 to 4, so only half of the hits
                                    // take any hp, even though every hit ends the shot and shows
                                    // an explosion.
                                    if (ship.random.Next(0, 10) < 5)
                                    {
                                        // With spacesuperior set, race 1 ships take half the laser
                                        // damage.
                                        if (GameUI.spacesuperior != 0 && ship.shiparray[j].race == 1)
                                        {
                                        ship.shiparray[j].hp -= laserarray[i].damage*0.5f;
                                        }
                                        else
                                        {
                                        ship.shiparray[j].hp -= laserarray[i].damage;
                                        }
                                    }
                                    
                                    ship.ship_explosion(j, 2.5f);

                                    // Same death effects as for rockets: at hp ≤ 1, with the extra
                                    // large explosion for shiptype 1.
                                    if (ship.shiparray[j].hp <= 1)
                                    {
                                        ship.ship_explosion(j, 4);
                                        for (int k = 0; k < 2; k++) ship.ship_explosion(j, 2.5f);
                                        if (ship.shiparray[j].shiptype == 1)
                                        {
                                            explosion.createexplosion(ship.shiparray[j].x, ship.shiparray[j].y, ship.shiparray[j].z, ship.shiparray[j].scale, 4);
                                            for (int k = 0; k < 2; k++) ship.ship_explosion(j, 2f);
                                        }
                                    }
                                    // One hit per laser: the loop stops at the first enemy in
                                    // range.
                                    break;
                                }
                            }
                        }
                    }


                }
            }            

        }





    }
}
