/*
 * Spawns particle effects (snow, projectile trails, impacts and unit auras) by driving the
 * Particle class through one fixed recipe: a run of setter calls loads shared settings, then
 * SetupEmitter creates an emitter and SetupParticleForEmitter fills it. The settings stay held
 * between calls, so a method can spawn several emitters in a row and change only the color,
 * position or scale before each later one, reusing everything else. The spawning methods set the
 * whole group of settings before their first spawn, which overwrites the values left by an earlier
 * effect. Positions come either from explicit coordinates or from unitarray by unit index, and
 * some effects also play a sound through Audio or start a bolt through Lightning.
 */
using System.Numerics;
using Raylib_cs;
using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;
using static Raylib_cs.Rlgl;

using static game3d.Program;
using static game3d.Ability;
using static game3d.Canvas;
using static game3d.Mathf;
using static game3d.Unit;

namespace game3d;

/// <summary>
/// Holds only static spawners and no fields of its own. Everything it changes lives in Particle,
/// Lightning and Audio, or in the unitarray and random members brought in by the static usings.
/// </summary>
class Effect
{
    /// <summary>
    /// Builds snowfall from three wide emitter layers stacked at heights 300, 150 and 60. Each
    /// layer draws its own count from random.Next(5, 10).
    /// </summary>
    public static void CreateSnow()
    {
        Particle.SetParticleLife(150);
        Particle.SetEmitterBox(501, 15, 501);// large axis for border immunity
        Particle.SetEmitterLifeGravityGround(1, -1.0f / 200, 1);
        Particle.SetEmitterPosition(0, 300, 0);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0, 0);

