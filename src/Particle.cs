/*
 * Runs a pooled particle system in which the same class holds both particles and emitters: fixed
 * arrays of 2000 particles and 200 emitters are reused, and a slot is live while its lifetime is
 * above zero. Callers stage settings through the static Set methods, then call SetupEmitter and
 * pass its index to SetupParticleForEmitter, which copies the spawn template into that emitter. On
 * each update, UpdateEmitters reorders emitters by focus, moves them and spawns bursts through
 * CreateParticle, and UpdateParticles shuffles and advances particles. Free indices come from a
 * cursor over a free-slot list that is rebuilt by scanning lifetimes and refilled as objects
 * expire. init loads the shared model, texture and shader and clears both pools.
 */
using System;
using System.Numerics;  // Vector3
using System.Runtime.InteropServices; // Marshal
using Raylib_cs;

namespace game3d
{
    class Particle
    {
        public static Model model;
        public static Texture2D diffuse;
        public static Shader shader;
        public static int shadertex0;
        public static int modelMatrix;
        public static int projectionMatrix;
        public static int viewMatrix;
        public static int shadow;
        public static int struck;
        public static int poison;
        public static int colormask;
        public static int alpha;
        public static int eyepos;
        public static int hero1, hero2, hero3, hero4, hero5, hero6, hero7, hero8, hero9, hero10, hero11, hero12;
        /// <summary>
        /// Global switch: when 0, CreateParticle and CreateEmitter return -1 without touching the
        /// pools.
        /// </summary>
        public static int ON = 1;  // global

        /// <summary>
        /// maxp and maxe record the highest slot index handed out. UpdateParticles walks particles
        /// only up to maxp and lowers it by one per call while the top slot is dead. The Clear
        /// methods set both back to 0.
        /// </summary>
        public static int maxparticles = 2000, maxemitters = 200, maxp = 0, maxe = 0;

        public static Particle[] particles = new Particle[maxparticles];
        /// <summary>
        /// Free-slot list: after a rebuild it holds the indices of dead particles from position 0,
        /// followed by -1 entries. empty_p_index is the cursor to the next entry to hand out.
        /// </summary>
        public static int[] empty_p_slot = new int[maxparticles];
        public static int empty_p_index = 0;

        public static Particle[] emitters = new Particle[maxemitters];
        /// <summary>
        /// Same free-slot list and cursor, for the emitter pool.
        /// </summary>
        public static int[] empty_e_slot = new int[maxemitters];
        public static int empty_e_index = 0;

        /// <summary>
        /// Staging values are written by the Set methods and read by SetupEmitter and
        /// SetupParticleForEmitter. They persist between calls, so an emitter set up later reuses
        /// any value that was not set again.
        /// </summary>
        public static Vector3 emitter_position = new Vector3(0, 0, 0);
        public static Vector3 emitter_velocity = new Vector3(0, 0, 0);
        public static Vector3 particle_velocities = new Vector3(0, 0, 0);
        public static Vector3 particle_color = new Vector3(0, 0, 0);
        public static Vector3 emitter_scale = new Vector3(0, 0, 0);
        public static Vector3 emitter_box = new Vector3(0, 0, 0);
        /// <summary>
        /// X is the emitter lifetime in the same units as Program.delta, Y its gravity and Z its
        /// ground flag, truncated to int. Y and Z also become the particle gravity and ground in
        /// SetupParticleForEmitter.
        /// </summary>
        public static Vector3 emitter_life = new Vector3(0, 0, 0);
        public static Vector3 particle_scale = new Vector3(0, 0, 0);
        /// <summary>
        /// Only X is used, as the particle lifetime.
        /// </summary>
        public static Vector3 particle_life = new Vector3(0, 0, 0);
        public static Vector3 particle_dcolor = new Vector3(0, 0, 0);
        public static Vector3 particle_dscale = new Vector3(0, 0, 0);
        /// <summary>
        /// X is the horizontal spawn radius, Y the vertical one, and Z the solid flag.
        /// </summary>
        public static Vector3 emitter_radius = new Vector3(0, 0, 0);
        public static Vector2 emitter_dradius = new Vector2(0, 0);
        /// <summary>
        /// X is the starting alpha of spawned particles and Y its change per unit of delta.
        /// </summary>
        public static Vector2 emitter_alpha = new Vector2(0, 0);

