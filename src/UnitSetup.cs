/*
 * Sets up and draws the ground battle: which unit index gets which type and race, per-type stats,
 * start positions, animals, the shared shadow, selection and shield overlays, and two line-of-fire
 * tests. initunits loads the overlay models through PrepareCircle, constructs every unit and
 * animal, and gives units default stats. ReInit rebuilds the same roster in place without
 * reloading assets. It applies per-type stats, picks who starts alive and who the specialists are,
 * and fills orderarray grouped by type and race. draw walks units and then animals, and uses the
 * overlay shaders PrepareCircle prepared. flankingfire and smokebetweenus work in the ground plane
 * only, and flankingfire stores state on the target unit.
 */
using System;
using System.Numerics;
using Raylib_cs;
using Model = Raylib_cs.Model;
using Color = Raylib_cs.Color;
using Ray = Raylib_cs.Ray;
using System.Runtime.InteropServices;

namespace game3d
{
    partial class Unit
    {
        /// <summary>
        /// Returns 1 when i fires at j from 90 degrees or more away from the line of j's first
        /// recorded shot, else 0. When j has no stored direction, the call only records the i-to-j
        /// direction and returns 0, so a first shot never counts as flanking.
        /// </summary>
        public static int flankingfire(int i, int j) //is i shooting flanking j?
        {
            // Heights are dropped so the angle is measured in the horizontal plane only.
            Vector3 realuseri = new Vector3(unitarray[i].x, 0, unitarray[i].z);
            Vector3 realuserj = new Vector3(unitarray[j].x, 0, unitarray[j].z);

            // A zero vector means no shot has been recorded for j since ReInit cleared it.
            if (Raymath.Vector3Length(unitarray[j].direction_shot_at_from) <= 0)
            {
                // The stored direction points from shooter toward j, the same sense as
                // direction_towards_u below, so a repeat shot from the same spot gives a dot
                // product of 1.
                unitarray[j].direction_shot_at_from = Raymath.Vector3Normalize(Raymath.Vector3Subtract(realuserj, realuseri));
                return 0;
            }
            else
            {
                Vector3 direction_towards_u = Raymath.Vector3Normalize(Raymath.Vector3Subtract(realuserj, realuseri));
                // Both vectors are unit length, so dp is the cosine of the angle between the first
                // and current lines of fire. Example: j at the origin, first shooter at (0,0,10)
                // stores (0,0,-1). A shooter at (10,0,0) gives (-1,0,0), dp 0, flanking. A shooter
                // at (5,0,10) gives (-0.447,0,-0.894), dp 0.894, not flanking.
                float dp = Raymath.Vector3DotProduct(direction_towards_u, unitarray[j].direction_shot_at_from);

                //anything 0 or less is being shot from the flank
                if (dp <= 0)
                    return 1;
                else return 0;

            }
        }

