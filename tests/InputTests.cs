/*
 * Runs whole battle frames with a chosen mouse state and checks the results: click and drag
 * selection, walk orders, camera scrolling and jumps, the space camera, pause, the menu button and
 * the game-over screen. step is the building block: it sets the mouse as readmouse() would and
 * runs Program.battle() inside one drawing frame. jumpto and center are built on step. Each test
 * starts with newbattle and ends with leave, which returns to the menu.
 */
using System;
using System.Numerics;
using Raylib_cs;
using Xunit;

namespace game3d.Tests
{
    // The battle's own frame handling (Program.battle, as frame() runs it after readmouse()) with a given mouse.
    public class InputTests
    {
        // one battle frame with the mouse at screen pixel sx,sy and the given buttons, as readmouse() would set them
        public static void step(float sx, float sy, int lpress = 0, int ldown = 0, int lclick = 0, int rclick = 0)
        {
            Raylib.SetMousePosition((int)sx, (int)sy);
            // Pixel coordinates are mapped to the 1920x1080 layout. With resx 1280 and sx 640,
            // this gives 640 * 1920 / 1280 = 960.
            GameUI.mx = (int)sx * 1920 / Program.resx;
            GameUI.my = (int)sy * 1080 / Program.resy;
            GameUI.lpress = lpress;
            GameUI.ldown = ldown;
            GameUI.lclick = lclick;
            GameUI.rclick = rclick;
            // Both flags are cleared before each frame, so a value of 1 read after step was set
            // during that frame.
            GameUI.NoDeselect = 0;
            GameUI.NoExitToMenu = 0;
            Raylib.BeginDrawing();
            Raylib.ClearBackground(Color.Black);
            Program.battle();
            Raylib.EndDrawing();
        }

        // the camera jumps to look at x,z, as a click on the minimap asks
        public static void jumpto(float x, float z)
        {
            GameUI.cameramoveto = 1;
            GameUI.cameramovetox = x;
            GameUI.cameramovetoz = z;
            Program.camerashake = 0;
            // jumpto only requests the jump; the centre frame that follows is what moves the
            // camera and clears cameramoveto.
            center();
        }

        public static void center()
        {
            step(Program.resx / 2, Program.resy / 2);
        }

        public static void newbattle()
        {
            // substate 0 is the value the first scenario list entry sets, as MenuTests shows. It
            // is reset here so an earlier test's choice does not carry over.
            Program.substate = 0;
            Game.play();
            Program.briefingframe = 0;
            Program.camerashake = 0;
            center();
        }

        static void leave()
        {
            // One plain frame with no buttons runs first; the battle is then unpaused and marked
            // as not in progress.
            center();
            Program.togglepause = 0;
            Program.inprogress = 0;
            Program.gamestate = Program.MENU;
        }

        [Fact]
        public void A_click_selects_a_player_unit_a_drag_selects_several_and_a_right_click_orders_a_walk_there()
        {
            newbattle();
            Unit u = Array.Find(Unit.unitarray, v => v.race == 1 && v.hp > 0 && v.shiptype == 1);
            int id = Array.IndexOf(Unit.unitarray, u);
            jumpto(u.x, u.z);
            Camera3D cam = Program.audiocamera;
            Vector2 s = Raylib.GetWorldToScreen(u.pos, cam);
            // Clicks 25 pixels above the unit's ground point, with press, held and click all in
            // one frame. That unit must end up as the only one selected.
            step(s.X, s.Y - 25, 1, 1, 1);
            Assert.Equal(new[] { id }, RTSInput.selectedunits);

            Vector3 to = new Vector3(u.x + 60, 0, u.z + 60);
            Vector2 ts = Raylib.GetWorldToScreen(to, cam);
            step(ts.X, ts.Y, rclick: 1);
            // The order may land within 5 of the target, since step truncates the projected pixel
            // to an int.
            Assert.InRange(u.ordertox, to.X - 5, to.X + 5);
            Assert.InRange(u.ordertoz, to.Z - 5, to.Z + 5);
            Assert.Equal(GameUI.TARGETMOVE, GameUI.targettype);
            float before = Vector2.Distance(new Vector2(u.x, u.z), new Vector2(to.X, to.Z));
            Raylib.BeginDrawing(); // the walk's first frame times this empty one, not the right click's slow frame (seconds under qemu)
            Raylib.EndDrawing();
            for (int f = 0; f < 30; f++)
            {
                center();
            }
            // After 30 frames, the unit must be more than 5 closer to the target than it was when
            // ordered.
            Assert.True(Vector2.Distance(new Vector2(u.x, u.z), new Vector2(to.X, to.Z)) < before - 5);

            // A drag: move to the top-left area, press, hold while moving to the opposite corner,
            // then release there. More than one unit must be boxed, and all of them must be the
            // player's.
            step(20, 20);
            step(20, 20, 1, 1);
            step(Program.resx - 20, Program.resy - 20, 0, 1);
            step(Program.resx - 20, Program.resy - 20, 0, 0, 1);
            Assert.True(RTSInput.selectedunits.Length > 1);
            Assert.All(RTSInput.selectedunits, i => Assert.Equal(1, Unit.unitarray[i].race));
            leave();
        }

