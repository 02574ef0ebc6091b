/*
 * Checks what the battle frame puts on screen. A test cube model is swapped onto a unit, a
 * building or a ship, one battle frame is drawn and captured, and the pixel under the object's
 * projected position is read. A living object must light that pixel and a dead one must leave it
 * dark. Each test restores the model and hit points it changed, and a separate check confirms that
 * smoke sorts farthest first by camera distance.
 */
using System;
using System.IO;
using System.Numerics;
using Raylib_cs;
using Xunit;

namespace game3d.Tests
{
    public class DrawTests
    {
        // a cube of half-size 20, written by the test: no art ships
        static Model cube()
        {
            string path = Path.Combine(Path.GetTempPath(), "drawtests_cube.obj");
            string obj = "";
            for (int i = 0; i < 8; i++)
            {
                // Each bit of i picks the sign of one coordinate: bit 0 for x, bit 1 for y and bit
                // 2 for z. So i = 5 (binary 101) writes "v 20 -20 20".
                obj += "v " + ((i & 1) != 0 ? 20 : -20) + " " + ((i & 2) != 0 ? 20 : -20) + " " + ((i & 4) != 0 ? 20 : -20) + "\n";
            }
            // One texture coordinate and six normals, one for each face in the order of faces
            // below, so face f uses normal f + 1.
            obj += "vt 0 0\nvn 0 0 -1\nvn 0 0 1\nvn 0 -1 0\nvn 0 1 0\nvn -1 0 0\nvn 1 0 0\n";
            // OBJ indices start at 1, so "1 3 4 2" is vertices 0, 2, 3 and 1. These are the four
            // with z = -20, matching the first normal 0 0 -1.
            string[] faces = { "1 3 4 2", "5 6 8 7", "1 2 6 5", "3 7 8 4", "1 5 7 3", "2 4 8 6" };
            for (int f = 0; f < 6; f++)
            {
                string[] v = faces[f].Split(' ');
                string n = "/1/" + (f + 1);
                // Each quad is split into two triangles that share its first and third corners: v0
                // v1 v2 and v0 v2 v3.
                obj += "f " + v[0] + n + " " + v[1] + n + " " + v[2] + n + "\nf " + v[0] + n + " " + v[2] + n + " " + v[3] + n + "\n";
            }
            File.WriteAllText(path, obj);
            return Raylib.LoadModel(path);
        }

        // one battle frame as frame() draws it; 1 when the pixel at the projected point is lit
        static int drawnat(Func<Vector3> where)
        {
            Raylib.BeginDrawing();
            Raylib.ClearBackground(Color.Black);
            Program.battle();
            // The screen is captured before EndDrawing, so the frame just drawn is the one read.
            Image img = Raylib.LoadImageFromScreen();
            Raylib.EndDrawing();
            Vector2 p = Raylib.GetWorldToScreen(where(), Program.audiocamera);
            // The projected point is scaled from the screen's size to the captured image's size.
            // The cast applies to p.X alone, so with p.X = 400.7, an image 1600 wide and a screen
            // 800 wide, the column is 400 * 1600 / 800 = 800.
            Color c = Raylib.GetImageColor(img, (int)p.X * img.Width / Raylib.GetScreenWidth(), (int)p.Y * img.Height / Raylib.GetScreenHeight());
            Raylib.UnloadImage(img);
            // Only a near-white pixel counts as lit: every channel must exceed 200.
            return c.R > 200 && c.G > 200 && c.B > 200 ? 1 : 0;
        }

        [Fact]
        public void Smoke_is_drawn_far_to_near_whatever_order_it_comes_in()
        {
            smoke[] neartofar = new smoke[5];
            for (int i = 0; i < neartofar.Length; i++)
            {
                neartofar[i] = new smoke();
                neartofar[i].emitter_y = 0;
                neartofar[i].camdist = 10 * (i + 1);
            }
            // The input runs nearest first (10 to 50), and the sort must return it farthest first.
            Assert.Equal(new float[] { 50, 40, 30, 20, 10 }, Array.ConvertAll(smoke.QuickSort(neartofar), e => e.camdist));
        }

