/*
 * Runs a fleet of ships held in the static shiparray. initships builds the ships and their models,
 * updateships advances them one frame, and draw renders the living ones. Each update also moves
 * the flyby and airstrike craft over the ground, and lets airstrike craft shoot race 2 ground
 * units. It also revives dead race 2 ground units from Unit.unitarray as a wave at the field edge
 * when a race 2 type 1 ship is hurt or flagged. Ships choose targets, fire through the lasers
 * class, steer by adding acceleration and then clamping speed, and rebuild their heading basis.
 * initships must run first, because updateships and draw read every slot and the shared random.
 */
using Raylib_cs;
using System;
using System.Numerics;

using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;
using static Raylib_cs.Rlgl;

using static game3d.GameUI;
using static game3d.UnloadHelper;

namespace game3d {
    /// <summary>
    /// A single fleet ship plus the static state and routines that run the whole fleet. Each
    /// instance carries position and velocity, combat timers, render resources and shader uniform
    /// locations.
    /// </summary>
    class ship {
        public enum Amodecmd { idle = 0, wavehello = 11 }
        public enum Aframecmd { animalmidpoint0 = 598, wave = 685, getup = 920, karawave = 2810 }
        /// <summary>
        /// Length of shiparray and orderarray, and the bound of every fleet loop here. With 24,
        /// initships' type and race pattern gives each race 12 ships.
        /// </summary>
        public static int maxships = 24;
        public static ship[] shiparray = new ship[maxships];
        /// <summary>
        /// Draw order filled by initships: shiparray indices grouped by shiptype 1 to 3 and, within
        /// each type, race 1 before race 2.
        /// </summary>
        public static int[] orderarray = new int[maxships];
        public static double frame;
        /// <summary>
        /// Per-frame step used for movement, dead-time counting and the deploy countdown. At 1, a
        /// ship moves by its full velocity each frame.
        /// </summary>
        public static float delta = 1f;
        /// <summary>
        /// Counts calls to updateships. exframe % maxships picks the one ship that gets its damage
        /// blasts on a given frame.
        /// </summary>
        public static int exframe = 0;
        /// <summary>
        /// Shared generator, created by initships if still null. updateships, the spawn side
        /// helpers and ship_explosion all draw from it.
        /// </summary>
        public static Random random;
        /// <summary>
        /// A ship may share its shader, model, lod, vertices and texture with an earlier ship of
        /// the same race and type (see the constructor).
        /// </summary>
        public Shader shader;
        public Model model;
        /// <summary>
        /// Vertex positions of the hull mesh. ship_explosion picks one at random to place each
        /// blast on the hull.
        /// </summary>
        public UnitVertices vertices;
        public Model lod;
        public Texture2D diffuse;
        /// <summary>
        /// Raised once for each ground unit slot a wave picks, whether or not the difficulty check
        /// let that unit revive.
        /// </summary>
        public static int deploycount;
        public float laserbright;
        /// <summary>
        /// Simulation position. draw and the laser origins multiply it by scale to get the rendered
        /// position.
        /// </summary>
        public float x, y, z;
        /// <summary>
        /// Toggles between 0 and 1 after each forward-sweep laser, so those shots switch between
        /// mirrored side offsets.
        /// </summary>
        public int leftrightbarrel;
        /// <summary>
        /// Velocity. Each update resets its length to maxvel, so steering changes only its
        /// direction.
        /// </summary>
        public float vx, vy, vz;
        /// <summary>
        /// basehp is the full value recorded by initships and restored on respawn. armourdeflected
        /// below zero counts back up with a blast each frame, and above zero it is cleared.
        /// </summary>
        public float hp, basehp, armour, armourdeflected;
        public float maxvel, maxaccel;
        /// <summary>
        /// Steering goal: the vector toward the target, toward the origin when out of bounds, or a
        /// random offset while wandering.
        /// </summary>
        public float dx, dy, dz;
        /// <summary>
        /// Frames spent dead. It jumps to 4 on the first dead frame so the death effects run once,
        /// and past 1000 it allows respawn.
        /// </summary>
        public float deadframe;
        /// <summary>
        /// firedelay drops by 1.5 delta per frame. A ship may fire once it reaches zero, and it is
        /// then reloaded from firetime or a fraction of it.
        /// </summary>
        public float firetime, firedelay;
        /// <summary>
        /// Index of the ship being chased, or a state: -1 asks for a new target, -2 asks for a
        /// random wander heading, and -3 means wandering or returning to the centre until
        /// targetdelay runs out.
        /// </summary>
        public int targetid;
        /// <summary>
        /// targetdelay drops by 5 delta per frame. At zero, a -3 ship is freed to retarget and a
        /// chasing ship waits targettime / 8 more.
        /// </summary>
        public float targettime, targetdelay;
        /// <summary>
        /// 1 to 3 after the constructor clamps it. The model folders loaded for 1, 2 and 3 are
        /// named cruiser, fighter and bomber.
        /// </summary>
        public int shiptype;
        /// <summary>
        /// 1 or 2 after clamping. Losing a race 1 type 1 ship raises an alert, and race 2 type 1
        /// ships deploy ground waves.
        /// </summary>
        public int race;
        /// <summary>
        /// deploytroopsdelay counts down while alive. When a deploying ship finds it at zero or
        /// below, it spawns a wave and reloads it from deploytroopstime, which defaults to 600 when
        /// unset.
        /// </summary>
        public float deploytroopstime, deploytroopsdelay;
        /// <summary>
        /// Set to 1 on race 2 type 1 ships that beam another type 1 ship or find no same-type
        /// enemy, which forces a wave check. Cleared on respawn.
        /// </summary>
        public int dodeploy;
        public float scale;
        /// <summary>
        /// Uniform locations looked up in the constructor on this ship's shader. draw passes them
        /// to Ground.setuniforms and Ground.drawmodel.
        /// </summary>
        public int shadertex0;
        public int ambientocclusion;
        public int modelMatrix, projectionMatrix, viewMatrix;
        public int eyepos;
        public int colormultiplier;
        public int night;
        /// <summary>
        /// Rebuilt by updatevectors from the velocity after each move. Its columns hold the ship's
        /// x, y and z axes.
        /// </summary>
        public Matrix4x4 rotationmatrix;
        /// <summary>
        /// updatevectors zeroes pos and rebuilds xaxis, yaxis and zaxis as the heading basis.
        /// </summary>
        public Vector3 pos, xaxis, yaxis, zaxis, vscale;

        /// <summary>
        /// Maps a spawn side number to an x on the edge of the 650 square. Sides 0 and 1 are the
        /// fixed x = -650 and x = 650 edges, and sides 2 and 3 give a random x in [-650, 650).
        /// Callers pass 0 to 4, and 4 % 4 is 0, so side 0 comes up twice as often.
        /// </summary>
        public static float AttackFromX(int i) {
            float range = 650f;
            switch (i % 4) {
                case 0: return -range;
                case 1: return range;
                case 2: return (float)(random.NextDouble() * (2f * range) - range);
                case 3: return (float)random.NextDouble() * (2f * range) - range;
                default: return -range;
            }
        }

        /// <summary>
        /// Partner of AttackFromX for the same side number. Sides 0 and 1 get a random z, and sides
        /// 2 and 3 get the fixed z = -650 and 650, so side 2 yields a point such as (random x,
        /// -650).
        /// </summary>
        public static float AttackFromZ(int i) {
            float range = 650f;
            switch (i % 4) {
                case 0: return (float)(random.NextDouble() * (2f * range) - range);
                case 1: return (float)(random.NextDouble() * (2f * range) - range);
                case 2: return -range;
                case 3: return range;
                default: return -range;
            }
        }