        public static void SetParticleDeltaColor(float x, float y, float z)
        {
            particle_dcolor = new Vector3(x, y, z);
        }
        public static void SetParticleDeltaScale(float x, float y, float z)
        {
            particle_dscale = new Vector3(x, y, z);
        }
        public static void SetParticleLife(float x)
        {
            particle_life = new Vector3(x, 0, 0);
        }
        public static void SetEmitterBox(float x, float y, float z)
        {
            emitter_box = new Vector3(x, y, z);
        }
        public static void SetEmitterLifeGravityGround(float x, float y, float z)
        {
            emitter_life = new Vector3(x, y, z);
        }
        public static void SetEmitterPosition(float x, float y, float z)
        {
            emitter_position = new Vector3(x, y, z);
        }
        public static void SetEmitterVelocity(float x, float y, float z)
        {
            emitter_velocity = new Vector3(x, y, z);
        }
        public static void SetParticleVelocities(float x, float y, float z)
        {
            particle_velocities = new Vector3(x, y, z);
        }
        public static void SetParticleColor(float r, float g, float b)
        {
            particle_color = new Vector3(r, g, b);
        }
        public static void SetParticleScale(float x, float y, float z)
        {
            particle_scale = new Vector3(x, y, z);
        }
        public static void SetEmitterScale(float x, float y, float z)
        {
            emitter_scale = new Vector3(x, y, z);
        }

        public static void SetEmitterRadius(float x, float y, float solid)
        {
            emitter_radius = new Vector3(x, y, solid);
        }
        public static void SetEmitterDeltaRadius(float x, float y)
        {
            emitter_dradius = new Vector2(x, y);
        }
        public static void SetEmitterAlphaDAlpha(float x, float y)
        {
            emitter_alpha = new Vector2(x, y);
        }

        /// <summary>
        /// Builds an emitter from the staged values and returns its index or -1. The particle
        /// colour doubles as the emitter colour, and rate becomes ratetime, the delay between
        /// bursts. The burst count, alpha and radius values are written after CreateEmitter because
        /// it resets the alpha and radius values to defaults (alpha 1, everything else 0).
        /// </summary>
        public static int SetupEmitter(float rate, int emitn)
        {
            float dr, dg, db, dsx, dsy, dsz;

            dr = particle_dcolor.X;
            dg = particle_dcolor.Y;
            db = particle_dcolor.Z;

            dsx = particle_dscale.X;
            dsy = particle_dscale.Y;
            dsz = particle_dscale.Z;

            int e = CreateEmitter(emitter_position.X, emitter_position.Y, emitter_position.Z, emitter_scale.X, emitter_scale.Y, emitter_scale.Z, particle_color.X, particle_color.Y, particle_color.Z, emitter_velocity.X, emitter_velocity.Y, emitter_velocity.Z, dr, dg, db, dsx, dsy, dsz, emitter_life.X, emitter_life.Y, (int)emitter_life.Z, rate, particle_scale.X, particle_scale.Y, particle_scale.Z);

            if (e != -1)
            {
                emitters[e].emitn = emitn;
                emitters[e].palpha = emitter_alpha.X;
                emitters[e].dalpha = emitter_alpha.Y;
                emitters[e].radiusxz = emitter_radius.X;
                emitters[e].radiusy = emitter_radius.Y;
                emitters[e].solid = emitter_radius.Z;
                emitters[e].dradiusxz = emitter_dradius.X;
                emitters[e].dradiusy = emitter_dradius.Y;
            }
            return e;
        }

        /// <summary>
        /// Copies the staged spawn template into emitter i. Call it with the index SetupEmitter
        /// returned, before the next UpdateEmitters reorders the array; a -1 index is ignored by
        /// AssignParticle. Box half-extents come from emitter_box, and particle gravity and ground
        /// come from emitter_life.
        /// </summary>
        public static void SetupParticleForEmitter(int i)
        {
            AssignParticle(i, emitter_box.X, emitter_box.Y, emitter_box.Z, particle_velocities.X, particle_velocities.Y, particle_velocities.Z,
            particle_life.X, emitter_life.Y, (int)emitter_life.Z, particle_scale.X, particle_scale.Y, particle_scale.Z, particle_color.X, particle_color.Y, particle_color.Z,
            particle_dcolor.X, particle_dcolor.Y, particle_dcolor.Z, particle_dscale.X, particle_dscale.Y, particle_dscale.Z);
        }



        //**************************************** Emitters

        public float ratetime;
        /// <summary>
        /// ratedelay accumulates delta since the last burst and is compared with ratetime in
        /// UpdateEmitters.
        /// </summary>
        public float ratedelay;

        //********************* All objects
        public float x = 0.0f;
        public float y = 0.0f;
        public float z = 0.0f;
        public float vx = 0.0f;
        public float vy = 0.0f;
        public float vz = 0.0f;

        //********************* Emitters only
        public float gravity;