        [Fact]
        public void The_camera_scrolls_at_a_screen_edge_unless_over_the_hud_and_jumps_where_the_minimap_asks()
        {
            newbattle();
            jumpto(0, -60); // well inside the camera's clamp, wherever the test before left it
            Vector3 t = Program.camtarget;
            Program.camerashake = 0;
            // With the mouse on the left edge, the test expects both x and z of the target to
            // fall.
            step(0, Program.resy / 2);
            Assert.True(Program.camtarget.X < t.X && Program.camtarget.Z < t.Z);
            // The camera target and explosion.campos must follow camtarget within the same frame.
            Assert.Equal(Program.camtarget, Program.audiocamera.Target);
            Assert.Equal(Program.audiocamera.Position, explosion.campos);
            t = Program.camtarget;
            // step never resets NoMoveCam, so it stays set for the next frame, which must not
            // scroll.
            GameUI.NoMoveCam = 1;
            step(0, Program.resy / 2);
            Assert.Equal(t, Program.camtarget);
            jumpto(100, -200);
            // The jump sets the target exactly, at height 0.
            Assert.Equal(new Vector3(100, 0, -200), Program.audiocamera.Target);
            Assert.Equal(0, GameUI.cameramoveto);
            leave();
        }

        [Fact]
        public void In_space_the_camera_follows_the_followed_ship_and_the_ground_keeps_fighting()
        {
            newbattle();
            Program.gamestate = Program.SPACEBATTLE;
            ship s = ship.shiparray[Program.followi];
            // This is the followed ship's drawn position: its coordinates times scale.
            Vector3 at = new Vector3(s.x, s.y, s.z) * s.scale;
            int uframe = Unit.uframe;
            Program.camerashake = 0;
            center();
            Assert.Equal(at, Program.audiocamera.Target);
            // The ground simulation keeps stepping while the space view is shown.
            Assert.True(Unit.uframe > uframe);
            Program.gamestate = Program.GROUNDBATTLE;
            Program.camerashake = 0;
            center();
            Assert.Equal(Program.camtarget, Program.audiocamera.Target);
            leave();
        }

        [Fact]
        public void Pause_stops_the_simulation_and_unpause_resumes_it()
        {
            newbattle();
            Program.togglepause = 1;
            // One paused frame runs before the values are read, so the readings start from a
            // paused state.
            center();
            double frame = ship.frame;
            int uframe = Unit.uframe;
            long ms = Program.gametimer.ElapsedMilliseconds;
            for (int f = 0; f < 3; f++)
            {
                center();
            }
            Assert.Equal(frame, ship.frame);
            Assert.Equal(uframe, Unit.uframe);
            // The game timer is stopped while paused, so its elapsed milliseconds do not change.
            Assert.Equal(ms, Program.gametimer.ElapsedMilliseconds);
            Program.togglepause = 0;
            center();
            Assert.True(ship.frame > frame);
            Assert.True(Unit.uframe > uframe);
            Assert.True(Program.gametimer.IsRunning);
            leave();
        }

