/*
 * Drives the command panel of a selected building or soldier and checks what its buttons do:
 * training infantry, build upgrades, airstrikes, engineer work and promotion. clickpanel calls
 * GameUI.handlepanel directly with layout coordinates, while selectbuilding and some clicks go
 * through full battle frames via InputTests.step. freesoldier finds leaderless soldiers of
 * soldiertype 0, and leave clears every selection and returns to the menu.
 */
using System;
using System.Numerics;
using Raylib_cs;
using Xunit;

namespace game3d.Tests
{
    // The command panel of a selected building or selected soldiers, through GameUI.handlepanel as Program.battle calls it.
    public class PanelTests
    {
        // a left click at a point of the 1920x1080 layout, handled by the command panel
        static void clickpanel(int x, int y)
        {
            // Coordinates are layout units with no screen scaling, placed 10 inside the button's
            // corner.
            GameUI.mx = x + 10;
            GameUI.my = y + 10;
            // Press and click arrive in the same frame.
            GameUI.lpress = 1;
            GameUI.lclick = 1;
            Raylib.BeginDrawing();
            GameUI.handlepanel();
            Raylib.EndDrawing();
            // Both are cleared afterwards so a later frame does not see the same click again.
            GameUI.lpress = 0;
            GameUI.lclick = 0;
        }

        // a left click at the building's base, through the battle's own frame handling
        static void selectbuilding(int i)
        {
            Building b = Building.buildingarray[i];
            InputTests.jumpto(b.x, b.z);
            // a unit of yours takes a click before a building does: those standing at its base step aside
            foreach (Unit u in Unit.unitarray)
            {
                // Player units within 100 of the building on both x and z are moved 150 to its
                // side.
                if (u.race == 1 && u.hp > 0 && Math.Abs(u.x - b.x) < 100 && Math.Abs(u.z - b.z) < 100)
                {
                    u.x = b.x + 150;
                }
            }
            Vector2 s = Raylib.GetWorldToScreen(new Vector3(b.x, b.y, b.z), Program.audiocamera);
            InputTests.step(s.X, s.Y, 1, 1, 1);
            // Selecting the building must leave no unit selection.
            Assert.Equal(1, b.selected);
            Assert.Null(RTSInput.selectedunits);
        }

        static void leave()
        {
            RTSInput.selectedunits = null;
            foreach (Building b in Building.buildingarray)
            {
                b.selected = 0;
            }
            Program.gamestate = Program.MENU;
            Program.inprogress = 0;
        }

        static int freesoldier(int other)
        {
            for (int i = 0; i < Unit.maxunits; i++)
            {
                Unit u = Unit.unitarray[i];
                // Returns the first living player unit of shiptype 1 and soldiertype 0 with no
                // leader. It skips index other, so two calls can return two different soldiers,
                // and it returns -1 when none qualifies.
                if (u.race == 1 && u.hp > 0 && u.shiptype == 1 && u.soldiertype == 0 && u.leader == -1 && i != other)
                {
                    return i;
                }
            }
            return -1;
        }

        [Fact]
        public void Infantry_queued_at_the_barracks_is_trained_after_its_build_time_while_the_barracks_stands()
        {
            InputTests.newbattle();
            selectbuilding(Building.BARRACKS);
            // The first dead player infantry entry is where the trained soldier is expected to
            // appear.
            int slot = Array.FindIndex(Unit.unitarray, u => u.race == 1 && u.hp <= 0 && u.shiptype == 1);
            clickpanel(GameUI.bi_x, GameUI.bi_y);
            Assert.Equal(1, GameUI.buildinfantry);
            // Runs up to 2000 frames, stopping as soon as that entry comes alive.
            for (int f = 0; f < 2000 && Unit.unitarray[slot].hp <= 0; f++)
            {
                Program.frame();
            }
            Assert.True(Unit.unitarray[slot].hp > 0);
            Assert.Equal(0, GameUI.buildinfantry);

            // the Build Rate upgrade speeds it up; a destroyed barracks stops it
            Program.delta = 1;
            GameUI.buildinfantry = 1;
            GameUI.doupgrade();
            float plain = GameUI.infantrybuild;
            // infantrybuild is zeroed before each call so that each reading is that call's own
            // progress.
            GameUI.infantrybuild = 0;
            GameUI.upgradelevel[GameUI.upgrade_build_rate] = 5;
            GameUI.doupgrade();
            Assert.True(GameUI.infantrybuild > plain);
            GameUI.infantrybuild = 0;
            Building.buildingarray[Building.BARRACKS].hp = 0;
            GameUI.doupgrade();
            // With the barracks destroyed, no training progress is made.
            Assert.Equal(0, GameUI.infantrybuild);
            Building.buildingarray[Building.BARRACKS].hp = Building.buildingarray[Building.BARRACKS].basehp;
            // Barracks hit points and upgrade levels are put back for later tests.
            GameUI.resetupgrades();
            leave();
        }