        /// <summary>
        /// A slot is live while lifetime is above 0; every allocator and the free-slot rebuilds
        /// test this field.
        /// </summary>
        public float lifetime = 0.0f;
        /// <summary>
        /// Non-zero makes the object bounce off the plane y = 0 when gravity is non-zero.
        /// </summary>
        public int ground = 0;
        public float scalex = 0.0f;
        public float scaley = 0.0f;
        public float scalez = 0.0f;
        /// <summary>
        /// palpha and dalpha are the alpha and its rate of change. The radius fields shape an
        /// emitter's spawn ring or disc and its growth per unit of delta, and a non-zero solid
        /// chooses a filled disc.
        /// </summary>
        public float palpha, dalpha, radiusxz, radiusy, dradiusxz, dradiusy, solid;

        public float r, g, b;
        public int emitn;
        /// <summary>
        /// Rates of change per unit of delta for colour and scale.
        /// </summary>
        public float dr, dg, db, dsx, dsy, dsz;

        /// <summary>
        /// Fields prefixed p belong to emitters and describe the particles they spawn. px, py and
        /// pz are the half-extents of the spawn box, and pvx, pvy and pvz are the largest velocity
        /// per axis, each scaled by a random factor in [-1, 1).
        /// </summary>
        public float px = 0.0f;
        public float py = 0.0f;
        public float pz = 0.0f;
        public float pvx = 0.0f;
        public float pvy = 0.0f;
        public float pvz = 0.0f;
        public float pgravity;

        public float plifetime = 0.0f;
        public int pground = 0;
        /// <summary>
        /// pscalex, pscaley and pscalez, set by CreateEmitter, are the scales UpdateEmitters hands
        /// to spawned particles.
        /// </summary>
        public float pscalex = 0.0f;
        public float pscaley = 0.0f;
        public float pscalez = 0.0f;

        public float psx = 0.0f;
        public float psy = 0.0f;
        public float psz = 0.0f;

        public float pr, pg, pb;
        public float pdr, pdg, pdb, pdsx, pdsy, pdsz;

        //*******************************************

        public float focus;  // for optimising particle draw order

        /// <summary>
        /// Hands out the emitter index at the cursor and advances it, rebuilding the list from
        /// current lifetimes when the cursor wraps to 0. At a -1 entry the list is rebuilt and this
        /// call returns -1, so the caller fails once even if the rebuild found free slots. Example
        /// with 4 emitters and list [1, 3, -1, -1]: calls return 1, then 3, then -1 with a rebuild.
        /// </summary>
        public static int FindEmptyESlot()

        {
            int o = -1;

            if (empty_e_slot[empty_e_index] != -1)
            {
                o = empty_e_slot[empty_e_index];
                empty_e_index++;
                empty_e_index %= maxemitters;
                if (empty_e_index == 0)
                {
                    ResetEmptyESlot();
                }
            }
            if (o == -1)
            {
                empty_e_index = 0;
                ResetEmptyESlot();
            }
            return o;
        }


        /// <summary>
        /// Marks every entry -1, then appends each emitter index with lifetime at or below 0 from
        /// the cursor onward, and finally rewinds the cursor. Both calls in FindEmptyESlot run with
        /// the cursor at 0, so the list starts at position 0; with emitters 0 and 2 live out of 4,
        /// it becomes [1, 3, -1, -1].
        /// </summary>
        public static void ResetEmptyESlot()
        {

            for (int i = 0; i < maxemitters; i++)
            {
                empty_e_slot[i] = -1;
            }
            for (int i = 0; i < maxemitters; i++)
            {
                if (emitters[i].lifetime <= 0)
                {
                    empty_e_slot[empty_e_index] = i;
                    empty_e_index++;
                }
            }
            empty_e_index = 0;
        }

        /// <summary>
        /// Puts a freed emitter index just before the cursor, so the next FindEmptyESlot hands it
        /// out first. Example: with the cursor at 3, freeing 7 writes 7 at position 2 and moves the
        /// cursor there. With the cursor at 0, it stores the index in the first -1 entry and points
        /// the cursor there. If there is no such entry, the index is not recorded, and the next
        /// rebuild finds it by its lifetime.
        /// </summary>
        public static void ReFillEmptyESlot(int i)
        {
            empty_e_index--;
            if (empty_e_index >= 0)
            {
                empty_e_slot[empty_e_index] = i;
            }
            else
            {
                for (int j = 0; j < maxemitters; j++)
                {
                    if (empty_e_slot[j] == -1)
                    {
                        empty_e_slot[j] = i;
                        empty_e_index = j;
                        break;
                    }
                }
            }
            if (empty_e_index < 0) empty_e_index = 0;
        }

        /// <summary>
        /// Particle counterpart of ReFillEmptyESlot, with the same before-the-cursor placement and
        /// fallback search.
        /// </summary>
        public static void ReFillEmptyPSlot(int i)
        {
            empty_p_index--;
            if (empty_p_index >= 0)
            {
                empty_p_slot[empty_p_index] = i;
            }
            else
            {
                for (int j = 0; j < maxparticles; j++)
                {
                    if (empty_p_slot[j] == -1)
                    {
                        empty_p_slot[j] = i;
                        empty_p_index = j;
                        break;
                    }
                }
            }
            if (empty_p_index < 0) empty_p_index = 0;
        }