        Particle.SetParticleColor(2, 2, 2);
        Particle.SetParticleScale(0.5f, 0.5f, 0.5f);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, 0);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(0, 0, 0);

        // First layer, at height 300, using the settings above.
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 10)));

        // Only the position changes here. The second and third layers reuse every other setting
        // made above, so moving this block above the setters would spawn them with the previous
        // effect's values.
        Particle.SetEmitterPosition(0, 150, 0);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 10)));

        Particle.SetEmitterPosition(0, 60, 0);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 10)));
    }
    /// <summary>
    /// Lays a straight trail of ten small, short-lived emitters from the start point toward the end
    /// point. When the two points coincide the distance is zero, nothing is spawned, and the
    /// divisions below never run with a zero divisor.
    /// </summary>
    public static void ArrowTrail(float sx, float sy, float sz, float fx, float fy, float fz)
    {
        Vector3 b = new Vector3(sx, sy, sz);
        Vector3 e = new Vector3(fx, fy, fz);
        float di = Vector3Distance(b, e);
        if (di > 0)
        {
            // Raw offset from start to end, which is turned into a per-step increment below.
            float vx = fx - sx;
            float vy = fy - sy;
            float vz = fz - sz;
            // solve
            vx /= di;
            vy /= di;
            vz /= di;
            // Dividing by the distance and then multiplying by a tenth of it leaves one tenth of
            // the raw offset. For (0,0,0) to (10,0,0), di is 10 and vx goes 10 → 1 → 1, so
            // emitters land at x = 0, 1, …, 9; the last sits one step short of the end point.
            vx *= di * 0.1f;
            vy *= di * 0.1f;
            vz *= di * 0.1f;
            // Each pass re-applies the full settings, spawns at the current point, then advances
            // sx, sy and sz. The parameters themselves serve as the walking position.
            for (int i = 0; i < 10; i++)
            {
                Particle.SetParticleLife(3);
                Particle.SetEmitterBox(0.1f, 0.1f, 0.1f);
                Particle.SetEmitterLifeGravityGround(1, -1.0f / 200, 1);
                // The position is taken before advancing, so the first emitter sits exactly at the
                // start point.
                Particle.SetEmitterPosition(sx, sy, sz);

                sx += vx;
                sy += vy;
                sz += vz;

                Particle.SetEmitterVelocity(0, 0, 0);
                Particle.SetParticleVelocities(0, 0, 0);

                Particle.SetParticleColor(1.8f, 1.8f, 1.8f);
                Particle.SetParticleScale(1.5f, 1.5f, 1.5f);
                Particle.SetEmitterScale(1, 1, 1);

                Particle.SetParticleDeltaColor(0, 0, 0);
                Particle.SetParticleDeltaScale(0, 0, 0);

                Particle.SetEmitterAlphaDAlpha(0.6f, -(0.15f));
                Particle.SetEmitterDeltaRadius(0, 0);
                Particle.SetEmitterRadius(0, 0, 0);

                Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, 5));
            }
        }
    }
    /// <summary>
    /// A burst of sparks raised 10 units above the given point. Per-particle velocities are nonzero
    /// on all three axes, and the count comes from random.Next(5, 15).
    /// </summary>
    public static void CreateMetalOnMetalSparks(float x, float y, float z)
    {
        Particle.SetParticleLife(80);
        Particle.SetEmitterBox(1.0f, 1.5f, 1.0f);
        Particle.SetEmitterLifeGravityGround(3, -0.1f, 1);
        Particle.SetEmitterPosition(x, y + 10, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0.3f, 0.8f, 0.3f);
        Particle.SetParticleColor(0.95f, 0.85f, 0.5f);
        Particle.SetParticleScale(1.6f, 1.6f, 1.6f);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, 0);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(0, 0, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 15)));
    }

    /// <summary>
    /// Blood burst at the hit point. An alpha step of -1/80 from a starting alpha of 1 reaches 0
    /// after 80 steps, the same number as the particle life given here.
    /// </summary>
    public static void CreateBloodImpact(float x, float y, float z)
    {
        Particle.SetParticleLife(80);
        Particle.SetEmitterBox(3.5f, 2.5f, 3.5f);
        Particle.SetEmitterLifeGravityGround(3, -0.1f, 1);
        Particle.SetEmitterPosition(x, y, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0.33f, 0.65f, 0.33f);
        Particle.SetParticleColor(0.75f, 0.2f, 0.3f);
        Particle.SetParticleScale(3.2f, 3.2f, 3.2f);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, -(1.0f / 80));
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(0, 0, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(3, 7)));
    }

    /// <summary>
    /// Bright impact burst whose particle scale has a delta of -0.02 on each axis; the sparks and
    /// blood keep a zero scale delta.
    /// </summary>
    public static void CreateMagicMissileImpact(float x, float y, float z)
    {
        Particle.SetParticleLife(80);
        Particle.SetEmitterBox(1, 1, 1);
        Particle.SetEmitterLifeGravityGround(3, -0.1f, 1);
        Particle.SetEmitterPosition(x, y, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0.5f, 0.5f, 0.5f);
        Particle.SetParticleColor(1.95f, 1.85f, 1.5f);
        Particle.SetParticleScale(3.6f, 3.6f, 3.6f);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(-0.02f, -0.02f, -0.02f);

        Particle.SetEmitterAlphaDAlpha(1, 0);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(0, 0, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 15)));
    }
    /// <summary>
    /// Spawns three short-lived flame emitters (life 5) and then one longer-lived smoke emitter
    /// (life 50), all at the same point.
    /// </summary>
    public static void CreateFireballTrail(float x, float y, float z)
    {
        Particle.SetParticleLife(5);
        Particle.SetEmitterBox(0.5f, 0.5f, 0.5f);
        Particle.SetEmitterLifeGravityGround(1, -1.0f / 40, 1);
        Particle.SetEmitterPosition(x, y, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0.25f, 0.25f, 0.25f);
        // The green channel is 1.85 minus a random value scaled by 0.5, so the flame tint varies
        // between calls. The branch below replaces the whole color for draws under 40.
        Particle.SetParticleColor(1.95f, (1.85f) - ((float)random.NextDouble() * 0.5f), 0.5f);
        if (random.Next(0, 100) < 40)
        {
            Particle.SetParticleColor(0.8f, 0.3f, 0.1f);
        }
        Particle.SetParticleScale(6, 6, 6);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(-0.5f, -0.5f, -0.5f);

        Particle.SetEmitterAlphaDAlpha(1, 0);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(1, 1, 1);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 3)));

        // The second and third flame emitters change only the color. Life, box, velocities, scale
        // and its negative delta are reused from above.
        Particle.SetParticleColor(0.6f, 0.35f, 0.1f);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 4)));

        Particle.SetParticleColor(1.2f, 0.7f, 0.4f);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 4)));

        // Smoke pass: every setting is reloaded, because the flame values would otherwise carry
        // over. The gravity argument here is positive (1/80), where the flame pass used -1/40.
        Particle.SetParticleLife(50);
        Particle.SetEmitterBox(1, 1, 1);
        Particle.SetEmitterLifeGravityGround(1, 1f / 80, 1);
        Particle.SetEmitterPosition(x, y, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0.1f, 0.1f, 0.1f);
        Particle.SetParticleColor(0.1f, 0.1f, 0.1f);
        // Dark smoke by default, replaced with light smoke for draws under 40.
        if (random.Next(0, 100) < 40)
        {
            Particle.SetParticleColor(0.9f, 0.9f, 0.9f);
        }
        Particle.SetParticleScale(8, 8, 8);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0.25f, 0.25f, 0.25f);

        // Alpha starts at 0.5 and steps by -1/50, reaching 0 after 50 steps, matching the life set
        // above.
        Particle.SetEmitterAlphaDAlpha(0.5f, -1.0f / 50);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(1, 1, 1);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 3)));
    }
    /// <summary>
    /// Explosion built from two loops at the same point. First, three passes of three colored fire
    /// emitters (nine SetupEmitter calls); then two passes of smoke.
    /// </summary>
    public static void CreateFireballImpact(float x, float y, float z)
    {
        // Settings are reloaded at the start of each pass. Otherwise the third color from the
        // previous pass would stay in place for the first emitter of the next one.
        for (int i = 0; i < 3; i++)
        {
            Particle.SetParticleLife(45);
            Particle.SetEmitterBox(5, 5, 5);
            Particle.SetEmitterLifeGravityGround(3, -1.0f / 80, 1);
            Particle.SetEmitterPosition(x, y, z);
            Particle.SetEmitterVelocity(0, 0, 0);
            Particle.SetParticleVelocities(0.25f, 0.25f, 0.25f);
            Particle.SetParticleColor(1.95f, 1.85f, 0.5f);
            Particle.SetParticleScale(9, 9, 9);
            Particle.SetEmitterScale(1, 1, 1);

            Particle.SetParticleDeltaColor(0, 0, 0);
            Particle.SetParticleDeltaScale(-0.15f, -0.15f, -0.15f);

            Particle.SetEmitterAlphaDAlpha(1, 0);
            Particle.SetEmitterDeltaRadius(0, 0);
            Particle.SetEmitterRadius(10, 10, 1);

            Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(3, 9)));

            // Only the color changes for the second and third emitters of each pass.
            Particle.SetParticleColor(0.75f, 0.55f, 0.2f);
            Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(3, 9)));

            Particle.SetParticleColor(0.5f, 0.35f, 0.25f);
            Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(3, 9)));
        }
        // Smoke over i = 0 and 1. The i % 2 == 0 test picks the light color for i = 0 and leaves
        // the dark one for i = 1, giving one emitter of each shade.
        for (int i = 0; i < 2; i++)
        {
            Particle.SetParticleLife(60);
            Particle.SetEmitterBox(5, 5, 5);
            Particle.SetEmitterLifeGravityGround(6, -1.0f / 80, 1);
            Particle.SetEmitterPosition(x, y, z);
            Particle.SetEmitterVelocity(0, 0, 0);
            Particle.SetParticleVelocities(0.25f, 0.25f, 0.25f);
            Particle.SetParticleColor(0.2f, 0.2f, 0.2f);
            if (i % 2 == 0)
            {
                Particle.SetParticleColor(0.8f, 0.8f, 0.8f);
            }
            Particle.SetParticleScale(8, 8, 8);
            Particle.SetEmitterScale(1, 1, 1);

            Particle.SetParticleDeltaColor(0, 0, 0);
            Particle.SetParticleDeltaScale(-0.05f, -0.05f, -0.05f);

            Particle.SetEmitterAlphaDAlpha(0.35f, -0.01f);
            Particle.SetEmitterDeltaRadius(0, 0);
            Particle.SetEmitterRadius(10, 10, 1);

            Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(3, 8)));
        }
    }
    public static void CreateLightningImpact(float x, float y, float z)
    {

    }
    /// <summary>
    /// Small red droplets from a near-zero emitter box at the given point. The alpha step of -1/80
    /// from a starting alpha of 1 matches the particle life of 80, as in CreateBloodImpact.
    /// </summary>
    public static void CreateChunkDroplets(float x, float y, float z)
    {
        Particle.SetParticleLife(80);
        Particle.SetEmitterBox(0.01f, 0.01f, 0.01f);
        Particle.SetEmitterLifeGravityGround(1, -0.1f, 1);
        Particle.SetEmitterPosition(x, y, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0, 0);
        Particle.SetParticleColor(0.75f, 0.2f, 0.3f);
        Particle.SetParticleScale(1f, 1f, 1f);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, -(1.0f / 80));
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(0, 0, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 4)));
    }
    /// <summary>
    /// Plays unit sound 10 at the point, then spawns tall particles (scale 1, 8, 1) with a y
    /// velocity of 1/4. The emitter sits at height 0 below the point; y is used only for the sound.
    /// </summary>
    public static void CreateHealingAura(float x, float y, float z)
    {
        Audio.PlayUnitSound(10, x, y, z);

        Particle.SetParticleLife(120);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(90, 0, 0);
        Particle.SetEmitterPosition(x, 0, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 1f / 4, 0);
        Particle.SetParticleColor(1, 1.5f, 1.5f);
        Particle.SetParticleScale(1, 8, 1);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, 0);
        Particle.SetEmitterDeltaRadius(0.25f, 0);
        Particle.SetEmitterRadius(10, 0.25f, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 20)));
    }
    /// <summary>
    /// Reads the unit's position from unitarray, so i must be a valid index. Stacks three emitters
    /// at unit y + 15, + 10 and + 5, each with its own count from random.Next(2, 6).
    /// </summary>
    public static void CreateBindEffect(int i)
    {
        float x = unitarray[i].x;
        float z = unitarray[i].z;
        float y = unitarray[i].y + 15;

        Particle.SetParticleLife(10);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(5, 0, 0);
        Particle.SetEmitterPosition(x, y, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0, 0);
        Particle.SetParticleColor(0.05f, 0.3f, 0.12f);
        Particle.SetParticleScale(1.8f, 0.5f, 1.8f);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0.05f, 1f / 100, 1f / 100);
        Particle.SetParticleDeltaScale(-0.03f, -0.03f, -0.03f);

        Particle.SetEmitterAlphaDAlpha(1, -0.03f);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(10, 1f / 5, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 6)));

        // Only the position moves, down 5 and then 10 from the first emitter; the remaining
        // settings carry over.
        Particle.SetEmitterPosition(x, y - 5, z);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 6)));

        Particle.SetEmitterPosition(x, y - 10, z);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 6)));
    }
    /// <summary>
    /// Ground-level aura at the unit's x and z. The unit's own height is not read and the emitter
    /// sits at y = 0. The two emitters share all settings except color.
    /// </summary>
    public static void CreateHeroFearAura(int i)
    {
        float x = unitarray[i].x;
        float z = unitarray[i].z;

        Particle.SetParticleLife(120);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(3, 0, 0);
        Particle.SetEmitterPosition(x, 0, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0.05f, 0);
        Particle.SetParticleColor(0.2f, 0.8f, 0.3f);
        Particle.SetParticleScale(1, 4, 1);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, -0.01f);
        Particle.SetEmitterDeltaRadius(1, 0);
        Particle.SetEmitterRadius(8, 0.25f, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 6)));

        Particle.SetParticleColor(0.1f, 0.4f, 0.1f);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 6)));
    }
    /// <summary>
    /// Aura around the unit at ground height, made of three emitters. The first has no color
    /// change. The second switches color and adds a negative delta color. The third keeps that
    /// color and delta, changes only the scale to a taller 1, 12, 1, and uses a fixed count of 2.
    /// </summary>
    public static void CreateHeroFireAura(int i)
    {
        float x = unitarray[i].x;
        float z = unitarray[i].z;

        Particle.SetParticleLife(120);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(3, 0, 0);
        Particle.SetEmitterPosition(x, 0, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0.05f, 0);
        Particle.SetParticleColor(1.8f, 1.6f, 1.3f);
        Particle.SetParticleScale(1, 4, 1);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, -0.01f);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(5, 0.25f, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 5)));

        Particle.SetParticleColor(2f, 1.5f, 0.6f);

        // Set after the first spawn, so only the second and third emitters get this color drift.
        Particle.SetParticleDeltaColor(-0.25f, -0.15f, -0.05f);

        Particle.SetParticleScale(1, 3, 1);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 4)));

        Particle.SetParticleScale(1, 12, 1);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, 2));
    }

    /// <summary>
    /// Same layout as CreateHeroFireAura, but with blue-leaning colors and only two emitters. The
    /// second takes the new color, the negative delta color and a 1, 3, 1 scale.
    /// </summary>
    public static void CreateHeroHealingAura(int i)
    {
        float x = unitarray[i].x;
        float z = unitarray[i].z;

        Particle.SetParticleLife(120);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(3, 0, 0);
        Particle.SetEmitterPosition(x, 0, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0.05f, 0);
        Particle.SetParticleColor(0.8f, 1.3f, 1.9f);
        Particle.SetParticleScale(1, 4, 1);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, -0.01f);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(5, 0.25f, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 5)));

        Particle.SetParticleColor(0.5f, 1.5f, 2f);
        Particle.SetParticleDeltaColor(-0.25f, -0.15f, -0.05f);

        Particle.SetParticleScale(1, 3, 1);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 4)));
    }
    /// <summary>
    /// Variant of the hero aura with shorter particles (1, 2, 1), a delta radius of 2 and an
    /// emitter radius of 8, 20, 5. The fire and healing auras use radius 5, 0.25, 0 with a zero
    /// delta radius.
    /// </summary>
    public static void CreateHeroShieldAura(int i)
    {
        float x = unitarray[i].x;
        float z = unitarray[i].z;

        Particle.SetParticleLife(120);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(3, 0, 0);
        Particle.SetEmitterPosition(x, 0, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0.05f, 0);
        Particle.SetParticleColor(1.0f, 1.3f, 1.7f);
        Particle.SetParticleScale(1, 2, 1);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, -0.01f);
        Particle.SetEmitterDeltaRadius(2, 0);
        Particle.SetEmitterRadius(8, 20, 5);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(2, 5)));

        Particle.SetParticleColor(0.5f, 1.25f, 1.5f);

        Particle.SetParticleDeltaColor(-0.25f, -0.13f, -0.05f);

        Particle.SetParticleScale(1, 3, 1);
        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 4)));
    }

    /// <summary>
    /// Shield flicker centered 10 units above the unit. It spawns one emitter of large (70)
    /// particles with a randomly chosen tint and alpha. On draws under 15 it also makes one
    /// lightning bolt from the center outward.
    /// </summary>
    public static void CreateMagicShield(int i)
    {
        float x = unitarray[i].x;
        float z = unitarray[i].z;
        float y = unitarray[i].y + 10;

        // The product is 0 whenever either draw is 0, which gives a life of 1. Draws of 2 and 1
        // give a life of 3.
        Particle.SetParticleLife(random.Next(0, 3) * random.Next(0, 2) + 1);
        Particle.SetEmitterBox(0.1f, 0.1f, 0.1f);
        Particle.SetEmitterLifeGravityGround(1, 0, 0);
        Particle.SetEmitterPosition(x, y, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0, 0);

        // Draws under 80 give the pale tint at alpha 0.175; the rest give the darker blue at twice
        // that alpha, 0.35. Alpha is set in both branches, so the block below does not set it
        // again.
        if (random.Next(0, 100) < 80)
        {
            Particle.SetParticleColor(1.5f, 1.5f, 2.9f);
            Particle.SetEmitterAlphaDAlpha(0.175f, 0);
        }
        else
        {
            Particle.SetParticleColor(0.25f, 0.5f, 0.9f);
            Particle.SetEmitterAlphaDAlpha(0.35f, 0);
        }

        Particle.SetParticleScale(70, 70, 70);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(0, 0, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, 2));

        if (random.Next(0, 100) < 15)
        {
            for (int shock = 0; shock < 1; shock++)
            {
                float ex = random.Next(-100, 100);
                float ey = random.Next(-100, 100);
                float ez = random.Next(-100, 100);
                Vector3 vb = new Vector3(ex, ey, ez);
                int tries = 0;
                // Redraws until the offset has nonzero length, since a zero vector has no
                // direction to normalize. It stops after more than 100 retries.
                while (Vector3Length(vb) <= 0)
                {
                    tries++;
                    if (tries > 100)
                    {
                        break;
                    }
                    ex = random.Next(-100, 100);
                    ey = random.Next(-100, 100);
                    ez = random.Next(-100, 100);
                    vb = new Vector3(ex, ey, ez);
                }
                // A bolt is made only while tries stayed under 100.
                if (tries < 100)
                {
                    //get unit vector
                    vb = Vector3Scale(Vector3Normalize(vb), 15);
                    // The offset now has length 15, so the end point lies 15 units from the shield
                    // center in a random direction. For example, a draw of (30, 0, 40) normalizes
                    // to (0.6, 0, 0.8) and scales to (9, 0, 12).
                    float ux = x + vb.X;
                    float uy = y + vb.Y;
                    float uz = z + vb.Z;

                    // arcs and LCOLOR are static fields on Lightning, so the values assigned here
                    // stay set after this method returns.
                    Lightning.arcs = 6;
                    Lightning.CreateLightningBolt(x, y, z, ux, uy, uz, 24);
                    Lightning.LCOLOR = new Color(32, 128, 255, 255);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the unit's position by index and forwards it to the coordinate overload.
    /// </summary>
    public static void CreateSummonAura(int i)
    {
        CreateSummonAura(unitarray[i].x, unitarray[i].y, unitarray[i].z);
    }
    /// <summary>
    /// Same recipe as CreateHealingAura with a different color: sound 10 at the point and the
    /// emitter at height 0 beneath it.
    /// </summary>
    public static void CreateSummonAura(float x, float y, float z)
    {
        Audio.PlayUnitSound(10, x, y, z);

        Particle.SetParticleLife(120);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(90, 0, 0);
        Particle.SetEmitterPosition(x, 0, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 1f / 4, 0);
        Particle.SetParticleColor(1.5f, 1f, 1.5f);
        Particle.SetParticleScale(1, 8, 1);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, 0);
        Particle.SetEmitterDeltaRadius(0.25f, 0);
        Particle.SetEmitterRadius(10, 0.25f, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 20)));
    }
    /// <summary>
    /// Same recipe again. CreateHealingAura, CreateSummonAura and this method differ only in their
    /// SetParticleColor arguments.
    /// </summary>
    public static void CreateResurrectAura(float x, float y, float z)
    {
        Audio.PlayUnitSound(10, x, y, z);

        Particle.SetParticleLife(120);
        Particle.SetEmitterBox(20, 1, 20);
        Particle.SetEmitterLifeGravityGround(90, 0, 0);
        Particle.SetEmitterPosition(x, 0, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 1f / 4, 0);
        Particle.SetParticleColor(1.0f, 1.5f, 1.0f);
        Particle.SetParticleScale(1, 8, 1);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1, 0);
        Particle.SetEmitterDeltaRadius(0.25f, 0);
        Particle.SetEmitterRadius(10, 0.25f, 0);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(5, 20)));
    }
    /// <summary>
    /// Falling leaves above a point. Draws below 60 return before anything is set. Otherwise the
    /// emitter is placed 20 above y, with a particle life of 360 and an alpha that starts at 0.5
    /// and steps by -0.0015.
    /// </summary>
    public static void CreateFallingLeaves(float x, float y, float z)
    {
        if (random.Next(0, 100) < 60) { return; }

        Particle.SetParticleLife(360);
        Particle.SetEmitterBox(35, 5, 35);
        Particle.SetEmitterLifeGravityGround(4, -1.0f / 100, 1);
        Particle.SetEmitterPosition(x, y + 20, z);
        Particle.SetEmitterVelocity(0, 0, 0);
        Particle.SetParticleVelocities(0, 0, 0);
        Particle.SetParticleColor(0.65f, 0.95f, 0.4f);
        Particle.SetParticleScale(3.5f, 0.25f, 3.5f);
        Particle.SetEmitterScale(1, 1, 1);

        Particle.SetParticleDeltaColor(0, 0, 0);
        Particle.SetParticleDeltaScale(0, 0, 0);

        Particle.SetEmitterAlphaDAlpha(1.0f / 2, -0.0015f);
        Particle.SetEmitterDeltaRadius(0, 0);
        Particle.SetEmitterRadius(27, 25, 1);

        Particle.SetupParticleForEmitter(Particle.SetupEmitter(1, random.Next(1, 4)));
    }
}