        /// <summary>
        /// Returns 1 if any live smoke emitter is nearer to i than j is and lies within a narrow
        /// cone around the i-to-j direction, else 0. The first such emitter ends the search.
        /// </summary>
        public static int smokebetweenus(int i, int j)
        {
            Vector3 realuseri = new Vector3(unitarray[i].x, 0, unitarray[i].z);
            Vector3 realuserj = new Vector3(unitarray[j].x, 0, unitarray[j].z);

            for (int sm = 0; sm < smoke.maxsmoke; sm++)
            {
                // Emitters with no life left are skipped, so expired smoke never blocks.
                if (smoke.smokes[sm].emitter_life > 0)
                {
                    Vector3 smp = new Vector3(smoke.smokes[sm].emitter_x, 0, smoke.smokes[sm].emitter_z);
                    // Recomputed for each emitter because the normalize below overwrites it, and
                    // the next emitter's length test needs the raw vector.
                    Vector3 targetvector = Raymath.Vector3Subtract(realuserj, realuseri);
                    Vector3 smokevector = Raymath.Vector3Subtract(smp, realuseri);
                    // Smoke farther from the shooter than the target does not block. This compares
                    // straight-line distance from i, not distance along the line of fire.
                    if (Raymath.Vector3Length(smokevector) < Raymath.Vector3Length(targetvector))
                    {
                        targetvector = Raymath.Vector3Normalize(targetvector);
                        smokevector = Raymath.Vector3Normalize(smokevector);
                        float dp = Raymath.Vector3DotProduct(targetvector, smokevector);
                        // 0.9 is the cosine of about 25.8 degrees. Example: target 100 due east,
                        // smoke 50 east and 20 north gives 50/53.9 = 0.93, so it blocks. At 30
                        // north it gives 50/58.3 = 0.86, so it does not.
                        if (dp > 0.9)
                        {

                            return 1;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds a frame from the velocity (vx, vy, vz). zaxis runs along the velocity, yaxis is
        /// perpendicular to it, and xaxis is yaxis cross zaxis. The three axes are packed into
        /// rotationmatrix.
        /// </summary>
        public void updatevectors()
        {
            zaxis.X = vx;
            zaxis.Y = vy;
            zaxis.Z = vz;
            zaxis = Raymath.Vector3Normalize(zaxis);

            // (vy, -vx, 0) dotted with (vx, vy, vz) is vx*vy - vy*vx = 0, so it is perpendicular
            // to the velocity. With vz zero the velocity lies in the XY plane and (0,0,1) is
            // perpendicular instead.
            if (vz != 0)
            {
                yaxis.X = vy; //k cross z (vx*k=0                //k * (vxj+vyk+vzi)  = vy*j + vx*i)
                yaxis.Y = -vx;
                yaxis.Z = 0;
            }
            else
            {
                yaxis.X = 0;
                yaxis.Y = 0;
                yaxis.Z = 1;
            }

            yaxis = Raymath.Vector3Normalize(yaxis);

            // Example: velocity (1,0,1) gives zaxis (0.707,0,0.707), yaxis (0,-1,0) and xaxis
            // (-0.707,0,0.707), which is perpendicular to both.
            xaxis = Raymath.Vector3CrossProduct(yaxis, zaxis);
            xaxis = Raymath.Vector3Normalize(xaxis);

            // Matrix4x4 takes its arguments row by row, so each axis fills one column of the upper
            // 3x3 and the translation row stays zero.
            rotationmatrix = new Matrix4x4(xaxis.X, yaxis.X, zaxis.X, 0,
                                           xaxis.Y, yaxis.Y, zaxis.Y, 0,
                                           xaxis.Z, yaxis.Z, zaxis.Z, 0,
                                           0, 0, 0, 1);
        }

        /// <summary>
        /// Scatters 80 scorch marks and 25 craters. Random.Next excludes its upper bound, so x and
        /// z are integers in -350..349.
        /// </summary>
        public static void SetupBattlefield()
		{
            float ofs = 0;
            float ofsz = 0;
            float size = 1.0f;

            for (int i = 0; i < 80; i++)
            {
                ofs = ship.random.Next(-350, 350);
                ofsz = ship.random.Next(-350, 350);
                // Scale falls in [1, 3.25).
                size = 1 + ((float)ship.random.NextDouble() * 2.25f);
                scorchmark.createscorchmark(ofs, ofsz, size);
            }

            for (int i = 0; i < 25; i++)
            {
                ofs = ship.random.Next(-350, 350);
                ofsz = ship.random.Next(-350, 350);
                Grass.createcrater(ofs, ofsz);
            }
        }

        /// <summary>
        /// Resets the whole roster in place on the existing Unit objects. It uses the same
        /// index-to-type layout as initunits, then sets per-type stats, then chooses who starts
        /// alive and the three specialists, then builds orderarray. No models or shaders are loaded
        /// here.
        /// </summary>
        public static void ReInit()
        {
			ResetUnitMap();
			Program.wavedelay = 0;
			Program.wavetime = 0;
			Program.wavekills = 0;
			Program.wavekillsrequired = 10;

            Namelist.lastcasualty = -1;
            // Fresh arrays drop every name and kill count from the previous game, and lastcasualty
            // goes back to -1.
            Namelist.casualtylist = new string[Namelist.maxcasualties];
            Namelist.casualtykills = new int[Namelist.maxcasualties];

            // Each unit's targetid is copied from this value below, so all units start with -1.
            prioritytarget = -1;

            int race = 0;
            int ngunships = 0;
            int nbosses = 0;
            int h = 1;
            // race alternates 1, 2, 1, 2 from i = 0, so even indices are race 1 and odd indices
            // race 2. h is declared outside the loop, so it keeps its last value wherever no band
            // rule sets it.
            for (int i = 0; i < maxunits; i++)
            {
                race++;
                if (race > 2) race = 1;
                if (race < 1) race = 1;
                // Index bands: 0-79 are type 1 and 80-119 type 2. Later bands split by race or
                // index.
                if (i < 80) h = 1;
                if (i >= 80 && i < 120) h = 2;
                // Band 120-159: race 1 gets type 5, race 2 gets type 4.
                if (i >= 120 && i < 160)
                {
                    if (race == 1)
                    {
                        h = 5;
                    }
                    else h = 4;
                }
                // Band 160-183: type 1, except race-1 units from 174 up, which become type 12.
                if (i >= 160 && i < 184)
                {
                    h = 1;

                    if (i >= 174 && race==1 )
                        h = 12;

                }
                // 184-271 are all type 11 and 272-359 all type 21, for both races.
                if (i >= 184 && i < 272) h = 11;
                if (i >= 272 && i < 360) h = 21;
                // Band 360-389 for race 2: type 4, or type 1, 11 or 21 chosen by i % 3 when i % 4
                // < 2. The first race-2 unit here, i = 361, becomes type 6 instead. Race 1 in this
                // band is set to 12 just below.
                if (i >= 360 && i < 390)
                {
                    h = 4;
                    if (i % 4 < 2)
                    {
                        h = 1 + (10 * (i % 3));
                    }

                    if (nbosses == 0 && race == 2)
                    {
                        h = 6;
                        nbosses = 1;
                    }
                    

                }
                if (i >= 360 && i < 390 && race==1)
                {
                    h = 12;
                }
                // Band 390-409: race 1 gets 1, 11 or 21 by i % 3. Race-2 indices are odd, so i % 4
                // is 1, giving type 4, or 3, giving type 1.
                if (i >= 390 && i < 410)

                {
                    h = 1 + (10 * (i % 3));
                    if (race == 2)
                    {
                        h = 2;
                        if (i % 4 == 1)
                        {
                            h = 4;
                        }
                        if (i % 4 >= 2)
                        {
                            h = 1;
                        }
                    }
                }
                
                // Band 410-429: type 1, 11 or 21 by i % 3, with race-1 type 1 turned into type 12.
                if (i >= 410 && i < 430)
                {
                    h = 1 + (10 * (i % 3));
                    if (h == 1 && race == 1)
                        h = 12;
                }

                // Only the first race-1 unit, i = 0, becomes type 3; the flag stops any later one.
                if (race == 1)
                {
                    if (ngunships == 0)
                    {
                        ngunships = 1;
                        h = 3;
                    }
                }

                // PrepareUnit runs before the resets below, so these assignments win for any field
                // it also sets.
                unitarray[i].PrepareUnit();



                unitarray[i].inview = 1;
                unitarray[i].distfromedge = 0;
                unitarray[i].imoved = 1;
                // A zero direction makes flankingfire treat the next shot at this unit as its
                // first.
                unitarray[i].direction_shot_at_from = new Vector3(0, 0, 0);
                unitarray[i].targetid = prioritytarget;
                unitarray[i].name = Namelist.pickname();
                unitarray[i].rank = "Pvt.";


                unitarray[i].immobilised = 0;
                unitarray[i].weaponmode = 0;
                unitarray[i].smokecanisters = 0;

                unitarray[i].level = 0; 

                unitarray[i].soldiertype = 0; //commando, etc.


                unitarray[i].leader = -1;

                // shiptype and unittype both get h, and the orderarray pass at the end matches on
                // either.
                unitarray[i].shiptype = h;
                unitarray[i].unittype = h;
                unitarray[i].race = race;
                // Type 12 is pinned to race 1.
                if (h == 12)
                    unitarray[i].race = 1;

                // The same default frame the constructor sets.
                unitarray[i].xaxis = new Vector3(1, 0, 0);
                unitarray[i].yaxis = new Vector3(0, 1, 0);
                unitarray[i].zaxis = new Vector3(0, 0, -1);
                unitarray[i].pos = new Vector3(0, 0, 0);



                unitarray[i].levelmsg = "";
                unitarray[i].levelmsgtime = 0;


                unitarray[i].ordertoy = -200; //to be set at startgame




                // Staggers first shots by index; the clamp at the end of the loop redraws any
                // delay longer than firetime. Example: i = 1 gives 20, above the default 15, so it
                // becomes a random 0..15.
                unitarray[i].firedelay = i * 20;

                unitarray[i].vx = 0;
                unitarray[i].vy = 0;
                unitarray[i].vz = 0.001f;

                // Start positions are uniform in [-150, 150) on each axis, and the order target
                // starts at the unit's own position.
                unitarray[i].x = ((float)random.NextDouble() * 300) - 150;
                unitarray[i].z = ((float)random.NextDouble() * 300) - 150;
                unitarray[i].ordertox = unitarray[i].x;
                unitarray[i].ordertoz = unitarray[i].z;
                unitarray[i].y = 3;


                // Default stats for every unit. The per-type blocks below overwrite only the
                // fields they list, so anything unlisted keeps these values.
                unitarray[i].hp = 20;
                unitarray[i].ammo = maxammo;
                unitarray[i].basehp = 20;
                unitarray[i].maxvel = 1;
                unitarray[i].firerange = 75;
                unitarray[i].damage = 1;
                unitarray[i].firetime = 15;
                unitarray[i].kills = 0;
                unitarray[i].throwinggrenade = 0;
                // Two to six grenades, since the upper bound is exclusive. Race 2 halves this by
                // integer division to 1..3, and usegrenades 0 removes them all.
                unitarray[i].numgrenades = random.Next(2, 6+1);

                unitarray[i].sizerank = 1;

                if (unitarray[i].race == 2)
                    unitarray[i].numgrenades /= 2;
                if (Program.usegrenades == 0)
                    unitarray[i].numgrenades = 0;

                unitarray[i].armour = 3;

                unitarray[i].amode = 0;

                // amode is 100 for race 2 and for race-1 units past index 20 + 4 * stresstest.
                // Types 4, 12 and 3 reset it to 0 below.
                if(i > 20+(Profile.stresstest*4) || unitarray[i].race==2)
                unitarray[i].amode = 100;
                   


                // Each block below matches one h value. Types 2, 3, 4, 5, 6, 11, 12 and 21 each
                // have one, so only type 1 keeps all the defaults.
                if (h == 2)
                {
                    unitarray[i].sizerank = 4;
                    unitarray[i].damage = 3;
                    unitarray[i].armour = 4;
                    unitarray[i].firerange = 90;
                    unitarray[i].basehp = 60;
                    unitarray[i].hp = 60;
                    unitarray[i].soldiertype = -1;

                    
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 5;
                }

                if (h == 11)
                {
                    unitarray[i].damage = 3; //flame turret
                    unitarray[i].armour = 1;
                    unitarray[i].firerange = 40;
                    unitarray[i].basehp = 20;
                    unitarray[i].hp = 20;
                    unitarray[i].soldiertype = 0;
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 0;
                    unitarray[i].sizerank = 1;

                }
                // Type 21 keeps the default hp, range and firetime and adds burst fields.
                if (h == 21)
                {
                    unitarray[i].damage = 1; 
                    unitarray[i].armour = 4;
                    unitarray[i].soldiertype = 0;
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 0;
                    unitarray[i].bursttime = 4;
                    unitarray[i].burstcount = 10;
                    unitarray[i].sizerank = 1;

                }

                if (h == 5)
                {
                    
                    unitarray[i].damage = 1;
                    unitarray[i].armour = 3;
                    unitarray[i].firerange = 95;
                    unitarray[i].basehp = 35;
                    unitarray[i].hp = 35;
                    unitarray[i].soldiertype = -1;
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 5;
                    unitarray[i].bursttime = 4;
                    unitarray[i].burstcount = 13;

                    unitarray[i].firetime = 45;

                    unitarray[i].sizerank = 3;

                }
                // Type 6 has 350 hp but damage 0.25 before the global multiplier.
                if (h == 6)
                {

                    unitarray[i].damage = 0.25f;
                    unitarray[i].armour = 4;
                    unitarray[i].firerange = 100;
                    unitarray[i].basehp = 350;
                    unitarray[i].hp = 350;
                    unitarray[i].soldiertype = -1;
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 5;
                    unitarray[i].bursttime = 4;
                    unitarray[i].burstcount = 13;

                    unitarray[i].firetime = 45;

                    unitarray[i].sizerank = 10;

                }

                if (h == 4)
                {
                    unitarray[i].amode = 0; //catapult tank
                    unitarray[i].damage = 4; //catapult tank
                    unitarray[i].armour = 4;
                    unitarray[i].firerange = 110;
                    unitarray[i].basehp = 75;
                    unitarray[i].hp = 75;
                    unitarray[i].soldiertype = -1;
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 4;
                    unitarray[i].sizerank = 4;
                }

                if (h == 12)
                {
                   unitarray[i].amode = 0; //sentry
                  
                    unitarray[i].damage = 1;
                    unitarray[i].armour = 5;
                    unitarray[i].firerange = 200;
                    unitarray[i].basehp = 10;
                    unitarray[i].hp = 10;
                    unitarray[i].soldiertype = -1;
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 0;
                    unitarray[i].sizerank = 10;

                    // Type 12 gets 100 ammo instead of maxammo.
                    unitarray[i].ammo = 100;
                }


                // Type 3 is moved to (1000, 1000) after ordertox and ordertoz were set, so its
                // order target stays at its random start spot.
                if (h == 3)
                {
                    unitarray[i].amode = 0; //apc
                    unitarray[i].cargo = 8; //apc

                    unitarray[i].x = 1000;
                    unitarray[i].z = 1000;
                    unitarray[i].basehp = 40;
                    unitarray[i].hp = 40;
                    unitarray[i].soldiertype = -1;
                    unitarray[i].armour = 2;
                    unitarray[i].damage = 1;
                    unitarray[i].firerange = 80;
                    unitarray[i].numgrenades = 0;
                    unitarray[i].smokecanisters = 0;
                }

                // Adds up to 5 random units to every type's range, after the per-type value is
                // set.
                unitarray[i].firerange += ((float)ship.random.NextDouble() * 5);

                // Any delay past firetime becomes a random value in 0..firetime inclusive, so high
                // indices do not keep a delay of i * 20. Type 5 and 6 units use their 45 firetime
                // here.
                if (unitarray[i].firedelay > unitarray[i].firetime)
                    unitarray[i].firedelay = ship.random.Next(0, (int)unitarray[i].firetime + 1);
            }


            int nmedic = 0;
            int nengineer = 0;
            int nsergeant = 0;

            // Second pass, once every unit's type and race are final: scale damage, choose who
            // starts alive, and assign the specialists.
            for (int i = 0; i < maxunits; i++)
            {
                // The first loop resets damage each time, so this multiplier applies once per
                // ReInit rather than compounding.
                unitarray[i].damage *= GameUI.damagemultiplier;

                // Every race-2 unit starts with hp 0, and draw skips units with hp 0.
                if (unitarray[i].race == 2)
                { 
                    unitarray[i].hp = 0;   
                }

                if (unitarray[i].race == 1)
                {

                    // With stresstest 0, the live race-1 units are the even indices 0..20: unit 0
                    // as type 3 and ten type-1 units.
                    if (i > 20 + (Profile.stresstest * 4) )
                    {
                        unitarray[i].hp = 0;
                    }
                    

                    // Specialists go to the first three live race-1 type-1 units in index order.
                    // With the layout above that is i = 2 medic, 4 engineer and 6 sergeant.
                    if (unitarray[i].shiptype == 1 && unitarray[i].hp > 0)
                    {
                        if (nmedic == 0)
                        {
                            unitarray[i].soldiertype = MEDIC;
                            nmedic = 1;
                            unitarray[i].rank = "Mdc.";
                        }
                        else
                        if (nengineer == 0)
                        {
                            unitarray[i].soldiertype = ENGINEER;
                            nengineer = 1;
                            unitarray[i].rank = "Eng.";
                        }
                        else
                        if (nsergeant == 0)
                        {
                            unitarray[i].soldiertype = SERGEANT;
                            nsergeant = 1;
                            unitarray[i].rank = "Sgt.";
                        }
                    }
                }
            }
            // Builds orderarray sorted by type 1..21, then race 1 before race 2, then index. Types
            // outside 1..21 are left out. Since shiptype and unittype are equal here, each unit is
            // added once, and c ends as the count.
            int c = 0;

            for (int st = 1; st <= 21; st++)
            {
                for (int r = 1; r <= 2; r++)
                {
                    for (int i = 0; i < maxunits; i++)
                    {
                        if (unitarray[i].shiptype == st || unitarray[i].unittype == st)
                        {
                            if (unitarray[i].race == r)
                            {
                                orderarray[c] = i;
                                c++;
                            }
                        }
                    }
                }

            }
        }


        // living units and animals: model[frame] with aframe reduced as RTSInput's picking reduces it, with drop shadow, selection circle and shield
        public static void draw(Camera3D camera)
        {
            // Uniforms for the selection-circle, drop-shadow and shield shaders are set once per
            // frame, before the loop.
            Ground.setuniforms(cshader, camera, cviewMatrix, cprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, -1);
            Ground.setuniforms(csshader, camera, csviewMatrix, csprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, -1);
            Ground.setuniforms(sshader, camera, sviewMatrix, sprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, -1);
            // Holds the id of the last shader whose uniforms were uploaded. Units are drawn in
            // array order, so an upload happens only when neighbouring units differ in shader.
            uint lastshader = 0;
            for (int i = 0; i < maxunits + maxanimals; i++)
            {
                // Indices past maxunits map into animals, so one loop draws both.
                Unit u = i < maxunits ? unitarray[i] : animals[i - maxunits];
                if (u.hp <= 0)
                {
                    continue;
                }
                // aframe2 selects which entry of u.model is drawn.
                int aframe2 = (int)u.aframe;
                float sc = 7.5f; // GetUnitScale's base scale, for animals
                if (i < maxunits)
                {
                    sc = GetUnitScale(i);
                    if (u.shiptype == 1)
                    {
                        // Example: frame 937 becomes 930 and frame 467 becomes 465.
                        if (aframe2 > 920 && aframe2 < 1020) aframe2 -= aframe2 % 10;
                        if (aframe2 >= 465 && aframe2 <= 520) aframe2 -= aframe2 % 5;
                    }
                    if (u.shiptype == 11 && aframe2 > 10 && aframe2 < 90) aframe2 -= aframe2 % 5;
                    if (u.shiptype == 21 && aframe2 > 920 && aframe2 < 1010) aframe2 -= aframe2 % 10;
                    // These types always draw their frame 0 model.
                    if (u.shiptype == 2 || u.shiptype == 3 || u.shiptype == 4 || u.shiptype == SENTRY) aframe2 = 0;
                }
                if (u.shader.Id != lastshader) // units of a type share a shader
                {
                    Ground.setuniforms(u.shader, camera, u.viewMatrix, u.projectionMatrix, u.eyepos, u.groundfog, u.fogr, u.fogg, u.fogb, u.foga, u.night, -1, u.ambientocclusion);
                    lastshader = u.shader.Id;
                }
                // The shadow sits at y = 0.01 under the unit, unrotated. The body is drawn at y +
                // offy and turned by angle. Both use the same scale.
                Vector3 ground = new Vector3(u.x, 0.01f, u.z);
                Vector3 at = new Vector3(u.x, u.y + u.offy, u.z);
                // Draw order is shadow, body, selection circle, then shield.
                Ground.drawmodel(csmodel, csshader, csmodelMatrix, Ground.transform(ground, 0, sc), Color.White);
                Ground.drawmodel(u.model[aframe2], u.shader, u.modelMatrix, Ground.transform(at, u.angle, sc), Color.White);
                if (u.selected != 0)
                {
                    Ground.drawmodel(cmodel, cshader, cmodelMatrix, Ground.transform(ground, 0, sc), Color.White);
                }
                if (u.shieldon > 0)
                {
                    // The shield is blended additively, and the blend mode is restored straight
                    // after so later draws are unaffected.
                    Raylib.BeginBlendMode(BlendMode.Additive);
                    Ground.drawmodel(smodel, sshader, smodelMatrix, Ground.transform(at, u.angle, sc), Color.White);
                    Raylib.EndBlendMode();
                }
            }
        }

        /// <summary>
        /// Loads the three overlay models draw uses: the selection circle textured from the atlas,
        /// the shield with a lightning texture, and the drop shadow. Each gets its own shader with
        /// debuglighting set, cached uniform locations, and its texture bound as texture0 and as
        /// the material's albedo map. It must run before draw; unsafe is needed because
        /// SetShaderValueV takes a pointer to a local int.
        /// </summary>
        public unsafe static void PrepareCircle() //make circle model
        {
            // The atlas texture comes from Program and is not registered with UnloadHelper here,
            // unlike the two textures loaded below.
            cdiffuse = Program.atlas_diffuse;
            
            cmodel = Raylib.LoadModel("media/humaninfantry/_circle.obj");
            UnloadHelper.AddModel(cmodel);
            cshader = Raylib.LoadShader("media/shaders/basicvertexshaderflag.vs", "media/shaders/basicpixelshadervariant.fs");
            var clocation = Raylib.GetShaderLocation(cshader, "debuglighting");
            var cnumber = Program.debuglighting;
            Raylib.SetShaderValueV(cshader, clocation, &cnumber, ShaderUniformDataType.Int, 1);
            UnloadHelper.AddShader(cshader);
            cshadertex0 = Raylib.GetShaderLocation(cshader, "texture0");
            cmodelMatrix = Raylib.GetShaderLocation(cshader, "modelMatrix");
            cprojectionMatrix = Raylib.GetShaderLocation(cshader, "projectionMatrix");
            cviewMatrix = Raylib.GetShaderLocation(cshader, "viewMatrix");
            // Only the circle shader looks up a flag uniform.
            cflag = Raylib.GetShaderLocation(cshader, "flag");

            Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);

            cmodel.Materials[0].Shader = cshader;
            Raylib.SetMaterialTexture(cmodel.Materials, MaterialMapIndex.Albedo, cdiffuse);
            Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);

            sdiffuse = Raylib.LoadTexture("media/fx/bluelightning2a.png");
            UnloadHelper.AddTexture(sdiffuse);

            smodel = Raylib.LoadModel("media/fx/shield2.obj");
            UnloadHelper.AddModel(smodel);
            sshader = Raylib.LoadShader("media/shaders/basicvertexshader.vs", "media/shaders/basicpixelshader.fs");
            var slocation = Raylib.GetShaderLocation(sshader, "debuglighting");
            var snumber = Program.debuglighting;
            Raylib.SetShaderValueV(sshader, slocation, &snumber, ShaderUniformDataType.Int, 1);
            UnloadHelper.AddShader(sshader);
            sshadertex0 = Raylib.GetShaderLocation(sshader, "texture0");
            smodelMatrix = Raylib.GetShaderLocation(sshader, "modelMatrix");
            sprojectionMatrix = Raylib.GetShaderLocation(sshader, "projectionMatrix");
            sviewMatrix = Raylib.GetShaderLocation(sshader, "viewMatrix");

            Raylib.SetShaderValueTexture(sshader, sshadertex0, sdiffuse);

            smodel.Materials[0].Shader = sshader;
            Raylib.SetMaterialTexture(smodel.Materials, MaterialMapIndex.Albedo, sdiffuse);
            Raylib.SetShaderValueTexture(sshader, sshadertex0, sdiffuse);



            csdiffuse = Raylib.LoadTexture("media/humaninfantry/dropshadow.png");
            UnloadHelper.AddTexture(csdiffuse);

            csmodel = Raylib.LoadModel("media/humaninfantry/circle.obj"); 
            UnloadHelper.AddModel(csmodel);
            csshader = Raylib.LoadShader("media/shaders/basicvertexshader.vs", "media/shaders/basicpixelshader.fs");
            var cslocation = Raylib.GetShaderLocation(csshader, "debuglighting");
            var csnumber = Program.debuglighting;
            Raylib.SetShaderValueV(csshader, cslocation, &csnumber, ShaderUniformDataType.Int, 1);
            UnloadHelper.AddShader(csshader);
            csshadertex0 = Raylib.GetShaderLocation(csshader, "texture0");
            csmodelMatrix = Raylib.GetShaderLocation(csshader, "modelMatrix");
            csprojectionMatrix = Raylib.GetShaderLocation(csshader, "projectionMatrix");
            csviewMatrix = Raylib.GetShaderLocation(csshader, "viewMatrix");

            Raylib.SetShaderValueTexture(csshader, csshadertex0, csdiffuse);

            csmodel.Materials[0].Shader = csshader;
            Raylib.SetMaterialTexture(csmodel.Materials, MaterialMapIndex.Albedo, csdiffuse);
            Raylib.SetShaderValueTexture(csshader, csshadertex0, csdiffuse);
        }
        
        /// <summary>
        /// First full setup. It creates the shared Random if needed, loads the overlay models,
        /// constructs every unit with the same index-to-type layout as ReInit and gives it default
        /// stats, then builds the animals. It sets no per-type stats, grenades, specialists or
        /// orderarray; ReInit does that.
        /// </summary>
        public unsafe static void initunits()
        {
			if (random == null)
			{
				random = new Random();
			}
		

            PrepareCircle();

			int race = 0;
            int ngunships = 0;
            int nbosses = 0;
            int h = 1;
            for (int i = 0; i < maxunits; i++)
            {
                // The loading message is redrawn on every 10th unit.
                if (i % 10 == 0)
                {
                    GameUI.Loading("Please Wait....Loading.....GROUND UNITS", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 3);
                }

				// Same index-to-type layout as ReInit, so each unit is constructed with the type
				// that ReInit's layout assigns to its index.
				race++;
				if (race > 2) race = 1;
				if (race < 1) race = 1;
				if (i < 80) h = 1;
                if (i >= 80 && i < 120) h = 2;
                if (i >= 120 && i < 160)
                {
                    if (race == 1)
                    {
                        h = 5;
                    }
                    else h = 4;
                }
                if (i >= 160 && i < 184)
                {
                    h = 1;

                    if (i >= 174 && race == 1)
                        h = 12;

                }
                if (i >= 184 && i < 272) h = 11;
                if (i >= 272 && i < 360) h = 21;
                if (i >= 360 && i < 390)
                {
                    h = 4;
                    if (i % 4 < 2)
                    {
                        h = 1 + (10 * (i % 3));
                    }
                    if (nbosses == 0 && race == 2)
                    {
                        h = 6;
                        nbosses = 1;
                    }
                }
                if (i >= 360 && i < 390 && race == 1)
                {
                    h = 12;
                }
                if (i >= 390 && i < 410)

                {
                    h = 1 + (10 * (i % 3));
                    if (race == 2)
                    {
                        h = 2;
                        if (i % 4 == 1)
                        {
                            h = 4;
                        }
                        if (i % 4 >= 2)
                        {
                            h = 1;
                        }
                    }
                }

                if (i >= 410 && i < 430)
                {
                    h = 1 + (10 * (i % 3));
                    if (h == 1 && race == 1)
                        h = 12;
                }

                if (race == 1)
                {
                    if (ngunships == 0)
                    {
                        ngunships = 1;
                        h = 3;
                    }
                }

                unitarray[i] = new Unit(h, race, i);

                unitarray[i].ordertoy = -100; //to be set at startgame

                unitarray[i].firedelay = i * 20;

                unitarray[i].vx = 0;
                unitarray[i].vy = 0;
                unitarray[i].vz = 0.001f;

                unitarray[i].x = ((float)random.NextDouble() * 300) - 150;
                unitarray[i].z = ((float)random.NextDouble() * 300) - 150;
                unitarray[i].y = 3;


                unitarray[i].hp = 20;
                unitarray[i].basehp = 20;
                unitarray[i].maxvel = 1;
                unitarray[i].firerange = 75;
                unitarray[i].damage = 1;
                unitarray[i].firetime = 15;
              
                // Same delay clamp as ReInit.
                if (unitarray[i].firedelay > unitarray[i].firetime)
                    unitarray[i].firedelay = ship.random.Next(0, (int)unitarray[i].firetime + 1);

            }


            // Unlike ReInit, the alive cut-off here ignores stresstest.
            for (int i = 0; i < maxunits; i++)
            {
                if (unitarray[i].race == 2)
                {
                    unitarray[i].hp = 0;
                }
                if (unitarray[i].race == 1)
                {

                    if (i > 20 && unitarray[i].shiptype != 3)
                    {
                        unitarray[i].hp = 0;
                    }
                }
            }
           
            // Every animal is shiptype -1 and race 0. The explicit fourth argument matches the
            // four-parameter constructor below.
            for (int i = 0; i < maxanimals; i++)
            {
                animals[i] = new Unit(-1, 0, i, 0);

                animals[i].ordertoy = -100; //to be set at startgame

                animals[i].vx = 0;
                animals[i].vy = 0;
                animals[i].vz = 0.001f;

                // Redraws the position in [-300, 300) on each axis until it lies outside the
                // central square of half-width 175, giving up after 100 tries. About one draw in
                // three lands inside the square.
                int cntr = 0;
                while (Math.Abs(animals[i].x) < 175 && Math.Abs(animals[i].z) < 175)
                {
                    cntr++;
                    if (cntr > 100)
                        break;
                    animals[i].x = 2 * ((float)random.NextDouble() * 300 - 150);
                    animals[i].z = 2 * ((float)random.NextDouble() * 300 - 150);
                }
                // Wander target within -50..49 of the start on each axis.
                animals[i].ordertox = animals[i].x + random.Next(-50, 50);
                animals[i].ordertoz = animals[i].z + random.Next(-50, 50);
                animals[i].y = 3;


                animals[i].hp = 20;
                animals[i].basehp = 20;
                animals[i].maxvel = 1;

                // Start frame is animalmidpoint0 plus 0..19, so animals do not all share one
                // frame.
                animals[i].aframe = (int)ship.Aframecmd.animalmidpoint0 +ship.random.Next(0,20);
                animals[i].amode = 1;

            }
        }



        /// <summary>
        /// Builds a unit on the animal frame set: animframes flags frames 588..628, and only
        /// flagged frames get models. Assets are copied from the first earlier animal with the same
        /// race and shiptype; only when none exists are models, noise texture and shader loaded
        /// from disk. In initunits every animal is shiptype -1 race 0, so animal 0 loads the files
        /// and each later animal copies from it.
        /// </summary>
        public unsafe Unit(int shiptype, int race, int id, int dummy = 0)
        {
			zaxis = new Vector3(0, 0, -1);
            yaxis = new Vector3(0, 1, 0);
            xaxis = new Vector3(1, 0, 0);
            this.shiptype = shiptype;
            this.race = race;
            pos = new Vector3(0, 0, 0);

            // Arrays have 4000 slots indexed by frame number; only 588..628, 41 frames, are
            // flagged.
            animframes = new int[4000];
            objfile = new string[4000];
            for (int i = 0; i <= 40; i++)
            {
                animframes[588 + i] = 1;
            }

            model = new Model[4000];
            vertices = new UnitVertices[4000];
			int o = 0;
			// Searches animals[0..id-1], so those entries must already be constructed.
			for (int i = 0; i < id; i++)
			{
				if (animals[i].race == race && animals[i].shiptype == shiptype)
				{
					o = 1;
                    diffuse = animals[i].diffuse;
                    specular = animals[i].specular;
                    texfile = animals[i].texfile;
                    specfile = animals[i].specfile;
                    noisetex = animals[i].noisetex;

                    // The loop stops at 1200, so flagged frames must lie below 1200, as 588..628
                    // do.
                    for (int j = 0; j < 1200; j++)
					{
                    
                            if (animframes[j] == 1)
                            {
                                model[j] = animals[i].model[j];
                                objfile[j] = animals[i].objfile[j];
                                vertices[j] = animals[i].vertices[j];
                            }
                        
					}
                    shader = animals[i].shader;
					break;
				}
			}

			if (o == 0)
			{
				
                // Diffuse and specular come from Program's atlas. Only the noise texture is loaded
                // per asset set and registered with UnloadHelper.
                diffuse = Program.atlas_diffuse;
                specular = Program.atlas_specular;
                noisetex = Raylib.LoadTexture("media/fx/noise.png");
                UnloadHelper.AddTexture(noisetex);

                for (int j = 0; j < 1200; j++)
				{
					if (animframes[j] == 1)
					{
						// Each flagged frame loads media/animal/_<frame>.obj, so frame 600 loads
						// _600.obj, and the path and a UnitVertices built from the same file are
						// kept.
						model[j] = Raylib.LoadModel("media/animal/_" + j.ToString() + ".obj");
                        objfile[j] = "media/animal/_" + j.ToString() + ".obj";
                        vertices[j] = new UnitVertices("media/animal/_" + j.ToString() + ".obj", 0, 0);
                        UnloadHelper.AddModel(model[j]);
					}
				}
				texfile = "media/animal/diffuse.png";
				specfile = "media/animals/specular.png";
                shader = Raylib.LoadShader("media/shaders/basicvertexshaderwithextras.vs", "media/shaders/diffusespecularpixelshader_withambientoption_a.fs");
				var location = Raylib.GetShaderLocation(shader, "debuglighting");
				var number = Program.debuglighting;
				Raylib.SetShaderValueV(shader, location, &number, ShaderUniformDataType.Int, 1);
                UnloadHelper.AddShader(shader);
			}



			// Looked up whether the shader was copied or freshly loaded.
			ambientocclusion = Raylib.GetShaderLocation(shader, "ambientocclusion");

			shadertex0 = Raylib.GetShaderLocation(shader, "texture0");
            shadertex1 = Raylib.GetShaderLocation(shader, "texture1");
            shadertex2 = Raylib.GetShaderLocation(shader, "texture2");
            modelMatrix = Raylib.GetShaderLocation(shader, "modelMatrix");
            projectionMatrix = Raylib.GetShaderLocation(shader, "projectionMatrix");
            viewMatrix = Raylib.GetShaderLocation(shader, "viewMatrix");
            eyepos = Raylib.GetShaderLocation(shader, "eyepos");
            shadow = Raylib.GetShaderLocation(shader, "shadow");
            stype = Raylib.GetShaderLocation(shader, "stype");
            
            envmapping = Raylib.GetShaderLocation(shader, "debugenvmapping");
			groundfog = Raylib.GetShaderLocation(shader, "groundfog");
			fogr = Raylib.GetShaderLocation(shader, "fogr");
			fogg = Raylib.GetShaderLocation(shader, "fogg");
			fogb = Raylib.GetShaderLocation(shader, "fogb");
			foga = Raylib.GetShaderLocation(shader, "foga");
			healy = Raylib.GetShaderLocation(shader, "healy");
			muzzle = Raylib.GetShaderLocation(shader, "muzzle");
			glow = Raylib.GetShaderLocation(shader, "glow");
			night = Raylib.GetShaderLocation(shader, "night");
            // The frame-offset uniforms are looked up only when atlas is non-zero.
            if (atlas != 0)
            {
                shaderframe = Raylib.GetShaderLocation(shader, "shaderframe");
                shaderframespec = Raylib.GetShaderLocation(shader, "shaderframespec");
            }


            // Texture units: 0 diffuse, 1 specular, 2 noise. The same three are set again after
            // the material loop.
            Raylib.SetShaderValueTexture(shader, shadertex0, diffuse);
            Raylib.SetShaderValueTexture(shader, shadertex1, specular);
            Raylib.SetShaderValueTexture(shader, shadertex2, noisetex);


            for (int j = 0; j < 1200; j++)
            {
                if (animframes[j] == 1)
                {
                    // Material 0 of each flagged model gets the shader, with the textures as
                    // albedo, metalness and normal maps to match texture0..2 above.
                    model[j].Materials[0].Shader = shader;
                    Raylib.SetMaterialTexture(model[j].Materials, MaterialMapIndex.Albedo, diffuse);
                    Raylib.SetMaterialTexture(model[j].Materials, MaterialMapIndex.Metalness, specular);
                    Raylib.SetMaterialTexture(model[j].Materials, MaterialMapIndex.Normal, noisetex);
                }
            }


            Raylib.SetShaderValueTexture(shader, shadertex0, diffuse);
            Raylib.SetShaderValueTexture(shader, shadertex1, specular);
            Raylib.SetShaderValueTexture(shader, shadertex2, noisetex);
        }
    }
}