        /// <summary>
        /// Particle counterpart of FindEmptyESlot, with the same wrap and rebuild rules and the
        /// same single -1 return when the list runs out.
        /// </summary>
        public static int FindEmptyPSlot()
        {
            int o = -1;

            if (empty_p_slot[empty_p_index] != -1)
            {
                o = empty_p_slot[empty_p_index];
                empty_p_index++;
                empty_p_index %= maxparticles;
                if (empty_p_index == 0)
                {
                    ResetEmptyPSlot();
                }
            }
            if (o == -1)
            {
                empty_p_index = 0;
                ResetEmptyPSlot();
            }
            return o;
        }


        /// <summary>
        /// Rebuilds the particle free list from lifetimes. Like the emitter version, it expects the
        /// cursor at 0, which both calls in FindEmptyPSlot ensure.
        /// </summary>
        public static void ResetEmptyPSlot()
        {

            for (int i = 0; i < maxparticles; i++)
            {
                empty_p_slot[i] = -1;
            }
            for (int i = 0; i < maxparticles; i++)
            {
                if (particles[i].lifetime <= 0)
                {
                    empty_p_slot[empty_p_index] = i;
                    empty_p_index++;
                }
            }
            empty_p_index = 0;

        }


        /// <summary>
        /// Claims a free particle slot and fills it, returning its index or -1. It gives up when ON
        /// is 0, when Program.Cull returns non-zero for the position, or when no slot is found. The
        /// index holds only until the next UpdateParticles shuffles the array. focus is not set
        /// here; UpdateEmitters copies it from the spawning emitter.
        /// </summary>
        public static int CreateParticle(float x, float y, float z, float sx, float sy, float sz,
        float rr, float gg, float bb, float vx, float vy, float vz, float dr, float dg, float db,
        float dsx, float dsy, float dsz, float lifetime, float gravity, int ground, float palpha, float dalpha)
        {

            if (ON == 0) return -1;
            int l = -1;
            if (Program.Cull(x, y, z) != 0) return -1;

            int i = (FindEmptyPSlot());
            if (i != -1)
            {
                // A listed index can name a live particle once the shuffle in UpdateParticles has
                // moved entries; this check makes that call return -1 instead of overwriting it.
                if (particles[i].lifetime <= 0)
                {
                    particles[i].lifetime = lifetime;
                    particles[i].dsz = dsz;
                    particles[i].dsy = dsy;
                    particles[i].dsx = dsx;
                    particles[i].dr = dr;
                    particles[i].dg = dg;
                    particles[i].db = db;
                    particles[i].vz = vz;
                    particles[i].vy = vy;
                    particles[i].vx = vx;
                    particles[i].scalex = sx;
                    particles[i].scaley = sy;
                    particles[i].scalez = sz;
                    particles[i].x = x;
                    particles[i].y = y;
                    particles[i].z = z;
                    particles[i].gravity = gravity;
                    particles[i].ground = ground;
                    particles[i].r = rr;
                    particles[i].g = gg;
                    particles[i].b = bb;
                    particles[i].palpha = palpha;
                    particles[i].dalpha = dalpha;

                    l = i;
                    // Raising maxp keeps the new slot inside the range UpdateParticles walks.
                    if (i > maxp) maxp = i;  // active particle length
                }
            }
            return l;
        }

        /// <summary>
        /// Writes the spawn template into an emitter's p fields; indices outside the array,
        /// including -1 from a failed SetupEmitter, are ignored.
        /// </summary>
        public static void AssignParticle(int emitter, float px, float py, float pz, float pvx, float pvy, float pvz,
            float plifetime, float pgravity, int pground, float psx, float psy, float psz,
            float pr, float pg, float pb, float pdr, float pdg, float pdb, float pdsx, float pdsy, float pdsz)
        {
            if (emitter < 0) return;
            if (emitter >= emitters.Length) return;
            {
                int l = emitter;

                emitters[l].px = px;
                emitters[l].py = py;
                emitters[l].pz = pz;
                emitters[l].pvx = pvx;
                emitters[l].pvy = pvy;
                emitters[l].pvz = pvz;
                emitters[l].pgravity = pgravity;
                emitters[l].plifetime = plifetime;
                emitters[l].pground = pground;
                emitters[l].psx = psx;
                emitters[l].psy = psy;
                emitters[l].psz = psz;
                emitters[l].pr = pr;
                emitters[l].pg = pg;
                emitters[l].pb = pb;
                emitters[l].pdr = pdr;
                emitters[l].pdg = pdg;
                emitters[l].pdb = pdb;
                emitters[l].pdsx = pdsx;
                emitters[l].pdsy = pdsy;
                emitters[l].pdsz = pdsz;
            }
        }

