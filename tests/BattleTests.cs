using System;
using System.Numerics;
using Raylib_cs;
using Xunit;

[assembly: AssemblyFixture(typeof(game3d.Tests.Game))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace game3d.Tests
{
    // The one game window of this process, started by the program's own start.
    public class Game : IDisposable
    {
        public static int startstate;

        public Game()
        {
            // The constructor runs once for the whole test assembly, so every test shares this one
            // window and Program's static state.
            Raylib.SetTraceLogLevel(TraceLogLevel.Warning); // raylib's info lines would bury the test results in the log
            // init and one frame must run before any test, so the menu is reached and every array
            // is filled before a test reads it.
            Program.init();
            Program.frame();
            // Kept as it stood after that first frame, because later tests change gamestate.
            startstate = Program.gamestate;
        }

        public void Dispose()
        {
            Program.quit();
        }

        // a left click at a point of the 1920x1080 layout, through the main menu's own handling
        public static void clickmenu(int x, int y)
        {
            GameUI.mx = x;
            GameUI.my = y;
            // lpress and lclick together make one press and release in the same frame.
            GameUI.lpress = 1;
            GameUI.lclick = 1;
            Raylib.BeginDrawing();
            Program.mainmenu();
            Raylib.EndDrawing();
        }

        public static void play()
        {
            // inprogress 0 makes Play start a new battle; with 1 it resumes the suspended one.
            Program.gamestate = Program.MENU;
            Program.inprogress = 0;
            clickmenu(GameUI.play_x + 10, GameUI.play_y + 10);
            Raylib.BeginDrawing(); // the battle's first frame times this empty one, not the whole start of the battle
            Raylib.EndDrawing();
        }
    }

    /// <summary>
    /// Each battle test puts gamestate back to MENU at its end, so the next test starts from the
    /// menu.
    /// </summary>
    public class BattleTests
    {
        [Fact]
        public void Start_reaches_the_menu_with_every_init_done()
        {
            Assert.Equal(Program.MENU, Game.startstate);
            Assert.All(Unit.unitarray, u => Assert.NotNull(u));
            Assert.All(ship.shiparray, s => Assert.NotNull(s));
            Assert.All(Building.buildingarray, b => Assert.NotNull(b));
            Assert.NotNull(ship.random);
            Assert.Equal(1, Translation.ready);
        }

        [Fact]
        public void Play_starts_a_battle_in_which_enemies_land_and_units_take_damage()
        {
            Program.substate = 0;
            Game.play();
            Assert.Equal(Program.GROUNDBATTLE, Program.gamestate);
            Program.frame();
            Program.briefingframe = 1141;
            Program.frame();
            Program.wavedelay = 0; // no wait for the first wave: the enemy carrier sends it now
            Program.deploy = 1;
            int landed = 0, damaged = 0;
            // Bounded by game time, not frames; the loop stops early once both a landing and some
            // damage are seen.
            for (float t = 0; t < 10000 && (landed == 0 || damaged == 0); t += Program.delta) // game time, as fast or slow as the machine runs frames
            {
                Program.frame();
                foreach (Unit u in Unit.unitarray)
                {
                    if (u.race == 2 && u.hp > 0) landed = 1;
                    // Only living units count as damaged, so a unit killed outright does not
                    // satisfy it.
                    if (u.hp > 0 && u.hp < u.basehp) damaged = 1;
                }
            }
            Assert.Equal(1, landed);
            Assert.Equal(1, damaged);
        }

        [Fact]
        public void A_scenario_flag_removes_its_enemy_type()
        {
            Program.substate = 1;
            Scenario.scenario_in_play = 1;
            Game.play();
            Assert.Equal(0, Scenario.ms.etank_can_deploy);
            // The first enemy tank found; its hp is raised to full so that only the flag can have
            // removed it on the next frame.
            Unit tank = Array.Find(Unit.unitarray, u => u.race == 2 && u.shiptype == 4);
            tank.hp = tank.basehp;
            Program.frame();
            Assert.True(tank.hp <= 0);
            Assert.Equal(-10000, tank.x);
            // Back to the default battle for the tests after this one.
            Program.substate = 0;
        }

        [Fact]
        public void A_new_battle_places_each_alien_plant_beside_a_tree()
        {
            foreach (alientree t in alientree.alientrees)
            {
                // Every tree starts at one far-off point, so the test passes only if ReInit really
                // places them again.
                t.x = 5000;
                t.z = 5000;
            }
            alientree.ReInit();
            // "Beside" means within 16 on both x and z, a square around the tree.
            alientree[] astray = Array.FindAll(alientree.alientrees, t => !Array.Exists(Grass.grassarray, g => (g.gtype == 3 || g.gtype == 6) && Math.Abs(g.x - t.x) < 16 && Math.Abs(g.z - t.z) < 16));
            Assert.Empty(astray);
        }

        [Fact]
        public void The_fleet_achievement_waits_until_the_enemy_cruiser_is_lost()
        {
            InputTests.newbattle();
            string kept = LocalStorage.getitem("achievement_6");
            int achieved = GameUI.achieved[6];
            // The stored achievement and the in-memory flag are kept and restored, so the test
            // leaves neither changed.
            GameUI.achieved[6] = 0;
            ship[] cruisers = Array.FindAll(ship.shiparray, s => s.race == 2 && s.shiptype == 1);
            Array.ForEach(cruisers, s => s.hp = s.basehp);
            Program.frame();
            // At full hp the achievement must not be granted yet.
            Assert.Equal(0, GameUI.achieved[6]);
            Array.ForEach(cruisers, s => s.hp = 0);
            Program.frame();
            Assert.Equal(1, GameUI.achieved[6]);
            GameUI.achieved[6] = achieved;
            LocalStorage.setitem("achievement_6", kept);
            Program.gamestate = Program.MENU;
        }

        // an enemy walking east from x,z with nothing to stop it
        static Unit walker(int shiptype, float x, float z)
        {
            // Array.Find returns the first match, so every call with the same shiptype moves the
            // same unit.
            Unit u = Array.Find(Unit.unitarray, v => v.race == 2 && v.shiptype == shiptype);
            u.hp = u.basehp;
            u.amode = 0;
            u.x = x;
            u.z = z;
            u.pos = new Vector3(x, 0, z);
            // The order lies 100 east of the start along the same z.
            u.ordertox = x + 100;
            u.ordertoz = z;
            u.ordertoy = -90;
            u.orderframe = 300;
            u.commanddelay = 0;
            return u;
        }

        [Fact]
        public void Razorwire_and_tank_traps_hold_up_enemies_at_any_of_those_laid_not_only_the_first()
        {
            InputTests.newbattle();
            // the first razorwire and tank trap laid stand far away; the enemies cross later ones
            Obstacle.createobstacle(-400, 0, -400, 1);
            Obstacle.createobstacle(-400, 0, -300, 0);
            Obstacle.createobstacle(400, 0, -400, 1);
            Obstacle.createobstacle(400, 0, -300, 0);
            Unit soldier = walker(1, 400, -400);
            Unit tank = walker(4, 400, -300);
            Program.frame();
            Assert.Equal(1, soldier.clearingobstacles);
            Assert.Equal(1, tank.clearingobstacles);
            foreach (Obstacle o in Obstacle.obstaclearray)
            {
                // Obstacles are removed so later battles do not inherit them.
                o.hp = 0;
            }
            Program.gamestate = Program.MENU;
        }
    }
}
