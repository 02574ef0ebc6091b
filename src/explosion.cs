/*
 * Manages a fixed pool of 800 explosion and smoke effects. initexplosions loads eight texture,
 * model and shader sets into slots 0-7, and every later slot shares the set of slot i % 8; residue
 * 7 is kept for smoke and the other residues for fire. The create methods claim idle slots
 * (animframe below -12 or above 63) and set position, size and a start frame. updateexplosions
 * advances frames and camera distances each tick and retires finished slots to -100. drawall
 * renders live frames of the 8x8 sheet either as billboards or through drawshaded, which sorts
 * them by distance.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using Raylib_cs;
using static Raylib_cs.Raylib;
using static Raylib_cs.Rlgl;
using static Raylib_cs.Raymath;
using System.Security.Cryptography;

namespace game3d
{
	/// <summary>
	/// One pooled effect; per-slot state lives in instance fields, while the pool, its limits and
	/// the draw order are static and shared by every slot.
	/// </summary>
	class explosion
	{

		/// <summary>
		/// When nonzero, createexplosion claims one slot with no tripling and no jitter, flags it
		/// isrocket and takes a further fifth of its size; the value is read at call time.
		/// </summary>
		public static int ISROCKET = 0;
		/// <summary>
		/// Selects the draw path in drawall and whether initexplosions loads models and shaders;
		/// the diffuse and noise textures are loaded in both cases.
		/// </summary>
		public static int useshader = 1;//if 0 then you dont need to load any textures or use shaders

		public static int maxexplosions = 800;
		/// <summary>
		/// Highest slot index ever claimed; updateexplosions scans only up to and including it, so
		/// every create path raises it when it fills a higher slot.
		/// </summary>
		public static int maxcreated = 0;
		/// <summary>
		/// Adaptive cap on slot indices the create methods will search; createexplosion raises it
		/// by one per call while the frame rate is near target, up to maxexplosions.
		/// </summary>
		public static int fpsmaxexplosions = maxexplosions;

		/// <summary>
		/// Sort key for QuickSort, refreshed by updateexplosions: fire slots measure from epos,
		/// smoke slots from their drifting x, y, z.
		/// </summary>
		public float camdist = 0.0f;
		public Vector3 epos;
		/// <summary>
		/// Reset to 0 at the start of each updateexplosions pass and set to 1 if any slot was
		/// active during it.
		/// </summary>
		public static int changed = 0;
		public static Vector3 campos;

		/// <summary>
		/// The pool itself; the residue i % 8 picks the shared texture, model and shader, and
		/// residue 7 marks a smoke slot.
		/// </summary>
		public static explosion[] explosionarray = new explosion[maxexplosions];
		/// <summary>
		/// Every slot index, grouped by residue (0, 8, 16, ... then 1, 9, ...); drawshaded filters
		/// and sorts it each frame.
		/// </summary>
		public static int[] orderarray = new int[maxexplosions];

		/// <summary>
		/// Used only for the slot count in createexplosion; the other random draws use ship.random.
		/// </summary>
		public static Random random;

		public static float delta = 1.0f;

		public explosion()
		{
		}

		public int onground = 0;

		/// <summary>
		/// Last fire slot retired by updateexplosions; createexplosiononground starts its search
		/// there, and -1 means start from 0.
		/// </summary>
		public static int nextfreeexplosion = -1;

		public int offscreen = 0;

		public Texture2D diffuse, noisetex;
		public Model model;
		public Shader shader;

		/// <summary>
		/// For smoke slots: 0 is idle, 1-1799 is active and counts updates spent on frame 0, and
		/// reaching 1800 frees the slot.
		/// </summary>
		public int issmoke = 0;

		public float x, y, z;
		public int sectorx, sectorz;

		public Matrix4x4 transform;
		public int transformset = 0;

		/// <summary>
		/// Multiplies the position at draw time: 1 for ground effects, 0.1 for createexplosion.
		/// </summary>
		public float scale;
		/// <summary>
		/// Both draw paths render the effect with an edge length of 4 * size.
		/// </summary>
		public float size;

		/// <summary>
		/// Frames 0-63 are drawn; negative values are a start delay that updates count up, -100
		/// marks an idle slot, and anything below -12 or above 63 counts as free.
		/// </summary>
		public float animframe;

		public int isrocket = 0;

		public int inspace = 0;

		/// <summary>
		/// Shader uniform locations looked up for slots 0-7 and copied to the slots that share
		/// their shader.
		/// </summary>
		public int shadertex0, shadertex1, shaderframe, grey;

		public int modelMatrix, projectionMatrix, viewMatrix;

		/// <summary>
		/// Returns an ordering of slot indices with camdist descending, so the farthest entry is
		/// drawn first. Entries with a negative frame or inspace set always fall to the lower side
		/// of a split, whatever their distance. Example: distances 5, 10, 2 fail the order check;
		/// the pivot is the middle entry (10), both others go to less, which is already ordered,
		/// and the result is 10, 5, 2.
		/// </summary>
		public static int[] QuickSort(int[] inarray)
		{
			if (inarray.Length <= 1)
			{
				return inarray;//nothing to sort
			}
			// Looks for any rise from one entry to the next; if there is none the array is already
			// in order and recursion stops, which also ends recursion on runs of equal distances.
			int needssorting = 0;
			for (int i = 1; i < inarray.Length; i++)
			{
				if (explosionarray[inarray[i]].camdist > explosionarray[inarray[i - 1]].camdist)
				{
					needssorting = 1;// the list is not sorted

					break;
				}
			}
			if (needssorting == 0)
			{
				return inarray;
			}
            // The middle entry is the pivot; it is placed between the halves without being tested
            // against the frame or inspace rules.
            int pivotIndex = inarray.Length / 2;
            float pivot = explosionarray[inarray[pivotIndex]].camdist;

            // arrays to hold the subarrays
            int gcounter = 0;
			int lcounter = 0;

			for (int i = 0; i < inarray.Length; i++)
			{
				if (i == pivotIndex)
				{
					continue;
				}
				else
				{
					if ((explosionarray[inarray[i]].camdist > pivot) && (explosionarray[inarray[i]].animframe >= 0) && (explosionarray[inarray[i]].inspace == 0))
					{
						gcounter++;
					}

					// Exact complement of the test above, so every non-pivot entry lands in
					// exactly one half.
					if ( (explosionarray[inarray[i]].camdist <= pivot) || (explosionarray[inarray[i]].animframe < 0) || (explosionarray[inarray[i]].inspace != 0))
					{
						if (!(i == pivotIndex))
						{

							lcounter++;
						}
					}
				}
			}

			int[] greater;
			int[] less;

			greater = new int[gcounter];
			less = new int[lcounter];

			int c = 0;
			if (gcounter > 0)
			{
				for (int i = 0; i < inarray.Length; i++)
				{
					if ((explosionarray[inarray[i]].camdist > pivot) && (i != pivotIndex) && (explosionarray[inarray[i]].animframe >= 0) && (explosionarray[inarray[i]].inspace == 0))
					{
						greater[c] = inarray[i];
						c++;
					}
				}
				greater = QuickSort(greater);
			}
			if (lcounter > 0)
			{
				c = 0;
				for (int i = 0; i < inarray.Length; i++)
				{
					if (( (explosionarray[inarray[i]].camdist <= pivot) || (explosionarray[inarray[i]].animframe < 0) || (explosionarray[inarray[i]].inspace != 0))
						&& (!(i == pivotIndex)) )
					{

						less[c] = inarray[i];
						c++;
					}
				}
				less = QuickSort(less);
			}

			int[] tmp;

			// The result is greater, then the pivot at index gcounter, then less; c is reset at
			// the pivot so it starts indexing less from 0.
			tmp = new int[1 + gcounter + lcounter];

			c = 0;

			for (int i = 0; i < tmp.Length; i++)
			{
				if (i < gcounter)
				{
					tmp[i] = greater[c];
					c++;
				}
				if (i == gcounter)
				{
					tmp[i] = inarray[pivotIndex];
					c = 0;
				}
				if (i > gcounter)
				{
					tmp[i] = less[c];
					c++;
				}
			}

			return tmp;
		}


		/// <summary>
		/// Spawns one fire slot at a ground impact during a ground battle, and by chance adds
		/// scorch marks, smoke, craters and obstacle damage. When autooptimise is above 2, a call
		/// is dropped if a draw from 0 to targetfps-1 exceeds fps: at a target of 60 and fps of 45,
		/// that is 14 of 60 draws, about 23%.
		/// </summary>
		public static void createexplosiononground( float x, float y, float z, float size)
		{
			// On the intro screen 80% of calls end here.
			if (Program.intromode != 0)
			{
				if (ship.random.Next(0, 100) < 80)
				{
					return;//reduced on title screen for better performance
				}
			}

			if (Program.autooptimise>2)
			{
				int testval = ship.random.Next(0, Program.targetfps);
				if (testval > Program.fps)
				{
					return;
				}
			}


			if (Program.gamestate != Program.GROUNDBATTLE)
			{
				return;
			}

			// 2% of calls leave a scorch mark and a smoke emitter; with potato set, only 30% of
			// those do.
			if (ship.random.NextDouble() < 0.02)
			{
				if ((Program.potato != 0 && ship.random.NextDouble() < 0.3) || (Program.potato == 0)){//turn off to improve performance
					scorchmark.createscorchmark(x, z, 4.0f);
					smoke.createsmokeemitter(x, z);
				}
			}
			// pass gates the crater and obstacle effects: it is cleared for sizes under 1, during
			// orbital bombardment, or when a placed crater already lies within 40 units.
			int pass = 1;
			if (size < 1.0f)
			{
				pass = 0;
			}

			if (Program.orbitalbombardment > 0)
			{
				pass = 0;
			}

			if (pass != 0)
			{
				// The last crateroffset grass entries hold craters; type 4 with y above 0 is a
				// crater already placed.
				for (int i = (Grass.maxgrasses - Grass.crateroffset); i < Grass.maxgrasses; i++)
				{
					if (Grass.grassarray[i].y > 0)
					{
						if (Grass.grassarray[i].gtype == 4)
						{
							if (Vector2Length(new Vector2(x - Grass.grassarray[i].x, z - Grass.grassarray[i].z)) < 40)
							{
								pass = 0;
								break;//gotcha!
							}
						}
					}
				}

				// 10% of passing impacts take 1 to 3 hp from the first live obstacle inside a
				// 30-unit square around the hit.
				if (ship.random.Next(0, 100) < 10)
				{
					for (int i = 0; i < Obstacle.maxobstacles; i++)
					{
						if (Obstacle.obstaclearray[i].hp > 0)
						{
							if (Math.Abs((x - Obstacle.obstaclearray[i].x)) < 30)
							{
								if (Math.Abs((z - Obstacle.obstaclearray[i].z)) < 30)
								{
									Obstacle.obstaclearray[i].hp -= ship.random.Next(1, 4);
									break;//gotcha!
								}
							}
						}
					}
				}

			}

			// With a 15% chance, reuses the first hidden crater entry (y below -10): places it
			// just above ground at a random angle and updates cover within 40 units.
			if ((ship.random.NextDouble() < 0.15) && (pass == 1))
			{//smoking craters are always within the same order 
				for (int i = (Grass.maxgrasses - Grass.crateroffset); i < Grass.maxgrasses; i++)
				{
					if (Grass.grassarray[i].gtype == 4)
					{
						if (Grass.grassarray[i].y < -10)
						{
							Grass.grassarray[i].x = x;
							Grass.grassarray[i].y = 0.01f;
							Grass.grassarray[i].z = z;
							Grass.grassarray[i].angle = (float)ship.random.NextDouble() * 7.0f;
							Grass.setcover(x, z, 40);
							break;
						}
					}
				}

			}


			int exitcount = 1;

			// The search resumes at the last retired slot, so free slots below it are not visited
			// by this method.
			int counter = nextfreeexplosion;
			if (counter < 0) {
				counter = 0;
				nextfreeexplosion = -1;//bugfix
			}

			for (int i = counter; i < maxexplosions; i++)
			{

				// Residue 7 slots belong to smoke and are skipped.
				if (i % 8 == 7)
				{
					continue;
				}
				else
				{
					// Slots past the adaptive cap are never used; the call ends without spawning.
					if (i > fpsmaxexplosions)
					{
						return;
					}
					if ((explosionarray[i].animframe < -12) || (explosionarray[i].animframe > 63))
					{
						// The start frame lies in (-2, 9], because NextDouble*11 is in [0, 11):
						// negative values delay the first visible frame and positive ones skip
						// opening frames.
						explosionarray[i].animframe = -(float)(ship.random.NextDouble() * 11) + 9;
						explosionarray[i].offscreen = 0;
						explosionarray[i].onground = 1;
						explosionarray[i].x = x;
						explosionarray[i].y = y;
						explosionarray[i].z = z;
						explosionarray[i].epos = new Vector3(explosionarray[i].x, explosionarray[i].y, explosionarray[i].z);
						explosionarray[i].size = size;
						explosionarray[i].scale = 1.0f;
						explosionarray[i].isrocket = 0;
						explosionarray[i].transformset = 0;
						explosionarray[i].inspace = 0;
						// Keeps the scan bound of updateexplosions covering this slot.
						if (i >= maxcreated)
						{
							maxcreated = i;
						}
						exitcount--;
						if (exitcount <= 0)
						{
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Claims one idle smoke slot (residue 7, issmoke 0, frame out of range), always scanning
		/// from slot 0. Horizontal offsets are -10 to 9 and the vertical offset is 5 to 19. The
		/// size becomes (size + 0 to 1.98) * 0.033, so size 3 gives about 0.099 to 0.164.
		/// </summary>
		public static void  createsmokeonground(float x, float y, float z, float size)
		{

			if (Program.autooptimise > 2)
			{
				int testval = ship.random.Next(0, Program.targetfps);
				if (testval > Program.fps)
				{
					return;
				}
			}
			if (Program.gamestate != Program.GROUNDBATTLE)
			{
				return;
			}
			int exitcount = 1;
			for (int i = 0; i < maxexplosions; i++)
			{

				if (i % 8 == 7)
				{

					// This cap check sits inside the smoke branch, so only a smoke slot above
					// fpsmaxexplosions ends the search.
					if (i > fpsmaxexplosions)
					{
						return;
					}
					if (explosionarray[i].issmoke > 0)
					{
						continue;
					}
					if ((explosionarray[i].animframe < -12) || (explosionarray[i].animframe > 63))
					{
						// A random start frame from 0 to 62 gives each plume its own phase.
						explosionarray[i].animframe = ship.random.Next(0, 63);
						explosionarray[i].issmoke = 1;
						explosionarray[i].offscreen = 0;
						explosionarray[i].onground = 1;
						explosionarray[i].x = x + ship.random.Next(-10, 10);
						explosionarray[i].y = y + ship.random.Next(5, 20);
						explosionarray[i].z = z + ship.random.Next(-10, 10);
						explosionarray[i].epos = new Vector3(explosionarray[i].x, explosionarray[i].y, explosionarray[i].z);
						explosionarray[i].size = size + ship.random.Next(0, 100) / 50.0f;
						explosionarray[i].size *= 0.033f;
						explosionarray[i].scale = 1.0f;
						explosionarray[i].isrocket = 0;
						explosionarray[i].transformset = 0;
						if (i >= maxcreated)
						{
							maxcreated = i;
						}
						exitcount--;
						if (exitcount <= 0)
						{
							return;
						}
					}
				}
			}
		}

		
		/// <summary>
		/// Spawns 1 to 4 fire slots, or one when ISROCKET is set, scanning from slot 0 and flagging
		/// them inspace. Size is tripled unless ISROCKET is set, clamped to at least 0.001, then
		/// stored times 2.75, and rockets take a further 0.2: an input of 1 stores 8.25 normally
		/// and 0.55 for a rocket. The scale argument is only clamped away from zero; the stored
		/// scale is always 0.1.
		/// </summary>
		public static void createexplosion(float x, float y, float z, float size, float scale)
		{
			if (Program.autooptimise > 2)
			{
				int testval = ship.random.Next(0, Program.targetfps);
				if (testval > Program.fps)
				{
					return;
				}
			}


			if (ISROCKET == 0)
			{
				size = size * 3.0f;//testing
			}
			if (size < 0.001)
			{
				size = 0.001f;
			}
			if (scale == 0)
			{
				scale = 0.001f;
			}
			// random.Next(1, 5) yields 1 to 4 slots.
			int exitcount = random.Next(1, 5);
			if (ISROCKET != 0)
			{
				exitcount = 1;
			}
			// Each call made while fps is within 5 of target and videomode is 0 lets the cap grow
			// by one slot.
			if (fpsmaxexplosions < maxexplosions)
			{
				if ((Program.fps > (Program.targetfps - 5)) && (Program.videomode == 0))
				{
					fpsmaxexplosions += 1;
				}
			}
			for (int i = 0; i < maxexplosions; i++)
			{
				if (i > fpsmaxexplosions)
				{
					return;
				}
				if (i % 8 == 7)
				{
					continue;
				}
				else
				{
					if ( (explosionarray[i].animframe < -12) || (explosionarray[i].animframe > 63) )
					{
						explosionarray[i].animframe = -(float)(ship.random.NextDouble()*11) + 9;
						explosionarray[i].offscreen = 0;
						explosionarray[i].onground = 0;
						explosionarray[i].inspace = 1;
						if (i >=maxcreated)
						{
							maxcreated = i;
						}
						if (ISROCKET == 0)
						{
							// Non-rocket blasts scatter each axis by up to plus or minus 10, so
							// several slots form one cloud.
							explosionarray[i].x = x + (float)(ship.random.NextDouble() - 0.5) * 20f;
							explosionarray[i].y = y + (float)(ship.random.NextDouble() - 0.5) * 20f;
							explosionarray[i].z = z + (float)(ship.random.NextDouble() - 0.5) * 20f;

						}
						else
						{
							explosionarray[i].x = x;
							explosionarray[i].y = y;
							explosionarray[i].z = z;

						}
						explosionarray[i].epos = new Vector3(explosionarray[i].x, explosionarray[i].y, explosionarray[i].z);
						explosionarray[i].size = size * 2.75f;
						explosionarray[i].scale = 0.1f;
						explosionarray[i].transformset = 0;
						if (ISROCKET != 0)
						{
							explosionarray[i].isrocket = 1;
							explosionarray[i].size *= 0.2f;

						}
						else
						{
							explosionarray[i].isrocket = 0;
						}
						exitcount--;
						if (exitcount <= 0)
						{
							return;
						}
					}

				}
			}
		}

		/// <summary>
		/// Non-shader path: draws live fire slots as additive billboards and skips smoke slots. The
		/// 1024-pixel sheet holds 8x8 cells of 128 pixels; frame 19 gives column 3, row 2, source
		/// (384, 256).
		/// </summary>
		public static void drawall(Camera3D camera)
		{
			if (useshader != 0)
			{
				drawshaded(camera);
				return;
			}
			BeginBlendMode(BlendMode.AddColors);
			Rectangle src = new Rectangle(0, 0, 1024, 1024);
			for (int i = 0; i < maxexplosions; i++)
			{
				if (i % 8 == 7)
				{
					continue;
				}
				if ((explosionarray[i].animframe >= 0) && (explosionarray[i].animframe < 64))
				{
					int ex = ((int)explosionarray[i].animframe % 8);
					int ey = (((int)explosionarray[i].animframe - ex) / 8);
					src.X = ex * 128;
					src.Y = ey * 128;
					src.Width = 128;
					src.Height = 128;

					// The position is multiplied by scale, the same as in the shader path.
					DrawBillboardRec(camera, explosionarray[i].diffuse, src, Vector3Scale(new Vector3(explosionarray[i].x, explosionarray[i].y, explosionarray[i].z),
						explosionarray[i].scale), new Vector2(4 * explosionarray[i].size, 4 * explosionarray[i].size), Color.White);

				}
			}
			EndBlendMode();


		}

		// the shader path: each live explosion (and live smoke, i%8 == 7) behind to front, its model facing the camera, frames 0-63 of the 8x8 sheet through shaderframe
		public static void drawshaded(Camera3D camera)
		{
			// Only slots 0-7 own distinct shaders, so setting their view and projection uniforms
			// covers every slot.
			for (int i = 0; i < 8; i++)
			{
				explosion e = explosionarray[i];
				Ground.setuniforms(e.shader, camera, e.viewMatrix, e.projectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, -1);
			}
			// Inverse of the camera matrix with its translation elements cleared, leaving a
			// rotation that turns the model toward the camera; the position comes from the
			// translate applied last.
			Matrix4x4 facing = MatrixInvert(GetCameraMatrix(camera));
			facing.M14 = 0;
			facing.M24 = 0;
			facing.M34 = 0;
			// Keeps slots on frames 0-63, and keeps residue 7 slots only while issmoke is set.
			int[] sorted = QuickSort(Array.FindAll(orderarray, i => explosionarray[i].animframe >= 0 && explosionarray[i].animframe < 64 && (i % 8 != 7 || explosionarray[i].issmoke > 0)));
			for (int j = 0; j < sorted.Length; j++)
			{
				explosion e = explosionarray[sorted[j]];
				float sc = 4 * e.size;
				SetShaderValue(e.shader, e.shaderframe, (int)e.animframe, ShaderUniformDataType.Int);
				// Smoke uses alpha blending, fire adds its colour.
				BeginBlendMode(sorted[j] % 8 == 7 ? BlendMode.Alpha : BlendMode.AddColors);
				// Applies the scale first, then the facing rotation, then moves the model to its
				// position times scale.
				Ground.drawmodel(e.model, e.shader, e.modelMatrix, MatrixMultiply(MatrixMultiply(MatrixScale(sc, sc, sc), facing), MatrixTranslate(e.x * e.scale, e.y * e.scale, e.z * e.scale)), Color.White);
				EndBlendMode();
			}
		}

		/// <summary>
		/// Advances every slot up to maxcreated by ship.delta, refreshes sectors and camdist, and
		/// retires finished slots; the create and draw methods work from the state it leaves.
		/// </summary>
		public static void updateexplosions()
		{

			changed = 0;
			for (int i = 0; i <= maxcreated; i++)
			{

				if (i % 8 == 7)
                {//smoke

					// Only smoke with issmoke from 1 to 1799 is active.
					if ((explosionarray[i].issmoke >= 1800) || (explosionarray[i].issmoke <= 0))
					{

					}
					else
					{
						changed = 1;
						// The frame advances on about 3.3% of updates, roughly one in 30, while
						// the drift upward, sideways and in size happens on every update.
						if (ship.random.NextDouble() < 0.033)
						{
							explosionarray[i].animframe += ship.delta;
						}
						explosionarray[i].y += 0.025f;
						explosionarray[i].size += 0.00025f;
						explosionarray[i].x += 0.0125f;
						if (explosionarray[i].animframe > 63)
						{
							explosionarray[i].animframe = 0;
						}
						explosionarray[i].sectorx = Program.GetSectorX(explosionarray[i].x, explosionarray[i].z);
						explosionarray[i].sectorz = Program.GetSectorZ(explosionarray[i].x, explosionarray[i].z);
						explosionarray[i].camdist = Vector3Distance(campos, new Vector3(explosionarray[i].x, explosionarray[i].y, explosionarray[i].z));
						// issmoke counts the updates spent on frame 0, which lasts until the next
						// random advance; once the count reaches 1800 the slot is freed with frame
						// -100.
						if (explosionarray[i].animframe == 0)
						{
							explosionarray[i].issmoke++;
							if (explosionarray[i].issmoke >= 1800)
							{
								explosionarray[i].issmoke = 0;
								explosionarray[i].animframe = -100;
							}
						}
					}
				}
				else
				{
					// Fire slots count up from their start frame through any delay, free
					// themselves past 63 and record that slot for createexplosiononground.
					if (explosionarray[i].animframe >= -12)
					{
						changed = 1;
						explosionarray[i].animframe += ship.delta;
						explosionarray[i].sectorx = Program.GetSectorX(explosionarray[i].x, explosionarray[i].z);
						explosionarray[i].sectorz = Program.GetSectorZ(explosionarray[i].x, explosionarray[i].z);
						explosionarray[i].camdist = Vector3Distance(campos, explosionarray[i].epos);
						if (explosionarray[i].animframe > 63)
						{
							explosionarray[i].animframe = -100;
							nextfreeexplosion = i;
						}
					}
				}
				
			}
		}


		/// <summary>
		/// Builds the pool. Slots 0-6 load textures explosion001-007 and slot 7 the smoke texture;
		/// with shaders on, each of these loads its own model and the same shader files, and caches
		/// uniform locations. Higher slots copy from slot i % 8, and the ascending loop ensures
		/// slots 0-7 are filled before any copy.
		/// </summary>
		public unsafe static void initexplosions()
		{
			random = new Random();
			for (int i = 0; i < maxexplosions; i++)
			{
				explosionarray[i] = new explosion();
				explosionarray[i].scale = 1.0f;
				explosionarray[i].size = 1.0f;
				explosionarray[i].animframe = -100;//off
				if (i % 25 == 0)
				{
					// Shows progress text every 25 slots.
					GameUI.Loading("Please Wait....Loading.....FX", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 1.0f);
				}
				if (i == 0)
				{
					// One noise texture is shared by every slot and registered once for unloading.
					explosionarray[i].noisetex = LoadTexture("media/fx/expnoise.png");
					UnloadHelper.AddTexture(explosionarray[i].noisetex);
				}
				else
				{
					explosionarray[i].noisetex = explosionarray[0].noisetex;
				}
				if (i > 7)
				{
					explosionarray[i].diffuse = explosionarray[i % 8].diffuse;
					if (useshader != 0)
					{
						explosionarray[i].model = explosionarray[i % 8].model;
						explosionarray[i].shader = explosionarray[i % 8].shader;
						explosionarray[i].shadertex0 = explosionarray[i % 8].shadertex0;
						explosionarray[i].shadertex1 = explosionarray[i % 8].shadertex1;
						explosionarray[i].shaderframe = explosionarray[i % 8].shaderframe;
						explosionarray[i].modelMatrix = explosionarray[i % 8].modelMatrix;
						explosionarray[i].projectionMatrix = explosionarray[i % 8].projectionMatrix;
						explosionarray[i].viewMatrix = explosionarray[i % 8].viewMatrix;
						for (int j = 0; j < explosionarray[i].model.MaterialCount; j++)
						{
							explosionarray[i].model.Materials[j].Shader = explosionarray[i].shader;
							unsafe
							{
								SetMaterialTexture(&explosionarray[i].model.Materials[0], MaterialMapIndex.Albedo, explosionarray[i].diffuse);
								SetMaterialTexture(&explosionarray[i].model.Materials[0], MaterialMapIndex.Metalness, explosionarray[i].noisetex);
							}
						}
						SetShaderValueTexture(explosionarray[i].shader, explosionarray[i].shadertex0, explosionarray[i].diffuse);
						SetShaderValueTexture(explosionarray[i].shader, explosionarray[i].shadertex1, explosionarray[i].noisetex);
					}

				}
				else
				{
					if (i < 7)
					{
						explosionarray[i].diffuse = LoadTexture("media/fx/explosion00" + (1 + (i % 8)).ToString() + ".png");
					}
					else
					{
						explosionarray[i].diffuse = LoadTexture("media/fx/smoke.png");
					}

					SetTextureFilter(explosionarray[i].diffuse, TextureFilter.Bilinear);
					explosionarray[i].diffuse.Format = PixelFormat.UncompressedR8G8B8A8;
					UnloadHelper.AddTexture(explosionarray[i].diffuse);
					if (useshader != 0)
					{
						explosionarray[i].model = LoadModel("media/fx/explosion" + (1 + (i % 8)).ToString() + ".obj");
						UnloadHelper.AddModel(explosionarray[i].model);
						explosionarray[i].shader = LoadShader("media/shaders/basicvertexshader8b8.vs", "media/shaders/animated8by8pixelshader0a.fs");
						unsafe
						{
							int shaderdebuglighting = GetShaderLocation(explosionarray[i].shader, "debuglighting");
							int tmp = Program.debuglighting;
							// Passes debuglighting as a one-element int uniform through a local
							// copy, since SetShaderValueV takes a pointer.
							SetShaderValueV(explosionarray[i].shader, shaderdebuglighting, &tmp, ShaderUniformDataType.Int, 1);
						}
						UnloadHelper.AddShader(explosionarray[i].shader);
						explosionarray[i].shadertex0 = GetShaderLocation(explosionarray[i].shader, "texture0");
						explosionarray[i].shadertex1 = GetShaderLocation(explosionarray[i].shader, "texture1");
						explosionarray[i].shaderframe = GetShaderLocation(explosionarray[i].shader, "shaderframe");
						explosionarray[i].grey = GetShaderLocation(explosionarray[i].shader, "greyscale");
						explosionarray[i].modelMatrix = GetShaderLocation(explosionarray[i].shader, "modelMatrix");
						explosionarray[i].projectionMatrix = GetShaderLocation(explosionarray[i].shader, "projectionMatrix");
						explosionarray[i].viewMatrix = GetShaderLocation(explosionarray[i].shader, "viewMatrix");
						for (int j = 0; j < explosionarray[i].model.MaterialCount; j++)
						{
							explosionarray[i].model.Materials[j].Shader = explosionarray[i].shader;
							unsafe
							{
								SetMaterialTexture(&explosionarray[i].model.Materials[j], MaterialMapIndex.Albedo, explosionarray[i].diffuse);
								SetMaterialTexture(&explosionarray[i].model.Materials[j], MaterialMapIndex.Metalness, explosionarray[i].noisetex);
							}
						}
						SetShaderValueTexture(explosionarray[i].shader, explosionarray[i].shadertex0, explosionarray[i].diffuse);
						SetShaderValueTexture(explosionarray[i].shader, explosionarray[i].shadertex1, explosionarray[i].noisetex);
					}
				}
			}
			// Fills orderarray one residue at a time, 100 indices each for 800 slots, so every
			// slot appears exactly once.
			int counter = 0;
			for (int groups = 0; groups < 8; groups++)
			{
				for (int i = 0; i < maxexplosions; i++)
				{
					if (i % 8 == groups)
					{
						orderarray[counter] = i;
						counter++;
					}
				}

			}
		}
	}
}