        /// <summary>
        /// Claims a free emitter slot, fills its motion, colour, rate and particle scale, and
        /// returns the index or -1 when ON is 0 or no usable slot exists. Alpha is reset to 1 and
        /// the radius and alpha-rate fields to 0. The burst count and particle template keep the
        /// slot's previous values until SetupEmitter and AssignParticle set them.
        /// </summary>
        public static int CreateEmitter(float x, float y, float z, float sx, float sy, float sz,
        float rr, float gg, float bb, float vx, float vy, float vz, float dr, float dg, float db,
        float dsx, float dsy, float dsz, float lifetime, float gravity, int ground, float ratetime, float pscalex, float pscaley, float pscalez)
        {
            int l = -1;

            if (ON == 0) return -1;

            int i = FindEmptyESlot();

            if (i != -1)
            {
                // As in CreateParticle, a listed slot that is live makes this call return -1. That
                // can happen after QuickSortOnFocus reorders the array.
                if (emitters[i].lifetime <= 0)
                {
                    emitters[i].lifetime = lifetime;
                    emitters[i].dsz = dsz;
                    emitters[i].ratetime = ratetime;
                    emitters[i].dsy = dsy;
                    emitters[i].dsx = dsx;
                    emitters[i].dr = dr;
                    emitters[i].pscalex = pscalex;
                    emitters[i].pscaley = pscaley;
                    emitters[i].pscalez = pscalez;
                    emitters[i].dg = dg;
                    emitters[i].db = db;
                    emitters[i].vz = vz;
                    emitters[i].vy = vy;
                    emitters[i].vx = vx;
                    emitters[i].scalex = sx;
                    emitters[i].scaley = sy;
                    emitters[i].scalez = sz;
                    emitters[i].x = x;
                    emitters[i].y = y;
                    emitters[i].z = z;
                    emitters[i].gravity = gravity;
                    emitters[i].ground = ground;
                    emitters[i].r = rr;
                    emitters[i].g = gg;
                    emitters[i].b = bb;
                    emitters[i].palpha=1.0f;
                    emitters[i].dalpha = 0;
                    emitters[i].radiusxz = 0;
                    emitters[i].radiusy = 0;
                    emitters[i].dradiusxz = 0;
                    emitters[i].dradiusy = 0;
                    emitters[i].solid = 0;
                    l = i;
                    if (i > maxe) maxe = i;  // active emitter length
                }
            }
            return l;
        }



        /// <summary>
        /// Recursive partition sort that returns a new array ordered by descending focus, or the
        /// input itself when no neighbouring pair is out of order. The middle element is the pivot:
        /// live entries with focus above it go before it, every other entry (every dead one
        /// included) goes after it, and each side is sorted the same way. Example with live focuses
        /// [3, 9, 5]: pivot 9, right side [3, 5] sorts to [5, 3], giving [9, 5, 3].
        /// </summary>
        public static Particle[] QuickSortOnFocus(Particle[] inarray)
        {
            int done = 0;
            if (inarray.Length <= 1)
            {
                return inarray;
            }

            for (int i = 1; i < inarray.Length; i++)
            {
                // The array needs sorting if an entry outranks its predecessor or a live entry
                // follows a dead one.
                if (inarray[i].focus > inarray[i - 1].focus || (inarray[i].lifetime >0 && inarray[i-1].lifetime<=0))
                {
                    done = 1;
                    break;
                }
            }
            if (done == 0) return inarray;

            int middle = inarray.Length / 2;
            float middleval = inarray[middle].focus;
            int lenleft = 0;
                  int lenright = 0;

                  for (int i = 0; i < inarray.Length; i++)
                  {
                      if (i == middle) continue;
                      if (inarray[i].focus > middleval && inarray[i].lifetime>0) lenleft++;
                      // This test is the negation of the left-side test. That is why every
                      // non-pivot element lands on exactly one side and the result keeps the
                      // input's length and the same objects.
                      if ((inarray[i].focus <= middleval || inarray[i].lifetime<=0) && i!=middle ) lenright++;
                  }

                  Particle[] arrayleft = new Particle[lenleft];
                  Particle[] arrayright = new Particle[lenright];

                  int j = 0;

                  if (lenleft > 0)
                  {

                      for (int i = 0; i < inarray.Length; i++)
                      {
                          if (i == middle) continue;
                          if (inarray[i].focus > middleval && inarray[i].lifetime>0)
                          {
                              arrayleft[j] = inarray[i];
                              j++;
                          }
                      }
                      arrayleft = QuickSortOnFocus(arrayleft);
                  }
                  if (lenright > 0)
                  {
                      j = 0;

                      for (int i = 0; i < inarray.Length; i++)
                      {
                          if (i == middle) continue;
                          if (inarray[i].focus <= middleval || inarray[i].lifetime<=0)
                          {
                              arrayright[j] = inarray[i];
                              j++;
                          }

                      }
                      arrayright = QuickSortOnFocus(arrayright);
                  }

                  // The pivot sits at position lenleft, between the two sorted halves.
                  Particle[] compositearray = new Particle[1 + lenleft + lenright];

                  j = 0;
                  for (int i = 0; i < compositearray.Length; i++)
                  {

                      if (i < lenleft)
                      {
                          compositearray[i] = arrayleft[j];
                          j++;
                      }
                      if (i == lenleft)
                      {
                          compositearray[i] = inarray[middle];
                          j = 0;
                      }
                      if (i > lenleft)
                      {
                          compositearray[i] = arrayright[j];
                          j++;
                      }
                  }

                  return compositearray;
              }


