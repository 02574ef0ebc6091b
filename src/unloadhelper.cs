/*
 * Tracks loaded Raylib resources so they can be released together: each Add method stores a handle
 * at its array's current count and increments it, and UnloadAll walks each array up to that count,
 * passing every handle to the matching Raylib unload call.
 */
using static Raylib_cs.Raylib;
using Raylib_cs;

namespace game3d
{
    class UnloadHelper
    {
        /// <summary>
        /// Each array holds 10000 slots; its paired count is both the number stored and the next
        /// write index.
        /// </summary>
        public static Model[] models = new Model[10000];
        public static int maxmodels = 0;
        public static Shader[] shaders = new Shader[10000];
        public static int maxshaders = 0;
        public static Texture2D[] textures = new Texture2D[10000];
        public static int maxtextures = 0;
        public static Sound[] sounds = new Sound[10000];
        public static int maxsounds = 0;
        public static Font[] fonts = new Font[10000];
        public static int maxfonts = 0;

        public static void AddFont(Font font)
        {
            // After two adds, fonts[0] and fonts[1] are filled and maxfonts is 2.
            fonts[maxfonts] = font;
            maxfonts++;
        }
        public static void AddModel(Model model)
        {
            models[maxmodels] = model;
            maxmodels++;
        }

        public static void AddSound(Sound sound)
        {

            sounds[maxsounds] = sound;
            maxsounds++;
        }
        public static void AddShader(Shader shader)
        {
            shaders[maxshaders] = shader;
            maxshaders++;
        }
        public static void AddTexture(Texture2D texture)
        {
            textures[maxtextures] = texture;
            maxtextures++;
        }


        /// <summary>
        /// Unloads models, shaders, textures, sounds, then fonts; slots past each count are
        /// skipped.
        /// </summary>
        public static void UnloadAll()
        {
            for (int i= 0; i < maxmodels; i++)
            {
                UnloadModel(models[i]);
            }
            for (int i = 0; i < maxshaders; i++)
            {
                UnloadShader(shaders[i]);
            }
            for (int i = 0; i < maxtextures; i++)
            {
                UnloadTexture(textures[i]);
            }
            for (int i = 0; i < maxsounds; i++)
            {
                UnloadSound(sounds[i]);
            }
            for (int i = 0; i < maxfonts; i++)
            {
                UnloadFont(fonts[i]);
            }
        }
        

    }
}