        [Fact]
        public void A_living_unit_and_building_are_drawn_where_they_stand_and_dead_ones_are_not()
        {
            Game.play();
            Program.briefingframe = 0;
            Model m = cube();

            Unit tank = Array.Find(Unit.unitarray, u => u.race == 1 && u.shiptype == 2);
            Model kept = tank.model[0];
            float hp = tank.hp;
            tank.model[0] = m;
            // hp is raised to basehp so the tank counts as living; jumpto then runs a frame that
            // points the camera at it before the check.
            tank.hp = tank.basehp;
            tank.x = 0;
            tank.z = -60;
            InputTests.jumpto(tank.x, tank.z);
            Func<Vector3> tankat = () => new Vector3(tank.x, tank.y + tank.offy, tank.z);
            Assert.Equal(1, drawnat(tankat));
            tank.hp = 0;
            // With hp at 0, the same spot must stay dark.
            Assert.Equal(0, drawnat(tankat));
            tank.model[0] = kept;
            tank.hp = hp;

            Unit dropship = Array.Find(Unit.unitarray, u => u.race == 1 && u.shiptype == 3);
            kept = dropship.model[0];
            hp = dropship.hp;
            dropship.model[0] = m;
            dropship.hp = dropship.basehp;
            dropship.x = 60;
            dropship.z = -60;
            InputTests.jumpto(dropship.x, dropship.z);
            dropship.aframe = 4100; // a long flight: past the last of its frames
            dropship.ordertoy = -90; // still flying: off the scene, as when its cargo is dropped
            dropship.ordertox = 3000;
            dropship.ordertoz = dropship.z;
            // Only the living, still-flying dropship is checked, and it must be drawn at its own
            // position.
            Assert.Equal(1, drawnat(() => new Vector3(dropship.x, dropship.y + dropship.offy, dropship.z)));
            dropship.model[0] = kept;
            dropship.hp = hp;

            Building b = Building.buildingarray[1];
            kept = b.model;
            b.model = m;
            InputTests.jumpto(b.x, b.z);
            Func<Vector3> buildingat = () => new Vector3(b.x, b.y, b.z);
            Assert.Equal(1, drawnat(buildingat));
            b.hp = 0;
            Assert.Equal(0, drawnat(buildingat));
            b.model = kept;
            // When restoring, both hp and ohp are set back to basehp.
            b.hp = b.basehp;
            b.ohp = b.basehp;

            Raylib.UnloadModel(m);
            Program.gamestate = Program.MENU;
        }

        [Fact]
        public void A_living_ship_is_drawn_in_space_and_a_dead_one_is_not()
        {
            Game.play();
            Program.briefingframe = 0;
            Program.gamestate = Program.SPACEBATTLE;
            Model m = cube();
            Program.followi = 0; // the space camera follows it
            Program.camerashake = 0;
            ship s = ship.shiparray[0];
            Model kept = s.model;
            s.model = m;
            s.hp = s.basehp;
            s.x = 0;
            s.y = 0;
            // z is divided by scale because the drawn position is the ship's coordinates times
            // scale, which puts the ship at -60 like the ground tests.
            s.z = -60 / s.scale;
            s.vx = 1; // a heading off the z axis: rotationmatrix is flat for a ship flying straight along z
            s.vy = 1;
            s.vz = 1;
            Func<Vector3> shipat = () => new Vector3(s.x * s.scale, s.y * s.scale, s.z * s.scale);
            Assert.Equal(1, drawnat(shipat));
            s.hp = 0;
            Assert.Equal(0, drawnat(shipat));
            s.model = kept;
            s.hp = s.basehp;

            Raylib.UnloadModel(m);
            Program.gamestate = Program.MENU;
        }
    }
}