        [Fact]
        public void After_a_click_that_a_panel_button_takes_the_next_click_drags_no_box_from_that_button()
        {
            InputTests.newbattle();
            selectbuilding(Building.BARRACKS);
            Building b = Building.buildingarray[Building.BARRACKS];
            Vector2 at = Raylib.GetWorldToScreen(new Vector3(b.x, b.y, b.z), Program.audiocamera);
            Vector2 button = new Vector2(GameUI.RescaleX(GameUI.bi_x + 10), GameUI.RescaleY(GameUI.bi_y + 10));
            // a soldier of yours stands on screen between the Infantry button and the barracks' base
            Vector2 between = (at + button) / 2;
            Unit u = Unit.unitarray[freesoldier(-1)];
            // The soldier is placed at the ground point under that screen midpoint.
            u.x = RTSInput.ScreenToWorldX(Program.audiocamera, between.X, between.Y);
            u.z = RTSInput.ScreenToWorldZ(Program.audiocamera, between.X, between.Y);
            // Move, press and release on the Infantry button queue training.
            InputTests.step(button.X, button.Y);
            InputTests.step(button.X, button.Y, 1, 1);
            InputTests.step(button.X, button.Y, 0, 0, 1);
            Assert.Equal(1, GameUI.buildinfantry);
            // A click on the barracks must then select no units and leave the barracks selected.
            InputTests.step(at.X, at.Y);
            InputTests.step(at.X, at.Y, 1, 1);
            InputTests.step(at.X, at.Y, 0, 0, 1);
            Assert.Null(RTSInput.selectedunits);
            Assert.Equal(1, b.selected);
            leave();
        }

        [Fact]
        public void An_airstrike_is_refused_while_isairstrikeallowed_says_no()
        {
            InputTests.newbattle();
            selectbuilding(Building.AIRTRAFFICCONTROL);
            // The search starts at index 1, and the first player ship of shiptype 2 from there is
            // the fighter checked.
            int fighter = Array.FindIndex(ship.shiparray, 1, s => s.race == 1 && s.shiptype == 2);
            ship.shiparray[fighter].hp = ship.shiparray[fighter].basehp;
            GameUI.requestdropship = 1;
            // While a dropship is requested, airstrikes are refused. The button must start none
            // and leave the fighter alive.
            Assert.Equal(0, GameUI.isairstrikeallowed());
            clickpanel(GameUI.ar_x, GameUI.ar_y);
            Assert.All(flyby.airstrike, a => Assert.Equal(0, a));
            Assert.True(ship.shiparray[fighter].hp > 0);

            GameUI.requestdropship = 0;
            clickpanel(GameUI.ar_x, GameUI.ar_y);
            // Once airstrikes are allowed, the click is expected to set airstrike entry 3.
            Assert.Equal(1, flyby.airstrike[3]);
            leave();
        }

