/*
 * Advances every unit in unitarray by one frame. It removes chaos types the scenario forbids,
 * ticks per-unit timers, rebuilds neighbour lists, resolves pushing, healing, repair and dropship
 * delivery, picks and engages targets, steers movement, then settles animation frames and facing.
 * Units are handled one after another in slot order, so a later slot already sees the positions,
 * hit points and orders written by earlier ones. ordertox/ordertoz/ordertoy form each unit's
 * standing order: an ordertoy above -100 means walk to that point, and -100 or lower means hold.
 * Selection flags set at the end of one call are read during the next call and cleared as each
 * unit finishes.
 */
using Raylib_cs;
using System;
using System.Numerics;

namespace game3d
{

    internal partial class Unit
    {
        // Updates all the units
        public static void updateunits(Camera3D camera)
        {
            // Local variables
            int i;
            int i1;
            float xo;
            float zo;
            float angle;
            float d;
            double df;
            double jd;
            float f;
            float fr;
            float p1, q1, r1, s1;
            int m1;
            int m;
            float damage;
            float damageadj;
            float caradj;
            Vector3 pos1;
            Vector3 push;
            Vector3 v4;
            int j;
            int j1;
            int j2;
            int j3;
            int j4;
            int j5;
            int k;
            int k2;
            int k3;
            int k4;
            float bestdist;
            int v1;
            int va1;
            int b1;
            int notarget;
            int mode;
            int splashtargets;
            int smokecanisters;
            int lastammo;
            int allclear;
            Vector3 endpos;
            Vector3 op;
            Vector3 diff;
            Vector3 result;
            Vector3 magvec;
            Vector3 finish;
            Vector3 move;
            Vector3 dst;
            Vector3 posaa;
            float mag;
            float magnitude;
            float speed;
            float distaa;
            int f1;
            int ce1;
            float f2;
            float dist2;
            float dist;
            float posxadj, posyadj, poszadj;
            float tmpx, tmpz;
            float xd, zd;
            float xi, xj;
            float dif1, dif2, dif3;
            double cjt1, sjt1, cjt2, sjt2, tij;
            float tij1;
            int na1;
            // spawn1 and spawn2 record whether any unit in this call is laying razorwire (worktype
            // 1) or doing other work. If a flag is still 0 after the loop, the matching
            // GameUI.working value is cleared. c counts living, active chaos units, and veterans
            // only self-heal when it ends the loop at zero.
            int spawn1 = 0;
            int spawn2 = 0;
            int c = 0;

            // uframe is the shared counter behind the staggered work below: the every-other-call
            // neighbour rescan, the once-per-maxunits-calls chaos advance roll and the sidestep
            // cycle of blocked units all take remainders of it.
            uframe += 1;

            // Update the units
            i = 0;
            // Units are updated strictly in slot order, one full pass per call, so pushes, damage
            // and orders applied while handling slot i are already in place when a later slot is
            // handled in the same call.
            while (i < maxunits)
            {

                i1 = 0;
                // xo, zo keep the position from before this update. The imoved flag at the end of
                // the loop compares against them, and other units' target searches use imoved to
                // decide when a cached distance to this unit must be measured again.
                xo = unitarray[i].x;
                zo = unitarray[i].z;

                // Force enemy unit types to be removed on levels where they can't be deployed
                if (Scenario.ms.etank_can_deploy == 0)
                {
                    // Each of these five checks kills a chaos unit of the matching shiptype
                    // outright and moves it to (-10000, -1000) when the scenario forbids that
                    // type. The checks run on every call, so a forbidden unit that appears later
                    // is removed the first time its slot is reached.
                    if (unitarray[i].race == 2 && unitarray[i].shiptype == 4)
                    {
                        unitarray[i].hp = 0;
                        unitarray[i].x = -10000;
                        unitarray[i].z = -1000;
                    }
                }
                if (Scenario.ms.ehover_can_deploy == 0)
                {
                    if (unitarray[i].race == 2 && unitarray[i].shiptype == 2)
                    {
                        unitarray[i].hp = 0;
                        unitarray[i].x = -10000;
                        unitarray[i].z = -1000;
                    }
                }
                if (Scenario.ms.einfantry_can_deploy == 0)
                {
                    if (unitarray[i].race == 2 && unitarray[i].shiptype == 1)
                    {
                        unitarray[i].hp = 0;
                        unitarray[i].x = -10000;
                        unitarray[i].z = -1000;
                    }
                }
                if (Scenario.ms.eassault_can_deploy == 0)
                {
                    if (unitarray[i].race == 2 && unitarray[i].shiptype == 11)
                    {
                        unitarray[i].hp = 0;
                        unitarray[i].x = -10000;
                        unitarray[i].z = -1000;
                    }
                }
                if (Scenario.ms.edefender_can_deploy == 0)
                {
                    if (unitarray[i].race == 2 && unitarray[i].shiptype == 21)
                    {
                        unitarray[i].hp = 0;
                        unitarray[i].x = -10000;
                        unitarray[i].z = -1000;
                    }
                }

                // The unit's grid cell is cleared before anything can move it. SetCell at the end
                // of the loop registers it again at its new position, but only if it is still
                // alive and not shiptype 3, so dead units and dropships drop out of the grid.
                ClearCell(unitarray[i].x, unitarray[i].z);

                // If it's alive...
                if (unitarray[i].hp > 0)
                {
                    // If shot, path blocked for a bit so units can move out of the way
                    if (unitarray[i].pathblockedtime > 0)
                    {
                        // pathblockedtime is refilled from pblock whenever a push moves this unit.
                        // While it stays positive, the movement code adds a sideways component to
                        // each step so the unit works its way around whatever blocked it.
                        unitarray[i].pathblockedtime -= ship.delta;
                    }

                    // 10 kills for iron man!
                    if (unitarray[i].kills >= 10 && unitarray[i].race == 1 && unitarray[i].shiptype % 10 == 1)
                    {
                        // These checks run for player infantry (shiptype ending in 1) on every
                        // call once the kill count is reached: 10 kills unlocks achievement 5, and
                        // 20 or more also unlocks 7.
                        GameUI.Achieve(5);
                        if (unitarray[i].kills >= 20)
                        {
                            // 20 kills for Blood God!
                            GameUI.Achieve(7);
                        }
                    }

                    // uframe % maxunits equals i exactly once every maxunits calls, so each slot
                    // gets this roll in turn rather than every call, which keeps the chance of a
                    // chaos advance low per unit.
                    if (uframe % maxunits == i)
                    {
                        if (unitarray[i].shiptype % 10 == 1)
                        {
                            // Only chaos infantry already walking (amode 1) are eligible, and of
                            // those only 10% of rolls lead to an advance.
                            if (unitarray[i].amode == 1)
                            {
                                if (unitarray[i].race == 2)
                                {
                                    // Sometimes chaos enemy will advance on the player

                                    if (ship.random.Next(0, 100) < 10)
                                    {
                                        // The position window is a band: both |x| and |z| must be
                                        // above 200, and at least one of them under 550. A unit at
                                        // (300, 700) qualifies; one at (600, 700) or at (100, 400)
                                        // does not.
                                        if (Math.Abs(unitarray[i].x) > 200 && Math.Abs(unitarray[i].z) > 200)
                                        {
                                            if (Math.Abs(unitarray[i].x) < 550 || Math.Abs(unitarray[i].z) < 550)
                                            {
                                                // The new point lies up to 150 away on each axis
                                                // (Next(-150, 150) gives -150 to 149). ordertime 120
                                                // keeps the unit on this order before it may search
                                                // for targets again, and targetj -2 marks it as
                                                // walking to a destination without a target, which
                                                // the targeting code treats differently from -1.
                                                unitarray[i].ordertoy = -90;
                                                unitarray[i].orderframe = 300;
                                                unitarray[i].ordertox = unitarray[i].x + ship.random.Next(-150, 150);
                                                unitarray[i].ordertoz = unitarray[i].z + ship.random.Next(-150, 150);
                                                unitarray[i].ordertime = 120;
                                                unitarray[i].targetj = -2;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Unit's location in the sector grid used to calculate movement costs for vehicles
                    unitarray[i].sectorx = Program.GetSectorX(unitarray[i].x, unitarray[i].z);
                    // Sector coordinates are taken from the position at the start of the update,
                    // before pushes or walking, so they describe where the unit stood when the
                    // call began.
                    unitarray[i].sectorz = Program.GetSectorZ(unitarray[i].x, unitarray[i].z);

                    // healingbary drives the heal indicator: -1 means hidden and a heal sets it to
                    // 0. It then grows by 0.25 per unit of ship.delta, so at a delta of 1 the bar
                    // stays up about 100 calls before passing 25 and hiding again.
                    if (unitarray[i].healingbary >= 0)
                    {
                        unitarray[i].healingbary += ship.delta * 0.25f;
                        if (unitarray[i].healingbary > 25)
                        {
                            unitarray[i].healingbary = -1;
                        }
                    }
                }
                else
                {
                    // A dead unit never shows the heal indicator.
                    unitarray[i].healingbary = -1;
                }

                // Recovering from effects of selection on the status bar
                if (unitarray[i].selectiontime > 0)
                {
                    // selectiontime decays by 0.4 per unit of delta and is clamped to 0 once it
                    // runs out, so it never goes negative.
                    unitarray[i].selectiontime -= ship.delta * 0.4f;
                }
                else
                {
                    unitarray[i].selectiontime = 0;
                }

                // mefiredat is set to 120 on both shooter and target whenever a shot is resolved.
                // While it is positive, same-race neighbours treat this unit as being in a fight
                // and may move in to help during their neighbour scan.
                if (unitarray[i].mefiredat > 0)
                {
                    unitarray[i].mefiredat -= ship.delta;
                }

                // Reduce recharge time for shield - the unit can't fire while it's on
                if (unitarray[i].shieldon > 0)
                {
                    // firedelay is forced back to 5 on every call the shield is up, which keeps
                    // the reload timer from running down until shieldon has counted out.
                    unitarray[i].shieldon -= ship.delta;
                    unitarray[i].firedelay = 5;
                }

                if (unitarray[i].burstdelay > 0)
                {
                    // burstdelay spaces the individual hits of a burst: a hit may only land while
                    // it is at or below 0, and each landed hit refills it from bursttime.
                    unitarray[i].burstdelay -= ship.delta;
                }

                if (unitarray[i].hp > 0)
                {
                    // hpo holds last call's hp, so this only triggers on the call hp crosses below
                    // 5, e.g. a hit taking a player soldier from 6 to 3. A soldier already under 5
                    // won't call out again until healed back above it and hit again.
                    if (unitarray[i].hp < 5 && unitarray[i].hpo >= 5)
                    {
                        if (unitarray[i].race == 1 && unitarray[i].shiptype % 10 == 1)
                        {
                            // Play "we're badly hurt" sound here
                            Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                            Audio.PlayUnitSound(Audio.CRYMEDIC, Audio.CRYMEDIC);
                            Audio.distance_multiplier = 1;
                            // ping is set to 180 both here and when a soldier runs out of ammo.
                            unitarray[i].ping = 180;
                        }
                    }

                    // Stored after the test above so the next call compares against this call's
                    // value.
                    unitarray[i].hpo = unitarray[i].hp;

                    // alivetime accumulates delta while the unit lives and is held at 0 while it
                    // is dead.
                    unitarray[i].alivetime += ship.delta;

                    // Build lists of nearby units to push against and to target
                    if (uframe % 2 == i % 2)
                    {
                        // j counts entries written to possiblepush and j2 to possibletarget. Only
                        // units whose slot parity matches uframe's parity rescan in this call, so
                        // half the units rebuild their lists per call and the rest reuse the lists
                        // from the previous call.
                        j = 0;
                        j2 = 0;
                        unitarray[i].maxpossiblepush = 0;
                        unitarray[i].maxpossibletarget = 0;
                        // The scan compares this unit against every slot, so the rescanning half
                        // costs roughly maxunits² / 2 comparisons per call. Its lists are what the
                        // push loop and the target search walk later, bounded by maxpossiblepush
                        // and maxpossibletarget.
                        for (j3 = 0; j3 < maxunits; j3++)
                        {
                            // Writing -1 at the next free position marks the current end of each
                            // list; readers stop at the max counts and also skip negative entries.
                            unitarray[i].possiblepush[j] = -1;
                            unitarray[i].possibletarget[j2] = -1;
                            if (i != j3)
                            {
                                // Dead units and dropships (shiptype 3) enter neither list, and a
                                // dropship builds no lists of its own.
                                if (unitarray[j3].hp > 0 && unitarray[j3].shiptype != 3 && unitarray[i].shiptype != 3)
                                {
                                    // Find possible units to be pushed out of the way by
                                    if (Math.Abs(unitarray[j3].x - unitarray[i].x) < 45 && Math.Abs(unitarray[j3].z - unitarray[i].z) < 45)
                                    {
                                        // The 45-unit test is done per axis, so the push region is
                                        // a square, not a circle: a neighbour at (+40, +40) is
                                        // included although it is about 57 units away.
                                        // maxpossiblepush always ends one past the last written
                                        // entry.
                                        unitarray[i].possiblepush[j] = j3;
                                        unitarray[i].maxpossiblepush = j + 1;
                                        j++;
                                    }

                                    // Find possible targets
                                    if (Math.Abs(unitarray[j3].x - unitarray[i].x) < 450 && Math.Abs(unitarray[j3].z - unitarray[i].z) < 450)
                                    {
                                        // Targets are collected from a 450-unit square window,
                                        // only of the opposite race; the choice among them is made
                                        // by true distance in the target search.
                                        if (unitarray[j3].race != unitarray[i].race)
                                        {
                                            unitarray[i].possibletarget[j2] = j3;
                                            unitarray[i].maxpossibletarget = j2 + 1;
                                            j2++;
                                        }
                                    }

                                    // Responsive guns, shoot back if player is not controlling the unit
                                    if (unitarray[j3].race == unitarray[i].race)
                                    {
                                        // A same-race neighbour still inside its 120-frame
                                        // mefiredat window pulls this unit into the fight,
                                        // provided this unit has no timed order running.
                                        if (unitarray[j3].mefiredat > 0)
                                        {
                                            if (unitarray[i].ordertime <= 0)
                                            {
                                                // This is the exact negation of the test the
                                                // targeting code uses for units following the user's
                                                // orders: a selected unit with work assigned while
                                                // GameUI.obey is set is never pulled in.
                                                if (GameUI.obey == 0 || unitarray[i].working <= 0 || unitarray[i].selected == 0)
                                                {
                                                    // The reach is twice this unit's firerange on each
                                                    // axis; with firerange 100, an ally up to 200 away
                                                    // in both x and z counts.
                                                    if (Math.Abs(unitarray[j3].x - unitarray[i].x) < unitarray[i].firerange * 2 && Math.Abs(unitarray[j3].z - unitarray[i].z) < unitarray[i].firerange * 2)
                                                    {
                                                        // Only idle units (ordertoy at -100 or lower)
                                                        // respond, so a unit already walking somewhere keeps
                                                        // its order. The -90 order then sends it toward the
                                                        // ally that fired.
                                                        if (unitarray[i].ordertoy <= -100)
                                                        {
                                                            unitarray[i].ordertoy = -90;
                                                            // random.Next(-20, 20) gives -20 to 19, so the
                                                            // responder is sent to a point within about 20 units
                                                            // of the ally rather than onto the same spot.
                                                            unitarray[i].ordertox = unitarray[j3].x + random.Next(-20, 20);
                                                            unitarray[i].ordertoz = unitarray[j3].z + random.Next(-20, 20);
                                                            if (unitarray[i].race == 1)
                                                            {
                                                                // A 2% chance of the combat call-out per player unit
                                                                // that responds.
                                                                if (ship.random.NextDouble() < 0.02)
                                                                {
                                                                    Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                                                                    Audio.PlayUnitSound(Audio.COMBAT, Audio.COMBAT);
                                                                    Audio.distance_multiplier = 1;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }

                            }

                        }
                    }


                }
                else
                {
                    unitarray[i].alivetime = 0;
                }

                // Chance to clear units "shot at direction"
                if (ship.random.Next(0, 100) < 5)
                {
                    // Each call has a 5% chance to forget the direction this unit was last shot
                    // from. While that vector is non-zero, shiptype 1 shooters halve their damage,
                    // so on average the penalty wears off after about 20 calls.
                    unitarray[i].direction_shot_at_from = new Vector3(0, 0, 0);
                    // Update squad data - only do this here, not as often as "updateunits"
                    if (unitarray[i].leader == i)
                    {
                        if (unitarray[i].hp > 0)
                        {
                            if (unitarray[i].race == 1)
                            {
                                // updatesquad runs only for living player units that lead their
                                // own squad (leader equal to their own slot), and only on the same
                                // 5% roll, so each squad is refreshed about once every 20 calls.
                                updatesquad(i);
                            }
                        }
                    }
                }

                // Units in their final resting state are left as they are
                if (unitarray[i].amode == 100)
                {
                    // amode 100 is the final resting mode set when a death animation reaches its
                    // end. Such units skip everything after this point; continue also skips the
                    // grid registration and imoved update at the end of the loop, so they stay out
                    // of the grid.
                    i += 1;
                    continue;
                }

                // Commanddelay is set when human player issues a command to a unit
                // This tends to override AI
                if (unitarray[i].commanddelay > 0)
                {
                    // commanddelay counts down from whatever the input code sets; while it is
                    // positive the movement step is skipped even if the unit has a walk order.
                    unitarray[i].commanddelay -= ship.delta;
                }

                // Some marines (but not all) get faster, harder-hitting fire
                if (unitarray[i].race == 2 && unitarray[i].shiptype == 1 && i % 3 == 0)
                {
                    // chaosmarine is recomputed each call from the slot index: every third chaos
                    // infantry slot and every sixth player infantry slot qualify. Such shooters
                    // deal 1.5 times damage and reload 20% faster, and as targets they take 0.8
                    // times damage.
                    unitarray[i].chaosmarine = 1;
                }
                else
                {
                    if (unitarray[i].race == 1 && unitarray[i].shiptype == 1 && i % 6 == 0)
                    {
                        unitarray[i].chaosmarine = 1;
                    }
                    else
                    {
                        unitarray[i].chaosmarine = 0;
                    }

                }

                // Friction
                unitarray[i].vx *= 0.98f;
                // Both velocity components lose 2% per call. Pushes and the movement step
                // overwrite vx, vz outright when they act, so this only fades velocity left over
                // from earlier calls, which the movement code reads when easing speed.
                unitarray[i].vz *= 0.98f;

                // Shiptype 5 has firetime forced to 13 on every call; being positive, it then
                // passes the default fill-ins untouched.
                if (unitarray[i].shiptype == 5)
                {
                    unitarray[i].firetime = 13;
                }

                // Vehicles have a slow firetime
                if (unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4 || unitarray[i].shiptype == 6)
                {
                    // These defaults only fill an unset (zero or negative) firetime. Vehicle
                    // weapon modes later overwrite it with 60, 80 or 10 depending on the weapon
                    // chosen, and that value then survives here because it is positive.
                    if (unitarray[i].firetime <= 0)
                    {
                        unitarray[i].firetime = 60;
                    }
                }
                else
                {
                    if (unitarray[i].firetime <= 0)
                    {
                        unitarray[i].firetime = 20;
                    }
                }

                // Sentry guns fire faster
                if (unitarray[i].shiptype == SENTRY)
                {
                    // Set after the defaults so the sentry value of 12 always wins, every call.
                    unitarray[i].firetime = 12;
                }

                // Don't allow unit orders to go beyond the edge of the wsize  (except dropships)
                if (unitarray[i].shiptype != 3)
                {
                    // Orders outside the circular play area are pulled radially onto its edge by
                    // scaling both coordinates. With wsize 1000, an order at (1200, 900) has
                    // length 1500, f becomes about 0.667 and the order becomes (800, 600).
                    // Dropships are exempt so their exit orders at 3000 stand.
                    d = Raymath.Vector3Length(new Vector3(unitarray[i].ordertox, 0, unitarray[i].ordertoz));
                    if (d > Ground.wsize)
                    {
                        f = Ground.wsize / d;
                        unitarray[i].ordertox *= f;
                        unitarray[i].ordertoz *= f;
                    }
                }

                // Decide how unit should animate
                m1 = unitarray[i].amode;
                // m1 and angle snapshot the animation mode and facing from before the update.
                // Later code compares against m1 to restart an animation loop when the mode
                // changes, and the turning code eases from angle toward whatever facing is chosen
                // during this call.
                angle = unitarray[i].angle;
                // p1, q1 keep the start position for the stop and stuck tests. r1, s1 will hold
                // the vector to whatever is shot at; they stay zero when nothing is, and the
                // facing code then leaves the angle alone.
                p1 = unitarray[i].x;
                q1 = unitarray[i].z;
                r1 = 0;
                s1 = 0;

                // armourdeflected is set to -45 by a deflected hit and counts back up to 0 with
                // delta; once it reaches 0 or above it is held at exactly 0.
                if (unitarray[i].armourdeflected < 0)
                {
                    unitarray[i].armourdeflected += delta;
                }
                else
                {
                    unitarray[i].armourdeflected = 0;
                }

                // Dead units and units already in the death mode take this branch. All AI,
                // pushing, movement and animation choice in the other branch is skipped for them.
                if (unitarray[i].hp <= 0 || unitarray[i].amode == 3)
                {
                    unitarray[i].amode = 3;
                    // m1 not being 3 means this is the first call in the death mode: the starting
                    // death frame is chosen by shiptype, and the death sound and casualty
                    // bookkeeping run exactly once.
                    if (m1 != 3)
                    {
                        // Dead
                        unitarray[i].aframe = 242;
                        // Death start frames are 242 by default, 850 for shiptype 6, 730 for 5 and
                        // 2195 for 11; they match the end frames the dying code clamps to.
                        if (unitarray[i].shiptype == 6)
                        {
                            unitarray[i].aframe = 850;
                        }
                        if (unitarray[i].shiptype == 5)
                        {
                            unitarray[i].aframe = 730;
                        }
                        if (unitarray[i].shiptype == 11)
                        {
                            unitarray[i].aframe = 2195;
                        }
                        // hp is zeroed here so the successor search below, which only looks at
                        // units with hp above 0, can't pick this unit.
                        unitarray[i].hp = 0;
                        // Death sound, but not for vehicles
                        if (unitarray[i].shiptype % 10 == 1)
                        {
                            // distance_multiplier is a shared static that
                            // CalculateDistanceMultiplier sets from this unit's position before
                            // the sound call; putting it back to 1 right after keeps the value
                            // from carrying over to other sounds. The same three-step pattern
                            // recurs throughout.
                            Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                            Audio.Death(i);
                            Audio.distance_multiplier = 1;

                            if (unitarray[i].race == 1)
                            {
                                // Log casualty for end-of-mission display
                                Namelist.addcasualty(unitarray[i].rank + " " + unitarray[i].name, unitarray[i].kills);
                                // set kills to zero so multiple casualty entries can't happen
                                unitarray[i].kills = 0;

                                // Forget about any level up message playing that had been issued before they died
                                unitarray[i].levelmsg = "";
                                unitarray[i].levelmsgtime = 0;
                            }

                            // The successor search only runs when no portrait message is showing;
                            // otherwise nobody is flagged and no squad member takes over through
                            // this path.
                            if (unitarray[i].soldiertype == SERGEANT)
                            {
                                // Sergeant down - the first squad member found takes over
                                if (GameUI.portraitmsg == "")
                                {
                                    GameUI.portraiton = GameUI.waveportraitid;
                                    GameUI.portraittime = 300;
                                    GameUI.portraitmsg = Translation.translate("Sergeant") + " " + unitarray[i].name + " " + Translation.translate("is wounded!");
                                    // Walks slots in order and flags the first living unit sharing
                                    // the dead sergeant's leader index with the text "Sarge is
                                    // down!" for 360. When that timer expires with the text
                                    // unchanged, the unit becomes a SERGEANT with rank "Sgt.". A
                                    // level-up message arriving in between replaces the text and
                                    // so cancels the promotion.
                                    j4 = 0;
                                    while (j4 < maxunits)
                                    {
                                        if (unitarray[j4].hp > 0)
                                        {
                                            if (unitarray[j4].leader == unitarray[i].leader)
                                            {
                                                unitarray[j4].levelmsg = "Sarge is down!";
                                                unitarray[j4].levelmsgtime = 360;
                                                break;
                                            }
                                        }
                                        j4 += 1;
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // Still dying: the frame advances by delta each call, then each type
                        // clamps at its last death frame.
                        if (unitarray[i].shiptype == 5 && unitarray[i].amode == 2)
                        {
                            unitarray[i].aframe += ship.delta * 0.33f;
                        }
                        else
                        {
                            unitarray[i].aframe += ship.delta;
                        }

                        // Only shiptype 6 switches to amode 100 on reaching its end frame, which
                        // freezes it from then on; the other types stay in amode 3 and keep
                        // re-entering this branch, being clamped again each call.
                        if (unitarray[i].shiptype == 1)
                        {
                            if (unitarray[i].aframe > 259)
                            {
                                unitarray[i].aframe = 259;
                                unitarray[i].hp = 0;
                            }
                        }
                        if (unitarray[i].shiptype == 6)
                        {
                            if (unitarray[i].aframe > 950)
                            {
                                unitarray[i].aframe = 950;
                                unitarray[i].hp = 0;
                                unitarray[i].amode = 100;
                            }
                        }
                        if (unitarray[i].shiptype == 11)
                        {
                            if (unitarray[i].aframe > 2235)
                            {
                                unitarray[i].aframe = 2235;
                                unitarray[i].hp = 0;

                                // Stay in this mode to allow frames to be updated more quickly
                                // Assault can never recover
                            }
                        }
                        if (unitarray[i].shiptype == 5)
                        {
                            if (unitarray[i].aframe > 840)
                            {
                                unitarray[i].aframe = 840;
                                unitarray[i].hp = 0;
                            }
                        }
                    }
                }
                else
                {

                    if (unitarray[i].amode != 3)
                    {
                        // shiptype and unittype are kept in step: whichever is still 0 copies the
                        // other, so code reading either field sees the same type.
                        if (unitarray[i].shiptype == 0 && unitarray[i].unittype != 0)
                        {
                            unitarray[i].shiptype = unitarray[i].unittype;
                        }
                        if (unitarray[i].unittype == 0 && unitarray[i].shiptype != 0)
                        {
                            unitarray[i].unittype = unitarray[i].shiptype;
                        }

                        // Don't allow unit orders to go beyond the edge of the wsize (except dropships)
                        if (unitarray[i].shiptype != 3)
                        {
                            d = Raymath.Vector3Length(new Vector3(unitarray[i].ordertox, 0, unitarray[i].ordertoz));
                            if (d > Ground.wsize)
                            {
                                f = Ground.wsize / d;
                                unitarray[i].ordertox *= f;
                                unitarray[i].ordertoz *= f;
                            }
                        }

                        // Count how many chaos units exist
                        if (unitarray[i].race == 2)
                        {
                            // c counts chaos units that are alive and not resting; slots skipped
                            // by the amode 100 check or in the death branch aren't counted.
                            c += 1;
                        }


                        // Repel units away from other units
                        unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);

                        // Need to check if another unit is trying to push this one away
                        if (unitarray[i].shiptype != 3 && unitarray[i].amode != 2 && unitarray[i].shiptype != SENTRY)
                        {
                            // A unit gives way to neighbours of equal or larger sizerank by moving
                            // itself 1 unit away per call; for an equal-sized pair each side steps
                            // apart when its own slot runs. Dropships, units in the firing mode
                            // (amode 2) and sentries are never pushed.
                            j = 0;

                            // Only the first maxpossiblepush entries from the last rescan are
                            // read; entries past that count are ignored.
                            while (j < unitarray[i].maxpossiblepush)
                            {
                                // Entries come from a rescan that may be a call old, so range,
                                // life and type are re-tested here on current values.
                                j1 = unitarray[i].possiblepush[j];
                                if (j1 >= 0)
                                {
                                    if (j1 < maxunits)
                                    {
                                        // sizerank decides who gives way: unit i only yields to a
                                        // neighbour whose sizerank is equal or larger.
                                        if (unitarray[i].sizerank <= unitarray[j1].sizerank)
                                        {
                                            if (i != j1)
                                            {
                                                // Immobilised units can't be pushed by anything.
                                                if (unitarray[i].hp > 0 && unitarray[i].immobilised == 0)
                                                {
                                                    if (unitarray[j1].shiptype != 3)
                                                    {

                                                        if (unitarray[j1].hp > 0)
                                                        {
                                                            // Vehicles aren't pushed by infantry
                                                            if (unitarray[j1].shiptype % 10 != 1 || (unitarray[i].shiptype != 2 && unitarray[i].shiptype != 4 && unitarray[i].shiptype != 5))
                                                            {
                                                                // The neighbour's pos is refreshed from its x, z
                                                                // before measuring, since its slot may not have been
                                                                // updated yet in this call.
                                                                unitarray[j1].pos = new Vector3(unitarray[j1].x, 0, unitarray[j1].z);
                                                                dist = Raymath.Vector3Distance(unitarray[i].pos, unitarray[j1].pos);
                                                                // dist2 is the gap the pair must keep: 15 by
                                                                // default, 35 if either is shiptype 2 or 4, 22.5 if
                                                                // either is 5, 40 if either is 6. Later tests
                                                                // overwrite earlier ones, so a shiptype 5 beside a 2
                                                                // keeps 22.5, not 35.
                                                                dist2 = 15;
                                                                if (unitarray[i].shiptype == 2 || unitarray[j1].shiptype == 2 || unitarray[i].shiptype == 4 || unitarray[j1].shiptype == 4)
                                                                {
                                                                    dist2 = 35;
                                                                }
                                                                if (unitarray[i].shiptype == 5 || unitarray[j1].shiptype == 5)
                                                                {
                                                                    dist2 = 22.5f;
                                                                }
                                                                if (unitarray[i].shiptype == 6 || unitarray[j1].shiptype == 6)
                                                                {
                                                                    dist2 = 40;
                                                                }
                                                                // A pair 3 units apart or less is left alone, so
                                                                // units almost on the same spot are never pushed;
                                                                // otherwise unit i steps exactly 1 unit straight
                                                                // away from j1.
                                                                if (dist < dist2 && dist > 3)
                                                                {

                                                                    push = Raymath.Vector3Scale((Raymath.Vector3Normalize(Raymath.Vector3Subtract(unitarray[i].pos, unitarray[j1].pos))), 1);

                                                                    // The push moves the unit and sets vx, vz to the
                                                                    // unit-length push direction, so the speed easing in
                                                                    // the movement code starts from a speed of 1 right
                                                                    // after a push.
                                                                    unitarray[i].x = unitarray[i].x + push.X;
                                                                    unitarray[i].z = unitarray[i].z + push.Z;

                                                                    unitarray[i].vx = push.X;
                                                                    unitarray[i].vz = push.Z;

                                                                    // The order point drifts by a tenth of the push, so
                                                                    // the destination moves along with the unit rather
                                                                    // than staying fixed behind the neighbour.
                                                                    unitarray[i].ordertox = unitarray[i].ordertox + push.X * 0.1f;
                                                                    unitarray[i].ordertoz = unitarray[i].ordertoz + push.Z * 0.1f;

                                                                    unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                                                    // pathblockedtime is refilled so the movement code
                                                                    // sidesteps for a while after any push.
                                                                    unitarray[i].pathblockedtime = pblock;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                                j++;
                            }

                            // Make units go around the edge of grass
                            unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);

                            // Grass.IsInside gives the index of the grass patch containing the
                            // point, or a negative value when there is none; a unit within 20 of
                            // that patch's centre is nudged 1 unit outward per call.
                            if (Grass.IsInside(unitarray[i].x, unitarray[i].z) > -1)
                            {
                                // The patch centre keeps its y while the unit is measured at y 0,
                                // so the 20-unit test also includes the patch's height.
                                j1 = Grass.IsInside(unitarray[i].x, unitarray[i].z);
                                pos1 = new Vector3(Grass.grassarray[j1].x, Grass.grassarray[j1].y, Grass.grassarray[j1].z);
                                dist = Raymath.Vector3Distance(unitarray[i].pos, pos1);
                                if (dist < 20)
                                {
                                    push = Raymath.Vector3Scale((Raymath.Vector3Normalize(Raymath.Vector3Subtract(unitarray[i].pos, pos1))), 1);

                                    unitarray[i].x = unitarray[i].x + push.X;
                                    unitarray[i].z = unitarray[i].z + push.Z;

                                    unitarray[i].vx = push.X;
                                    unitarray[i].vz = push.Z;

                                    unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                    unitarray[i].pathblockedtime = pblock;

                                }
                            }

                            // Have units push away from buildings too
                            j1 = 0;
                            // Buildings push units away within 45 of their centre, or 60 for
                            // building slots 1 and 2. Every living building is checked, so a unit
                            // near two buildings can be pushed twice in one call.
                            while (j1 < Building.maxbuildings)
                            {
                                if (Building.buildingarray[j1].hp > 0)
                                {
                                    unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                    // pos1 keeps the building's y while the unit sits at y 0, so a
                                    // building centre above the ground reads as further away than
                                    // its ground distance.
                                    pos1 = new Vector3(Building.buildingarray[j1].x, Building.buildingarray[j1].y, Building.buildingarray[j1].z);
                                    dist = Raymath.Vector3Distance(unitarray[i].pos, pos1);
                                    dist2 = 45;
                                    if (j1 == 2)
                                    {
                                        dist2 = 60;
                                    }
                                    if (j1 == 1)
                                    {
                                        dist2 = 60;
                                    }
                                    // Building.IsInside gives the slot whose footprint holds the
                                    // point. For any slot above 0, a unit inside it gets dist
                                    // 0.001, so it is pushed out however far from the centre it
                                    // stands; slot 0 only pushes within its 45-unit radius.
                                    if (Building.IsInside(unitarray[i].x, unitarray[i].z) == j1)
                                    {
                                        if (j1 > 0)
                                        {
                                            dist = 0.001f;
                                        }
                                    }
                                    if (dist < dist2)
                                    {

                                        push = Raymath.Vector3Scale((Raymath.Vector3Normalize(Raymath.Vector3Subtract(unitarray[i].pos, pos1))), 1);

                                        unitarray[i].x = unitarray[i].x + push.X;
                                        unitarray[i].z = unitarray[i].z + push.Z;

                                        unitarray[i].vx = push.X;
                                        unitarray[i].vz = push.Z;

                                        unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                        unitarray[i].pathblockedtime = pblock;
                                    }

                                }
                                j1 += 1;
                            }

                            // Repel units from tank traps designed to stop tanks.
                            j1 = 0;
                            // Only live tank traps repel, out to 35 units measured on the ground
                            // plane.
                            while (j1 < Obstacle.maxobstacles)
                            {
                                if (Obstacle.obstaclearray[j1].hp > 0)
                                {
                                    if (Obstacle.obstaclearray[j1].tanktrap != 0)
                                    {
                                        unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                        pos1 = new Vector3(Obstacle.obstaclearray[j1].x, 0, Obstacle.obstaclearray[j1].z);
                                        dist = Raymath.Vector3Distance(unitarray[i].pos, pos1);
                                        if (dist < 35)
                                        {
                                            push = Raymath.Vector3Scale((Raymath.Vector3Normalize(Raymath.Vector3Subtract(unitarray[i].pos, pos1))), 1);

                                            unitarray[i].x = unitarray[i].x + push.X;
                                            unitarray[i].z = unitarray[i].z + push.Z;

                                            unitarray[i].vx = push.X;
                                            unitarray[i].vz = push.Z;

                                            unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                            unitarray[i].pathblockedtime = pblock;

                                            // The boss mech can ram tank traps
                                            if (unitarray[i].shiptype == 6)
                                            {
                                                // Shiptype 6 destroys any tank trap it is pushed by,
                                                // leaving three small ground explosions scattered up
                                                // to 10 units around the trap.
                                                Obstacle.obstaclearray[j1].hp = 0;
                                                for (j2 = 0; j2 < 3; j2++)
                                                {
                                                    explosion.createexplosiononground(Obstacle.obstaclearray[j1].x + random.Next(-10, 10), 0.01f, Obstacle.obstaclearray[j1].z + random.Next(-10, 10), ship.random.Next(1, 3));
                                                }
                                            }
                                        }
                                    }
                                }
                                j1 += 1;
                            }

                        }

                        // The reference point is the midpoint between the camera position and its
                        // target: position (0, 100, -100) with target (0, 0, 0) gives (0, 50,
                        // -50), and camdist is measured from there to the unit at ground level.
                        posxadj = (camera.Position.X + camera.Target.X) * 0.5f;
                        posyadj = (camera.Position.Y + camera.Target.Y) * 0.5f;
                        poszadj = (camera.Position.Z + camera.Target.Z) * 0.5f;
                        unitarray[i].camdist = Raymath.Vector3Distance(unitarray[i].pos, new Vector3(posxadj, posyadj, poszadj));

                        // Set to 0 once the unit has a target to deal with
                        notarget = 1;

                        // Any unit still working raises a spawn flag for this call: worktype 1
                        // raises spawn1, any other worktype raises spawn2. After the loop, a flag
                        // left at 0 clears the matching GameUI indicator.
                        if (unitarray[i].working > 0)
                        {
                            if (unitarray[i].worktype == 1)
                            {
                                // Laying razorwire
                                spawn1 = 1;
                            }
                            else
                            {
                                // Laying tank traps
                                spawn2 = 1;
                            }
                        }

                        // Count level up kills
                        k2 = unitarray[i].kills / 3;

                        // Hold up the messages so they don't overlap
                        if (unitarray[i].levelmsgtime > 0)
                        {
                            // levelmsgtime counts down the display time of this unit's level
                            // message; a waiting "Sarge is down!" promotion happens on the call
                            // the timer reaches 0 or below.
                            unitarray[i].levelmsgtime -= ship.delta;
                            if (unitarray[i].levelmsgtime <= 0)
                            {
                                if (unitarray[i].levelmsg == "Sarge is down!")
                                {
                                    // The promotion only happens on the expiry call and needs the
                                    // message text to still match exactly at that moment.
                                    unitarray[i].soldiertype = SERGEANT;
                                    unitarray[i].rank = "Sgt.";
                                }
                            }
                        }


                        // Anyone can be promoted, not just squad leaders
                        if (k2 > unitarray[i].level)
                        {
                            // k2 is kills divided by 3 in integer division, so 7 kills gives 2.
                            // Only player infantry are promoted, only while k2 is below 6, and
                            // only when k2 exceeds the stored level, so each level is applied
                            // once.
                            if (unitarray[i].race == 1)
                            {
                                if (unitarray[i].shiptype % 10 == 1)
                                {
                                    if (k2 < 6)
                                    {
                                        // level jumps straight to k2, so if kills pass several
                                        // multiples of 3 in one call (e.g. from splash kills) the
                                        // intermediate levels are skipped.
                                        unitarray[i].level = k2;

                                        // Ranks only advance from the rank one step below: Sgt. to
                                        // Lt. at level 2 or more, Lt. to Maj. at 3, Maj. to Col.
                                        // at 4, Col. to Gen. at 5. The checks run in order, so a
                                        // Sgt. jumping straight to level 3 becomes Lt. and then
                                        // Maj. in the same pass; any other rank text is never
                                        // changed here.
                                        if (unitarray[i].rank == "Sgt." && k2 > 1)
                                        {
                                            unitarray[i].rank = "Lt.";
                                        }

                                        if (k2 == 3)
                                        {
                                            if (unitarray[i].rank == "Lt.")
                                            {
                                                unitarray[i].rank = "Maj.";
                                            }
                                        }

                                        if (k2 == 4)
                                        {
                                            if (unitarray[i].rank == "Maj.")
                                            {
                                                unitarray[i].rank = "Col.";
                                            }
                                        }

                                        if (k2 == 5)
                                        {
                                            if (unitarray[i].rank == "Col.")
                                            {
                                                unitarray[i].rank = "Gen.";
                                            }
                                        }

                                        // The shared portrait only shows the message when nothing
                                        // else is on it; the per-unit levelmsg is set either way.
                                        if (GameUI.portraitmsg == "")
                                        {
                                            GameUI.portraiton = GameUI.levelupportraitid;
                                            // levelupmsg(k2) builds the text for the new level,
                                            // and the same text goes to the portrait and to the
                                            // unit's own levelmsg.
                                            GameUI.portraitmsg = GameUI.levelupmsg(k2);
                                            GameUI.portraittime = 360;
                                        }

                                        // Timer so level up messages don't obscure each other
                                        unitarray[i].levelmsg = GameUI.levelupmsg(k2);
                                        unitarray[i].levelmsgtime = 360;


                                    }


                                }
                            }
                        }


                        // firedelay is the reload timer. It only counts down when the unit isn't
                        // clearing obstacles, except shiptypes 2 and 4, which always reload.
                        // clearingobstacles here still holds the value from the previous call,
                        // because it is reset and set again later, during movement.
                        if (unitarray[i].firedelay > 0)
                        {
                            // Units clearing obstacles don't reload, except hovertanks and e-tanks
                            if ((unitarray[i].clearingobstacles == 0 || unitarray[i].shiptype == 2) || unitarray[i].shiptype == 4)
                            {
                                unitarray[i].firedelay -= delta;
                            }
                        }

                        // If they have no orders, they look for something to do.
                        if (unitarray[i].ordertime > 0)
                        {
                            // While ordertime is positive the unit simply runs out its timed
                            // order; medic and engineer work, dropship logic and the whole target
                            // search wait until it reaches zero.
                            unitarray[i].ordertime -= delta;
                        }
                        else
                        {
                            // Medics wander up to units that need healing
                            if (unitarray[i].soldiertype == MEDIC)
                            {
                                // A medic scans on 2% of calls. The scan goes on past a patient
                                // who isn't yet full, so one scan can heal several units in reach,
                                // and the last one reached sets where the medic walks.
                                if (ship.random.NextDouble() < 0.02)
                                {
                                    j3 = 0;
                                    while (j3 < maxunits)
                                    {
                                        // Patients must be living player units with soldiertype 0
                                        // or above and hp below basehp.
                                        if (unitarray[j3].race == 1)
                                        {
                                            if (unitarray[j3].soldiertype >= 0)
                                            {
                                                if (unitarray[j3].hp > 0)
                                                {
                                                    if (unitarray[j3].hp < unitarray[j3].basehp)
                                                    {
                                                        // Reach is 65 plus 5 per medic-range upgrade level,
                                                        // e.g. 80 at level 3. Beyond 40 the medic is sent
                                                        // over (order -35); within 40 it holds (-200). The
                                                        // patient is healed 2.5 hp in both cases.
                                                        dist = Raymath.Vector3Distance(unitarray[j3].pos, unitarray[i].pos);
                                                        dist2 = 5 * GameUI.upgradelevel[GameUI.upgrade_medic_range];
                                                        if (dist < 65 + dist2)
                                                        {
                                                            // A medic in a squad (leader above -1) only treats
                                                            // units of its own squad; one without a leader
                                                            // treats any player unit and walks with order code
                                                            // -55 instead of -35.
                                                            if (unitarray[i].leader > -1)
                                                            {
                                                                if (unitarray[j3].leader == unitarray[i].leader)
                                                                {
                                                                    // Should be in the squad.
                                                                    if (dist > 40)
                                                                    {
                                                                        unitarray[i].ordertoy = -35;
                                                                        unitarray[i].ordertox = unitarray[j3].x;
                                                                        unitarray[i].ordertoz = unitarray[j3].z;
                                                                        unitarray[i].orderframe = 40;
                                                                    }
                                                                    else
                                                                    {
                                                                        unitarray[i].ordertoy = -200;
                                                                        unitarray[i].orderframe = 0;

                                                                    }
                                                                    // hp is capped at basehp. A patient still below the
                                                                    // cap gets its heal bar started, while one already
                                                                    // showing the bar keeps its current progress.
                                                                    unitarray[j3].hp += 2.5f;
                                                                    if (unitarray[j3].hp > unitarray[j3].basehp)
                                                                    {
                                                                        unitarray[j3].hp = unitarray[j3].basehp;
                                                                        // The scan stops once a patient is topped up, so
                                                                        // patients later in slot order wait for the next 2%
                                                                        // roll.
                                                                        break;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (unitarray[j3].healingbary < 0)
                                                                        {
                                                                            unitarray[j3].healingbary = 0;
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                            else
                                                            {
                                                                if (dist > 40)
                                                                {
                                                                    unitarray[i].ordertoy = -55;
                                                                    unitarray[i].ordertox = unitarray[j3].x;
                                                                    unitarray[i].ordertoz = unitarray[j3].z;
                                                                    unitarray[i].orderframe = 40;
                                                                }
                                                                else
                                                                {
                                                                    unitarray[i].ordertoy = -200;
                                                                    unitarray[i].orderframe = 0;

                                                                }
                                                                unitarray[j3].hp += 2.5f;
                                                                if (unitarray[j3].hp > unitarray[j3].basehp)
                                                                {
                                                                    unitarray[j3].hp = unitarray[j3].basehp;
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    if (unitarray[j3].healingbary < 0)
                                                                    {
                                                                        unitarray[j3].healingbary = 0;
                                                                    }
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        j3 += 1;
                                    }

                                }
                            }

                            // Engineers repair damaged buildings nearby
                            if (unitarray[i].soldiertype == ENGINEER)
                            {
                                // b1 records that a building was fully repaired in this scan; unit
                                // repair is skipped for the call when it is set.
                                b1 = 0;
                                // Buildings are scanned on 2% of calls. Each damaged building in
                                // reach (65 plus 5 per engineer-range upgrade level) gains 1 hp
                                // and redirects the engineer to it, so the last one in reach
                                // decides the destination, unless one is topped up, which ends the
                                // scan.
                                if (ship.random.NextDouble() < 0.02)
                                {
                                    j4 = 0;
                                    while (j4 < Building.maxbuildings)
                                    {
                                        if (Building.buildingarray[j4].hp > 0)
                                        {
                                            if (Building.buildingarray[j4].hp < Building.buildingarray[j4].basehp)
                                            {
                                                endpos = new Vector3(Building.buildingarray[j4].x, 0, Building.buildingarray[j4].z);
                                                dist2 = 5 * GameUI.upgradelevel[GameUI.upgrade_eng_range];
                                                if (Raymath.Vector3Distance(endpos, unitarray[i].pos) < 65 + dist2)
                                                {
                                                    unitarray[i].ordertoy = -35;
                                                    unitarray[i].ordertox = Building.buildingarray[j4].x;
                                                    unitarray[i].ordertoz = Building.buildingarray[j4].z;
                                                    unitarray[i].orderframe = 40;

                                                    Building.buildingarray[j4].hp += 1;
                                                    if (Building.buildingarray[j4].hp > Building.buildingarray[j4].basehp)
                                                    {
                                                        Building.buildingarray[j4].hp = Building.buildingarray[j4].basehp;
                                                        b1 = 1;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (Building.buildingarray[j4].healingbary < 0)
                                                        {
                                                            Building.buildingarray[j4].healingbary = 0;
                                                        }
                                                    }

                                                }
                                            }
                                        }

                                        j4 += 1;
                                    }

                                }
                                // Engineers fix units too, but not as fast
                                if (b1 == 0)
                                {
                                    // Unit repair uses its own 2% roll and a fixed 50-unit reach,
                                    // covering living player shiptypes 2, 5 and SENTRY at 1 hp per
                                    // scan, and stops at the first unit brought to full.
                                    if (ship.random.NextDouble() < 0.02)
                                    {
                                        for (j5 = 0; j5 < maxunits; j5++)
                                        {
                                            if (unitarray[j5].race == 1)
                                            {
                                                if (unitarray[j5].shiptype == 2 || unitarray[j5].shiptype == 5 || unitarray[j5].shiptype == SENTRY)
                                                {
                                                    if (unitarray[j5].hp > 0)
                                                    {
                                                        if (unitarray[j5].hp < unitarray[j5].basehp)
                                                        {
                                                            dist = Raymath.Vector3Distance(unitarray[j5].pos, unitarray[i].pos);
                                                            if (dist < 50)
                                                            {
                                                                unitarray[j5].hp += 1;
                                                                if (unitarray[j5].hp > unitarray[j5].basehp)
                                                                {
                                                                    unitarray[j5].hp = unitarray[j5].basehp;
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    if (unitarray[j5].healingbary < 0)
                                                                    {
                                                                        unitarray[j5].healingbary = 0;
                                                                    }
                                                                }

                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                            // Make dropship go away once they've dropped their cargo or if
                            // the dropship building gets destroyed.
                            if (unitarray[i].shiptype == 3)
                            {
                                // Dropships self-repair in one shot
                                unitarray[i].hp = unitarray[i].basehp;

                                // While flying, the cargo offset is 0 and an empty dropship is
                                // sent off toward (3000, 3000) with orderframe 300. That order can
                                // still be overwritten further down in the same call.
                                if (unitarray[i].cargostate == CARGOFLYING)
                                {
                                    unitarray[i].offy = 0;
                                    if (unitarray[i].cargo <= 0)
                                    {
                                        // Leave the scene
                                        unitarray[i].ordertoy = -90;
                                        unitarray[i].ordertox = 3000;
                                        unitarray[i].ordertoz = 3000;
                                        unitarray[i].orderframe = 300;
                                    }
                                }
                                // -55 is the fully lowered offset that the descent counts down to.
                                if (unitarray[i].cargostate == CARGOUNLOAD)
                                {
                                    // Deploy passengers
                                    unitarray[i].offy = -55;
                                }

                                // Without a living air-traffic-control building the dropship
                                // always leaves, whatever its cargo or state.
                                if (Building.IsCategoryAlive(Building.AIRTRAFFICCONTROL) == 0)
                                {
                                    // Dropship building has been destroyed
                                    // Leave the scene
                                    unitarray[i].ordertoy = -90;
                                    unitarray[i].ordertox = 3000;
                                    unitarray[i].ordertoz = 3000;
                                    unitarray[i].orderframe = 300;
                                }
                                else
                                {

                                    // The delivery path needs cargo aboard, a living control
                                    // building and an open request. A dropship more than 900 out
                                    // on either axis switches to flying; allclear was just set to
                                    // 1, so the inner test always passes and the Next(1, 11) > 9
                                    // roll, 1 in 10 per call, decides when it turns toward the
                                    // origin.
                                    if (unitarray[i].cargo > 0 && Building.IsCategoryAlive(Building.AIRTRAFFICCONTROL) != 0 && GameUI.requestdropship != 0)
                                    {
                                        // Player is calling for a dropship
                                        if (Math.Abs(unitarray[i].x) > 900 || Math.Abs(unitarray[i].z) > 900)
                                        {
                                            // This dropship is a long way from HQ
                                            unitarray[i].cargostate = CARGOFLYING;
                                            allclear = 1;
                                            if (ship.random.NextDouble() < 0.001 || allclear != 0)
                                            {
                                                // Head back to HQ
                                                if (ship.random.Next(1, 11) > 9)
                                                {
                                                    unitarray[i].ordertoy = -90;
                                                    // The approach point is Next(-50, 50), -50 to 49 on
                                                    // each axis around the origin.
                                                    unitarray[i].ordertox = ship.random.Next(-50, 50);
                                                    unitarray[i].ordertoz = ship.random.Next(-50, 50);
                                                    unitarray[i].orderframe = 300;

                                                }
                                            }
                                        }
                                        // Within 60 of the origin on both axes the state machine
                                        // runs: FLYING with cargo starts DESCENT; DESCENT lowers
                                        // offy by 0.5 per call to -55, 110 calls from 0; UNLOAD
                                        // waits for the cargo to empty; ASCENT raises offy back to
                                        // 0 and returns to FLYING.
                                        if (Math.Abs(unitarray[i].x) < 60 && Math.Abs(unitarray[i].z) < 60)
                                        {
                                            switch (unitarray[i].cargostate)
                                            {
                                                case CARGOFLYING:
                                                    if (unitarray[i].cargo > 0)
                                                    {
                                                        unitarray[i].cargostate = CARGODESCENT;
                                                    }
                                                    break;
                                                case CARGODESCENT:
                                                    if (unitarray[i].offy > -55)
                                                    {
                                                        unitarray[i].offy -= 0.5f;
                                                    }
                                                    else
                                                    {
                                                        unitarray[i].cargostate = CARGOUNLOAD;
                                                    }
                                                    break;
                                                case CARGOUNLOAD:
                                                    if (unitarray[i].cargo <= 0)
                                                    {
                                                        unitarray[i].cargostate = CARGOASCENT;
                                                        // The support-received alert sounds once, on the
                                                        // call the dropship leaves UNLOAD.
                                                        Audio.VoiceNotify(Audio.ALERT_SUPPORTRECEIVED);
                                                    }
                                                    break;
                                                case CARGOASCENT:
                                                    if (unitarray[i].offy < 0)
                                                    {
                                                        unitarray[i].offy += 0.5f;
                                                    }
                                                    else
                                                    {
                                                        unitarray[i].cargostate = CARGOFLYING;
                                                    }
                                                    break;
                                            }
                                            // Dropship status can change during case statement
                                            if (unitarray[i].cargo <= 0)
                                            {
                                                // An empty dropship that has finished climbing is
                                                // sent toward (3000, 3000).
                                                if (unitarray[i].cargostate == CARGOFLYING)
                                                {
                                                    // Leave the scene
                                                    unitarray[i].ordertoy = -90;
                                                    unitarray[i].ordertox = 3000;
                                                    unitarray[i].ordertoz = 3000;
                                                    unitarray[i].orderframe = 300;

                                                }
                                            }
                                            else
                                            {
                                                // Unloading drops one soldier on 4% of calls, about
                                                // one per 25 calls. CARGODROP holds this dropship's
                                                // slot only for the duration of GameUI.BuildUnit and
                                                // goes back to -1 right after.
                                                if (ship.random.NextDouble() < 0.04)
                                                {
                                                    // Deploy soldiers one at a time
                                                    if (unitarray[i].cargostate == CARGOUNLOAD)
                                                    {
                                                        unitarray[i].cargo -= 1;
                                                        CARGODROP = i;
                                                        GameUI.BuildUnit(1);
                                                        CARGODROP = -1;
                                                        // When the last soldier leaves, cframe gets a random
                                                        // angle of 0 to 6.3 radians, which later picks the
                                                        // direction the dropship flies away in.
                                                        if (unitarray[i].cargo <= 0)
                                                        {
                                                            unitarray[i].cframe = (float)ship.random.NextDouble() * 6.3f;
                                                        }
                                                    }
                                                }

                                            }
                                        }


                                    }
                                    else
                                    {
                                        // This path covers a dropship with an open request that
                                        // doesn't meet the delivery conditions, such as one whose
                                        // cargo is spent: it finishes the descend, unload and
                                        // climb sequence wherever it is.
                                        if (GameUI.requestdropship != 0)
                                        {
                                            switch (unitarray[i].cargostate)
                                            {
                                                // A dropship already flying does nothing in the
                                                // switch; the exit order below takes over.
                                                case CARGOFLYING:
                                                    break;
                                                case CARGODESCENT:
                                                    if (unitarray[i].offy > -55)
                                                    {
                                                        unitarray[i].offy -= 0.5f;
                                                    }
                                                    else
                                                    {
                                                        unitarray[i].cargostate = CARGOUNLOAD;
                                                    }
                                                    break;
                                                case CARGOUNLOAD:
                                                    if (unitarray[i].cargo <= 0)
                                                    {
                                                        unitarray[i].cargostate = CARGOASCENT;
                                                        Audio.VoiceNotify(Audio.ALERT_SUPPORTRECEIVED);
                                                    }
                                                    break;
                                                case CARGOASCENT:
                                                    if (unitarray[i].offy < 0)
                                                    {
                                                        unitarray[i].offy += 0.5f;
                                                    }
                                                    else
                                                    {
                                                        unitarray[i].cargostate = CARGOFLYING;
                                                    }
                                                    break;
                                            }

                                            // Once flying, it heads 3000 units out along the
                                            // cframe angle: cframe 1.57 gives about (3000, 0).
                                            // This overwrites the (3000, 3000) exit set earlier in
                                            // the same call.
                                            if (unitarray[i].cargostate == CARGOFLYING)
                                            {
                                                // Leave the scene
                                                unitarray[i].ordertoy = -90;
                                                unitarray[i].ordertox = 3000 * (float)(Math.Sin(unitarray[i].cframe));
                                                unitarray[i].ordertoz = 3000 * (float)Math.Cos(unitarray[i].cframe);
                                                unitarray[i].orderframe = 30;

                                            }

                                            // Past 900 on either axis the dropship is restocked
                                            // with 8 soldiers and the request is closed, leaving
                                            // it ready for the next request.
                                            if (Math.Abs(unitarray[i].x) > 900 || Math.Abs(unitarray[i].z) > 900)
                                            {
                                                unitarray[i].cargo = 8;
                                                GameUI.requestdropship = 0;
                                            }


                                        }
                                    }
                                }

                            }

                            // Switch off firing mode 2 and grenade mode 5
                            if (unitarray[i].amode == 2)
                            {
                                // Firing (2) and throwing (5) modes are dropped here on each call
                                // without a timed order; the targeting code sets them again on any
                                // call the unit actually fires or throws, so they only persist
                                // while combat continues.
                                unitarray[i].amode = 0;
                            }
                            if (unitarray[i].amode == 5)
                            {
                                unitarray[i].amode = 0;
                            }

                            // Droships don't have targets
                            if (unitarray[i].shiptype != 3)
                            {

                                // k3 sums up the target situation: 1 means look for a new target
                                // (target dead, none chosen, or destination reached), -1 means
                                // still walking to a destination, 0 means the current target is
                                // alive. bestdist starts at 10000, larger than any candidate in
                                // the 450 window.
                                d = 0;
                                bestdist = 10000;
                                k3 = 0;
                                v1 = 0;

                                // Selected units with work assigned while GameUI.obey is set skip
                                // both searching and engaging in this call; v1 = 1 carries that
                                // decision to both places.
                                if (GameUI.obey != 0 && unitarray[i].working > 0 && unitarray[i].selected != 0)
                                {
                                    // These units are following the user's orders so they shouldn't try to find targets anyway
                                    v1 = 1;
                                }
                                else
                                {


                                    // targetj -1 means no target; -2, set by the chaos advance,
                                    // means walking to a destination without one, which falls
                                    // through to the arrival test.
                                    if (unitarray[i].targetj >= 0)
                                    {
                                        // A dead target forces a new search; a living one leaves
                                        // k3 at 0, so only the 5% re-search roll, or shiptype 6's
                                        // own roll, can replace it.
                                        if (unitarray[unitarray[i].targetj].hp <= 0)
                                        {
                                            k3 = 1;
                                        }

                                    }
                                    else
                                    {

                                        if (unitarray[i].targetj == -1 && unitarray[i].ordertime <= 0)
                                        {
                                            // No target visible
                                            k3 = 1;
                                        }
                                        else
                                        {
                                            // Arrival means within 30 on both axes: a unit at
                                            // (100, 100) ordered to (120, 85) has arrived.
                                            if (Math.Abs(unitarray[i].x - unitarray[i].ordertox) < 30 && Math.Abs(unitarray[i].z - unitarray[i].ordertoz) < 30 && unitarray[i].ordertime <= 0)
                                            {
                                                // Destination reached with no sign of a target
                                                unitarray[i].targetj = -1;
                                                // targetj is reset to -1 on arrival, so later calls
                                                // report "no target" straight away.
                                                k3 = 1;
                                            }
                                            else
                                            {
                                                // Destination ahead but might lead to firefight
                                                k3 = -1;
                                            }
                                        }

                                    }
                                }
                                // The search runs when k3 is 1, on a 5% roll when k3 isn't -1, or
                                // for shiptype 6 on a 0.7% roll in any state, and always only when
                                // v1 is 0. Because && binds tighter than ||, the shiptype 6 roll
                                // doesn't depend on k3.
                                if ((k3 == 1 || (ship.random.Next(0, 100) < 5 && k3 >= 0 || (unitarray[i].shiptype == 6 && ship.random.Next(0, 1000) < 7))) && v1 == 0)
                                {

                                    // Pick the closest of the possible targets
                                    unitarray[i].targetj = -1;
                                    // targetj was just reset, so a skipped search leaves the unit
                                    // without a target for this call. va1 = 1 skips it: at night
                                    // (nighttime above 0.5) a player unit skips 85% of searches
                                    // while radardamage is above 0.8; chaos units, and player
                                    // units with radardamage at 0.8 or below, always search.
                                    va1 = 0;
                                    if (Program.nighttime > 0.5)
                                    {
                                        if (ship.random.Next(0, 100) < 85)
                                        {
                                            va1 = 1;
                                        }

                                        // Radar helps spotting at night
                                        if (va1 != 0)
                                        {
                                            if (GameUI.radardamage <= 0.8 || unitarray[i].race == 2)
                                            {
                                                va1 = 0;
                                            }
                                        }
                                    }
                                    if (va1 == 0)
                                    {
                                        j = 0;
                                        // Walks the candidate list from the neighbour scan,
                                        // re-checking life, race and shiptype because the list may
                                        // be a call old, and keeps the candidate with the smallest
                                        // cached distance.
                                        while (j < unitarray[i].maxpossibletarget)
                                        {
                                            j1 = unitarray[i].possibletarget[j];
                                            if (j1 >= 0)
                                            {
                                                if (unitarray[j1].hp > 0)
                                                {
                                                    if (unitarray[j1].race != unitarray[i].race)
                                                    {
                                                        if (unitarray[j1].shiptype != 3)
                                                        {

                                                            // Moving targets get probed for distance again
                                                            // which avoids getting stuck in unending pathblockages with moving targets
                                                            if (unitarray[j1].imoved != 0 || unitarray[j1].immobilised == 1)
                                                            {
                                                                // distj caches the distance from this unit to each
                                                                // other slot, and -1 forces a fresh measurement.
                                                                // Targets that moved last call or are immobilised
                                                                // are always re-measured; still ones only get a 2.5%
                                                                // chance per search, so a cached value can otherwise
                                                                // be many calls old.
                                                                unitarray[i].distj[j1] = -1;
                                                            }
                                                            if (unitarray[j1].imoved == 0)
                                                            {
                                                                if (ship.random.NextDouble() < 0.025)
                                                                {
                                                                    unitarray[i].distj[j1] = -1;
                                                                }
                                                            }
                                                            if (unitarray[i].distj[j1] == -1)
                                                            {
                                                                // Positions are refreshed from x, z before
                                                                // measuring, because the pos of a slot not yet
                                                                // updated in this call may still hold the previous
                                                                // call's value.
                                                                unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                                                unitarray[j1].pos = new Vector3(unitarray[j1].x, 0, unitarray[j1].z);
                                                                d = Raymath.Vector3Distance(unitarray[i].pos, unitarray[j1].pos);
                                                                unitarray[i].distj[j1] = d;
                                                            }
                                                            // Strictly less, so on a tie the candidate earlier
                                                            // in the list is kept.
                                                            if (unitarray[i].distj[j1] < bestdist)
                                                            {

                                                                bestdist = unitarray[i].distj[j1];
                                                                unitarray[i].targetj = j1;
                                                            }



                                                            // Chaos assault units prefer defenders over their other targets
                                                            if (unitarray[j1].shiptype == 21)
                                                            {
                                                                if (unitarray[i].shiptype == 11)
                                                                {
                                                                    if (unitarray[i].race == 2)
                                                                    {
                                                                        // Chaos shiptype 11 units take a shiptype 21 target
                                                                        // up to 1.5 times the best distance so far: with a
                                                                        // marine at 100 and a defender at 140, 140 < 150, so
                                                                        // the defender is chosen and bestdist becomes 140,
                                                                        // which later candidates must then beat.
                                                                        if (unitarray[i].distj[j1] < bestdist * 1.5)
                                                                        {

                                                                            bestdist = unitarray[i].distj[j1];
                                                                            unitarray[i].targetj = j1;
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            j++;
                                        }
                                    }


                                }

                                // Engagement runs even when no search happened in this call, using
                                // whatever targetj is stored, as long as it is valid and v1 is 0.
                                if (unitarray[i].targetj >= 0 && v1 == 0)
                                {
                                    // Deal with the chosen target
                                    for (j1 = unitarray[i].targetj; j1 <= unitarray[i].targetj; j1++)
                                    {
                                        // The enclosing for loop runs exactly once, with j1 =
                                        // targetj. break ends engagement, and continue steps j1
                                        // past targetj, which ends the loop and skips the rest of
                                        // the engagement, including the approach move.
                                        if (unitarray[j1].hp > 0)
                                        {
                                            // Race and dropship checks repeat here because targetj
                                            // may have been stored on an earlier call.
                                            if (unitarray[j1].race != unitarray[i].race)
                                            {
                                                if (unitarray[j1].shiptype != 3)
                                                {
                                                    if (j1 == unitarray[i].targetj)
                                                    {
                                                        unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                                                        unitarray[j1].pos = new Vector3(unitarray[j1].x, 0, unitarray[j1].z);
                                                        // d is measured fresh on the ground plane here
                                                        // rather than taken from the distj cache.
                                                        d = Raymath.Vector3Distance(unitarray[i].pos, unitarray[j1].pos);

                                                        // Operate grenades for any unit that should
                                                        fr = 1.0f;
                                                        // fr is the range multiplier applied to firerange.
                                                        // It starts at 1.0, which is also the value infantry
                                                        // keep for rifle fire, while vehicle weapon modes
                                                        // replace it.
                                                        if (Program.usegrenades != 0)
                                                        {

                                                            // A grenade needs the target within plain firerange,
                                                            // no throw already under way, an infantry target
                                                            // (shiptype ending in 1), grenades left, and the
                                                            // target standing in cover.
                                                            if (d < unitarray[i].firerange * fr && unitarray[i].throwinggrenade <= 0 && (unitarray[j1].shiptype % 10) == 1 && unitarray[i].numgrenades > 0)
                                                            {
                                                                if (unitarray[i].numgrenades > 0)
                                                                {
                                                                    // Can throw grenades
                                                                    if (Grass.incover(unitarray[j1].x, unitarray[j1].z) == 1)
                                                                    {
                                                                        // Target is in cover
                                                                        // so it's worth throwing a grenade
                                                                        i1 = 1;
                                                                        // The -200 code holds the thrower in place, and i1,
                                                                        // set alongside, marks it as busy firing so its
                                                                        // walking step is skipped.
                                                                        unitarray[i].ordertoy = -200;
                                                                        // m is a six-sided roll, 1 to 6, compared against
                                                                        // the target's armour: a roll below armour halves
                                                                        // the damage. Armour 1 never deflects; armour 4
                                                                        // deflects on 1 to 3, half the time.
                                                                        m = random.Next(1, 7);
                                                                        damage = unitarray[i].damage;
                                                                        // Target experience: kills / 20, capped at 0.5, is
                                                                        // the chance of halving. A target with 6 kills
                                                                        // halves the damage 30% of the time.
                                                                        df = (unitarray[j1].kills) / 20.0;
                                                                        if (df > 0.5)
                                                                        {
                                                                            df = 0.5;
                                                                        }

                                                                        // Night adds a flat 0.3 to that chance, so even a
                                                                        // target with no kills halves 30% of grenade hits at
                                                                        // night, and a 6-kill target 60%.
                                                                        if (Program.nighttime > 0.5)
                                                                        {
                                                                            df += 0.3f;
                                                                        }

                                                                        if (random.NextDouble() < df)
                                                                        {
                                                                            damage /= 2;
                                                                        }
                                                                        // A deflection also starts the target's
                                                                        // armourdeflected at -45.
                                                                        if (m < unitarray[j1].armour)
                                                                        {
                                                                            // Deflected
                                                                            damage /= 2;
                                                                            unitarray[j1].armourdeflected = -45;
                                                                        }

                                                                        // The throw only happens when the reload timer has
                                                                        // run out; throwinggrenade = 40 then blocks rifle
                                                                        // fire and further throws until the throw animation
                                                                        // code counts it down.
                                                                        if (unitarray[i].firedelay <= 0)
                                                                        {
                                                                            unitarray[i].throwinggrenade = 40;

                                                                            // Hits on player units are halved 20% of the time,
                                                                            // while hits on chaos units are raised by 1.25 20%
                                                                            // of the time.
                                                                            if (unitarray[j1].race == 1)
                                                                            {
                                                                                // 20% chance to miss

                                                                                if (ship.random.NextDouble() < 0.2)
                                                                                {
                                                                                    damage /= 2;
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // 20% chance to land it right on top
                                                                                // of the target
                                                                                if (ship.random.NextDouble() < 0.2)
                                                                                {
                                                                                    damage *= 1.25f;
                                                                                }
                                                                            }

                                                                            // Squad modifiers multiply: a shooter whose leader
                                                                            // is alive gets 1.25, a sergeant another 1.33, and a
                                                                            // target whose leader is alive takes 0.75. Damage 4
                                                                            // from a sergeant with a living leader into a led
                                                                            // target gives 4 × 1.25 × 1.33 × 0.75 ≈ 4.99.
                                                                            if (unitarray[i].leader > -1)
                                                                            {
                                                                                if (unitarray[unitarray[i].leader].hp > 0)
                                                                                {
                                                                                    damage *= 1.25f;
                                                                                }
                                                                            }

                                                                            if (unitarray[i].soldiertype == SERGEANT)
                                                                            {
                                                                                // Sergeant bonus
                                                                                damage *= 1.33f;
                                                                            }

                                                                            if (unitarray[j1].leader > -1)
                                                                            {
                                                                                if (unitarray[unitarray[j1].leader].hp > 0)
                                                                                {
                                                                                    damage *= 0.75f;
                                                                                }
                                                                            }

                                                                            // The main hit lands before the splash scan, so the
                                                                            // target's hp is already reduced when the scan tests
                                                                            // which units are still alive.
                                                                            unitarray[j1].hp -= damage;

                                                                            // k3 now counts how many units can be caught in the
                                                                            // blast, up to 3. Every living enemy within 25 of
                                                                            // the target that isn't shiptype 2, 3, 4 or SENTRY
                                                                            // is counted and gets a ground explosion; if the
                                                                            // target is still alive it lies within that radius
                                                                            // and counts as one of the three.
                                                                            k3 = 3;

                                                                            // Next(0, 8) picks one of slots 0 to 7 at random to
                                                                            // overwrite with this explosion position.
                                                                            Program.explosion_effects[ship.random.Next(0, 8)] = new Vector3(unitarray[j1].x, unitarray[j1].y, unitarray[j1].z);


                                                                            debris.LightDebrisExplosion(unitarray[j1].x, unitarray[j1].y, unitarray[j1].z, 1 + (float)ship.random.NextDouble() * 2);

                                                                            for (j2 = 0; j2 < maxunits; j2++)
                                                                            {
                                                                                if (unitarray[j2].hp > 0)
                                                                                {
                                                                                    if (unitarray[j2].shiptype != 2)
                                                                                    {
                                                                                        if (unitarray[j2].shiptype != 4)
                                                                                        {
                                                                                            if (unitarray[j2].shiptype != SENTRY)
                                                                                            {
                                                                                                if (unitarray[j2].amode != 3)
                                                                                                {
                                                                                                    if (unitarray[j2].race != unitarray[i].race)
                                                                                                    {
                                                                                                        if (unitarray[j2].shiptype != 3)
                                                                                                        {
                                                                                                            pos1 = new Vector3(unitarray[j2].x, 0, unitarray[j2].z);
                                                                                                            // The radius is measured from the target's pos, set
                                                                                                            // just before, so the blast centres on the target
                                                                                                            // rather than the thrower.
                                                                                                            if (Raymath.Vector3Distance(pos1, unitarray[j1].pos) < 25)
                                                                                                            {
                                                                                                                k3 -= 1;
                                                                                                                explosion.createexplosiononground(unitarray[j2].x + random.Next(-10, 10), 0.01f, unitarray[j2].z + random.Next(-10, 10), ship.random.Next(1, 3));
                                                                                                                m = random.Next(1, 7);
                                                                                                                // Each unit caught rolls its own armour; a roll at
                                                                                                                // or above armour means the half-damage hit lands.
                                                                                                                if (m >= unitarray[j2].armour)
                                                                                                                {
                                                                                                                    // Not deflected
                                                                                                                    unitarray[j2].hp -= damage / 2;
                                                                                                                    if (unitarray[j2].hp <= 0)
                                                                                                                    {
                                                                                                                        // Knock-off killing other targets
                                                                                                                        if (unitarray[i].race == 1)
                                                                                                                        {
                                                                                                                            // Blast kills only credit the thrower when the
                                                                                                                            // thrower is a player unit.
                                                                                                                            unitarray[i].kills += 1;
                                                                                                                        }

                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }

                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                                // The count is checked after every slot, so the scan
                                                                                // ends as soon as three units have been caught.
                                                                                if (k3 <= 0)
                                                                                {
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }

                                                                        // With Program.cheat set, a player target pushed
                                                                        // below 0 hp is restored to full; a target left at
                                                                        // exactly 0 still dies.
                                                                        if (Program.cheat != 0)
                                                                        {
                                                                            if (unitarray[j1].race == 1)
                                                                            {
                                                                                if (unitarray[j1].hp < 0)
                                                                                {
                                                                                    unitarray[j1].hp = unitarray[j1].basehp;
                                                                                }
                                                                            }
                                                                        }

                                                                        // deadunit handles the kill. Kills only count for
                                                                        // player shooters, which feeds promotions,
                                                                        // achievements and the veteran heal.
                                                                        if (unitarray[j1].hp <= 0)
                                                                        {
                                                                            // Target dies
                                                                            deadunit(j1);

                                                                            // Shiptype 6 shooters also throw debris off the unit
                                                                            // they kill.
                                                                            if (unitarray[i].shiptype == 6)
                                                                            {
                                                                                debris.DebrisExplosion(j1, -1);
                                                                            }
                                                                            if (unitarray[i].race == 1)
                                                                            {
                                                                                unitarray[i].kills += 1;
                                                                            }
                                                                            // One kill in five gets an extra ground explosion;
                                                                            // vehicle-class and sentry victims get three more
                                                                            // and an explosion effect.
                                                                            if (random.NextDouble() < 0.2)
                                                                            {
                                                                                explosion.createexplosiononground(unitarray[j1].x + random.Next(-10, 10), 0.01f, unitarray[j1].z + random.Next(-10, 10), ship.random.Next(1, 3));
                                                                            }

                                                                            if (unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4 || unitarray[j1].shiptype == 5 || unitarray[j1].shiptype == SENTRY || unitarray[j1].shiptype == 6)
                                                                            {
                                                                                for (j2 = 0; j2 < 3; j2++)
                                                                                {
                                                                                    explosion.createexplosiononground(unitarray[j1].x + random.Next(-10, 10), 0.01f, unitarray[j1].z + random.Next(-10, 10), ship.random.Next(1, 3));
                                                                                }
                                                                                Program.explosion_effects[ship.random.Next(0, 8)] = new Vector3(unitarray[j1].x, unitarray[j1].y, unitarray[j1].z);
                                                                            }

                                                                        }

                                                                        // After the grenade branch the unit enters mode 5,
                                                                        // with its frame held in 405–445, the throw loop; if
                                                                        // it was already in that mode and range the frame
                                                                        // carries on.
                                                                        unitarray[i].amode = 5;

                                                                        explosion.createexplosiononground(unitarray[j1].x + random.Next(-10, 10), 0.01f, unitarray[j1].z + random.Next(-10, 10), ship.random.Next(1, 3));

                                                                        // r1, s1 point from the thrower to the target and
                                                                        // are used later to face it.
                                                                        r1 = unitarray[j1].x - unitarray[i].x;
                                                                        s1 = unitarray[j1].z - unitarray[i].z;

                                                                        // Adjust animation
                                                                        if (unitarray[i].amode != m1 || unitarray[i].aframe > 445 || unitarray[i].aframe < 405)
                                                                        {
                                                                            unitarray[i].aframe = 405;
                                                                        }
                                                                        if (unitarray[i].firetime <= 0)
                                                                        {
                                                                            unitarray[i].firetime = 20;
                                                                        }
                                                                        // A throw sets firedelay to three times firetime, 60
                                                                        // calls for the default 20, so a throw costs three
                                                                        // rifle reloads. The break ends engagement for this
                                                                        // call and skips rifle fire.
                                                                        if (unitarray[i].firedelay <= 0)
                                                                        {
                                                                            unitarray[i].firedelay = unitarray[i].firetime * 3;
                                                                        }
                                                                        notarget = 0;
                                                                        break;

                                                                    }
                                                                }

                                                            }


                                                        }

                                                        // Fire a shot - for soldiers and vehicles
                                                        k4 = 0;

                                                        // Shiptypes 2, 4 and 6 pick a weapon mode: 0 is the
                                                        // primary shell, 1 the beam burst, 2 the grenade
                                                        // cannonade. k4 = 1 marks primary fire, which adds
                                                        // splash damage later.
                                                        if ((unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4) || unitarray[i].shiptype == 6)
                                                        {
                                                            // Remember the previous weapon mode
                                                            mode = unitarray[i].weaponmode;

                                                            // Tries to alternate between grenade cannonades and turret shells
                                                            // against armoured vehicles
                                                            if (unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4)
                                                            {
                                                                // Against shiptype 2 or 4 targets the cannonade is
                                                                // chosen, and the target pops one of its smoke
                                                                // canisters if it has any left, which cuts cannonade
                                                                // damage to 1.
                                                                unitarray[i].weaponmode = 2;

                                                                // Target pops its smoke canisters
                                                                if (unitarray[j1].smokecanisters > 0)
                                                                {
                                                                    // One canister goes per call of engagement, so a
                                                                    // tank with several canisters uses them up over
                                                                    // successive calls.
                                                                    unitarray[j1].smokecanisters -= 1;

                                                                    // Three smoke emitters are scattered within 30 units
                                                                    // of the target, or one when Program.potato is set.
                                                                    smokecanisters = 3;
                                                                    if (Program.potato != 0)
                                                                    {
                                                                        smokecanisters = 1;
                                                                    }
                                                                    for (k = 0; k < smokecanisters; k++)
                                                                    {
                                                                        smoke.createsmokeemitter(unitarray[j1].x + ship.random.Next(-30, 30), unitarray[j1].z + ship.random.Next(-30, 30));
                                                                    }
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // Against everything else modes 0 and 1 alternate
                                                                // every 100 frames of ship.frame, offset by i × 123
                                                                // per slot to stagger the switch. Frame 50 for slot
                                                                // 1 gives 173 % 200 = 173, so mode 1.
                                                                if (((int)(ship.frame + i * 123)) % 200 < 100)
                                                                {
                                                                    unitarray[i].weaponmode = 0;
                                                                }
                                                                else
                                                                {
                                                                    unitarray[i].weaponmode = 1;
                                                                }


                                                            }

                                                            // Mostly keep the previous weapon mode
                                                            if (unitarray[i].weaponmode != mode)
                                                            {
                                                                // A change of mode only sticks 10% of the time;
                                                                // otherwise the previous mode is restored. The
                                                                // cannonade can therefore linger against targets it
                                                                // wasn't chosen for, and the checks below skip the
                                                                // shot then.
                                                                if (ship.random.NextDouble() > 0.1)
                                                                {
                                                                    unitarray[i].weaponmode = mode;
                                                                }
                                                            }
                                                            // Mode 0: range factor 1, firetime 60, damage 0.65
                                                            // per shot, plus splash.
                                                            if (unitarray[i].weaponmode == 0)
                                                            {
                                                                // Primary Fire has great range, high damage and is slow
                                                                fr = 1;
                                                                unitarray[i].firetime = 60;
                                                                unitarray[i].damage = 0.65f;
                                                                k4 = 1;
                                                            }
                                                            if (unitarray[i].weaponmode == 2)
                                                            {
                                                                // Grenade cannonade - long range as well now
                                                                fr = 4;
                                                                // Mode 2: range factor 4, firetime 80, damage 10, or
                                                                // 1 when the target still has smoke canisters.
                                                                // Against non-tank targets it only fires at shiptype
                                                                // 5, and only when Next(0, 100) is 10 or less, about
                                                                // 11% of engagements; everything else is skipped
                                                                // with continue.
                                                                unitarray[i].firetime = 80;
                                                                unitarray[i].damage = 10;
                                                                if (unitarray[j1].smokecanisters > 0)
                                                                {
                                                                    // Won't have as much effect if the target's vehicle has popped
                                                                    // its smoke canisters
                                                                    unitarray[i].damage = 1;
                                                                }
                                                                if (unitarray[j1].shiptype != 2 && unitarray[j1].shiptype != 4)
                                                                {
                                                                    if (unitarray[j1].shiptype == 5)
                                                                    {
                                                                        // Only occasionally used against anti-tank walkers
                                                                        if (ship.random.Next(0, 100) > 10)
                                                                        {
                                                                            continue;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        continue;
                                                                    }
                                                                }
                                                            }
                                                            // Burst settings are cleared for vehicles each call
                                                            // and only mode 1 sets them again, so modes 0 and 2
                                                            // fire single shots.
                                                            if ((unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4) || unitarray[i].shiptype == 6)
                                                            {
                                                                unitarray[i].burstcount = 0;
                                                                unitarray[i].bursttime = 0;
                                                            }
                                                            if (unitarray[i].weaponmode == 1)
                                                            {
                                                                // Beam weapon - low damage high speed, short range, 5 burst
                                                                fr = 0.8f;
                                                                // Mode 1: range factor 0.8, firetime 10, damage 1,
                                                                // and for vehicles a 5-hit burst spaced 3 apart. The
                                                                // beam is never used against shiptypes 2, 4 or 6.
                                                                unitarray[i].firetime = 10;
                                                                unitarray[i].damage = 1;
                                                                if ((unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4) || unitarray[i].shiptype == 6)
                                                                {
                                                                    unitarray[i].burstcount = 5;
                                                                    unitarray[i].bursttime = 3;
                                                                }

                                                                if ((unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4) || unitarray[j1].shiptype == 6)
                                                                {
                                                                    continue;
                                                                }
                                                            }

                                                        }

                                                        // Shiptypes 4 and 6 reach 1.5 times further and
                                                        // shiptype 5 1.33 times.
                                                        if (unitarray[i].shiptype == 4 || unitarray[i].shiptype == 6)
                                                        {
                                                            fr *= 1.5f;
                                                        }

                                                        if (unitarray[i].shiptype == 5)
                                                        {
                                                            fr *= 1.33f;
                                                        }

                                                        // Upgrades let player units fire a bit further
                                                        caradj = 1 + GameUI.upgradelevel[GameUI.upgrade_firing_range] * 0.05f;
                                                        // Player units gain 5% range per firing-range
                                                        // upgrade level and chaos units get none. Firerange
                                                        // 100, shiptype 4 in mode 2, upgrade level 2: 100 ×
                                                        // 4 × 1.5 × 1.1 = 660.
                                                        if (unitarray[i].race != 1)
                                                        {
                                                            caradj = 1;
                                                        }
                                                        fr *= caradj;

                                                        // In range: fire, or keep throwing. Out of range:
                                                        // fall through to the approach code after this
                                                        // block.
                                                        if (d < unitarray[i].firerange * fr)
                                                        {
                                                            // i1 = 1 marks the unit as engaged in this call,
                                                            // which stops its walking step, except for shiptype
                                                            // 11.
                                                            i1 = 1;
                                                            // A unit in the middle of a throw holds its rifle
                                                            // fire but still counts as engaged through i1.
                                                            if (unitarray[i].throwinggrenade <= 0)
                                                            {
                                                                // Fire at another unit
                                                                unitarray[i].ordertoy = -200;
                                                                // The order is pinned to the unit's own position
                                                                // with a hold code, so it stands still while
                                                                // shooting; disperse is cleared.
                                                                unitarray[i].ordertox = unitarray[i].x;
                                                                unitarray[i].ordertoz = unitarray[i].z;
                                                                unitarray[i].disperse = 0;

                                                                // The rifle sound plays for shiptypes 1, 5 and 21
                                                                // and for any vehicle in beam mode; shells and
                                                                // cannonades only get the battle sound when their
                                                                // laser is drawn.
                                                                if (unitarray[i].shiptype == 1 || unitarray[i].weaponmode == 1 || unitarray[i].shiptype == 5 || unitarray[i].shiptype == 21)
                                                                {
                                                                    Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                                                                    Audio.RifleFire(i);
                                                                    Audio.distance_multiplier = 1;
                                                                }
                                                                // The armour roll comes before any modifier, so
                                                                // every engagement call rolls once, whether or not a
                                                                // hit lands.
                                                                m = random.Next(1, 7);
                                                                // The damage below is mostly a chain of multipliers
                                                                // on the base value; the few steps that add or set a
                                                                // fixed amount (the cannonade bonus, the smoked
                                                                // value 1) are where order matters.
                                                                damage = unitarray[i].damage;

                                                                // Chaos marines hit harder
                                                                if (unitarray[i].chaosmarine != 0)
                                                                {
                                                                    damage *= 1.5f;
                                                                }
                                                                if (unitarray[j1].chaosmarine != 0)
                                                                {
                                                                    damage *= 0.8f; // 20% more resistant
                                                                }
                                                                // Both sides are flagged as in a firefight for 120,
                                                                // which lets their allies join in through the
                                                                // neighbour scan.
                                                                unitarray[j1].mefiredat = 120;
                                                                unitarray[i].mefiredat = 120;
                                                                // Experienced targets are harder to hit, more so at night
                                                                jd = unitarray[j1].kills / 20.0;
                                                                // Same dodge rule as for grenades: kills / 20 capped
                                                                // at 0.5, plus 0.3 at night. A 10-kill veteran has
                                                                // an 80% chance of halving the shot at night.
                                                                if (jd > 0.5)
                                                                {
                                                                    jd = 0.5;
                                                                }

                                                                if (Program.nighttime > 0.5)
                                                                {
                                                                    jd += 0.3f;
                                                                }

                                                                if (random.NextDouble() < jd)
                                                                {
                                                                    damage /= 2;
                                                                }

                                                                // Armour roll as for grenades; a deflection also
                                                                // sets armourdeflected to -45.
                                                                if (m < unitarray[j1].armour)
                                                                {
                                                                    // Deflected
                                                                    damage /= 2;
                                                                    unitarray[j1].armourdeflected = -45;
                                                                }
                                                                // Basic training only protects player infantry:
                                                                // damage is divided by 1 plus 0.05 per level, e.g.
                                                                // by 1.15 at level 3.
                                                                damageadj = 1 + 0.05f * GameUI.upgradelevel[GameUI.upgrade_basic_training];
                                                                if (unitarray[j1].race != 1 || !(unitarray[j1].shiptype % 10 == 1))
                                                                {
                                                                    damageadj = 1;
                                                                }
                                                                damage /= damageadj;
                                                                // Snow raises all damage by 7.5%.
                                                                if (GameUI.snowing != 0)
                                                                {
                                                                    damage *= 1.075f;
                                                                }

                                                                // Too much smoke makes the target harder to hit
                                                                if (smokebetweenus(i, j1) != 0)
                                                                {
                                                                    // Smoke between shooter and target cuts damage to
                                                                    // 75% unless the shooter is shiptype 11. Player
                                                                    // shooters then have a 2-in-3000 chance per call of
                                                                    // the portrait warning.
                                                                    if (unitarray[i].shiptype != 11)
                                                                    {
                                                                        damage *= 0.75f;

                                                                        if (unitarray[i].race == 1)
                                                                        {
                                                                            if (GameUI.portraitmsg == "")
                                                                            {
                                                                                if (random.Next(0, 3000) < 2)
                                                                                {
                                                                                    GameUI.portraittime = 360;
                                                                                    GameUI.portraitmsg = "There's too much smoke between us and the target!";
                                                                                    GameUI.portraiton = 2;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                // Outflanking the enemy means it's easier to hit
                                                                if (flankingfire(i, j1) != 0)
                                                                {
                                                                    // A flanking shot does four times the damage; for
                                                                    // player shooters it also has a 3-in-3000 chance of
                                                                    // the portrait call-out and voice line.
                                                                    damage *= 4;
                                                                    if (unitarray[i].race == 1)
                                                                    {
                                                                        if (GameUI.portraitmsg == "")
                                                                        {
                                                                            if (random.Next(0, 3000) < 3)
                                                                            {
                                                                                GameUI.portraittime = 360;
                                                                                GameUI.portraitmsg = "We're outflanking the enemy in this firefight";
                                                                                GameUI.portraiton = 2;
                                                                                Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                                                                                Audio.PlayUnitSound(Audio.INF, Audio.FLANKING);
                                                                                Audio.distance_multiplier = 1;
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                // Soldiers under fire shoot less accurately
                                                                if (Raymath.Vector3Length(unitarray[i].direction_shot_at_from) > 0)
                                                                {
                                                                    // Only shiptype 1 shooters lose accuracy while the
                                                                    // shot-at direction is set; the vector is cleared on
                                                                    // a random 5% of calls at the top of the loop.
                                                                    if (unitarray[i].shiptype == 1)
                                                                    {
                                                                        damage /= 2;
                                                                    }
                                                                }

                                                                // Improved armour divides again for player infantry
                                                                // targets and stacks with basic training: levels 3
                                                                // and 2 give a division by 1.15 and then by 1.10.
                                                                damageadj = 1 + 0.05f * GameUI.upgradelevel[GameUI.upgrade_improved_armour];
                                                                if (unitarray[j1].race != 1 || !(unitarray[j1].shiptype % 10 == 1))
                                                                {
                                                                    damageadj = 1;
                                                                }
                                                                damage /= damageadj;

                                                                // Tank primary fire does splash damage to nearby infantry
                                                                if ((unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4 || unitarray[i].shiptype == 6) && k4 == 1)
                                                                {
                                                                    // Primary-shell splash can catch up to 4 enemies
                                                                    // within 50 of the target, skipping shiptypes 2, 3,
                                                                    // 4, 6 and SENTRY, units already dying and units in
                                                                    // cover. Each whose armour roll doesn't deflect
                                                                    // (roll at or above armour) takes the full damage;
                                                                    // an eligible target counts as one of the four.
                                                                    splashtargets = 4;
                                                                    debris.LightDebrisExplosion(unitarray[j1].x, unitarray[j1].y, unitarray[j1].z, 1 + (float)ship.random.NextDouble() * 2);
                                                                    for (j2 = 0; j2 < maxunits; j2++)
                                                                    {
                                                                        if (unitarray[j2].hp > 0)
                                                                        {
                                                                            if (unitarray[j2].shiptype != 6)
                                                                            {
                                                                                if (unitarray[j2].shiptype != 2)
                                                                                {
                                                                                    if (unitarray[j2].shiptype != 4)
                                                                                    {
                                                                                        if (unitarray[j2].shiptype != SENTRY)
                                                                                        {
                                                                                            if (unitarray[j2].amode != 3)
                                                                                            {
                                                                                                if (unitarray[j2].race != unitarray[i].race)
                                                                                                {
                                                                                                    // Splash skips enemies in cover entirely, unlike the
                                                                                                    // grenade blast, which ignores cover.
                                                                                                    if (Grass.incover(unitarray[j2].x, unitarray[j2].z) == 0)
                                                                                                    {
                                                                                                        if (unitarray[j2].shiptype != 3)
                                                                                                        {
                                                                                                            pos1 = new Vector3(unitarray[j2].x, 0, unitarray[j2].z);
                                                                                                            // The splash radius is 50 around the target, twice
                                                                                                            // the grenade's 25.
                                                                                                            if (Raymath.Vector3Distance(pos1, unitarray[j1].pos) < 50)
                                                                                                            {
                                                                                                                splashtargets -= 1;

                                                                                                                if (random.NextDouble() < 0.2)
                                                                                                                {
                                                                                                                    explosion.createexplosiononground(unitarray[j2].x + random.Next(-10, 10), 0.01f, unitarray[j2].z + random.Next(-10, 10), ship.random.Next(1, 3));
                                                                                                                }
                                                                                                                m = random.Next(1, 7);
                                                                                                                if (m >= unitarray[j2].armour)
                                                                                                                {
                                                                                                                    // Not deflected
                                                                                                                    unitarray[j2].hp -= damage;
                                                                                                                    if (unitarray[j2].hp <= 0)
                                                                                                                    {
                                                                                                                        // Splash victims that die are handed to deadunit at
                                                                                                                        // once.
                                                                                                                        deadunit(j2);
                                                                                                                        // Knock-off killing other targets
                                                                                                                        if (unitarray[i].race == 1)
                                                                                                                        {
                                                                                                                            unitarray[i].kills += 1;
                                                                                                                        }

                                                                                                                    }
                                                                                                                }

                                                                                                            }
                                                                                                        }
                                                                                                    }

                                                                                                }

                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }

                                                                        // Checked after every slot, so the fourth catch ends
                                                                        // the scan.
                                                                        if (splashtargets <= 0)
                                                                        {
                                                                            break;
                                                                        }
                                                                    }

                                                                }

                                                                // A hit lands when the reload timer is at or below
                                                                // burstcount and the spacing timer is clear. For a
                                                                // mode 1 vehicle (burstcount 5, bursttime 3) that
                                                                // means hits every 3 once firedelay is down to 5,
                                                                // while the laser is only drawn once firedelay
                                                                // reaches 0; with burstcount 0 both happen together.
                                                                if (unitarray[i].firedelay <= unitarray[i].burstcount && unitarray[i].burstdelay <= 0)
                                                                {
                                                                    // Ready to fire again
                                                                    unitarray[i].burstdelay = unitarray[i].bursttime;

                                                                    // Rifle damage
                                                                    if (unitarray[j1].race == 1)
                                                                    {
                                                                        // The same 20% swing as for grenades: halved against
                                                                        // player units, raised by 1.25 against chaos ones.
                                                                        if (ship.random.NextDouble() < 0.2)
                                                                        {
                                                                            damage /= 2;
                                                                        }

                                                                    }
                                                                    else
                                                                    {
                                                                        // Players sometimes hit enemies 25% harder
                                                                        if (ship.random.NextDouble() < 0.2)
                                                                        {
                                                                            damage *= 1.25f;
                                                                        }
                                                                    }

                                                                    // A target in cover takes a quarter of the damage
                                                                    // two times in three, unless the shooter is shiptype
                                                                    // 11.
                                                                    if (Grass.incover(unitarray[j1].x, unitarray[j1].z) == 1)
                                                                    {
                                                                        if (unitarray[i].shiptype != 11)
                                                                        {

                                                                            // Targets in cover are often hard to hit
                                                                            if (ship.random.NextDouble() < 0.66)
                                                                            {
                                                                                damage *= 0.25f;
                                                                            }
                                                                        }
                                                                    }

                                                                    // HEAVY shooters do 0.33 of the damage to most
                                                                    // targets, but the net factor is about 9.9 against
                                                                    // shiptype 2, 6.6 against 4 and 1.65 against 6.
                                                                    if (unitarray[i].soldiertype == HEAVY)
                                                                    {
                                                                        // Heavy gunners do little damage to infantry
                                                                        // but a lot to vehicles
                                                                        damage *= 0.33f;
                                                                        if (unitarray[j1].shiptype == 2)
                                                                        {
                                                                            damage *= 30f;
                                                                        }
                                                                        if (unitarray[j1].shiptype == 4)
                                                                        {
                                                                            damage *= 20f;
                                                                        }
                                                                        if (unitarray[j1].shiptype == 6)
                                                                        {
                                                                            damage *= 5;
                                                                        }
                                                                    }
                                                                    if (unitarray[i].soldiertype == MEDIC) // Medic
                                                                    {
                                                                        damage *= 0.33f; // Medics shouldn't be too effective
                                                                    }
                                                                    if (unitarray[i].soldiertype == ENGINEER) // Engineer
                                                                    {
                                                                        damage *= 0.33f; // Engineers shouldn't be too effective
                                                                    }
                                                                    if (unitarray[i].leader > -1)
                                                                    {
                                                                        if (unitarray[unitarray[i].leader].hp > 0)
                                                                        {
                                                                            // Same squad multipliers as for grenades.
                                                                            damage *= 1.25f;
                                                                        }
                                                                    }

                                                                    if (unitarray[i].soldiertype == SERGEANT)
                                                                    {
                                                                        // Sergeant bonus
                                                                        damage *= 1.33f;
                                                                    }

                                                                    if (unitarray[j1].leader > -1)
                                                                    {
                                                                        if (unitarray[unitarray[j1].leader].hp > 0)
                                                                        {
                                                                            damage *= 0.75f;
                                                                        }
                                                                    }

                                                                    // Cannonade from shiptype 2, 4 or 6 against shiptype
                                                                    // 2, 4 or 5: damage gains 0.25 before being
                                                                    // multiplied by 15, so an unmodified 10 becomes
                                                                    // 153.75; smoke on the target overrides that with 1.
                                                                    if ((unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4 || unitarray[j1].shiptype == 5) && (unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4 || unitarray[i].shiptype == 6) && (unitarray[i].weaponmode == 2))
                                                                    {
                                                                        // Grenade cannonades are strong against vehicles
                                                                        damage += 0.25f;
                                                                        damage *= 15;

                                                                        if (unitarray[j1].smokecanisters > 0)
                                                                        {
                                                                            // Smokescreen means grenade cannonade is less effective
                                                                            damage = 1;
                                                                        }


                                                                    }

                                                                    // Shiptype 5 shooters do four times damage to
                                                                    // shiptypes 2 and 4.
                                                                    if (unitarray[i].shiptype == 5 && (unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4))
                                                                    {
                                                                        // Anti tank walkers kill hovertanks/e-tanks quickly
                                                                        damage *= 4;
                                                                    }

                                                                    // Player shiptype 1 soldiers with an empty magazine
                                                                    // do a third of the damage, and empty sentries 15%.
                                                                    if (unitarray[i].ammo <= 0 && unitarray[i].shiptype == 1 && unitarray[i].race == 1)
                                                                    {
                                                                        // Ammo-less soldiers are much less effective
                                                                        damage *= 0.333f;
                                                                    }
                                                                    if (unitarray[i].ammo <= 0 && unitarray[i].shiptype == SENTRY)
                                                                    {
                                                                        // Ammo-less sentry guns are much less effective
                                                                        damage *= 0.15f;
                                                                    }

                                                                    // Better ammo multiplies player damage by 1 plus
                                                                    // 0.05 per level; chaos shooters get factor 1.
                                                                    damageadj = 1 + 0.05f * GameUI.upgradelevel[GameUI.upgrade_better_ammo];
                                                                    if (unitarray[i].race != 1)
                                                                    {
                                                                        damageadj = 1;
                                                                    }
                                                                    damage *= damageadj;

                                                                    // A hit on shiptype 21 turns its shield on with
                                                                    // chance 1/6 × 1/6 = 1/36, shieldon 20. The damage
                                                                    // check follows, so the shield can already block
                                                                    // this very hit; the top of the loop also pins the
                                                                    // defender's firedelay while it counts down.
                                                                    if (unitarray[j1].shiptype == 21)
                                                                    {
                                                                        // Small chance of the target's shield switching on
                                                                        if (ship.random.Next(1, 7) > 5)
                                                                        {
                                                                            if (ship.random.Next(1, 7) > 5)
                                                                            {
                                                                                unitarray[j1].shieldon = 20;
                                                                            }
                                                                        }
                                                                    }
                                                                    // Player tanks whose treads are upgraded to 100 or
                                                                    // more take 20% less.
                                                                    if (unitarray[j1].race == 1 && (unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4))
                                                                    {
                                                                        if (GameUI.tanktreadimprove >= 100)
                                                                        {
                                                                            damage *= 0.8f; // 20% less
                                                                        }
                                                                    }

                                                                    // Upgraded player tanks can shrug off grenade cannonades
                                                                    if (unitarray[j1].race == 1 && (unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4))
                                                                    {
                                                                        if (unitarray[i].weaponmode == 2 && (unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4))
                                                                        {
                                                                            // Next(1, 10) gives 1 to 9, so tank-armour upgrade
                                                                            // level L cuts a cannonade from shiptype 2 or 4 to
                                                                            // 10% with probability (L − 1)/9; level 4 gives 3 in
                                                                            // 9.
                                                                            m = ship.random.Next(1, 10);
                                                                            if (m < GameUI.upgradelevel[GameUI.upgrade_tank_armour])
                                                                            {
                                                                                damage *= 0.1f;
                                                                            }
                                                                        }
                                                                    }

                                                                    // Damage lands unless the target's shield is up;
                                                                    // shiptype 11 shots go through shields.
                                                                    if (unitarray[j1].shieldon <= 0 || unitarray[i].shiptype == 11)
                                                                    {
                                                                        // Not deflected
                                                                        unitarray[j1].hp -= damage;

                                                                    }

                                                                    // Each hit may immobilise a tank permanently
                                                                    if (unitarray[j1].shiptype == 2)
                                                                    {
                                                                        // Each landed hit on shiptype 2 has a 3% chance to
                                                                        // immobilise it. Smoke and the voice alert only come
                                                                        // for a tank not yet immobilised; for player tanks
                                                                        // with upgraded treads only 20% of those rolls
                                                                        // stick. The portrait message repeats on every such
                                                                        // roll for a player tank.
                                                                        if (random.Next(0, 100) < 3)
                                                                        {
                                                                            if (unitarray[j1].immobilised == 0)
                                                                            {
                                                                                smoke.createsmokeemitter(unitarray[j1].x + ship.random.Next(-30, 30), unitarray[j1].z + ship.random.Next(-30, 30));
                                                                            }
                                                                            if (unitarray[j1].immobilised == 0 && unitarray[j1].race == 1)
                                                                            {
                                                                                Audio.VoiceNotify(Audio.ALERT_TANKIMMOBILISED);
                                                                            }

                                                                            if (unitarray[j1].immobilised == 0 && unitarray[j1].race == 1)
                                                                            {
                                                                                // Upgraded treads only give way 20% of the time
                                                                                if (GameUI.tanktreadimprove >= 100)
                                                                                {
                                                                                    if (random.Next(0, 100) < 20)
                                                                                    {
                                                                                        unitarray[j1].immobilised = 1;
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    unitarray[j1].immobilised = 1;
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                unitarray[j1].immobilised = 1;
                                                                            }
                                                                            if (unitarray[j1].race == 1)
                                                                            {
                                                                                if (unitarray[j1].race == 1)
                                                                                {
                                                                                    GameUI.portraittime = 360;
                                                                                    GameUI.portraitmsg = "Our tank has been immobilised!";
                                                                                    GameUI.portraiton = 3;
                                                                                }

                                                                            }
                                                                        }
                                                                    }



                                                                    // Shiptype 4 uses the same rules at 5% per hit plus
                                                                    // 3 per unit of snowing, 8% when snowing is 1,
                                                                    // without the portrait message.
                                                                    if (unitarray[j1].shiptype == 4)
                                                                    {
                                                                        if (random.Next(0, 100) < 5 + (int)GameUI.snowing * 3)
                                                                        {
                                                                            if (unitarray[j1].immobilised == 0)
                                                                            {
                                                                                smoke.createsmokeemitter(unitarray[j1].x + ship.random.Next(-30, 30), unitarray[j1].z + ship.random.Next(-30, 30));
                                                                            }
                                                                            if (unitarray[j1].immobilised == 0 && unitarray[j1].race == 1)
                                                                            {
                                                                                Audio.VoiceNotify(Audio.ALERT_TANKIMMOBILISED);
                                                                            }

                                                                            if (unitarray[j1].immobilised == 0 && unitarray[j1].race == 1)
                                                                            {
                                                                                // Upgraded treads only give way 20% of the time
                                                                                if (GameUI.tanktreadimprove >= 100)
                                                                                {
                                                                                    if (random.Next(0, 100) < 20)
                                                                                    {
                                                                                        unitarray[j1].immobilised = 1;
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    unitarray[j1].immobilised = 1;
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                unitarray[j1].immobilised = 1;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                if (Program.cheat != 0)
                                                                {
                                                                    if (unitarray[j1].race == 1)
                                                                    {
                                                                        if (unitarray[j1].hp < 0)
                                                                        {
                                                                            // As with grenades, cheat mode refills a player
                                                                            // target that went below 0 hp.
                                                                            unitarray[j1].hp = unitarray[j1].basehp;
                                                                        }
                                                                    }
                                                                }

                                                                // Same kill handling as for grenades, except that
                                                                // only shiptypes 2, 4 and 5 get the extra explosions
                                                                // here.
                                                                if (unitarray[j1].hp <= 0)
                                                                {
                                                                    // Target dies
                                                                    deadunit(j1);


                                                                    if (unitarray[i].shiptype == 6)
                                                                    {
                                                                        debris.DebrisExplosion(j1, -1);
                                                                    }
                                                                    if (unitarray[i].race == 1)
                                                                    {
                                                                        unitarray[i].kills += 1;
                                                                    }
                                                                    if (random.NextDouble() < 0.2)
                                                                    {
                                                                        explosion.createexplosiononground(unitarray[j1].x + random.Next(-10, 10), 0.01f, unitarray[j1].z + random.Next(-10, 10), ship.random.Next(1, 3));
                                                                    }

                                                                    if (unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4 || unitarray[j1].shiptype == 5)
                                                                    {
                                                                        Program.explosion_effects[ship.random.Next(0, 8)] = new Vector3(unitarray[j1].x, unitarray[j1].y, unitarray[j1].z);
                                                                        for (j2 = 0; j2 < 3; j2++)
                                                                        {
                                                                            explosion.createexplosiononground(unitarray[j1].x + random.Next(-10, 10), 0.01f, unitarray[j1].z + random.Next(-10, 10), ship.random.Next(1, 3));
                                                                        }
                                                                    }

                                                                }
                                                                // Mode 2 is the firing animation; each type restarts
                                                                // its firing loop when the mode has just changed or
                                                                // the frame has run past the loop's end.
                                                                unitarray[i].amode = 2;

                                                                // r1, s1 hold the aim vector used later to face the
                                                                // target.
                                                                r1 = unitarray[j1].x - unitarray[i].x;
                                                                s1 = unitarray[j1].z - unitarray[i].z;

                                                                // Adjust animation
                                                                if (unitarray[i].shiptype == 1 || unitarray[i].shiptype == 21)
                                                                {
                                                                    if (unitarray[i].amode != m1 || unitarray[i].aframe > 395)
                                                                    {
                                                                        unitarray[i].aframe = 380;
                                                                    }
                                                                }
                                                                if (unitarray[i].shiptype == 11)
                                                                {
                                                                    if (unitarray[i].amode != m1 || unitarray[i].aframe > 960)
                                                                    {
                                                                        unitarray[i].aframe = 930;
                                                                    }
                                                                }
                                                                if (unitarray[i].shiptype == 5)
                                                                {
                                                                    if (unitarray[i].amode != m1 || unitarray[i].aframe > 430)
                                                                    {
                                                                        unitarray[i].aframe = 401;
                                                                    }
                                                                }
                                                                if (unitarray[i].shiptype == 6)
                                                                {
                                                                    if (unitarray[i].amode != m1 || unitarray[i].aframe > 430)
                                                                    {
                                                                        unitarray[i].aframe = 400;
                                                                    }
                                                                }
                                                                // A zero firetime is replaced by 20 so the reload
                                                                // set after the shot isn't zero.
                                                                if (unitarray[i].firetime <= 0)
                                                                {
                                                                    unitarray[i].firetime = 20;
                                                                }
                                                                // The visible shot is only created on calls where
                                                                // firedelay has run out. lasers.SMOKETRAIL, STARTY,
                                                                // OFFX and OFFZ are static settings read by
                                                                // creategroundlaser; SMOKETRAIL goes back to 0 right
                                                                // after, so it applies to this shot only.
                                                                if (unitarray[i].firedelay <= 0)
                                                                {
                                                                    if ((unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4) || unitarray[i].shiptype == 6)
                                                                    {
                                                                        // Vehicle shots, and heavy gunners firing at
                                                                        // non-infantry, get a smoke trail.
                                                                        lasers.SMOKETRAIL = 1;
                                                                    }

                                                                    // Force smoketrail on heavy gunners firing at vehicles
                                                                    if ((unitarray[i].shiptype % 10) == 1 && (unitarray[j1].shiptype % 10) != 1 && unitarray[i].soldiertype == HEAVY)
                                                                    {
                                                                        lasers.SMOKETRAIL = 1;
                                                                    }

                                                                    // Reposition laser origin for left / right barrel fire.
                                                                    if ((unitarray[i].shiptype == SENTRY) || unitarray[i].shiptype == 5 || (unitarray[i].shiptype == 6))
                                                                    {
                                                                        // Twin-barrel types alternate sides: the offset is
                                                                        // perpendicular to the aim, anti_tank_adj units to
                                                                        // one side. Aiming along +X with an adjustment of 4,
                                                                        // even shots get OFFZ +4 and odd shots OFFZ −4, with
                                                                        // OFFX 0.
                                                                        lasers.STARTY = 9;
                                                                        float anti_tank_adj = 4;
                                                                        if (unitarray[i].shiptype == 5)
                                                                        {
                                                                            anti_tank_adj = 2;
                                                                        }
                                                                        if (unitarray[i].shiptype == 6)
                                                                        {
                                                                            // The boss mech's two guns sit further apart
                                                                            anti_tank_adj = 7;
                                                                        }
                                                                        // normvec is the unit direction from shooter to
                                                                        // target on the ground plane.
                                                                        Vector3 normvec = Raymath.Vector3Normalize(Raymath.Vector3Subtract(unitarray[j1].pos, unitarray[i].pos));
                                                                        unitarray[i].leftrightbarrel += 1;
                                                                        // leftrightbarrel is folded back to 0 or 1 each
                                                                        // shot, so it can't grow without bound.
                                                                        unitarray[i].leftrightbarrel = unitarray[i].leftrightbarrel % 2;
                                                                        if (unitarray[i].leftrightbarrel % 2 == 0)
                                                                        {
                                                                            lasers.OFFX = -anti_tank_adj * normvec.Z;
                                                                            lasers.OFFZ = +anti_tank_adj * normvec.X;
                                                                        }
                                                                        else
                                                                        {
                                                                            lasers.OFFX = +anti_tank_adj * normvec.Z;
                                                                            lasers.OFFZ = -anti_tank_adj * normvec.X;
                                                                        }
                                                                    }

                                                                    // The STARTY values set from here on override the 9
                                                                    // used for shiptypes 5 and 6 above.
                                                                    if (unitarray[i].shiptype == 6)
                                                                    {
                                                                        lasers.STARTY = 22;
                                                                    }
                                                                    if (unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4)
                                                                    {
                                                                        lasers.STARTY = 12;
                                                                    }
                                                                    if (unitarray[i].shiptype == 5)
                                                                    {
                                                                        lasers.STARTY = 16;
                                                                    }

                                                                    unitarray[i].muzzleflash = 1;
                                                                    // creategroundlaser gets the shooter's race and the
                                                                    // damage already applied.
                                                                    lasers.creategroundlaser(unitarray[i].pos, unitarray[j1].pos, unitarray[i].race, damage);

                                                                    if (ship.random.NextDouble() < 0.05)
                                                                    {
                                                                        // One shot in twenty throws up a dirt clod within 25
                                                                        // units of the target.
                                                                        smoke.createdirtclod(unitarray[j1].x + ship.random.Next(-25, 25), unitarray[j1].z + ship.random.Next(-25, 25));
                                                                    }

                                                                    // Reset smoke trail controller
                                                                    lasers.SMOKETRAIL = 0;

                                                                    // Battle sound when the laser is created
                                                                    Audio.Battle();

                                                                    // The reload starts again from firetime, shortened
                                                                    // to 80% for chaosmarine units: 20 becomes 16.
                                                                    unitarray[i].firedelay = unitarray[i].firetime;
                                                                    // Spontaneously moaning
                                                                    if (unitarray[i].race == 1)
                                                                    {
                                                                        if (ship.random.NextDouble() < 0.0005)
                                                                        {
                                                                            Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                                                                            Audio.PlayUnitSound(Audio.COMBAT, Audio.COMBAT);
                                                                            Audio.distance_multiplier = 1;
                                                                        }
                                                                    }
                                                                    if (unitarray[i].chaosmarine != 0)
                                                                    {
                                                                        unitarray[i].firedelay *= 0.8f;
                                                                    }

                                                                    // Magazine management
                                                                    if ((unitarray[i].shiptype == 1 || unitarray[i].shiptype == SENTRY) && unitarray[i].race == 1)
                                                                    {
                                                                        // lastammo lets the empty-magazine call-out play
                                                                        // only on the shot that uses the last round. Rounds
                                                                        // are only spent when Program.cheat and GameUI.ammo
                                                                        // are both 0.
                                                                        lastammo = unitarray[i].ammo;
                                                                        if (Program.cheat == 0)
                                                                        {
                                                                            if (GameUI.ammo == 0)
                                                                            {
                                                                                unitarray[i].ammo -= 1;
                                                                            }
                                                                        }

                                                                        if (unitarray[i].ammo <= 0)
                                                                        {
                                                                            // Running out of ammo
                                                                            if (unitarray[i].race == 1 && lastammo > 0)
                                                                            {
                                                                                Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                                                                                Audio.PlayUnitSound(Audio.INF, Audio.NOAMMO);
                                                                                Audio.distance_multiplier = 1;
                                                                                unitarray[i].ping = 180;
                                                                            }
                                                                        }
                                                                    }

                                                                }

                                                                // notarget = 0 keeps this unit out of the building
                                                                // attack and the squad-following code.
                                                                notarget = 0;
                                                                break;
                                                            }
                                                            // In range but mid-throw: engagement ends without
                                                            // clearing notarget, so the squad-following code can
                                                            // still run for this unit.
                                                            break;
                                                        }
                                                        // Out of range: player units close in when within
                                                        // 1.75 × firerange, chaos units always do, and
                                                        // shiptype 11 also within 135; sentries never move.
                                                        if ((d < unitarray[i].firerange * 1.75 || unitarray[i].race == 2 || (unitarray[i].shiptype == 11 && d < 135)) && unitarray[i].shiptype != SENTRY)
                                                        {
                                                            // Move towards the target
                                                            v4 = Raymath.Vector3Add(unitarray[i].pos, Raymath.Vector3Scale(Raymath.Vector3Normalize(Raymath.Vector3Subtract(unitarray[j1].pos, unitarray[i].pos)), d / 2.0f));
                                                            unitarray[i].ordertox = v4.X;
                                                            unitarray[i].ordertoz = v4.Z;
                                                            unitarray[i].ordertoy = -90;
                                                            unitarray[i].orderframe = 300;

                                                            if (d < unitarray[i].firerange * 2.5)
                                                            {
                                                                // Chaos non-tank units within 2.5 × firerange of a
                                                                // player tank that can still move retreat instead,
                                                                // along the line away from it by 0.4 × d, e.g. 60
                                                                // units at d = 150, with a short orderframe of 30.
                                                                if (unitarray[i].race == 2)
                                                                {
                                                                    // Chaos infantry back off from mobile tanks
                                                                    if ((unitarray[j1].shiptype == 2 || unitarray[j1].shiptype == 4) && (unitarray[i].shiptype != 2 && unitarray[i].shiptype != 4) && unitarray[j1].immobilised == 0)
                                                                    {
                                                                        v4 = Raymath.Vector3Add(unitarray[i].pos, Raymath.Vector3Scale(Raymath.Vector3Subtract(unitarray[i].pos, unitarray[j1].pos), 0.4f));
                                                                        unitarray[i].ordertox = v4.X;
                                                                        unitarray[i].ordertoz = v4.Z;
                                                                        unitarray[i].ordertoy = -90;
                                                                        unitarray[i].orderframe = 30;
                                                                    }
                                                                }
                                                            }

                                                            // Chasing a close target counts as having one
                                                            if (d < unitarray[i].firerange * 1.75 || (unitarray[i].shiptype == 11 && d < 135))
                                                            {
                                                                // Only a close target clears notarget; a chaos unit
                                                                // chasing from further away still counts as having
                                                                // nothing to shoot, so it may also go for buildings.
                                                                notarget = 0;
                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Enemy units fire on buildings if close enough and have no target
                            if (unitarray[i].race == 2 && notarget == 1)
                            {
                                // Chaos units with nothing to shoot walk the building list in slot
                                // order; the first living building within firerange is attacked,
                                // and break ends the scan.
                                j3 = 0;
                                while (j3 < Building.maxbuildings)
                                {
                                    if (Building.buildingarray[j3].hp > 0)
                                    {
                                        pos1 = new Vector3(Building.buildingarray[j3].x, 0, Building.buildingarray[j3].z);
                                        d = Raymath.Vector3Distance(unitarray[i].pos, pos1);
                                        if (d < unitarray[i].firerange)
                                        {
                                            // The unit holds position, and r1, s1 aim it at the
                                            // building.
                                            unitarray[i].ordertoy = -200;
                                            r1 = Building.buildingarray[j3].x - unitarray[i].x;
                                            s1 = Building.buildingarray[j3].z - unitarray[i].z;

                                            m = random.Next(1, 7);
                                            damage = unitarray[i].damage;

                                            // Building damage is truncated to a whole number, so
                                            // 0.65 does 0 and then has a 20% chance of 1 point,
                                            // while 2.7 does 2.
                                            if (unitarray[i].firedelay <= 0)
                                            {
                                                if (unitarray[i].shiptype == 1)
                                                {
                                                    Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                                                    Audio.RifleFire(i);
                                                    Audio.distance_multiplier = 1;
                                                }
                                                Building.buildingarray[j3].hp -= (int)damage;

                                                if ((int)damage == 0)
                                                {
                                                    // 20% chance of a weak hit doing damage
                                                    if (ship.random.Next(0, 100) < 20)
                                                    {
                                                        Building.buildingarray[j3].hp -= 1;
                                                    }
                                                }

                                                // strucktime is set to 75 on every hit. A destroyed
                                                // building is clamped to 0 hp and announced once, on
                                                // the killing hit, since dead buildings are skipped
                                                // afterwards.
                                                Building.buildingarray[j3].strucktime = 75;
                                                if (Building.buildingarray[j3].hp <= 0)
                                                {
                                                    Building.buildingarray[j3].hp = 0;

                                                    GameUI.msgtime = 120;
                                                    GameUI.msg = "Building Lost";

                                                    Audio.Notification();
                                                    Audio.Building_Death();
                                                    Audio.VoiceNotify(Audio.ALERT_BUILDINGLOST);
                                                    if (GameUI.portraitmsg == "")
                                                    {
                                                        GameUI.portraittime = 360;
                                                        GameUI.portraitmsg = "Building Lost";
                                                        GameUI.portraiton = GameUI.waveportraitid;
                                                    }


                                                }


                                            }


                                            // Update anim

                                            if (unitarray[i].firetime <= 0)
                                            {
                                                unitarray[i].firetime = 20;
                                            }

                                            // The building laser uses the same reload timer as
                                            // unit fire: it is drawn, and the reload restarted,
                                            // only when firedelay has run out.
                                            if (unitarray[i].firedelay <= 0)
                                            {
                                                if (unitarray[i].shiptype == 6)
                                                {
                                                    lasers.STARTY = 22;
                                                }
                                                if (unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4)
                                                {
                                                    lasers.STARTY = 12;
                                                }

                                                unitarray[i].muzzleflash = 1;
                                                lasers.creategroundlaser(unitarray[i].pos, pos1, unitarray[i].race, damage);

                                                unitarray[i].firedelay = unitarray[i].firetime;
                                            }

                                            // Same firing-animation restart rules as when firing
                                            // at units.
                                            unitarray[i].amode = 2;
                                            if (unitarray[i].shiptype == 1 || unitarray[i].shiptype == 21)
                                            {
                                                if (unitarray[i].amode != m1 || unitarray[i].aframe > 395)
                                                {
                                                    unitarray[i].aframe = 380;
                                                }
                                            }
                                            if (unitarray[i].shiptype == 11)
                                            {
                                                if (unitarray[i].amode != m1 || unitarray[i].aframe > 960)
                                                {
                                                    unitarray[i].aframe = 930;
                                                }
                                            }
                                            if (unitarray[i].shiptype == 5)
                                            {
                                                if (unitarray[i].amode != m1 || unitarray[i].aframe > 430)
                                                {
                                                    unitarray[i].aframe = 401;
                                                }
                                            }
                                            if (unitarray[i].shiptype == 6)
                                            {
                                                if (unitarray[i].amode != m1 || unitarray[i].aframe > 430)
                                                {
                                                    unitarray[i].aframe = 400;
                                                }
                                            }

                                            break;
                                        }
                                        // Inside this block the race is always 2, so each living
                                        // building out of range overwrites the move order with a
                                        // point halfway toward it; the last one scanned decides
                                        // where the unit heads, unless a later building is in
                                        // range.
                                        if (((d < unitarray[i].firerange * 1.75 || unitarray[i].race == 2) || (unitarray[i].shiptype == 11 && d < 135)))
                                        {
                                            endpos = Raymath.Vector3Add(unitarray[i].pos, Raymath.Vector3Scale(Raymath.Vector3Normalize(Raymath.Vector3Subtract(pos1, unitarray[i].pos)), d / 2.0f));
                                            unitarray[i].ordertox = endpos.X;
                                            unitarray[i].ordertoz = endpos.Z;
                                            unitarray[i].ordertoy = -90;
                                            unitarray[i].orderframe = 300;
                                            if (d < unitarray[i].firerange * 1.75)
                                            {
                                                // Only a building within 1.75 × firerange clears
                                                // notarget.
                                                notarget = 0;
                                            }
                                        }
                                    }
                                    j3 += 1;
                                }
                            }
                        }


                        // Units with nothing to shoot at keep close to their squad leader
                        if (notarget == 1)
                        {
                            // Position soldier in relation to squad leader
                            if (unitarray[i].race == 1 && unitarray[i].shiptype != SENTRY && unitarray[i].shiptype != 3)
                            {
                                // Player units with nothing to shoot, other than sentries and
                                // dropships, stay near a living squad leader: more than 65 away
                                // they are sent to a random point within 35 of the leader;
                                // otherwise they look for cover.
                                if (unitarray[i].leader > -1)
                                {
                                    if (unitarray[unitarray[i].leader].hp > 0)
                                    {
                                        d = Raymath.Vector3Distance(unitarray[i].pos, unitarray[unitarray[i].leader].pos);
                                        // The -70 follow order only replaces codes below -70, i.e.
                                        // hold (-200), patrol (-80) and advance (-90); cover (-65)
                                        // and medic (-55, -35) moves aren't interrupted. Units
                                        // throwing, working or with disperse set aren't recalled.
                                        if (d > 65 && unitarray[i].throwinggrenade <= 0 && unitarray[i].working <= 0 && unitarray[i].ordertoy < -70 && unitarray[i].disperse == 0)
                                        {
                                            unitarray[i].ordertoy = -70;
                                            unitarray[i].ordertox = unitarray[unitarray[i].leader].x + ship.random.Next(-35, 35);
                                            unitarray[i].ordertoz = unitarray[unitarray[i].leader].z + ship.random.Next(-35, 35);

                                        }
                                        else
                                        {

                                            // try and find cover
                                            if (Grass.incover(unitarray[i].x, unitarray[i].z) == 0 && unitarray[i].ordertoy <= -100)
                                            {
                                                // One random probe per call within 35 units on each
                                                // axis; if that spot is in cover while the unit is
                                                // idle and exposed, it is sent there with code -65.
                                                tmpx = random.Next(-35, 35);
                                                tmpz = random.Next(-35, 35);
                                                if (Grass.incover(unitarray[i].x + tmpx, unitarray[i].z + tmpz) != 0)
                                                {
                                                    unitarray[i].ordertoy = -65;
                                                    unitarray[i].ordertox = unitarray[i].x + tmpx;
                                                    unitarray[i].ordertoz = unitarray[i].z + tmpz;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Patrol around the spot where the unit started patrolling
                                if (unitarray[i].ordertoy <= -100 && unitarray[i].working <= 0 && unitarray[i].throwinggrenade <= 0)
                                {
                                    // Patrol is a two-step state: patrol 1 records the current
                                    // spot as the centre and switches to 2; in state 2 an idle
                                    // unit gets a new point near that centre each time patroltime
                                    // runs out, then waits another 180 of delta.
                                    if (unitarray[i].patrol == 1)
                                    {
                                        unitarray[i].patrol_tx = unitarray[i].x;
                                        unitarray[i].patrol_tz = unitarray[i].z;
                                        unitarray[i].patrol = 2;
                                    }
                                    if (unitarray[i].patrol == 2)
                                    {
                                        if (unitarray[i].patroltime > 0)
                                        {
                                            unitarray[i].patroltime -= delta;
                                        }
                                        else
                                        {
                                            unitarray[i].patroltime = 180;
                                            unitarray[i].ordertoy = -80;
                                            // Next(-100, 100) gives -100 to 99 on each axis around
                                            // the patrol centre.
                                            unitarray[i].ordertox = unitarray[i].patrol_tx + ship.random.Next(-100, 100);
                                            unitarray[i].ordertoz = unitarray[i].patrol_tz + ship.random.Next(-100, 100);
                                            // The same radial clamp keeps patrol points inside the
                                            // play area.
                                            d = Raymath.Vector3Length(new Vector3(unitarray[i].ordertox, 0, unitarray[i].ordertoz));
                                            if (d > Ground.wsize)
                                            {
                                                f = Ground.wsize / d;
                                                unitarray[i].ordertox *= f;
                                                unitarray[i].ordertoz *= f;
                                            }
                                        }
                                    }
                                }

                            }

                        }

                        // Reset obstacle clearing flag
                        unitarray[i].clearingobstacles = 0;

                        // Chaos infantry weave towards cover; chaos vehicles steer around tank traps
                        if (unitarray[i].race == 2)
                        {
                            // Chaos infantry heading more than 250 away add a jitter: the
                            // candidate point is 70% of the way along plus a random offset up to
                            // 20% of the distance per axis, and it only replaces the order if it
                            // lands in cover. At distance 400: 280 along, offset up to ±80.
                            if (unitarray[i].shiptype % 10 == 1)
                            {
                                op = new Vector3(unitarray[i].ordertox, 0, unitarray[i].ordertoz);
                                diff = Raymath.Vector3Subtract(op, unitarray[i].pos);
                                op = Raymath.Vector3Normalize(diff);
                                result = Raymath.Vector3Scale(op, 0.7f * Raymath.Vector3Length(diff));
                                mag = Raymath.Vector3Length(diff) * 0.2f;
                                if (mag > 50)
                                {
                                    // (int)mag truncates, so at mag 80.7 each offset is drawn from
                                    // -80 to 79.
                                    magvec = new Vector3((float)ship.random.Next(-(int)mag, (int)mag), 0, (float)ship.random.Next(-(int)mag, (int)mag));
                                    finish = Raymath.Vector3Add(Raymath.Vector3Add(result, magvec), unitarray[i].pos);
                                    if (Grass.incover(finish.X, finish.Z) != 0)
                                    {
                                        unitarray[i].ordertox = finish.X;
                                        unitarray[i].ordertoz = finish.Z;
                                    }
                                }
                            }
                            // Other chaos types (shiptype ending in 2 or more) look 20% of the way
                            // along their path; if a live tank trap is within 30 of that point on
                            // both axes, the order shifts 50 on x or z depending on the unit's
                            // quadrant and slot parity.
                            if (unitarray[i].shiptype % 10 > 1)
                            {
                                op = new Vector3(unitarray[i].ordertox, 0, unitarray[i].ordertoz);
                                diff = Raymath.Vector3Subtract(op, unitarray[i].pos);
                                op = Raymath.Vector3Normalize(diff);
                                result = Raymath.Vector3Scale(op, 0.2f * Raymath.Vector3Length(diff));
                                finish = Raymath.Vector3Add(result, unitarray[i].pos);
                                for (f1 = 0; f1 < Obstacle.obstaclearray.Length; f1++)
                                {
                                    if (Obstacle.obstaclearray[f1].hp > 0)
                                    {
                                        if (Obstacle.obstaclearray[f1].tanktrap != 0)
                                        {
                                            if (Math.Abs(Obstacle.obstaclearray[f1].x - finish.X) < 30 && Math.Abs(Obstacle.obstaclearray[f1].z - finish.Z) < 30)
                                            {
                                                // A unit at (-100, -200) with an even slot gets
                                                // ordertoz +50, and with an odd slot ordertoz −50.
                                                if (unitarray[i].pos.X < 0)
                                                {
                                                    if (unitarray[i].pos.Z < 0)
                                                    {
                                                        if (i % 2 == 0)
                                                        {
                                                            unitarray[i].ordertoz += 50;
                                                        }
                                                        else
                                                        {

                                                            unitarray[i].ordertoz -= 50;
                                                        }
                                                        // break ends the trap scan after the first shift, so
                                                        // at most one 50-unit shift per call; later calls
                                                        // may shift again if the new path point still meets
                                                        // a trap.
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (i % 2 == 0)
                                                        {
                                                            unitarray[i].ordertoz += 50;
                                                        }
                                                        else
                                                        {

                                                            unitarray[i].ordertox -= 50;
                                                        }
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    if (unitarray[i].pos.Z < 0)
                                                    {
                                                        if (i % 2 == 0)
                                                        {
                                                            unitarray[i].ordertoz -= 50;
                                                        }
                                                        else
                                                        {

                                                            unitarray[i].ordertox += 50;
                                                        }
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (i % 2 == 0)
                                                        {
                                                            unitarray[i].ordertoz += 50;
                                                        }
                                                        else
                                                        {

                                                            unitarray[i].ordertox += 50;
                                                        }
                                                        break;
                                                    }

                                                }

                                            }
                                        }
                                    }
                                    if (Obstacle.obstaclearray[f1].hp <= 0)
                                    {
                                        if (Obstacle.obstaclearray[f1].tanktrap == 1) continue;
                                    }
                                }
                            }
                        }

                        // Sentry guns never move
                        if (unitarray[i].shiptype == SENTRY)
                        {
                            // Sentries are forced to hold on every call, so no move order given to
                            // them survives to the movement step.
                            unitarray[i].ordertoy = -200;
                            unitarray[i].orderframe = 0;
                        }

                        // Vectors of motion
                        if (unitarray[i].ordertoy > -100 && unitarray[i].commanddelay <= 0 && unitarray[i].shiptype != SENTRY)
                        {
                            // Need to go elsewhere

                            op = new Vector3(unitarray[i].ordertox, 0, unitarray[i].ordertoz);
                            // op becomes the ground-plane vector from the unit to its order point;
                            // its length decides whether to keep walking.
                            unitarray[i].pos = new Vector3(unitarray[i].x, 0, unitarray[i].z);
                            op = Raymath.Vector3Subtract(op, unitarray[i].pos);

                            magnitude = Raymath.Vector3Length(op);
                            // Keep them trying to get there
                            if (magnitude > 20)
                            {
                                // orderframe is held at 240 while more than 20 away, so it only
                                // runs down in the last 20 units. The unit stops when within 5 or
                                // when orderframe runs out, and a non-dropship then switches to
                                // hold.
                                unitarray[i].orderframe = 240;
                            }

                            if (magnitude > 5 && unitarray[i].orderframe > 0)
                            {
                                // Move in the XZ plane
                                unitarray[i].orderframe -= ship.delta;
                                // f2 is the target speed per unit of delta: 1.25 for player units
                                // and 0.75 for chaos, then scaled by type and terrain. A chaos
                                // shiptype 4 moves at 0.75 × 0.5 = 0.375, a player shiptype 6 at
                                // 1.25 × 0.35 = 0.4375.
                                f2 = 1.25f;
                                if (unitarray[i].race == 2)
                                {
                                    f2 = 0.75f;

                                }

                                if (GameUI.snowing != 0)
                                {
                                    // Infantry in the snow move slightly slower
                                    if (unitarray[i].shiptype % 10 == 1)
                                    {
                                        f2 *= 0.88f;
                                    }
                                }


                                // Anti-tank walkers are a bit slower
                                if (unitarray[i].shiptype == 5)
                                {
                                    f2 *= 0.9f;
                                }
                                if (unitarray[i].shiptype == 2)
                                {
                                    f2 *= 0.75f;
                                }
                                if (unitarray[i].shiptype == 4)
                                {
                                    f2 *= 0.5f;
                                }
                                if (unitarray[i].shiptype == 6)
                                {
                                    // Boss mech
                                    f2 *= (0.7f / 2.0f);
                                }

                                // Infantry are slowed by razorwire
                                if (unitarray[i].shiptype % 10 == 1)
                                {
                                    // Razorwire within 25, plus 15 per unit of snowing, cuts
                                    // infantry speed to a quarter. Chaos infantry are flagged as
                                    // clearing obstacles, which pauses their reloading on the next
                                    // call, and lose 0.05 hp per call while above half health.
                                    // Only the first nearby wire counts.
                                    for (ce1 = 0; ce1 < Obstacle.maxobstacles; ce1++)
                                    {
                                        if (Obstacle.obstaclearray[ce1].y > 0)
                                        {
                                            if (Obstacle.obstaclearray[ce1].hp > 0)
                                            {
                                                if (Obstacle.obstaclearray[ce1].razorwire == 1)
                                                {
                                                    posaa = new Vector3(Obstacle.obstaclearray[ce1].x, 0, Obstacle.obstaclearray[ce1].z);
                                                    distaa = Raymath.Vector3Distance(posaa, unitarray[i].pos);
                                                    if (distaa < 25 + GameUI.snowing * 15)
                                                    {
                                                        f2 *= 0.25f;
                                                        if (unitarray[i].race == 2)
                                                        {
                                                            // Chaos infantry get hurt pushing through razorwire
                                                            unitarray[i].clearingobstacles = 1;

                                                            if (unitarray[i].hp > unitarray[i].basehp * 0.5)
                                                            {
                                                                unitarray[i].hp -= 0.05f;
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
                                            }

                                        }
                                        if (Obstacle.obstaclearray[ce1].hp <= 0)
                                        {
                                            if (Obstacle.obstaclearray[ce1].razorwire == 1)
                                            {
                                                continue;
                                            }
                                        }

                                    }
                                }
                                if (unitarray[i].shiptype == 2 || unitarray[i].shiptype == 4)
                                {
                                    // Shiptypes 2 and 4 slow to a fifth within 40 of a live tank
                                    // trap and are flagged as clearing obstacles; since the reload
                                    // rule exempts these two, the flag doesn't hold up their fire.
                                    for (ce1 = 0; ce1 < Obstacle.maxobstacles; ce1++)
                                    {
                                        if (Obstacle.obstaclearray[ce1].y > 0)
                                        {
                                            if (Obstacle.obstaclearray[ce1].hp > 0)
                                            {
                                                if (Obstacle.obstaclearray[ce1].tanktrap == 1)
                                                {
                                                    posaa = new Vector3(Obstacle.obstaclearray[ce1].x, 0, Obstacle.obstaclearray[ce1].z);
                                                    distaa = Raymath.Vector3Distance(posaa, unitarray[i].pos);
                                                    if (distaa < 40)
                                                    {
                                                        f2 *= 0.2f;
                                                        unitarray[i].clearingobstacles = 1;
                                                        break;
                                                    }
                                                }
                                            }

                                        }
                                        if (Obstacle.obstaclearray[ce1].hp <= 0)
                                        {
                                            if (Obstacle.obstaclearray[ce1].tanktrap == 1)
                                            {
                                                continue;
                                            }
                                        }

                                    }
                                }

                                // Shiptype 11 runs 7.5% faster, shiptype 21 at 80%, and dropships
                                // 15% faster once GameUI.fasterdropship reaches 100.
                                if (unitarray[i].shiptype == 11)
                                {
                                    // Assault commandos run a bit faster
                                    f2 *= 1.075f;
                                }

                                if (unitarray[i].shiptype == 21)
                                {
                                    // Defenders are a bit slower
                                    f2 *= 0.8f;
                                }

                                if (unitarray[i].shiptype == 3 && GameUI.fasterdropship >= 100)
                                {
                                    // Dropships can move 15% faster after upgrades applied
                                    f2 *= 1.15f;
                                }

                                // Speed eases toward the target by 10% of the gap per call: from a
                                // current 0.2 toward 1.25 it becomes 0.305. The current speed
                                // comes from vx, vz, which this step sets and friction and pushes
                                // alter.
                                speed = Raymath.Vector2Length(new Vector2(unitarray[i].vx, unitarray[i].vz));
                                f2 = speed + (f2 - speed) * 0.1f;
                                // Immobilised units never walk; a unit that fired or threw in this
                                // call (i1) also stays put unless it is shiptype 11.
                                if (unitarray[i].immobilised == 0)
                                {
                                    // Units that are busy firing stay put, except assault commandos
                                    if (i1 == 0 || (i1 != 0 && unitarray[i].shiptype == 11))
                                    {
                                        // move is one step of length f2 × delta along op.
                                        move = Raymath.Vector3Scale(Raymath.Vector3Normalize(op), f2 * ship.delta);

                                        // Move around obstacles

                                        if (unitarray[i].pathblockedtime > 0)
                                        {
                                            // Sidestep left or right for part of the time
                                            xd = 0;
                                            zd = 0;
                                            // While path-blocked, the step gets a sideways part
                                            // half its length during the first 400 of each 1200
                                            // values of uframe, the other side during the last
                                            // 400, and none in between, then is scaled back to the
                                            // same length. i × 1200 adds whole cycles, so every
                                            // slot is in the same phase.
                                            if (((i * 1200 + uframe) % 1200) < 400)
                                            {
                                                // (move.Z, −move.X) × 0.5 is perpendicular to move:
                                                // a step of (1, 0, 0) becomes (1, 0, −0.5) before it
                                                // is renormalised to about (0.894, 0, −0.447) times
                                                // the step length.
                                                xd = move.Z * 0.5f;
                                                zd = -move.X * 0.5f;
                                            }
                                            if (((i * 1200 + uframe) % 1200) > 800)
                                            {
                                                xd = -move.Z * 0.5f;
                                                zd = move.X * 0.5f;
                                            }
                                            move.X += xd;
                                            move.Z += zd;
                                            move = Raymath.Vector3Scale(Raymath.Vector3Normalize(move), f2 * ship.delta);
                                        }

                                        // Smooth out changes of direction
                                        if (!(unitarray[i].shiptype % 10 == 1))
                                        {
                                            // Direction is smoothed against the last step with
                                            // weight lastd on the new one; infantry use three
                                            // times that weight, so they change direction faster
                                            // than vehicles.
                                            move.X = lastd * move.X + (1 - lastd) * unitarray[i].lastdx;
                                            move.Z = lastd * move.Z + (1 - lastd) * unitarray[i].lastdz;
                                        }
                                        else
                                        {
                                            move.X = lastd * 3 * move.X + (1 - lastd * 3) * unitarray[i].lastdx;
                                            move.Z = lastd * 3 * move.Z + (1 - lastd * 3) * unitarray[i].lastdz;
                                        }

                                        // Position changes by the smoothed step, which is also
                                        // kept for the next call's smoothing and for the drift
                                        // applied once the unit stops.
                                        unitarray[i].x = unitarray[i].x + move.X;
                                        unitarray[i].z = unitarray[i].z + move.Z;
                                        unitarray[i].lastdx = move.X;
                                        unitarray[i].lastdz = move.Z;

                                        move = Raymath.Vector3Normalize(move);

                                        // vx, vz become the step direction times f2, which is what
                                        // the next call's speed easing reads.
                                        unitarray[i].vx = move.X * f2;
                                        unitarray[i].vz = move.Z * f2;

                                        //Has moved
                                        unitarray[i].amode = 1;
                                        // Walking is mode 1; each type restarts its walk loop on a
                                        // mode change or when the frame has passed the loop's end:
                                        // 29 for shiptypes 1 and 21, 410 for 11, 60 for 5 and 6.
                                        if (unitarray[i].shiptype == 1 || unitarray[i].shiptype == 21)
                                        {
                                            if (m1 != unitarray[i].amode || unitarray[i].aframe > 29)
                                            {
                                                unitarray[i].aframe = 2;
                                            }
                                        }

                                        if (unitarray[i].shiptype == 11)
                                        {
                                            if (m1 != unitarray[i].amode || unitarray[i].aframe > 410)
                                            {
                                                unitarray[i].aframe = 370;
                                            }
                                        }

                                        if (unitarray[i].shiptype == 5)
                                            if (m1 != unitarray[i].amode || unitarray[i].aframe > 60)
                                            {
                                                unitarray[i].aframe = 1;
                                            }

                                        if (unitarray[i].shiptype == 6)
                                            if (m1 != unitarray[i].amode || unitarray[i].aframe > 60)
                                            {
                                                unitarray[i].aframe = 1;
                                            }

                                        // Rotation
                                        move = Raymath.Vector3Normalize(move);
                                        dst = new Vector3(0, 0, 1);
                                        // While the unit stays in mode 1, the animation code
                                        // replaces this facing with the angle of this call's
                                        // displacement.
                                        unitarray[i].angle = Raymath.Vector3Angle(op, dst).Y;
                                    }
                                }

                            }
                            else
                            {
                                // Arrived or timed out: non-dropships switch to hold; dropships
                                // keep their order code.
                                if (unitarray[i].shiptype != 3)
                                {
                                    unitarray[i].ordertoy = -200;
                                }

                            }
                        }
                        else
                        {
                            // Don't slide around too much
                            if (unitarray[i].shiptype != SENTRY && unitarray[i].shiptype != 3)
                            {
                                // Not walking: vehicles other than shiptype 5 coast, their last
                                // step decaying 2% per call, while infantry and shiptype 5 stop
                                // quickly at 20% per call. A last step of 1.0 is about 0.82 after
                                // ten calls for vehicles but about 0.11 for infantry.
                                if (unitarray[i].shiptype % 10 != 1 && unitarray[i].shiptype != 5)
                                {
                                    unitarray[i].lastdx *= 0.98f;
                                    unitarray[i].lastdz *= 0.98f;
                                    unitarray[i].x = unitarray[i].x + unitarray[i].lastdx;
                                    unitarray[i].z = unitarray[i].z + unitarray[i].lastdz;
                                    // A coasting unit of unittype 5 or 6 moving more than 0.05 per
                                    // call on either axis still plays its walk loop.
                                    if (unitarray[i].unittype == 5 || unitarray[i].unittype == 6)
                                    {
                                        if (Math.Abs(unitarray[i].lastdx) > 0.05
                                        || Math.Abs(unitarray[i].lastdz) > 0.05)
                                        {
                                            unitarray[i].amode = 1;
                                            if (m1 != unitarray[i].amode || unitarray[i].aframe > 60)
                                            {
                                                unitarray[i].aframe = 1;

                                            }

                                        }

                                    }
                                }
                                else
                                {
                                    unitarray[i].lastdx *= 0.8f;
                                    unitarray[i].lastdz *= 0.8f;
                                    unitarray[i].x = unitarray[i].x + unitarray[i].lastdx;
                                    unitarray[i].z = unitarray[i].z + unitarray[i].lastdz;
                                }
                            }
                        }

                        // Update direction vector
                        unitarray[i].updatevectors();

                        // Reset the selected flag last, for next frame.
                        unitarray[i].selected = 0;

                        // Advance the animation
                        if (unitarray[i].shiptype == 5 && unitarray[i].amode == 2)
                        {
                            // Animation speed: shiptype 5 firing and shiptype 6 walking or firing
                            // advance at a third of delta; everyone else at full delta, with
                            // shiptype 11 getting an extra quarter, 1.25 × delta in all.
                            unitarray[i].aframe += ship.delta * 0.33f;
                        }
                        else
                        {
                            if (unitarray[i].shiptype == 6 && (unitarray[i].amode == 1 || unitarray[i].amode == 2))
                            {
                                unitarray[i].aframe += ship.delta * 0.33f;
                            }
                            else
                            {
                                unitarray[i].aframe += ship.delta;
                            }
                        }


                        if (unitarray[i].shiptype == 11)
                        {
                            unitarray[i].aframe += ship.delta * 0.25f;
                        }
                        // dif2, dif3 hold this call's displacement, used for the stuck counter and
                        // for facing the direction of travel.
                        dif2 = unitarray[i].x - p1;
                        dif3 = unitarray[i].z - q1;
                        // The three stop tests run in order, so a unit that moved less than 0.05
                        // on both axes ends in mode 5 if throwing, else 4 if working, else 0 if it
                        // had been walking.
                        if (Math.Abs(q1 - unitarray[i].z) < 0.05 && Math.Abs(p1 - unitarray[i].x) < 0.05 && unitarray[i].amode == 1 && unitarray[i].hp > 0)
                        {
                            unitarray[i].amode = 0;
                        }
                        if (Math.Abs(q1 - unitarray[i].z) < 0.05 && Math.Abs(p1 - unitarray[i].x) < 0.05 && unitarray[i].hp > 0 && unitarray[i].working > 0)
                        {
                            unitarray[i].amode = 4;
                        }
                        if (Math.Abs(q1 - unitarray[i].z) < 0.05 && Math.Abs(p1 - unitarray[i].x) < 0.05 && unitarray[i].hp > 0 && unitarray[i].throwinggrenade > 0)
                        {
                            unitarray[i].amode = 5;
                        }

                        // Working units loop frames 465 to 520 and spend working at 1 per delta,
                        // 0.8 in snow: a razorwire job of 150 takes 150 calls, or 187.5 in snow.
                        if (unitarray[i].amode == 4)
                        {
                            if (unitarray[i].aframe < 465)
                            {
                                unitarray[i].aframe = 465;
                            }
                            if (unitarray[i].aframe > 520)
                            {
                                unitarray[i].aframe = 465;
                            }
                            // d is reused here as the work-rate factor.
                            d = 1;
                            if (GameUI.snowing != 0)
                            {
                                // Everyone works slightly slower in snow
                                d = 0.8f;
                            }
                            unitarray[i].working -= delta * d;
                            // When the job finishes, worktype 1 lays razorwire, 2 a tank trap and
                            // 3 a sentry. The unit then gets a new job of 300, or 150 for
                            // razorwire, and a spot within 80 of workx, workz, so it keeps working
                            // at nearby points until its worktype changes.
                            if (unitarray[i].working <= 0)
                            {
                                unitarray[i].amode = 0;
                                // The finished unit faces a random direction of 0 to 7 radians.
                                unitarray[i].angle = (float)random.NextDouble() * 7;

                                if (unitarray[i].worktype == 1)
                                {
                                    // The obstacle is created at the worker's own position.
                                    Obstacle.createobstacle(unitarray[i].x, unitarray[i].y, unitarray[i].z, 1);
                                    GameUI.msgtime = 120;
                                    GameUI.msg = "Razorwire Laid";

                                    // Message for orders issued to "obey" units
                                    if (GameUI.portraitmsg == "")
                                    {

                                        GameUI.portraitmsg = "Razorwire laid and ready, Sir!";
                                        GameUI.portraiton = 0;
                                        GameUI.portraittime = 360;
                                    }
                                }
                                if (unitarray[i].worktype == 2)
                                {
                                    Obstacle.createobstacle(unitarray[i].x, unitarray[i].y, unitarray[i].z, 2);
                                    GameUI.msgtime = 120;
                                    GameUI.msg = "Tank trap placed";

                                    // Message for orders issued to "obey" units
                                    if (GameUI.portraitmsg == "")
                                    {

                                        GameUI.portraitmsg = "Tank traps prepared, Sir!";
                                        GameUI.portraiton = 0;
                                        GameUI.portraittime = 360;
                                    }
                                }
                                if (unitarray[i].worktype == 3)
                                {
                                    // Sentry Gun Built
                                    unitarray[i].worktype = -1;


                                    // worktype is set to -1 first, so after the new job is set up
                                    // the unit is taken off work entirely; a sentry is thus built
                                    // only once per order.
                                    GameUI.BuildUnit(SENTRY);


                                    GameUI.msgtime = 120;
                                    GameUI.msg = "Sentry Gun placed";

                                    // Message for orders issued to "obey" units
                                    if (GameUI.portraitmsg == "")
                                    {

                                        GameUI.portraitmsg = "Sentry Gun Ready, Sir!";
                                        GameUI.portraiton = 0;
                                        GameUI.portraittime = 360;
                                    }
                                }

                                unitarray[i].working = 300;
                                if (unitarray[i].worktype == 1)
                                {
                                    unitarray[i].working = 150;
                                }
                                unitarray[i].ordertoy = -80;
                                xi = ship.random.Next(-20, 20) * 4;
                                xj = ship.random.Next(-20, 20) * 4;
                                unitarray[i].ordertox = unitarray[i].workx + xi;
                                unitarray[i].ordertoz = unitarray[i].workz + xj;

                                unitarray[i].amode = 4;
                                // orderframe 40 is raised to 240 by the movement code while the
                                // new spot is more than 20 away.
                                unitarray[i].orderframe = 40;

                                // worktype -1 undoes the new job just set: no work, worktype 0 and
                                // a hold order.
                                if (unitarray[i].worktype == -1)
                                {
                                    unitarray[i].amode = 0;
                                    unitarray[i].working = 0;
                                    unitarray[i].worktype = 0;
                                    unitarray[i].ordertoy = -200;

                                }

                            }

                        }
                        // Mode 5 holds the frame in 405–445 while throwinggrenade counts down; at
                        // zero one grenade is spent, only while GameUI.grenades is 0, and the unit
                        // returns to idle.
                        if (unitarray[i].amode == 5)
                        {
                            if (unitarray[i].aframe < 405)
                            {
                                unitarray[i].aframe = 405;
                            }
                            if (unitarray[i].aframe > 445)
                            {
                                unitarray[i].aframe = 445;
                            }
                            unitarray[i].throwinggrenade -= ship.delta;
                            if (unitarray[i].throwinggrenade <= 0)
                            {
                                unitarray[i].throwinggrenade = 0;
                                if (GameUI.grenades == 0)
                                {
                                    unitarray[i].numgrenades -= 1;
                                }
                                unitarray[i].amode = 0;
                                if (unitarray[i].race == 1)
                                {
                                    if (ship.random.NextDouble() < 0.02)
                                    {
                                        Audio.CalculateDistanceMultiplier(Program.demomode, unitarray[i].x, unitarray[i].y, unitarray[i].z);
                                        Audio.PlayUnitSound(Audio.COMBAT, Audio.COMBAT);
                                        Audio.distance_multiplier = 1;
                                    }
                                }
                            }

                        }

                        // stuckcount grows while a walking unit moves less than 1 unit per call on
                        // both axes; once it passes 180 the order is dropped.
                        if (unitarray[i].stuckcount > 180 && unitarray[i].shiptype != 3 && unitarray[i].hp > 0)
                        {
                            // Stuck for a while - give up trying - think of something else
                            unitarray[i].amode = 0;
                            unitarray[i].ordertoy = -200;
                        }

                        // Assault commando animation
                        if (unitarray[i].shiptype == 11)
                        {
                            // Shiptype 11 has its own frame ranges: idle 10–90, walk 370–410, fire
                            // 930–960, death 2195–2235 and mode 12 at 2810–2850.
                            if (unitarray[i].amode == 0)
                            {
                                if (unitarray[i].aframe < 10)
                                {
                                    unitarray[i].aframe = 10;
                                }
                                if (unitarray[i].aframe > 90)
                                {
                                    unitarray[i].aframe = 10;
                                }


                            }
                            if (unitarray[i].amode == 1)
                            {
                                // Moving less than 1 on both axes while walking adds delta to
                                // stuckcount; any real movement resets it, and so does leaving
                                // mode 1.
                                if (Math.Abs(dif2) < 1 && Math.Abs(dif3) < 1 && unitarray[i].shiptype != 3)
                                {
                                    unitarray[i].stuckcount += ship.delta;
                                }
                                else
                                {
                                    unitarray[i].stuckcount = 0;
                                }

                                // Facing follows the displacement: atan2(−dz, dx) + π/2. Moving
                                // along +Z gives atan2(−1, 0) + π/2 = 0; moving along +X gives
                                // π/2.
                                if (unitarray[i].aframe < 370)
                                {
                                    unitarray[i].aframe = 370;
                                }
                                if (unitarray[i].aframe > 410)
                                {
                                    unitarray[i].aframe = 370;
                                }
                                // Face the direction of travel
                                unitarray[i].angle = (float)Math.Atan2(-dif3, dif2) + 3.14159f / 2f;
                            }
                            else
                            {
                                unitarray[i].stuckcount = 0;
                            }

                            if (unitarray[i].amode == 2)
                            {
                                if (unitarray[i].aframe < 930)
                                {
                                    unitarray[i].aframe = 930;
                                }
                                if (unitarray[i].aframe > 960)
                                {
                                    unitarray[i].aframe = 930;
                                }

                                // r1, s1 are zero unless something was shot at in this call, so
                                // the facing is kept when there is nothing to aim at.
                                if (r1 != 0 || s1 != 0)
                                {
                                    unitarray[i].angle = (float)Math.Atan2(-s1, r1) + 3.14159f / 2f;
                                }
                            }

                            if (unitarray[i].amode == 3) // dead
                            {
                                if (unitarray[i].aframe < 2195)
                                {
                                    unitarray[i].aframe = 2195;
                                }
                                if (unitarray[i].aframe > 2235)
                                {
                                    unitarray[i].aframe = 2235;
                                }
                            }

                            if (unitarray[i].amode == 12)
                            {
                                if (unitarray[i].aframe < 2810)
                                {
                                    unitarray[i].aframe = 2810;
                                }
                                if (unitarray[i].aframe > 2850)
                                {
                                    unitarray[i].aframe = 2810;
                                }
                                if (r1 != 0 || s1 != 0)
                                {
                                    unitarray[i].angle = (float)Math.Atan2(-s1, r1) + 3.14159f / 2f;
                                }
                            }

                        }
                        else
                        {
                            // Everyone else
                            // Idle add timer
                            if (unitarray[i].amode == 0)
                            {
                                // A zero angle is treated as unset and replaced;
                                // random.NextDouble() × 7 gives 0 to 7 radians, slightly over a
                                // full turn.
                                if (unitarray[i].angle == 0)
                                {
                                    unitarray[i].angle = (float)random.NextDouble() * 7;
                                }

                                // idlecount counts idle calls. Leaving idle resets it to 0–9, so
                                // on the next idle call it is under 100 and redrawn at 0–2999; the
                                // look-around at 6000 therefore comes about 3000 to 6000 idle
                                // calls later.
                                unitarray[i].idlecount += 1;
                                if (unitarray[i].idlecount >= 6000)
                                {

                                    // Rotate to look around after a long idle
                                    unitarray[i].angle = (float)ship.random.NextDouble() * 7;
                                    // Setting the local angle as well means the turning code sees
                                    // no change, so the look-around snaps instead of easing.
                                    angle = unitarray[i].angle;
                                    unitarray[i].idlecount = ship.random.Next(0, 3000);
                                }

                                if (unitarray[i].idlecount < 100)
                                {
                                    unitarray[i].idlecount = ship.random.Next(0, 3000);
                                }

                                // Idle animation
                                if (unitarray[i].aframe < 920)
                                {
                                    // Idle loops frames 920–1010; shiptype 5 is then pinned to
                                    // frame 60.
                                    unitarray[i].aframe = 920;
                                }
                                if (unitarray[i].aframe > 1010)
                                {
                                    unitarray[i].aframe = 920;
                                }

                                if (unitarray[i].aframe > 1019)
                                {
                                    unitarray[i].aframe = 920;
                                }

                                // Anti-tank walker single frame animation
                                if (unitarray[i].shiptype == 5)
                                {
                                    unitarray[i].aframe = 60;
                                }

                                // Boss mech standing around animation
                                if (unitarray[i].shiptype == 6)
                                {
                                    if (unitarray[i].aframe > 2179)
                                    {
                                        unitarray[i].aframe = 1981;
                                    }
                                }

                            }
                            else
                            {
                                unitarray[i].idlecount = ship.random.Next(0, 10);
                            }

                            // Mode 11 plays frames 685–725 once and then drops back to idle at
                            // frame 920.
                            if (unitarray[i].amode == 11)
                            {
                                if (unitarray[i].aframe < 685)
                                {
                                    unitarray[i].aframe = 685;
                                }
                                if (unitarray[i].aframe > 725)
                                {
                                    unitarray[i].aframe = 920;
                                    unitarray[i].amode = 0;
                                }
                            }
                            if (unitarray[i].amode == 1)
                            {
                                if (Math.Abs(dif2) < 1 && Math.Abs(dif3) < 1 && unitarray[i].shiptype != 3)
                                {
                                    unitarray[i].stuckcount += ship.delta;
                                }
                                else
                                {
                                    unitarray[i].stuckcount = 0;
                                }

                                // Walk loops: 2–29 for shiptypes 1 and 21, 1–60 for 5 and 6;
                                // frames outside the loop snap to its start.
                                if (unitarray[i].shiptype == 1 || unitarray[i].shiptype == 21)
                                {
                                    if (unitarray[i].aframe > 29)
                                    {
                                        unitarray[i].aframe = 2;
                                    }
                                    if (unitarray[i].aframe < 2)
                                    {
                                        unitarray[i].aframe = 2;
                                    }
                                }
                                if (unitarray[i].shiptype == 5)
                                {
                                    if (unitarray[i].aframe > 60)
                                    {
                                        unitarray[i].aframe = 1;
                                    }
                                    if (unitarray[i].aframe < 1)
                                    {
                                        unitarray[i].aframe = 1;
                                    }
                                }
                                if (unitarray[i].shiptype == 6)
                                {
                                    if (unitarray[i].aframe > 60)
                                    {
                                        unitarray[i].aframe = 1;
                                    }
                                    if (unitarray[i].aframe < 1)
                                    {
                                        unitarray[i].aframe = 1;
                                    }
                                }
                                // Face the direction of travel
                                unitarray[i].angle = (float)Math.Atan2(-dif3, dif2) + 3.14159f / 2f;
                            }
                            else
                            {
                                unitarray[i].stuckcount = 0;
                            }

                            if (unitarray[i].amode == 2)
                            {
                                // Anim
                                if (unitarray[i].shiptype == 1 || unitarray[i].shiptype == 21)
                                {
                                    // Firing loops: 380–395 for shiptypes 1 and 21, 401–430 for 5,
                                    // 400–430 for 6.
                                    if (unitarray[i].aframe > 395)
                                    {
                                        unitarray[i].aframe = 380;
                                    }
                                    if (unitarray[i].aframe < 380)
                                    {
                                        unitarray[i].aframe = 380;
                                    }
                                }
                                if (unitarray[i].shiptype == 5)
                                {
                                    if (unitarray[i].aframe > 430)
                                    {
                                        unitarray[i].aframe = 401;
                                    }
                                    if (unitarray[i].aframe < 401)
                                    {
                                        unitarray[i].aframe = 401;
                                    }
                                }
                                if (unitarray[i].shiptype == 6)
                                {
                                    if (unitarray[i].aframe > 430)
                                    {
                                        unitarray[i].aframe = 400;
                                    }
                                    if (unitarray[i].aframe < 400)
                                    {
                                        unitarray[i].aframe = 400;
                                    }
                                }
                                // Firing - face the target
                                if (r1 != 0 || s1 != 0)
                                {

                                    unitarray[i].angle = (float)Math.Atan2(-s1, r1) + 3.14159f / 2f;
                                }
                            }

                            // Dead mode here only clamps frames: 242–259 for shiptypes 1 and 21,
                            // 730–840 for other types except 6.
                            if (unitarray[i].amode == 3) // dead
                            {
                                if (unitarray[i].shiptype == 1 || unitarray[i].shiptype == 21)
                                {
                                    if (unitarray[i].aframe > 259)
                                    {
                                        unitarray[i].aframe = 259;
                                    }
                                    if (unitarray[i].aframe < 242)
                                    {
                                        unitarray[i].aframe = 242;
                                    }


                                }
                                else
                                {
                                    if (unitarray[i].shiptype != 6)
                                    {
                                        if (unitarray[i].aframe > 840)
                                        {
                                            unitarray[i].aframe = 840;
                                        }
                                        if (unitarray[i].aframe < 730)
                                        {
                                            unitarray[i].aframe = 730;
                                        }
                                    }
                                }
                            }
                        }

                        // Check the frame is inside a known animation
                        na1 = 0;
                        // Final check that the frame lies in a known range for the shiptype; if
                        // none matches, na1 stays 0 and the frame is reset to the type's idle
                        // frame.
                        if (unitarray[i].shiptype == 1)
                        {
                            if (unitarray[i].aframe >= 685 && unitarray[i].aframe <= 725)
                            {
                                na1 = 1;
                            }
                            // The throw range 405–445 only counts as valid when grenades are
                            // enabled.
                            if ((unitarray[i].aframe >= 405 && unitarray[i].aframe <= 445) && Program.usegrenades != 0)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 2 && unitarray[i].aframe <= 29)
                            {
                                na1 = 1;
                            }

                            if (unitarray[i].aframe >= 242 && unitarray[i].aframe <= 259)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 380 && unitarray[i].aframe <= 395)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 920 && unitarray[i].aframe <= 1019)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 465 && unitarray[i].aframe <= 520)
                            {
                                na1 = 1;
                            }

                            // Dying
                            if ((unitarray[i].aframe >= 259) && (unitarray[i].aframe < 270))
                            {
                                // A frame in 259–269 moves the unit to resting mode 100 with frame
                                // 920; from the next call on it skips all AI at the amode 100
                                // check near the top.
                                na1 = 1;
                                unitarray[i].amode = 100;
                                unitarray[i].aframe = 920;
                            }


                        }

                        // Shiptype 21 accepts the same ranges as shiptype 1 except the throw and
                        // work loops, with idle ending at 1010.
                        if (unitarray[i].shiptype == 21)
                        {
                            if (unitarray[i].aframe >= 685 && unitarray[i].aframe <= 725)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 2 && unitarray[i].aframe <= 29)
                            {
                                na1 = 1;
                            }

                            if (unitarray[i].aframe >= 242 && unitarray[i].aframe <= 259)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 380 && unitarray[i].aframe <= 395)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 920 && unitarray[i].aframe <= 1010)
                            {
                                na1 = 1;
                            }

                            // Dying
                            if ((unitarray[i].aframe >= 259) && (unitarray[i].aframe < 270))
                            {
                                na1 = 1;
                                unitarray[i].amode = 100;
                                unitarray[i].aframe = 920;
                            }
                        }


                        if (unitarray[i].shiptype == 11)
                        {
                            if (unitarray[i].aframe >= 930 && unitarray[i].aframe <= 960)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 370 && unitarray[i].aframe <= 410)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 2195 && unitarray[i].aframe <= 2235)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 930 && unitarray[i].aframe <= 960)
                            {
                                na1 = 1;
                            }

                            if (unitarray[i].aframe >= 10 && unitarray[i].aframe <= 90)
                            {
                                na1 = 1;
                            }

                            if (unitarray[i].aframe >= 2810 && unitarray[i].aframe <= 2850)
                            {
                                na1 = 1;
                            }

                            // Commando dying
                            if ((unitarray[i].aframe >= 2235) && (unitarray[i].aframe < 2270))
                            {
                                // A shiptype 11 frame in 2235–2269 ends in mode 100 with frame 10.
                                na1 = 1;
                                unitarray[i].amode = 100;
                                unitarray[i].aframe = 10;
                            }

                        }
                        if (unitarray[i].shiptype == 5)
                        {
                            if (unitarray[i].aframe >= 1 && unitarray[i].aframe <= 60)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 401 && unitarray[i].aframe <= 403)
                            {
                                na1 = 1;
                            }

                            if (unitarray[i].aframe >= 730 && unitarray[i].aframe <= 840)
                            {
                                na1 = 1;
                            }
                            // Any shiptype 5 frame of 840 or more sends it to mode 100 with frame
                            // 60.
                            if (unitarray[i].aframe >= 840)
                            {
                                na1 = 1;
                                unitarray[i].amode = 100;
                                unitarray[i].aframe = 60;
                            }
                        }

                        if (unitarray[i].shiptype == 6) // boss mech
                        {
                            if (unitarray[i].aframe >= 1 && unitarray[i].aframe <= 60)
                            {
                                na1 = 1;
                            }
                            if (unitarray[i].aframe >= 400 && unitarray[i].aframe <= 430)
                            {
                                na1 = 1;
                            }

                            if (unitarray[i].aframe >= 850 && unitarray[i].aframe <= 950)
                            {
                                na1 = 1;
                            }

                            if (unitarray[i].aframe >= 1980 && unitarray[i].aframe <= 1982)
                            {
                                na1 = 1;
                            }

                            // Shiptype 6 only rests at frame 950 once its hp is 0 or below.
                            if (unitarray[i].aframe >= 950 && unitarray[i].aframe < 1000 && unitarray[i].hp <= 0)
                            {
                                na1 = 1;
                                unitarray[i].amode = 100;
                                unitarray[i].aframe = 950;
                            }
                        }

                        // Units without these animations are left alone
                        if (unitarray[i].shiptype == 2 || unitarray[i].shiptype == 3 || unitarray[i].shiptype == 4 || unitarray[i].shiptype == SENTRY)
                        {
                            // Shiptypes 2, 3, 4 and SENTRY have no frame ranges to check and are
                            // accepted as they are.
                            na1 = 1;
                        }

                        // Fallback frames: 920 in general, 60 for shiptype 5, 1980 for shiptype 6
                        // (950 if resting), and 10 for shiptype 11.
                        if (na1 == 0)
                        {
                            // Fall back to the idle frame
                            unitarray[i].aframe = 920;
                            if (unitarray[i].shiptype == 5)
                            {
                                unitarray[i].aframe = 60;
                            }

                            if (unitarray[i].shiptype == 6) // boss mech
                            {
                                unitarray[i].aframe = 1980;
                                if (unitarray[i].amode == 100)
                                {
                                    unitarray[i].aframe = 950;
                                }
                            }

                            if (unitarray[i].shiptype == 11)
                            {
                                unitarray[i].aframe = 10;
                            }
                        }

                        // An immobilised unit can't turn: its facing goes back to the value from
                        // before the update.
                        if (unitarray[i].immobilised != 0)
                        {
                            unitarray[i].angle = angle;

                        }

                        // Turn gradually towards the new direction
                        if (angle != unitarray[i].angle)
                        {
                            // After each easing step the facing is held for 2 of delta: while
                            // anglechangetime runs, the newly chosen facing is discarded and the
                            // old one kept.
                            if (unitarray[i].anglechangetime > 0)
                            {
                                unitarray[i].anglechangetime -= delta;
                                unitarray[i].angle = angle;
                            }
                            else
                            {
                                // anglechangetime 2 sets the hold before the next easing step.
                                unitarray[i].anglechangetime = 2;
                                dif1 = 1;
                                // dif1 flips the turn direction when the raw difference exceeds
                                // 3.14, so the unit turns the short way across the wrap between 0
                                // and 2π. Infantry turn 25% faster.
                                if (Math.Abs(angle - unitarray[i].angle) > 3.14f)
                                {
                                    dif1 = -1;
                                }
                                if (unitarray[i].shiptype % 10 == 1)
                                {
                                    dif1 *= 1.25f;
                                }
                                cjt1 = Math.Cos(angle);
                                sjt1 = Math.Sin(angle);
                                cjt2 = Math.Cos(unitarray[i].angle);
                                sjt2 = Math.Sin(unitarray[i].angle);

                                // tij is cos(old − new) by the angle-difference identity. Below
                                // 0.95, a gap of more than about 18°, the unit turns by a smoothed
                                // step of 0.125 × dif1 × delta radians from the old facing;
                                // otherwise it keeps the new facing.
                                tij = cjt1 * cjt2 + sjt1 * sjt2;
                                if (tij < 0.95)
                                {
                                    tij1 = 0;
                                    if (unitarray[i].angle > angle)
                                    {
                                        tij1 = 0.125f * dif1 * ship.delta;
                                        // The step is blended with the last call's step by lastd,
                                        // the same smoothing used for movement, and stored in
                                        // lastdangle.
                                        tij1 = lastd * tij1 + (1 - lastd) * unitarray[i].lastdangle;
                                        unitarray[i].angle = angle + tij1;
                                    }
                                    else
                                    {
                                        tij1 = -0.125f * dif1 * ship.delta;
                                        tij1 = lastd * tij1 + (1 - lastd) * unitarray[i].lastdangle;
                                        unitarray[i].angle = angle + tij1;
                                    }
                                    unitarray[i].lastdangle = tij1;
                                    // While turning, firedelay is kept at 3 or more; a shot needs
                                    // firedelay at or below burstcount, so units with a smaller
                                    // burstcount wait for the turn to finish.
                                    if (tij1 != 0)
                                    {
                                        if (unitarray[i].firedelay < 3)
                                        {
                                            unitarray[i].firedelay = 3;
                                        }
                                    }
                                }
                                else
                                {
                                    // Within about 18° the facing keeps its new value and the turn
                                    // smoothing memory is cleared.
                                    unitarray[i].lastdangle = 0;
                                }
                            }
                        }
                    }
                }
                // Just moved?
                if (unitarray[i].x != xo || unitarray[i].z != zo)
                {
                    // imoved records any change of x or z in this call, from pushes or walking;
                    // other units' target searches use it to measure distance to this unit again.
                    unitarray[i].imoved = 1;
                }
                else
                {
                    unitarray[i].imoved = 0;
                }

                if (unitarray[i].hp > 0)
                {
                    if (unitarray[i].shiptype != 3)
                    {
                        // Registers the unit in the cell at its new position, matching the
                        // ClearCell at the top of the loop.
                        SetCell(unitarray[i].x, unitarray[i].z, i);
                    }
                }
                i += 1;
            }

            // Veterans slowly heal once no chaos units are left
            if (c == 0)
            {
                // When no active chaos unit was counted, living player units with more than 10
                // kills and below full health regain 1 hp with chance kills / 10000 per call, e.g.
                // 0.2% for 20 kills, capped at basehp.
                for (j1 = 0; j1 < maxunits; j1++)
                {
                    if (unitarray[j1].kills > 10 && unitarray[j1].race == 1 && unitarray[j1].hp > 0 && unitarray[j1].basehp > unitarray[j1].hp)
                    {
                        if (random.NextDouble() < unitarray[j1].kills / 10000.0)
                        {
                            unitarray[j1].hp += 1;
                            if (unitarray[j1].hp > unitarray[j1].basehp)
                            {
                                unitarray[j1].hp = unitarray[j1].basehp;
                            }
                        }
                    }
                }
            }


            // Highlight selected units
            if (RTSInput.selectedunits != null)
            {
                // Selection is applied after the loop, so the flag is read during the next call's
                // neighbour scan and targeting and cleared as each unit finishes. Entries that are
                // dead or not player units are ignored.
                for (j2 = 0; j2 < RTSInput.selectedunits.Length; j2++)
                {
                    // selectedunits holds slot indices into unitarray.
                    j3 = RTSInput.selectedunits[j2];
                    if (unitarray[j3].hp > 0)
                    {
                        if (unitarray[j3].race == 1)
                        {
                            unitarray[j3].selected = 1;
                        }
                    }
                }
            }

            // A spawn flag left at 0 means no unit did that kind of work in this call, so the
            // matching GameUI indicator is cleared.
            if (spawn1 == 0)
            {
                GameUI.working1 = 0;
            }
            if (spawn2 == 0)
            {
                GameUI.working2 = 0;
            }
        }
    }
}