        [Fact]
        public void The_menu_button_suspends_the_battle_and_play_resumes_the_same_one()
        {
            newbattle();
            // A point inside the Menu button, converted from layout coordinates to screen pixels.
            int bx = GameUI.RescaleX(GameUI.menu_x + 10), by = GameUI.RescaleY(GameUI.menu_y2 + 50);
            // pressed on the button, dragged into a selection box and released back on it: no exit
            step(bx, by);
            step(bx, by, 1, 1);
            step(bx - 300, by + 300, 0, 1);
            step(bx, by, 0, 0, 1);
            // The release landed on the button, but the press became a drag, so the exit is
            // blocked for that frame.
            Assert.Equal(1, GameUI.NoExitToMenu);
            Assert.Equal(Program.GROUNDBATTLE, Program.gamestate);

            // A press and release on the button in one frame exits to the menu. The battle stays
            // in progress and its timer stops.
            step(bx, by, 1, 1, 1);
            Assert.Equal(Program.MENU, Program.gamestate);
            Assert.Equal(1, Program.inprogress);
            Assert.False(Program.gametimer.IsRunning);
            float z = ship.shiparray[0].z;
            long ms = Program.gametimer.ElapsedMilliseconds;
            Game.clickmenu(GameUI.play_x + 10, GameUI.play_y + 10);
            Assert.Equal(Program.GROUNDBATTLE, Program.gamestate);
            // Play resumes the battle rather than restarting it: the first ship has not moved and
            // the timer has not gone back.
            Assert.Equal(z, ship.shiparray[0].z);
            Assert.True(Program.gametimer.ElapsedMilliseconds >= ms);
            Assert.True(Program.gametimer.IsRunning);
            leave();
        }

        [Fact]
        public void Losing_the_base_and_units_ends_the_battle_stores_a_higher_score_and_shows_the_casualties()
        {
            newbattle();
            string oldhigh = LocalStorage.getitem("highscore");
            // The score is set far above the stored high score, so the end of the battle must
            // replace it.
            Scoring.score = Scoring.highscore + 100000000;
            Unit hero = Array.Find(Unit.unitarray, v => v.race == 1 && v.hp > 0 && v.shiptype == 1);
            hero.kills = 7;
            hero.name = "Hero";
            // The casualty list is expected to hold the rank and name joined by a space.
            string name = hero.rank + " Hero";
            foreach (Building b in Building.buildingarray)
            {
                b.hp = 0;
            }
            foreach (Unit v in Unit.unitarray)
            {
                // Dropships are left alive; every building and every other player unit is killed.
                if (v.race == 1 && v.shiptype != 3)
                {
                    v.hp = 0;
                }
            }
            center();
            Assert.True(GameUI.gameovertime > 0);
            Assert.StartsWith("Survived ", GameUI.survivaltime);
            Assert.Equal(Scoring.score, Scoring.highscore);
            Assert.Equal(Scoring.highscore.ToString(), LocalStorage.getitem("highscore"));
            int i = Array.IndexOf(Namelist.casualtylist, name);
            Assert.Equal(7, Namelist.casualtykills[i]);

            Raylib.BeginDrawing();
            Raylib.ClearBackground(Color.Black);
            Program.battle();
            // Flushes the batched drawing so the captured image holds the casualty text.
            Rlgl.DrawRenderBatchActive();
            Image img = Raylib.LoadImageFromScreen();
            Raylib.EndDrawing();
            int lit = 0;
            // Counts bright-red pixels in a 280 by 20 box of the layout at the casualty list's
            // position. Any lit pixel means text was drawn there.
            for (int x = GameUI.RescaleX(GameUI.casualtylist_x); x < GameUI.RescaleX(GameUI.casualtylist_x + 280); x++)
            {
                for (int y = GameUI.RescaleY(GameUI.casualtylist_y); y < GameUI.RescaleY(GameUI.casualtylist_y + 20); y++)
                {
                    lit += Raylib.GetImageColor(img, x, y).R > 100 ? 1 : 0;
                }
            }
            Raylib.UnloadImage(img);
            Assert.True(lit > 0);

            // A click on the game-over screen returns to the menu with no battle in progress.
            step(Program.resx / 2, Program.resy / 2, 1, 1, 1);
            Assert.Equal(Program.MENU, Program.gamestate);
            Assert.Equal(0, Program.inprogress);
            // The old stored high score is put back and written out.
            LocalStorage.setitem("highscore", oldhigh);
            LocalStorage.finalise();
            leave();
        }
    }
}