        /// <summary>
        /// Advances every live emitter by Program.delta and emits bursts of particles. The array is
        /// reordered by focus first, so an emitter index held by a caller may name a different
        /// emitter afterwards.
        /// </summary>
        public static void UpdateEmitters()
        {

          float delta = Program.delta;
          emitters = QuickSortOnFocus(emitters);
            for (int i = 0; i < maxemitters; i++)
            {
                {

                    if (emitters[i].lifetime > 0)
                    {
                        emitters[i].lifetime -= delta;
                        emitters[i].x += emitters[i].vx * delta;
                        emitters[i].y += emitters[i].vy * delta;
                        emitters[i].z += emitters[i].vz * delta;
                        // focus is refreshed after the move and later passed on to spawned
                        // particles.
                        emitters[i].focus = Program.Centrality(emitters[i].x, emitters[i].y, emitters[i].z);
                        // Gravity changes vy after the position step, so it affects movement from
                        // the next update.
                        emitters[i].vy += emitters[i].gravity * delta;
                        emitters[i].radiusxz += emitters[i].dradiusxz * delta;
                        emitters[i].radiusy += emitters[i].dradiusy * delta;


                        if (emitters[i].ground != 0)  // not lava is 2
                        {
                            // At or below y = 0, the emitter is put on the plane and vy is
                            // reversed and cut to 30%; for example, -10 becomes 3. Emitters
                            // without gravity are not clamped.
                            if (emitters[i].y <= 0.0f && emitters[i].gravity != 0)
                            {
                                emitters[i].y = 0.0f;
                                emitters[i].vy *= -0.3f;
                            }
                        }
                        // ratedelay keeps accumulating while the emitter is off screen, so a burst
                        // fires as soon as it comes back into view.
                        emitters[i].ratedelay += delta;

                        int onscreen = 1;
                        // Spawning is skipped beyond 500 units from the camera or when the
                        // direction to the emitter has a dot product below 0.5 with cameraforward,
                        // about 60 degrees off-axis for unit vectors.
                        if (Raymath.Vector3Distance(Program.cameraposition, new System.Numerics.Vector3(emitters[i].x,emitters[i].y,emitters[i].z)) > 500) onscreen = 0;
                        if (onscreen != 0)
                        {
                            if (Raymath.Vector3DotProduct(Program.cameraforward, Raymath.Vector3Normalize(Raymath.Vector3Subtract(new System.Numerics.Vector3(emitters[i].x, emitters[i].y, emitters[i].z),Program.cameraposition))) < 0.5)
                            {
                                onscreen = 0;
                            }
                        }

                        if (emitters[i].ratedelay > emitters[i].ratetime && onscreen!=0)
                        {
                            emitters[i].ratedelay = 0;
                            for (int j = 0; j < emitters[i].emitn; j++)
                            {
                                int np = -1;
                                // Random.Next(-1000, 1000) yields -1000 to 999, so each axis gets
                                // an offset in [-p, p) around the emitter; for example, px = 2
                                // gives -2 to 1.998.
                                float x= emitters[i].x + emitters[i].px * (float)Unit.random.Next(-1000, 1000) / 1000.0f;
                                float y= emitters[i].y + emitters[i].py * (float)Unit.random.Next(-1000, 1000) / 1000.0f;
                                float z= emitters[i].z + emitters[i].pz * (float)Unit.random.Next(-1000, 1000) / 1000.0f;

                                // Angles run from 0 to 6.27 radians in steps of 0.01. rr in [0, 1)
                                // is shared by horizontal and vertical placement.
                                float zrot = Unit.random.Next(0,628) /100.0f;
                                float rr = (float)Unit.random.NextDouble();
                                float yrot = Unit.random.Next(0,628) /100.0f ;

                                // A non-zero horizontal radius replaces the box offset in x and z.
                                // With solid set, the point lies inside a disc at distance radius
                                // × rr; otherwise it lies on the ring. Example: x = 10, radius 2,
                                // zrot ≈ 1.57 gives x ≈ 12 with z almost unchanged.
                                if (emitters[i].radiusxz != 0)
                                {
                                    if (emitters[i].solid != 0)
                                    {
                                        x = emitters[i].x + emitters[i].radiusxz * rr * (float)Math.Sin(zrot);
                                        z = emitters[i].z + emitters[i].radiusxz * rr * (float)Math.Cos(zrot);
                                    }
                                    else
                                    {

                                        z = emitters[i].z + emitters[i].radiusxz * (float)Math.Cos(zrot);
                                        x = emitters[i].x + emitters[i].radiusxz * (float)Math.Sin(zrot);
                                    }
                                }
                                // A non-zero vertical radius replaces the y offset the same way,
                                // using the sine of its own angle.
                                if (emitters[i].radiusy != 0)
                                {
                                    if (emitters[i].solid != 0)
                                    {
                                        y = emitters[i].y + emitters[i].radiusy * rr * (float)Math.Sin(yrot);
                                    }
                                    else
                                    {
                                        y = emitters[i].y + emitters[i].radiusy * (float)Math.Sin(yrot);
                                    }
                                }
                                // Each velocity axis is scaled by its own random factor in [-1,
                                // 1). Lifetime, gravity, ground, colours, rates and alpha come
                                // from the emitter's template.
                                np = CreateParticle(x, y, z, emitters[i].pscalex, emitters[i].pscaley,
                                emitters[i].pscalez,
                                emitters[i].pr, emitters[i].pg, emitters[i].pb,
                                emitters[i].pvx * (float)Unit.random.Next(-1000, 1000) / 1000.0f,
                                emitters[i].pvy * (float)Unit.random.Next(-1000, 1000) / 1000.0f,
                                emitters[i].pvz * (float)Unit.random.Next(-1000, 1000) / 1000.0f,
                                emitters[i].pdr, emitters[i].pdg, emitters[i].pdb, emitters[i].pdsx,
                                emitters[i].pdsy, emitters[i].pdsz, emitters[i].plifetime,
                                emitters[i].pgravity, emitters[i].pground,
                                emitters[i].palpha,emitters[i].dalpha
                                );
                                if (np != -1)
                                {
                                    // Spawned particles inherit the emitter's focus.
                                    particles[np].focus = emitters[i].focus;
                                }
                            }
                        }
                            // Only the update on which lifetime crosses zero returns the slot to
                            // the free list.
                            if (emitters[i].lifetime <= 0)
                            {
                                ReFillEmptyESlot(i);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Advances live particles up to maxp by Program.delta, retiring those that expire or
            /// whose scale or alpha reaches zero.
            /// </summary>
            public static void UpdateParticles()
            {
                float delta = Program.delta;
                // maxp drops by at most one per call, so a run of dead slots at the top shrinks
                // over several updates.
                if (particles[maxp].lifetime <=0) {
                    maxp--;
                   if (maxp < 0) maxp = 0;
                }

                // Swaps each particle in the range 0 to maxp with a randomly chosen one in the
                // same range. Particle indices therefore change on every call, and free-list
                // entries can go stale.
                for (int i = 0; i <= maxp; i++)
                {
                    Particle p = particles[i];
                    int j = Unit.random.Next(0, maxp+1);
                    Particle f = particles[j];
                    particles[i] = f;
                    particles[j] = p;
                }
                for (int i = 0; i <= maxp; i++)  
                {


                    // A particle whose scale on any axis, or whose alpha, is zero or below is
                    // retired here. The slot goes back to the free list only if it was still live,
                    // so it is not listed twice.
                    if (particles[i].scalex <= 0.0f || particles[i].palpha <= 0.0f || particles[i].scaley <= 0.0f || particles[i].scalez <= 0.0f)
                    {
                        if (particles[i].lifetime > 0) ReFillEmptyPSlot(i);
                        particles[i].lifetime = 0;
                    }



                    if (particles[i].lifetime > 0)
                    {
                        particles[i].lifetime -= delta;
                        particles[i].r += particles[i].dr * delta;
                        particles[i].g += particles[i].dg * delta;
                        particles[i].b += particles[i].db * delta;
                        particles[i].x += particles[i].vx * delta;
                        particles[i].y += particles[i].vy * delta;
                        particles[i].z += particles[i].vz * delta;
                        particles[i].vy += particles[i].gravity * delta;
                        particles[i].scalex += particles[i].dsx * delta;
                        particles[i].scaley += particles[i].dsy * delta;
                        particles[i].scalez += particles[i].dsz * delta;

                        particles[i].palpha += particles[i].dalpha * delta;
                        // Same bounce rule as emitters: on the plane y = 0, vy is reversed and
                        // scaled by 0.3.
                        if (particles[i].ground != 0)  // not lava is 2
                        {
                            if (particles[i].y <= 0.0f && particles[i].gravity != 0)
                            {
                                particles[i].y = 0.0f;
                                particles[i].vy *= -0.3f;
                            }
                        }



                        // Returning the slot on the update it expires lets CreateParticle reuse it
                        // next.
                        if (particles[i].lifetime <= 0)
                        {
                            ReFillEmptyPSlot(i);
                        }
                    }
            }
        }


        /// <summary>
        /// Kills every particle and resets the free list to every index in order (0, 1, 2, ...)
        /// with the cursor at 0. Later allocations run upward from slot 0 until the cursor wraps
        /// and the list is rebuilt.
        /// </summary>
        public static void ClearParticles()
        {
            for (int i = 0; i < maxparticles; i++)
            {
                particles[i].lifetime = 0;
                empty_p_slot[i] = i;
            }
            maxp = 0;
            empty_p_index = 0;
        }

        /// <summary>
        /// Same reset for the emitter pool and its free list.
        /// </summary>
        public static void ClearEmitters()
        {
            for (int i = 0; i < maxemitters; i++)
            {
                emitters[i].lifetime = 0;
                empty_e_slot[i] = i;
            }
            maxe = 0;
            empty_e_index = 0;
        }

        /// <summary>
        /// Allocates both pools, loads the shared model, texture and shader, and registers each
        /// with UnloadHelper. It is marked unsafe because model.Materials is indexed as a native
        /// pointer.
        /// </summary>
        public static unsafe void init()
        {
            empty_e_slot = new int[maxemitters];
            empty_p_slot = new int[maxparticles];
            particles = new Particle[maxparticles];

            for (int i = 0; i < maxparticles; i++)
            {
                particles[i] = new Particle();

            }
            emitters = new Particle[maxemitters];

            for (int i = 0; i < maxemitters; i++)
            {
                emitters[i] = new Particle();

            }


            model = Raylib.LoadModel("media/objects/magicmissile.obj");
            UnloadHelper.AddModel(model);

            diffuse = Raylib.LoadTexture("media/objects/particle.png");
            UnloadHelper.AddTexture(diffuse);

            shader = Raylib.LoadShader("media/shaders/simpleshader.vs", "media/shaders/simpleshader.fs");
            UnloadHelper.AddShader(shader);
            // GetShaderLocation gives -1 for a uniform the shader does not have.
            shadertex0 = Raylib.GetShaderLocation(shader, "texture0");
            modelMatrix = Raylib.GetShaderLocation(shader, "modelMatrix");
            projectionMatrix = Raylib.GetShaderLocation(shader, "projectionMatrix");
            viewMatrix = Raylib.GetShaderLocation(shader, "viewMatrix");

            shadow = Raylib.GetShaderLocation(shader, "shadow");
            struck = Raylib.GetShaderLocation(shader, "struck");
            poison = Raylib.GetShaderLocation(shader, "poison");
            colormask = Raylib.GetShaderLocation(shader, "colormask");
            eyepos = Raylib.GetShaderLocation(shader, "eyepos");
            alpha = Raylib.GetShaderLocation(shader, "alpha");
            hero1 = Raylib.GetShaderLocation(shader, "hero1");
            hero2 = Raylib.GetShaderLocation(shader, "hero2");
            hero3 = Raylib.GetShaderLocation(shader, "hero3");
            hero4 = Raylib.GetShaderLocation(shader, "hero4");
            hero5 = Raylib.GetShaderLocation(shader, "hero5");
            hero6 = Raylib.GetShaderLocation(shader, "hero6");
            hero7 = Raylib.GetShaderLocation(shader, "hero7");
            hero8 = Raylib.GetShaderLocation(shader, "hero8");
            hero9 = Raylib.GetShaderLocation(shader, "hero9");
            hero10 = Raylib.GetShaderLocation(shader, "hero10");
            hero11 = Raylib.GetShaderLocation(shader, "hero11");
            hero12 = Raylib.GetShaderLocation(shader, "hero12");


            // Binds the shader to the model's first material and the texture as its albedo map, so
            // drawing the model uses both.
            model.Materials[0].Shader = shader;
            Raylib.SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, diffuse);
            Raylib.SetShaderValueTexture(shader, shadertex0, diffuse);
            // Clearing last fills both free-slot lists, which FindEmptyPSlot and FindEmptyESlot
            // depend on.
            ClearEmitters();
            ClearParticles();

        }
    }
}