        /// <summary>
        /// Advances everything one frame. Flyby and airstrike craft go first; then, for each ship
        /// in index order, come death and respawn, wave deployment, damage effects, targeting,
        /// firing, steering and movement. Ships are changed in place, so later ships already see
        /// earlier ships' new positions and hp in the same frame.
        /// </summary>
        public static void updateships() {
            ++exframe;
            // The first three flyby craft move 3 along x and 1 along z per frame until x reaches
            // 3000. Past that they stop, and only their height is re-rolled each frame, to 50..69.
            for (int i = 0; i < 3; i++) {
                if (flyby.x[i] < 3000f) {
                    flyby.x[i] += 3f;
                    flyby.z[i] += 1f;
                    continue;
                }
                flyby.y[i] = random.Next(50, 70);
            }
            // Slots 3 to 10 are airstrike craft, which act only while their airstrike value is
            // non-zero.
            for (int i = 3; i < 11; i++) {
                if (flyby.airstrike[i] != 0) {
                    flyby.x[i] += flyby.vx[i];
                    flyby.z[i] += flyby.vz[i];
                    // Leaving the 3000 square ends the strike. The craft is parked on a circle of
                    // radius 2000 at a random angle, with velocity 3.2 aimed at the origin. For
                    // example, angle 0 gives x = 0, z = 2000, vx = 0 and vz = -3.2.
                    if (Math.Abs(flyby.x[i]) > 3000f || Math.Abs(flyby.z[i]) > 3000f) {
                        flyby.airstrike[i] = 0;
                        float angle = (float)random.NextDouble() * 12f;
                        flyby.y[i] = 45f + (float)random.NextDouble() * 10f;
                        flyby.x[i] = 2000f * (float)Math.Sin(angle);
                        flyby.z[i] = 2000f * (float)Math.Cos(angle);
                        flyby.vy[i] = 0f;
                        flyby.vz[i] = 0.8f * (-flyby.z[i] / 2000f) * 4f;
                        flyby.vx[i] = 0.8f * (-flyby.x[i] / 2000f) * 4f;
                        continue;
                    }
                    // Only craft over the central 500 square may strike.
                    if (!(Math.Abs(flyby.x[i]) < 500f) || !(Math.Abs(flyby.z[i]) < 500f)) {
                        continue;
                    }
                    // Slots 8 to 10 try four shots per pass, and slots 3 to 7 try one.
                    int groundAttackValue = 1;
                    if (i > 7) {
                        groundAttackValue = 4;
                    }
                    // Half of the passes over the centre are skipped, so a craft there strikes
                    // with a 50% chance per frame.
                    if (random.Next(0, 10000) >= 5000) {
                        continue;
                    }
                    for (int j = 0; j < groundAttackValue; j++) {
                        // Each try picks any unit slot at random. The try is wasted unless the
                        // unit is a living race 2 unit inside the 650 square, so misses are common
                        // when few units qualify.
                        int unitRandom = random.Next(0, Unit.unitarray.Length);
                        if (Unit.unitarray[unitRandom].race != 2 || !(Unit.unitarray[unitRandom].hp > 0f) || !(Math.Abs(Unit.unitarray[unitRandom].x) < 650f) || !(Math.Abs(Unit.unitarray[unitRandom].z) < 650f)) {
                            continue;
                        }
                        float laserdamage = 2f;
                        // The ground laser starts at the craft's height with no side offset. These
                        // lasers statics are shared with the space shots below, so every caller
                        // sets them right before creating a shot.
                        lasers.STARTY = flyby.y[i];
                        lasers.OFFX = 0f;
                        lasers.OFFZ = 0f;
                        lasers.creategroundlaser(new Vector3(flyby.x[i], flyby.y[i], flyby.z[i]), new Vector3(Unit.unitarray[unitRandom].x, Unit.unitarray[unitRandom].y, Unit.unitarray[unitRandom].z), 1, laserdamage);
                        // Damage is applied here directly, 2 per hit, and the unit goes to
                        // Unit.deadunit as soon as its hp reaches zero.
                        Unit.unitarray[unitRandom].hp -= laserdamage;
                        if (Unit.unitarray[unitRandom].hp <= 0f) {
                            Unit.deadunit(unitRandom);
                        }
                    }
                    continue;
                }
            }
            int enemycruiseralive = 0;
            // Reads every slot through the lambda, so initships must already have filled
            // shiparray.
            if (Array.Exists(shiparray, s => s.shiptype == 1 && s.race == 2 && s.hp > 0f)) {
                enemycruiseralive = 1;
            }
            for (int i = 0; i < maxships; ++i) {
                // This check sits inside the ship loop. Achieve(6) is therefore raised once per
                // ship each frame while no race 2 type 1 ship lives, in a ground battle with
                // fleets active, outside intro mode.
                if (Program.intromode == 0 && enemycruiseralive == 0 && Program.gamestate == Program.GROUNDBATTLE && Scenario.ms.fleets_active == 1) {
                    Achieve(6);
                }
                // deadframe grows by delta. On the first dead frame it is still below 4, so the
                // explosion, debris and the lost-cruiser alert fire, and deadframe is pushed to 4
                // so they don't repeat.
                if (shiparray[i].hp <= 0f) {
                    shiparray[i].deadframe += delta;
                    if (shiparray[i].deadframe < 4f) {
                        ship_explosion(i, 2f);
                        debris.SpaceDebris(i);
                        shiparray[i].deadframe = 4f;
                        if (shiparray[i].race == 1 && shiparray[i].shiptype == 1) {
                            // The alert takes the portrait only when no other message is showing.
                            if (portraitmsg == "") {
                                portraittime = 360f;
                                portraitmsg = "Battlecruiser has been lost!";
                                Audio.Notification();
                                Audio.VoiceNotify(Audio.ALERT_BATTLECRUISERLOST);
                                portraiton = starshipportraitid;
                            }
                        }
                    }
                    // After 1000 dead frames a race 2 ship always respawns, and a race 1 ship only
                    // when fleets are inactive. Race 2 moves 1000 along z and race 1 a net 1000
                    // back; for example, z = 200 becomes 1200 or -800. The restored hp lets the
                    // ship carry on updating in this same frame.
                    if (shiparray[i].deadframe > 1000f && (shiparray[i].race == 2 || Scenario.ms.fleets_active == 0)) {
                        shiparray[i].hp = shiparray[i].basehp;
                        shiparray[i].z += 1000f;
                        if (shiparray[i].race == 1) {
                            shiparray[i].z -= 2000f;
                        }
                        shiparray[i].deadframe = 0f;
                        shiparray[i].dodeploy = 0;
                    }
                }
                // Dead ships that did not just respawn skip everything below.
                if (!(shiparray[i].hp > 0f)) {
                    continue;
                }
                if (shiparray[i].deploytroopsdelay > 0f) {
                    shiparray[i].deploytroopsdelay -= delta;
                }
                int deploywait = 0;
                // A pending wavedelay blocks deployment this frame. A running briefing keeps
                // wavedelay pinned at 2400.
                if (Program.wavedelay > 0f) {
                    deploywait = 1;
                }
                if (Program.briefingframe > 0f) {
                    Program.wavedelay = 2400f;
                }
                // Waves run only at tutorial stage 7 or later (or outside the tutorial), with no
                // wave delay, enemies enabled and no sandbox. Stresstest mode bypasses all of
                // these.
                if (((Program.tutorialstage >= 7 || Program.tutorial == 0) && deploywait == 0 && Program.noenemies == 0 && sandbox == 0) || Profile.stresstest != 0) {
                    // Only race 2 type 1 ships deploy. They do so when below two thirds of basehp
                    // (under 200 of 300), flagged by dodeploy, or while Program.deploy is
                    // positive. Every qualifying ship lowers Program.deploy by one per frame.
                    if (shiparray[i].shiptype == 1 && shiparray[i].race == 2 && (shiparray[i].hp < shiparray[i].basehp - shiparray[i].basehp / 3f || shiparray[i].dodeploy == 1 || Program.deploy > 0)) {
                        Program.deploy--;
                        // The voice alert plays, and a 300 deploying timer starts, only when the
                        // previous timer has run out.
                        if (Program.deploying <= 0f) {
                            Program.deploying = 300f;
                            Audio.VoiceNotify(Audio.ALERT_ENEMYWAVEINBOUND);
                        }
                        if (shiparray[i].deploytroopstime == 0f) {
                            shiparray[i].deploytroopstime = 600f;
                        }
                        // A wave spawns once this ship's delay has expired. The delay is then
                        // reloaded, so the same ship waits deploytroopstime before its next wave.
                        if (shiparray[i].deploytroopsdelay <= 0f) {
                            shiparray[i].deploytroopsdelay = shiparray[i].deploytroopstime;
                            int numOfEnemyUnits = 0;
                            int numOfOurUnits = 0;
                            // Each living race 1 unit adds three to numOfOurUnits, so later
                            // comparisons weigh one friendly unit against three enemies.
                            for (int j = 0; j < Unit.maxunits; ++j) {
                                if (Unit.unitarray[j].race == 1 && Unit.unitarray[j].hp > 0f) {
                                    numOfOurUnits += 3;
                                }
                                if (Unit.unitarray[j].race == 2 && Unit.unitarray[j].hp > 0f) {
                                    ++numOfEnemyUnits;
                                }
                            }
                            // Base size is 4 plus one per two living race 1 units. For example, 10
                            // such units give 30 / 6 = 5, so the base is 9.
                            int wavesize = 4 + numOfOurUnits / 6;
                            int shipsofours = 0;
                            int shipsoftheirs = 0;
                            for (int j = 0; j < maxships; ++j) {
                                if (shiparray[j].hp > 0f && shiparray[j].race == 1) {
                                    shipsofours++;
                                }
                                if (shiparray[j].hp > 0f && shiparray[j].race == 2) {
                                    shipsoftheirs++;
                                }
                            }
                            // Each threshold adds one while race 2 has more living ships, so a
                            // lead of 8 or more adds 4.
                            if (shipsoftheirs > shipsofours) {
                                ++wavesize;
                            }
                            if (shipsoftheirs > shipsofours + 3) {
                                ++wavesize;
                            }
                            if (shipsoftheirs > shipsofours + 5) {
                                ++wavesize;
                            }
                            if (shipsoftheirs > shipsofours + 7) {
                                ++wavesize;
                            }
                            // Game length bonuses stack: past 1200, all three together add 74.
                            if (Program.gamelength > 300L) {
                                wavesize += 12;
                            }
                            if (Program.gamelength > 900L) {
                                wavesize += 25;
                            }
                            if (Program.gamelength > 1200L) {
                                wavesize += 37;
                            }
                            if (Profile.stresstest != 0 && Program.gamelength > 60L) {
                                wavesize += 40;
                            }
                            // Integer division by difficulty, which must be non-zero, scales only
                            // the terms added so far; the later time bonuses come after it.
                            // Example with 10 race 1 units, equal fleets, gamelength 400 and
                            // difficulty 2: 9 + 12 = 21, then 21 / 2 = 10, then + 20 = 30.
                            wavesize /= Program.difficulty;
                            if (Program.gamelength > 360L) {
                                wavesize += 20;
                            }
                            if (Program.gamelength > 540L) {
                                wavesize += 20;
                            }
                            if (Program.gamelength > 720L) {
                                wavesize += 20;
                            }
                            // Floor of 4 applied before the release doublings, so with all three
                            // releases active a wave is at least 32.
                            if (wavesize < 4) {
                                wavesize = 4;
                            }
                            if (Program.IsReleased(2, 10, Program.gametimer.ElapsedMilliseconds) != 0) {
                                wavesize *= 2;
                            }
                            if (Program.IsReleased(2, 11, Program.gametimer.ElapsedMilliseconds) != 0) {
                                wavesize *= 2;
                            }
                            if (Program.IsReleased(2, 12, Program.gametimer.ElapsedMilliseconds) != 0) {
                                wavesize *= 2;
                            }
                            // startwavesize keeps the size before spawning spends it, for the type
                            // 2 test in the main loop.
                            int startwavesize = wavesize;
                            Audio.Notification();
                            // The portrait text depends on whether the wave exceeds 10. It is
                            // posted only when no other message is showing.
                            if (wavesize > 10) {
                                if (portraitmsg == "") {
                                    portraittime = 360f;
                                    portraitmsg = "Enemy Wave Approaching";
                                    portraiton = waveportraitid;
                                }
                            }
                            else if (portraitmsg == "") {
                                portraittime = 360f;
                                portraitmsg = "Large Enemy Wave Approaching";
                                portraiton = waveportraitid;
                            }
                            // Because our units count three each, a wave spawns only while living
                            // race 2 units number at most three times the living race 1 units, and
                            // both the mobile vehicle and infantry counts are within their caps.
                            int enemyunitsdif = numOfEnemyUnits - numOfOurUnits;
                            int numOfEnemyVehicles = 0;
                            int numOfEnemyInfantry = 0;
                            for (int j = 0; j < Unit.maxunits; ++j) {
                                // shiptype % 10 groups units: 1 counts as infantry and anything
                                // above 1 as a vehicle. Immobilised vehicles are left out of the
                                // vehicle count.
                                if (Unit.unitarray[j].race == 2 && Unit.unitarray[j].shiptype % 10 > 1 && Unit.unitarray[j].hp > 0f && Unit.unitarray[j].immobilised == 0) {
                                    numOfEnemyVehicles++;
                                }
                                if (Unit.unitarray[j].race == 2 && Unit.unitarray[j].shiptype % 10 == 1 && Unit.unitarray[j].hp > 0f) {
                                    numOfEnemyInfantry++;
                                }
                            }
                            if (enemyunitsdif <= 0 && numOfEnemyVehicles <= Unit.enemyvehiclecap && numOfEnemyInfantry <= Unit.enemyinfantrycap) {
                                int randomSpawn = 0;
                                int rnd1 = random.Next(0, 100);
                                int rnd2 = random.Next(0, 100);
                                // Each beamed group gets its own random cap. The loop stops once
                                // the count exceeds the cap, so up to cap + 1 units arrive.
                                int maxTanksBeamed = random.Next(2, 12);
                                // In 15% of waves of size 3 or more, the wave begins by reviving
                                // dead type 4 units, each on its own spawn side.
                                if (rnd2 < 15 && wavesize >= 3) {
                                    int numOfTanksBeamed = 0;
                                    for (int j = 0; j < Unit.maxunits; ++j) {
                                        if (Unit.unitarray[j].hp <= 0f && Unit.unitarray[j].race == 2 && Unit.unitarray[j].shiptype == 4) {
                                            randomSpawn = random.Next(0, 5);
                                            // Up to two re-rolls stop as soon as the side equals
                                            // qrs_preferred, which biases spawns toward that side
                                            // when it is 0 or more. A negative value turns the
                                            // bias off.
                                            for (int k = 0; k < 2 && randomSpawn != Program.qrs_preferred && Program.qrs_preferred >= 0; ++k) {
                                                randomSpawn = random.Next(0, 5);
                                            }
                                            // At difficulty 3 or more, before gamelength 150, only
                                            // a quarter of picked units revive. The rest still
                                            // cost wavesize and count toward the cap, so these
                                            // early waves arrive thinner.
                                            if (!(Program.difficulty > 2 && Program.gamelength < 150L) || (Program.difficulty >= 3 && Program.gamelength < 150L && random.Next(0, 100) < 25)) {
                                                Unit.unitarray[j].hp = Unit.unitarray[j].basehp;
                                                Unit.unitarray[j].x = AttackFromX(randomSpawn);
                                                Unit.unitarray[j].z = AttackFromZ(randomSpawn);
                                                Unit.unitarray[j].amode = 0;
                                                Unit.unitarray[j].soldiertype = -1;
                                                Unit.unitarray[j].PrepareUnit();
                                                Unit.unitarray[j].ping = 180f;
                                            }
                                            // Each picked unit costs difficulty from wavesize, so
                                            // at difficulty 2 a size 10 wave covers five units.
                                            wavesize -= Program.difficulty;
                                            ++deploycount;
                                            numOfTanksBeamed++;
                                            if (wavesize <= 0 || numOfTanksBeamed > maxTanksBeamed) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                int rnd3 = random.Next(0, 100);
                                int maxDefendersBeamed = random.Next(3, 12);
                                // In 15% of waves of size 4 or more, type 21 units are beamed in,
                                // all on one side chosen before the loop.
                                if (rnd3 < 15 && wavesize >= 4) {
                                    randomSpawn = random.Next(0, 5);
                                    for (int k = 0; k < 2 && randomSpawn != Program.qrs_preferred && Program.qrs_preferred >= 0; ++k) {
                                        randomSpawn = random.Next(0, 5);
                                    }
                                    int numOfDefendersBeamed = 0;
                                    for (int j = 0; j < Unit.maxunits; ++j) {
                                        if (Unit.unitarray[j].hp <= 0f && Unit.unitarray[j].race == 2 && Unit.unitarray[j].shiptype == 21) {
                                            if (!(Program.difficulty > 2 && Program.gamelength < 150L) || (Program.difficulty >= 3 && Program.gamelength < 150L && random.Next(0, 100) < 25)) {
                                                Unit.unitarray[j].hp = Unit.unitarray[j].basehp;
                                                Unit.unitarray[j].x = AttackFromX(randomSpawn);
                                                Unit.unitarray[j].z = AttackFromZ(randomSpawn);
                                                Unit.unitarray[j].amode = 0;
                                                Unit.unitarray[j].soldiertype = 0;
                                                Unit.unitarray[j].PrepareUnit();
                                                Unit.unitarray[j].ping = 180f;
                                            }
                                            wavesize -= Program.difficulty;
                                            ++deploycount;
                                            ++numOfDefendersBeamed;
                                            if (wavesize <= 0 || numOfDefendersBeamed > maxDefendersBeamed) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                int rnd4 = random.Next(0, 100);
                                int maxAssaultsBeamed = random.Next(4, 12);
                                // In 20% of waves of size 6 or more, type 11 units are beamed in,
                                // also on one shared side.
                                if (rnd4 < 20 && wavesize >= 6) {
                                    randomSpawn = random.Next(0, 5);
                                    for (int k = 0; k < 2 && randomSpawn != Program.qrs_preferred && Program.qrs_preferred >= 0; ++k) {
                                        randomSpawn = random.Next(0, 5);
                                    }
                                    int numOfAssaultsBeamed = 0;
                                    for (int j = 0; j < Unit.maxunits; ++j) {
                                        if (Unit.unitarray[j].hp <= 0f && Unit.unitarray[j].race == 2 && Unit.unitarray[j].shiptype == 11) {
                                            if (!(Program.difficulty > 2 && Program.gamelength < 150L) || (Program.difficulty >= 3 && Program.gamelength < 150L && random.Next(0, 100) < 25)) {
                                                Unit.unitarray[j].hp = Unit.unitarray[j].basehp;
                                                Unit.unitarray[j].x = AttackFromX(randomSpawn);
                                                Unit.unitarray[j].z = AttackFromZ(randomSpawn);
                                                Unit.unitarray[j].amode = 0;
                                                Unit.unitarray[j].soldiertype = 0;
                                                Unit.unitarray[j].PrepareUnit();
                                                Unit.unitarray[j].ping = 180f;
                                            }
                                            wavesize -= Program.difficulty;
                                            ++deploycount;
                                            numOfAssaultsBeamed++;
                                            if (wavesize <= 0 || numOfAssaultsBeamed > maxAssaultsBeamed) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                // About 19% of waves (rolls 81 to 99) put every main-wave unit on
                                // the single side chosen next. Otherwise each unit rolls a fresh
                                // side, without the preferred-side bias.
                                int samespawn = random.Next(0, 100);
                                if (samespawn > 80) {
                                    samespawn = 1;
                                }
                                else {
                                    samespawn = 0;
                                }
                                randomSpawn = random.Next(0, 5);
                                for (int k = 0; k < 2 && randomSpawn != Program.qrs_preferred && Program.qrs_preferred >= 0; ++k) {
                                    randomSpawn = random.Next(0, 5);
                                }
                                // The size is raised back to 4, so the main wave still brings
                                // units after the beamed groups spent it.
                                if (wavesize < 4) {
                                    wavesize = 4;
                                }
                                if (wavesize > 0) {
                                    for (int j = 0; j < Unit.maxunits; ++j) {
                                        int randomnumber = random.Next(0, 1000);
                                        // A slot takes type 2 units when its roll is under 25 of
                                        // 1000, or when a wave that started above 5 is down to 3
                                        // or less with rnd1 under 10. Both cases require release
                                        // 2, 1 to be active.
                                        if (((rnd1 < 10 && wavesize <= 3 && startwavesize > 5) || randomnumber < 25) && Program.IsReleased(2, 1, Program.gametimer.ElapsedMilliseconds) != 0) {
                                            // Slots in amode 100 are reused as well as dead ones,
                                            // and immobilised is cleared for them.
                                            if ((Unit.unitarray[j].hp <= 0f || Unit.unitarray[j].amode == 100) && Unit.unitarray[j].race == 2 && Unit.unitarray[j].shiptype == 2) {
                                                if (!((Program.difficulty > 2) && Program.gamelength < 150L) || ((Program.difficulty >= 3) && Program.gamelength < 150L && random.Next(0, 100) < 25)) {
                                                    Unit.unitarray[j].hp = Unit.unitarray[j].basehp;
                                                    if (samespawn == 0) {
                                                        randomSpawn = random.Next(0, 5);
                                                    }
                                                    Unit.unitarray[j].x = AttackFromX(randomSpawn);
                                                    Unit.unitarray[j].z = AttackFromZ(randomSpawn);
                                                    Unit.unitarray[j].amode = 0;
                                                    Unit.unitarray[j].immobilised = 0;
                                                    Unit.unitarray[j].PrepareUnit();
                                                    Unit.unitarray[j].ping = 180f;
                                                }
                                                wavesize -= Program.difficulty;
                                                ++deploycount;
                                                if (wavesize <= 0) {
                                                    break;
                                                }
                                            }
                                        }
                                        else {
                                            // One roll from 1 to 10 per slot decides which types
                                            // the slot may take: type 1 on 1..7, type 11 on 8..10,
                                            // type 21 on 9..10, and type 4 only on 10 once release
                                            // 2, 4 is active. The slot's own type must match, so a
                                            // type 11 slot is refilled on 30% of visits.
                                            int alieninfantrymix = random.Next(1, 11);
                                            bool spawnunit = (Unit.unitarray[j].hp <= 0f || Unit.unitarray[j].amode == 100) && Unit.unitarray[j].race == 2
                                                && ((Unit.unitarray[j].shiptype == 1 && alieninfantrymix < 8)
                                                    || (Unit.unitarray[j].shiptype == 11 && alieninfantrymix > 7)
                                                    || (Unit.unitarray[j].shiptype == 21 && alieninfantrymix > 8)
                                                    || (Unit.unitarray[j].shiptype == 4 && alieninfantrymix > 9 && Program.IsReleased(2, 4, Program.gametimer.ElapsedMilliseconds) != 0));
                                            if (spawnunit) {
                                                if (!((Program.difficulty > 2) && Program.gamelength < 150L) || ((Program.difficulty >= 3) && Program.gamelength < 150L && random.Next(0, 100) < 25)) {
                                                    Unit.unitarray[j].hp = Unit.unitarray[j].basehp;
                                                    if (samespawn == 0) {
                                                        randomSpawn = random.Next(0, 5);
                                                    }
                                                    Unit.unitarray[j].x = AttackFromX(randomSpawn);
                                                    Unit.unitarray[j].z = AttackFromZ(randomSpawn);
                                                    Unit.unitarray[j].amode = 0;
                                                    Unit.unitarray[j].soldiertype = 0;
                                                    Unit.unitarray[j].PrepareUnit();
                                                    Unit.unitarray[j].ping = 180f;
                                                }
                                                wavesize -= Program.difficulty;
                                                ++deploycount;
                                                if (wavesize <= 0) {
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
                deploywait = 0;
                // While armourdeflected is below zero, a blast shows every frame as it counts back
                // to zero; a positive value is dropped.
                if (shiparray[i].armourdeflected < 0f) {
                    shiparray[i].armourdeflected += delta;
                    ship_explosion(i, 2.5f);
                }
                if (shiparray[i].armourdeflected > 0f) {
                    shiparray[i].armourdeflected = 0f;
                }
                // A living ship's dead counter is cleared, so a later death starts its effects
                // from zero.
                shiparray[i].deadframe = 0f;
                // Damage blasts are spread round-robin, one ship per frame, so each ship gets a
                // turn every maxships frames.
                if (exframe % maxships == i) {
                    // A random blast appears only below a quarter of basehp. At 15 of 300 hp the
                    // test is random > 0.2, an 80% chance. It is skipped when the frame rate is
                    // more than 10 below target.
                    if (random.NextDouble() > 4f * shiparray[i].hp / shiparray[i].basehp && Program.fps > Program.targetfps - 10) {
                        ship_explosion(i, 2.5f);
                    }
                    // One try per point of damage, clamped to 0..20, each with a 0.5% chance of a
                    // small blast.
                    int randomtry = (int)(shiparray[i].basehp - shiparray[i].hp);
                    if (randomtry > 20) {
                        randomtry = 20;
                    }
                    if (randomtry < 0) {
                        randomtry = 0;
                    }
                    for (int j = 0; j < randomtry; ++j) {
                        if (shiparray[i].hp < shiparray[i].basehp && random.NextDouble() < 0.005) {
                            ship_explosion(i, 1f);
                        }
                    }
                }
                shiparray[i].laserbright = 1f;
                // Reloads tick at different rates: firing at 1.5 and targeting at 5 per delta.
                shiparray[i].firedelay -= delta * 1.5f;
                shiparray[i].targetdelay -= delta * 5f;
                // When the targeting timer runs out, a wandering (-3) ship goes back to -1 to
                // choose a target; any other ship just waits an eighth of targettime.
                if (shiparray[i].targetdelay <= 0f) {
                    shiparray[i].targetdelay = shiparray[i].targettime;
                    if (shiparray[i].targetid == -3) {
                        shiparray[i].targetid = -1;
                    }
                    else {
                        shiparray[i].targetdelay = shiparray[i].targettime / 8f;
                    }
                }
                // A 1% chance per frame drops the current target and cuts the wait to half of
                // targettime.
                if (random.Next(0, 1000) < 10) {
                    shiparray[i].targetid = -1;
                    shiparray[i].targetdelay = shiparray[i].targettime / 2f;
                }
                if (shiparray[i].targetid == -1) {
                    float farthestdist = 0f;
                    int farthestid = -1;
                    int anyenemyid = -1;
                    // A random slot is taken at once when this ship is not type 1 and the slot
                    // holds a living ship of the other race. Type 1 ships go through the search
                    // below.
                    int randomid = random.Next(0, maxships);
                    if (randomid >= 0 && randomid < maxships && (shiparray[i].shiptype > 1 && shiparray[randomid].race != shiparray[i].race && shiparray[randomid].hp > 0f)) {
                        shiparray[i].targetid = randomid;
                    }
                    if (shiparray[i].targetid == -1) {
                        // The search takes the farthest living enemy of the same shiptype, by
                        // squared distance. It also remembers the highest-index living enemy of
                        // any type as a fallback.
                        for (int j = 0; j < maxships; j++) {
                            if (shiparray[j].race != shiparray[i].race && shiparray[j].hp > 0f) {
                                if (shiparray[j].shiptype == shiparray[i].shiptype) {
                                    float dist = (shiparray[j].x - shiparray[i].x) * (shiparray[j].x - shiparray[i].x) + (shiparray[j].y - shiparray[i].y) * (shiparray[j].y - shiparray[i].y) + (shiparray[j].z - shiparray[i].z) * (shiparray[j].z - shiparray[i].z);
                                    if (dist > farthestdist) {
                                        farthestdist = dist;
                                        farthestid = j;
                                    }
                                }
                                anyenemyid = j;
                            }
                        }
                        if (farthestid != -1) {
                            shiparray[i].targetid = farthestid;
                        }
                        else {
                            // With no same-type enemy left, a race 2 type 1 ship is flagged to
                            // deploy, and any other ship has its flag cleared.
                            if (shiparray[i].shiptype == 1 && shiparray[i].race == 2) {
                                shiparray[i].dodeploy = 1;
                            }
                            else {
                                shiparray[i].dodeploy = 0;
                            }
                            if (anyenemyid != -1) {
                                shiparray[i].targetid = anyenemyid;
                            }
                        }
                    }
                }
                // A -2 request becomes -3 with a random goal vector of up to ±1250 on each axis,
                // held until targetdelay expires.
                if (shiparray[i].targetid == -2) {
                    shiparray[i].targetid = -3;
                    shiparray[i].dx = (float)(random.NextDouble() * 500.0 - 250.0) * 5f;
                    shiparray[i].dy = (float)(random.NextDouble() * 500.0 - 250.0) * 5f;
                    shiparray[i].dz = (float)(random.NextDouble() * 500.0 - 250.0) * 5f;
                }
                // Forward sweep for ships other than type 1: it scans enemies in index order for
                // one lying ahead along the current velocity.
                if (shiparray[i].firedelay <= 0f && shiparray[i].shiptype > 1) {
                    for (int j = 0; j < maxships; j++) {
                        if (shiparray[j].race != shiparray[i].race && shiparray[j].hp > 0f) {
                            Vector3 dir = new Vector3(shiparray[i].vx, shiparray[i].vy, shiparray[i].vz);
                            dir = Vector3Normalize(dir);
                            Vector3 vect1 = new Vector3(shiparray[i].x, shiparray[i].y, shiparray[i].z);
                            Vector3 vect2 = new Vector3(shiparray[j].x, shiparray[j].y, shiparray[j].z);
                            Vector3 dirto = Vector3Subtract(vect2, vect1);
                            dirto = Vector3Normalize(dirto);
                            float dot = Vector3DotProduct(dirto, dir);
                            // A type 3 ship facing an enemy 400 to 750 away, within about 41
                            // degrees (dot > 0.75), resets its reload. It fires a rocket at 2.5
                            // maxvel along its heading only 2.5% of the time, and the sweep stops
                            // only when a rocket leaves.
                            if (dot > 0.75 && Vector3Length(Vector3Subtract(vect2, vect1)) < 750f && Vector3Length(Vector3Subtract(vect2, vect1)) > 400f && shiparray[i].shiptype == 3) {
                                shiparray[i].firedelay = shiparray[i].firetime;
                                if (random.NextDouble() < 0.025) {
                                    lasers.createrocket(shiparray[i].x, shiparray[i].y, shiparray[i].z, dir.X * shiparray[i].maxvel * 2.5f, dir.Y * shiparray[i].maxvel * 2.5f, dir.Z * shiparray[i].maxvel * 2.5f, j, shiparray[i].shiptype * 4);
                                    if (Program.followichangetime <= 0f) {
                                        Program.followi = i;
                                        Program.followichangetime = 120f;
                                    }
                                    break;
                                }
                            }
                            // Any enemy under 500 and within about 26 degrees (dot > 0.9) draws a
                            // laser along the heading at 5 maxvel times scale, with a reload of a
                            // third of firetime.
                            if (dot > 0.9 && Vector3Length(Vector3Subtract(vect2, vect1)) < 500f) {
                                shiparray[i].firedelay = shiparray[i].firetime / 3f;
                                // Muzzle offsets are ship-local: race 1 fires from 14 to either
                                // side and 4 forward, race 2 from 7 to either side.
                                // updatevectors_lasers turns them into world offsets, so it must
                                // run after they are set and before createlaser.
                                lasers.STARTY = 0f;
                                lasers.OFFX = 0f;
                                lasers.OFFZ = 0f;
                                if (shiparray[i].race == 1) {
                                    lasers.OFFX = 14f;
                                    lasers.OFFZ = 4f;
                                    if (shiparray[i].leftrightbarrel == 1) {
                                        lasers.OFFX = -14f;
                                    }
                                }
                                else {
                                    lasers.OFFX = 7f;
                                    lasers.OFFZ = 0f;
                                    if (shiparray[i].leftrightbarrel == 1) {
                                        lasers.OFFX = -7f;
                                    }
                                }
                                updatevectors_lasers(i);
                                shiparray[i].leftrightbarrel++;
                                shiparray[i].leftrightbarrel %= 2;
                                lasers.createlaser(shiparray[i].x * shiparray[i].scale, shiparray[i].y * shiparray[i].scale, shiparray[i].z * shiparray[i].scale, dir.X * shiparray[i].scale * shiparray[i].maxvel * 5f, dir.Y * shiparray[i].scale * shiparray[i].maxvel * 5f, dir.Z * shiparray[i].scale * shiparray[i].maxvel * 5f, shiparray[i].race, shiparray[i].shiptype);
                                // Program.followi moves to this ship only when the currently
                                // followed ship is not type 1 and the 120 hold on
                                // followichangetime has expired.
                                if (shiparray[Program.followi].shiptype > 1 && Program.followichangetime <= 0f) {
                                    Program.followi = i;
                                    Program.followichangetime = 120f;
                                }
                                break;
                            }
                        }
                    }
                }
                // While chasing, the goal vector is the straight line to the target's current
                // position.
                if (shiparray[i].targetid >= 0) {
                    shiparray[i].dx = shiparray[shiparray[i].targetid].x - shiparray[i].x;
                    shiparray[i].dy = shiparray[shiparray[i].targetid].y - shiparray[i].y;
                    shiparray[i].dz = shiparray[shiparray[i].targetid].z - shiparray[i].z;
                    // This second firing path reloads to two thirds of firetime and picks the shot
                    // strength: 1 for type 2, 1.5 for type 3, 3 for type 1.
                    if (shiparray[i].firedelay <= 0f) {
                        shiparray[i].firedelay = shiparray[i].firetime * 0.66f;
                        Vector3 vect3 = new Vector3(shiparray[i].dx, shiparray[i].dy, shiparray[i].dz);
                        float lasertype = 1f;
                        if (shiparray[i].shiptype == 3) {
                            lasertype = 1.5f;
                        }
                        if (shiparray[i].shiptype == 1) {
                            lasertype = 3f;
                        }
                        int lasercheck = 0;
                        // A type 1 ship within 800 of a type 1 target, heading within about 37
                        // degrees of it (dot > 0.8), fires a beam between the two scaled positions
                        // instead. firedelay 0 lets it fire again next frame, targetdelay 10 keeps
                        // the lock briefly, and a race 2 ship doing this is flagged to deploy.
                        if (Vector3Length(vect3) < 800f && shiparray[i].shiptype == 1) {
                            Vector3 dir2 = new Vector3(shiparray[i].vx, shiparray[i].vy, shiparray[i].vz);
                            Vector3 dirto = Vector3Normalize(vect3);
                            dir2 = Vector3Normalize(dir2);
                            float dot = Vector3DotProduct(dirto, dir2);
                            if (shiparray[i].shiptype == 1 && shiparray[shiparray[i].targetid].shiptype == 1 && dot > 0.8) {
                                int targetid = shiparray[i].targetid;
                                if (shiparray[i].race == 2) {
                                    shiparray[i].dodeploy = 1;
                                }
                                lasers.createbeam(shiparray[i].x * shiparray[i].scale, shiparray[i].y * shiparray[i].scale, shiparray[i].z * shiparray[i].scale, shiparray[targetid].x * shiparray[targetid].scale, shiparray[targetid].y * shiparray[targetid].scale, shiparray[targetid].z * shiparray[targetid].scale, shiparray[i].race, 1f);
                                shiparray[i].firedelay = 0f;
                                shiparray[i].targetdelay = 10f;
                                if (Program.followichangetime <= 0f && random.NextDouble() < 0.1) {
                                    Program.followi = i;
                                    Program.followichangetime = 120f;
                                }
                                lasercheck = 1;
                            }
                        }
                        // Within 550, and when no beam fired, the ship shoots ahead only when
                        // nearly aligned (dot > 0.98, about 11 degrees) and moving faster than 60%
                        // of maxvel. Such a shot resets targetdelay and halves the reload.
                        if (Vector3Length(vect3) < 550f && lasercheck == 0) {
                            Vector3 dir3 = new Vector3(shiparray[i].vx, shiparray[i].vy, shiparray[i].vz);
                            vect3 = Vector3Normalize(vect3);
                            int fastenough = 0;
                            if (Vector3Length(dir3) > shiparray[i].maxvel * 0.6f) {
                                fastenough = 1;
                            }
                            dir3 = Vector3Normalize(dir3);
                            float dot = Vector3DotProduct(vect3, dir3);
                            if (dot > 0.98 && fastenough == 1) {
                                lasers.STARTY = 0f;
                                lasers.OFFX = 0f;
                                lasers.OFFZ = 0f;
                                if (shiparray[i].race == 1) {
                                    lasers.OFFX = 14f;
                                    lasers.OFFZ = 4f;
                                    if (shiparray[i].leftrightbarrel == 1) {
                                        lasers.OFFX = -14f;
                                    }
                                }
                                else {
                                    lasers.OFFX = 7f;
                                    lasers.OFFZ = 0f;
                                    if (shiparray[i].leftrightbarrel == 1) {
                                        lasers.OFFX = -7f;
                                    }
                                }
                                updatevectors_lasers(i);
                                lasers.createlaser(shiparray[i].x * shiparray[i].scale, shiparray[i].y * shiparray[i].scale, shiparray[i].z * shiparray[i].scale, dir3.X * shiparray[i].scale * shiparray[i].maxvel * 5f, dir3.Y * shiparray[i].scale * shiparray[i].maxvel * 5f, dir3.Z * shiparray[i].scale * shiparray[i].maxvel * 5f, shiparray[i].race, lasertype);
                                if (shiparray[Program.followi].shiptype > 1 && Program.followichangetime <= 0f) {
                                    Program.followi = i;
                                    Program.followichangetime = 120f;
                                }
                                shiparray[i].targetdelay = shiparray[i].targettime;
                                shiparray[i].firedelay /= 2f;
                            }
                            // Ships above 50 hp whose target lies about 46 to 78 degrees off the
                            // heading (0.2 < dot < 0.7) also fire 2 to 4 side shots toward the
                            // target. Each shot is jittered by up to ±0.75 scale per axis.
                            if (dot > 0.2 && dot < 0.7 && shiparray[i].hp > 50f) {
                                int randomlasernum = random.Next(2, 5);
                                for (int j2 = 0; j2 < randomlasernum; ++j2) {
                                    float randomlasermodx = shiparray[i].scale * 0.15f * (float)(random.NextDouble() - 0.5);
                                    float randomlasermody = shiparray[i].scale * 0.15f * (float)(random.NextDouble() - 0.5);
                                    float randomlasermodz = shiparray[i].scale * 0.15f * (float)(random.NextDouble() - 0.5);
                                    randomlasermodx *= 10f;
                                    randomlasermody *= 10f;
                                    randomlasermodz *= 10f;
                                    lasers.createlaser(shiparray[i].x * shiparray[i].scale, shiparray[i].y * shiparray[i].scale, shiparray[i].z * shiparray[i].scale, randomlasermodx + vect3.X * shiparray[i].scale * shiparray[i].maxvel * 5f, randomlasermody + vect3.Y * shiparray[i].scale * shiparray[i].maxvel * 5f, randomlasermodz + vect3.Z * shiparray[i].scale * shiparray[i].maxvel * 5f, shiparray[i].race, lasertype);
                                }
                            }
                        }
                    }
                    // Inside 40 units (1600 squared), race 1 raises its x and y goal by half and
                    // race 2 cuts them by half; z is left unchanged.
                    float targetdistsq = shiparray[i].dx * shiparray[i].dx + shiparray[i].dy * shiparray[i].dy + shiparray[i].dz * shiparray[i].dz;
                    if (targetdistsq < 1600f) {
                        if (shiparray[i].race == 1) {
                            shiparray[i].dx += shiparray[i].dx * 0.5f;
                            shiparray[i].dy += shiparray[i].dy * 0.5f;
                        }
                        else {
                            shiparray[i].dx -= shiparray[i].dx * 0.5f;
                            shiparray[i].dy -= shiparray[i].dy * 0.5f;
                        }
                    }
                }
                // Leaving the 500 cube on any axis sends the ship back toward the origin in the -3
                // state for a full targettime. initships places ships outside this cube, so the
                // fleets first close on the centre.
                if (shiparray[i].x < -500f || shiparray[i].x > 500f || shiparray[i].y < -500f || shiparray[i].y > 500f || shiparray[i].z < -500f || shiparray[i].z > 500f) {
                    shiparray[i].dx = -shiparray[i].x;
                    shiparray[i].dy = -shiparray[i].y;
                    shiparray[i].dz = -shiparray[i].z;
                    shiparray[i].targetid = -3;
                    shiparray[i].targetdelay = shiparray[i].targettime;
                }
                // Separation: the first living ship within 350, in index order, sets a push
                // directly away from it and ends the scan. The push is 100 long for type 1 ships
                // and 250 for the rest.
                Vector3 avoid = new Vector3(0f, 0f, 0f);
                for (int j = 0; j < maxships; ++j) {
                    if (i != j && shiparray[j].hp > 0f) {
                        float diffx = shiparray[i].x - shiparray[j].x;
                        float diffy = shiparray[i].y - shiparray[j].y;
                        float diffz = shiparray[i].z - shiparray[j].z;
                        Vector3 vect4 = new Vector3(diffx, diffy, diffz);
                        float dist = Vector3Length(vect4);
                        if (dist < 350f) {
                            avoid = new Vector3(diffx, diffy, diffz);
                            avoid = Vector3Normalize(avoid);
                            if (shiparray[i].shiptype == 1) {
                                avoid = Vector3Scale(avoid, 100f);
                                break;
                            }
                            avoid = Vector3Scale(avoid, 250f);
                            break;
                        }
                        if (dist < 50.0 + shiparray[i].basehp * 0.125f + shiparray[j].basehp * 0.125f) {
                            shiparray[i].hp -= shiparray[j].basehp / 3f;
                            shiparray[j].hp -= shiparray[i].basehp / 3f;
                            ship_explosion(i, 2f);
                            ship_explosion(j, 2f);
                        }
                    }
                }
                // Steering adds maxaccel along the normalised sum of goal and push, then rescales
                // the velocity to exactly maxvel, so ships turn but never change speed. A fighter
                // has 0.036 acceleration against 2.8125 speed, so its turns take many frames.
                Vector3 vect5 = new Vector3(shiparray[i].dx, shiparray[i].dy, shiparray[i].dz);
                vect5 = Vector3Add(avoid, vect5);
                vect5 = Vector3Normalize(vect5);
                shiparray[i].vx += vect5.X * shiparray[i].maxaccel;
                shiparray[i].vy += vect5.Y * shiparray[i].maxaccel;
                shiparray[i].vz += vect5.Z * shiparray[i].maxaccel;
                Vector3 vect6 = new Vector3(shiparray[i].vx, shiparray[i].vy, shiparray[i].vz);
                vect6 = Vector3Normalize(vect6);
                shiparray[i].vx = vect6.X * shiparray[i].maxvel;
                shiparray[i].vy = vect6.Y * shiparray[i].maxvel;
                shiparray[i].vz = vect6.Z * shiparray[i].maxvel;
                shiparray[i].x += shiparray[i].vx * delta;
                shiparray[i].y += shiparray[i].vy * delta;
                shiparray[i].z += shiparray[i].vz * delta;
                // The orientation used by draw is refreshed from the new velocity after moving.
                shiparray[i].updatevectors();
            }
        }

        /// <summary>
        /// Spawns one hull blast of the given size for ship i. Only about 16% of calls (0.45 ×
        /// 0.35) get past the two random gates.
        /// </summary>
        public static void ship_explosion(int i, float size) {
            if (random.Next(0, 100) < 55) {
                return;
            }
            if (random.Next(0, 100) < 65) {
                return;
            }
            debris.LightSpaceDebris(i);
            size *= 0.65f;
            Vector3 xdir = new Vector3(0f, 0f, 0f);
            Vector3 ydir = new Vector3(0f, 0f, 0f);
            Vector3 point = new Vector3(0f, 0f, 0f);
            Vector3 zdir = new Vector3(0f, 0f, 0f);
            // Builds a basis from the velocity: z along the heading; y as (vy, -vx, 0), which has
            // zero dot product with the velocity, or world z when vz is zero; and x = y × z.
            Vector3 shippos = new Vector3(shiparray[i].x, shiparray[i].y, shiparray[i].z);
            zdir.X = shiparray[i].vx;
            zdir.Y = shiparray[i].vy;
            zdir.Z = shiparray[i].vz;
            zdir = Vector3Normalize(zdir);
            if (shiparray[i].vz != 0f) {
                ydir.X = shiparray[i].vy;
                ydir.Y = 0f - shiparray[i].vx;
                ydir.Z = 0f;
            }
            else {
                ydir.X = 0f;
                ydir.Y = 0f;
                ydir.Z = 1f;
            }
            ydir = Vector3Normalize(ydir);
            xdir = Vector3CrossProduct(ydir, zdir);
            xdir = Vector3Normalize(xdir);
            Matrix4x4 rotation = new Matrix4x4(xdir.X, ydir.X, zdir.X, 0f, xdir.Y, ydir.Y, zdir.Y, 0f, xdir.Z, ydir.Z, zdir.Z, 0f, 0f, 0f, 0f, 1f);
            // A random mesh vertex is scaled, rotated to the ship's heading and added to its x, y
            // and z to give the blast centre.
            int vertexindex = random.Next(0, shiparray[i].vertices.Vertices.Length);
            point = shiparray[i].vertices.Vertices[vertexindex];
            point = Vector3Add(shippos, Vector3Transform(new Vector3(point.X * shiparray[i].scale, point.Y * shiparray[i].scale, point.Z * shiparray[i].scale), rotation));
            explosion.createexplosion(point.X, point.Y, point.Z, shiparray[i].scale, size);
        }

        /// <summary>
        /// Turns the shared lasers offsets (OFFX, STARTY, OFFZ) from ship-local units into a world
        /// offset for ship i, scaled by its scale. The result is written back into the same fields
        /// for the next laser. When OFFX is zero the fields are left as they are.
        /// </summary>
        public static void updatevectors_lasers(int i) {
            if (lasers.OFFX == 0f) {
                return;
            }
            Vector3 xdir = new Vector3(0f, 0f, 0f);
            Vector3 ydir = new Vector3(0f, 0f, 0f);
            Vector3 zdir = new Vector3(0f, 0f, 0f);
            zdir.X = shiparray[i].vx;
            zdir.Y = shiparray[i].vy;
            zdir.Z = shiparray[i].vz;
            zdir = Vector3Normalize(zdir);
            if (shiparray[i].vz != 0f) {
                ydir.X = shiparray[i].vy;
                ydir.Y = 0f - shiparray[i].vx;
                ydir.Z = 0f;
            }
            else {
                ydir.X = 0f;
                ydir.Y = 0f;
                ydir.Z = 1f;
            }
            ydir = Vector3Normalize(ydir);
            xdir = Vector3CrossProduct(ydir, zdir);
            xdir = Vector3Normalize(xdir);
            Matrix4x4 rotation = new Matrix4x4(xdir.X, ydir.X, zdir.X, 0f, xdir.Y, ydir.Y, zdir.Y, 0f, xdir.Z, ydir.Z, zdir.Z, 0f, 0f, 0f, 0f, 1f);
            Vector3 offset = Vector3Transform(new Vector3(lasers.OFFX * shiparray[i].scale, lasers.STARTY * shiparray[i].scale, lasers.OFFZ * shiparray[i].scale), rotation);
            lasers.OFFX = offset.X;
            lasers.STARTY = offset.Y;
            lasers.OFFZ = offset.Z;
        }

        /// <summary>
        /// Rebuilds this ship's axes and rotationmatrix from its velocity, using the same
        /// construction as ship_explosion. pos is zeroed on every call.
        /// </summary>
        public void updatevectors() {
            pos.X = 0f;
            pos.Y = 0f;
            pos.Z = 0f;
            zaxis.X = vx;
            zaxis.Y = vy;
            zaxis.Z = vz;
            zaxis = Vector3Normalize(zaxis);
            if (vz != 0f) {
                yaxis.X = vy;
                yaxis.Y = 0f - vx;
                yaxis.Z = 0f;
            }
            else {
                yaxis.X = 0f;
                yaxis.Y = 0f;
                yaxis.Z = 1f;
            }
            yaxis = Vector3Normalize(yaxis);
            xaxis = Vector3CrossProduct(yaxis, zaxis);
            xaxis = Vector3Normalize(xaxis);
            rotationmatrix = new Matrix4x4(xaxis.X, yaxis.X, zaxis.X, 0f, xaxis.Y, yaxis.Y, zaxis.Y, 0f, xaxis.Z, yaxis.Z, zaxis.Z, 0f, 0f, 0f, 0f, 1f);
        }

        // the living ships in space: hull scaled by scale, turned to rotationmatrix, at their position scaled by scale (where their lasers start)
        public static void draw(Camera3D camera) {
            if (Program.gamestate != Program.SPACEBATTLE) return;
            for (int j = 0; j < maxships; j++) {
                // Walking orderarray draws ships grouped by type and then race, not by slot.
                ship s = shiparray[orderarray[j]];
                if (s.hp <= 0) continue;
                // Uniforms are set per ship from its own stored locations, even where ships share
                // one shader.
                Ground.setuniforms(s.shader, camera, s.viewMatrix, s.projectionMatrix, s.eyepos, -1, -1, -1, -1, -1, s.night, -1, s.ambientocclusion);
                Matrix4x4 t = MatrixMultiply(MatrixMultiply(MatrixScale(s.scale, s.scale, s.scale), s.rotationmatrix), MatrixTranslate(s.x * s.scale, s.y * s.scale, s.z * s.scale));
                Ground.drawmodel(s.model, s.shader, s.modelMatrix, t, Color.White);
            }
        }

        /// <summary>
        /// Creates every ship and tunes its speed, acceleration and reload from the constructor
        /// values. It places the two fleets at opposite ends of z and fills orderarray. Must run
        /// before updateships and draw.
        /// </summary>
        public static void initships() {
            if (random == null) {
                random = new Random();
            }
            int shipType = 0;
            int race = 0;
            for (int i = 0; i < maxships; ++i) {
                Loading("Please Wait....Loading.....SPACE SHIPS", 10, Program.resy - 56, largefont, Color.LightGray, 2f);
                // Races alternate by slot, so even slots are race 1 and odd slots race 2.
                ++race;
                if (race > 2)
                    race = 1;

                // Increment, modulo, increment gives types 2, 1, 3 repeating: slot 0 goes 1, 1 % 3
                // = 1, then 2; slot 1 goes 3, 0, then 1; slot 2 goes 2, 2, then 3. The modulo 6 in
                // the second half keeps the same cycle for 24 ships, so each race gets 4 of each
                // type.
                ++shipType;
                if (i < maxships / 2)
                    shipType %= 3;
                else
                    shipType %= 6;

                ++shipType;
                int type = 1;
                switch (shipType) {
                    case 1: type = 1; break;
                    case 2: type = 2; break;
                    case 3: type = 3; break;
                    case 4: type = 3; break;
                    case 5: type = 2; break;
                    case 6: type = 2; break;
                    case 7: type = 2; break;
                }
                shiparray[i] = new ship(type, race, i);
                // Reload and targeting timers start at 20 times the slot index, which staggers
                // first shots and target picks.
                shiparray[i].firedelay = i * 20f;
                shiparray[i].targetdelay = i * 20f;
                shiparray[i].vx = 0f;
                shiparray[i].vy = 0f;
                // A vz of 0.001 gives a non-zero velocity and a +z heading for the first basis.
                shiparray[i].vz = 0.001f;
                shiparray[i].targetid = -1;
                // x and y start anywhere in [-1000, 1000).
                shiparray[i].x = (((float)random.NextDouble() * 100.0f) - 50f) * 20f;
                shiparray[i].y = (((float)random.NextDouble() * 100.0f) - 50f) * 20f;
                // Tuning chain: fighters end with maxaccel 1.2 × 0.15 × 0.2 = 0.036 and maxvel
                // 3.75 × 1.5 × 0.5 = 2.8125. Type 1 gets a further 0.125 and 0.25, and type 3 gets
                // 0.65 and 0.75.
                shiparray[i].maxaccel *= 0.15f;
                if (shiparray[i].shiptype == 1) {
                    shiparray[i].maxaccel *= 0.125f;
                }
                if (shiparray[i].shiptype == 3) {
                    shiparray[i].maxaccel *= 0.65f;
                }
                shiparray[i].maxvel *= 1.5f;
                if (shiparray[i].shiptype == 1) {
                    shiparray[i].maxvel *= 0.25f;
                }
                if (shiparray[i].shiptype == 3) {
                    shiparray[i].maxvel *= 0.75f;
                }
                shiparray[i].maxvel *= 0.5f;
                shiparray[i].maxaccel *= 0.2f;
                // firetime is raised 1.5 times here, and 2.5 times more below for types 2 and 3,
                // so a fighter's 10 becomes 37.5.
                shiparray[i].firetime *= 1.5f;
                // A zero or negative constructor hp falls back to 20 before basehp records the
                // full value used for respawn and damage ratios.
                if (shiparray[i].hp <= 0f) {
                    shiparray[i].hp = 20f;
                }
                shiparray[i].basehp = shiparray[i].hp;
            }
            // Race 1 starts at negative z and race 2 at positive z, with type 1 farthest out: race
            // 1 type 1 sits at -2700 and race 1 type 3 at -2100.
            for (int i = 0; i < maxships; ++i) {
                if (shiparray[i].race == 1) {
                    shiparray[i].z = -3000 + shiparray[i].shiptype * 300;
                }
                else {
                    shiparray[i].z = 3000 - shiparray[i].shiptype * 300;
                }
                if (shiparray[i].shiptype > 1) {
                    shiparray[i].firetime *= 2.5f;
                }
            }
            // orderarray lists type 1, then 2, then 3, with race 1 before race 2 in each. Every
            // ship has type 1..3 and race 1..2, so all maxships entries are filled.
            int orderer = 0;
            for (int i = 1; i <= 3; ++i) {
                for (int j = 1; j <= 2; j++) {
                    for (int k = 0; k < maxships; k++) {
                        if (shiparray[k].race == j && shiparray[k].shiptype == i) {
                            orderarray[orderer] = k;
                            orderer++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads or reuses the model, vertex list, lod model, texture and shader for one type and
        /// race, sets base stats per type, and looks up the shader uniform locations. Out-of-range
        /// type and race are clamped, and type + (race - 1) × 3 picks one of six model folders.
        /// </summary>
        public unsafe ship(int shiptype, int race, int id) {
            if (shiptype < 1) shiptype = 1;
            if (shiptype > 3) shiptype = 3;
            if (race < 1) race = 1;
            if (race > 2) race = 2;
            int type = shiptype + (race - 1) * 3;
            if (type < 1) type = 1;
            if (type > 6) type = 6;
            scale = 1f;
            xaxis = new Vector3(1f, 0f, 0f);
            yaxis = new Vector3(0f, 1f, 0f);
            zaxis = new Vector3(0f, 0f, -1f);
            // A shader is loaded and registered for every ship. A ship that reuses resources below
            // takes the earlier ship's shader in its place.
            shader = LoadShader("media/shaders/basicvertexshader.vs", "media/shaders/spaceshippixelshader.fs");
            AddShader(shader);
            this.shiptype = shiptype;
            this.race = race;
            pos = new Vector3(0f, 0f, 150f);
            vscale = new Vector3(1f, 1f, 1f);
            string text = "";
            // Base stats per type; initships later scales maxvel, maxaccel and firetime.
            switch (shiptype) {
                case 1:
                    hp = 300f;
                    armour = 4f;
                    maxvel = 1.75f;
                    maxaccel = 0.7f;
                    firetime = 12f;
                    targettime = 450f;
                    scale = 0.65f;
                    if (race == 2) {
                        scale = 0.95f;
                    }
                    break;
                case 2:
                    hp = 20f;
                    armour = 2f;
                    maxvel = 3.75f;
                    maxaccel = 1.2f;
                    firetime = 10f;
                    targettime = 150f;
                    scale = 0.5f;
                    break;
                case 3:
                    hp = 45f;
                    armour = 3f;
                    maxvel = 3.25f;
                    maxaccel = 1f;
                    firetime = 15f;
                    targettime = 400f;
                    scale = 0.5f;
                    break;
            }
            scale *= 0.1f;
            switch (type) {
                case 1: text = "ecruiser"; break;
                case 2: text = "efighter"; break;
                case 3: text = "ebomber"; break;
                case 4: text = "acruiser"; break;
                case 5: text = "afighter"; break;
                case 6: text = "abomber"; break;
            }
            // Starting z and heading per race; initships overwrites both.
            if (race == 1) {
                vz = 1f;
                z = -1300f;
            } else {
                vz = -1f;
                z = 1300f;
            }
            int filechk = 0;
            // Reuses resources from the last earlier slot with the same race and type whose
            // texture0 location is non-zero. Only slots below id are considered.
            for (int i = 0; i < maxships; ++i) {
                if (i < id && shiparray[i] != null && shiparray[i].race == race && shiparray[i].shiptype == shiptype && shiparray[i].shadertex0 != 0) {
                    filechk = 1;
                    diffuse = shiparray[i].diffuse;
                    model = shiparray[i].model;
                    vertices = shiparray[i].vertices;
                    lod = shiparray[i].lod;
                    shader = shiparray[i].shader;
                }
            }
            // With nothing to reuse, the model, a vertex list, the lod model (file name ending in
            // 0) and texturemap.png are loaded from the folder for this type and registered
            // through AddModel and AddTexture.
            if (filechk == 0) {
                model = LoadModel("media/ships/" + text + "/" + text + ".obj");
                AddModel(model);
                vertices = new UnitVertices("media/ships/" + text + "/" + text + ".obj", 0, 0);
                lod = LoadModel("media/ships/" + text + "/" + text + "0.obj");
                AddModel(lod);
                diffuse = LoadTexture("media/ships/" + text + "/texturemap.png");
                AddTexture(diffuse);
            }
            // Locations are queried on whichever shader this ship ended up with, so ships sharing
            // a shader get equal locations.
            shadertex0 = GetShaderLocation(shader, "texture0");
            ambientocclusion = GetShaderLocation(shader, "ambientocclusion");
            colormultiplier = GetShaderLocation(shader, "colormultiplier");
            modelMatrix = GetShaderLocation(shader, "modelMatrix");
            projectionMatrix = GetShaderLocation(shader, "projectionMatrix");
            viewMatrix = GetShaderLocation(shader, "viewMatrix");
            eyepos = GetShaderLocation(shader, "eyepos");
            night = GetShaderLocation(shader, "night");
            // The texture is bound to the shader's texture0. It is also set as albedo on the first
            // material of both the model and the lod, which are pointed at this shader.
            SetShaderValueTexture(shader, shadertex0, diffuse);
            (*model.Materials).Shader = shader;
            SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, diffuse);
            (*lod.Materials).Shader = shader;
            SetMaterialTexture(lod.Materials, MaterialMapIndex.Albedo, diffuse);
            // Every ship leaves the constructor with scale 0.1. This is the factor that draw, the
            // laser origins and ship_explosion multiply by.
            scale = 0.1f;
        }
    }
}