        [Fact]
        public void An_engineer_set_to_lay_razorwire_leaves_an_obstacle()
        {
            Game.play();
            int k = freesoldier(-1);
            Unit.unitarray[k].soldiertype = 2;
            RTSInput.selectedunits = new int[] { k };
            clickpanel(GameUI.wk1_x, GameUI.wk1_y);
            Assert.Equal(1, Unit.unitarray[k].worktype);
            // The wk1 button sets worktype 1 and starts the work.
            Assert.True(Unit.unitarray[k].working > 0);
            // Records which obstacles were already standing, so only a newly laid one counts.
            bool[] before = Array.ConvertAll(Obstacle.obstaclearray, o => o.hp > 0);
            int laid = -1;
            for (int f = 0; f < 2000 && laid == -1; f++)
            {
                Program.frame();
                for (int o = 0; o < before.Length; o++)
                {
                    if (Obstacle.obstaclearray[o].hp > 0 && Obstacle.obstaclearray[o].razorwire == 1 && !before[o])
                    {
                        laid = o;
                    }
                }
            }
            Assert.NotEqual(-1, laid);
            // The new razorwire must lie within 100 on x of the point the engineer was sent to
            // work at.
            Assert.True(Math.Abs(Obstacle.obstaclearray[laid].x - Unit.unitarray[k].workx) < 100);
            // The obstacle is removed so later tests start without it.
            Obstacle.obstaclearray[laid].hp = 0;
            leave();
        }

        [Fact]
        public void Promoting_a_soldier_makes_him_a_sergeant_leading_the_soldiers_near_him()
        {
            Game.play();
            int k = freesoldier(-1);
            int j = freesoldier(k);
            // j is placed 5 units from k, and pos is set to match x and z for both.
            Unit.unitarray[j].x = Unit.unitarray[k].x + 5;
            Unit.unitarray[j].z = Unit.unitarray[k].z;
            Unit.unitarray[j].pos = new Vector3(Unit.unitarray[j].x, 0, Unit.unitarray[j].z);
            Unit.unitarray[k].pos = new Vector3(Unit.unitarray[k].x, 0, Unit.unitarray[k].z);
            RTSInput.selectedunits = new int[] { k };
            // pressed and released on Sergeant in battle frames, where the Menu button lay before it moved to menu_y2
            InputTests.step(GameUI.RescaleX(1700), GameUI.RescaleY(850), 1, 1);
            InputTests.step(GameUI.RescaleX(1700), GameUI.RescaleY(850), 0, 0, 1);
            Assert.Equal(Program.GROUNDBATTLE, Program.gamestate);
            Assert.Equal(3, Unit.unitarray[k].soldiertype);
            Assert.Equal("Sgt.", Unit.unitarray[k].rank);
            // The soldier beside him joins his squad.
            Assert.Equal(k, Unit.unitarray[j].leader);

            // with only the soldier beside him left in his squad, the rest of your soldiers gather round him: he takes in no more than a squad's size
            foreach (Unit u in Unit.unitarray)
            {
                if (u.race == 1 && u.hp > 0 && u.soldiertype >= 0 && (u.leader == -1 || u.leader == k) && u != Unit.unitarray[k] && u != Unit.unitarray[j])
                {
                    u.leader = -1;
                    u.pos = Unit.unitarray[k].pos;
                }
            }
            Unit.updatesquad(k);
            // The squad must hold at least two and no more than 5 plus his level.
            Assert.InRange(Array.FindAll(Unit.unitarray, u => u.race == 1 && u.hp > 0 && u.leader == k && u.soldiertype >= 0).Length, 2, 5 + Unit.unitarray[k].level);

            // no medic before the Medical research is released (the first battle's start alone can take a minute under qemu)
            Program.gametimer.Restart();
            // The restarted timer reads near zero, so this research is not yet released.
            Assert.Equal(0, Program.IsReleased(1, 5, Program.gametimer.ElapsedMilliseconds));
            RTSInput.selectedunits = new int[] { j };
            clickpanel(GameUI.medic_x, GameUI.medic_y);
            // The Medic button is refused, so j stays soldiertype 0.
            Assert.Equal(0, Unit.unitarray[j].soldiertype);
            leave();
        }
    }
}
