/*
 * Places and tracks the static scenery props: trees, two kinds of bush and a set of statues, all
 * held in one shared array. init allocates the array, loads the textures, models and shader, and
 * wires the shader into each model's first material. Reset then rebuilds the props with collision
 * radii, puts each statue in a corner region and pushes trees apart. Update takes the camera,
 * refreshes each prop's camera distance, ages tree collision counters and re-sorts the array
 * farthest first. After that sort the array index no longer tells a prop's kind, so isbush must be
 * used instead.
 */
using System.Numerics;
using Raylib_cs;
using static Raylib_cs.Raylib;
namespace game3d
{
    class Tree
    {
        /// <summary>
        /// The shared array holds maxtrees trees, then maxbush bushes, then maxstatue statues, and
        /// Reset and init both rely on these ranges. Reset picks a statue's quadrant by i % 4, so
        /// with four statues each gets its own quadrant.
        /// </summary>
        public static int maxtrees = 20;
        public static int maxbush = 100;
        public static int maxstatue = 4;
        public float x;
        public float y;
        public float z;

        public float angle;
        /// <summary>
        /// Distance from the camera, set in Update and used as the sort key.
        /// </summary>
        public float camdist;
        /// <summary>
        /// Collision radius. Reset gives trees 15 and bushes and statues 5, and Update rewrites
        /// tree radii on every call.
        /// </summary>
        public float radius;
        public static Model model;
        public static Model bush;
        public static Model bush2;
        public static Model statue;

        public static Tree[] trees = new Tree[maxtrees+maxbush+maxstatue];
        /// <summary>
        /// Counter that Update lowers by one per call, down to zero; above 180 during GROUNDBATTLE
        /// it switches the tree's radius to -100.
        /// </summary>
        public int collisions;
        /// <summary>
        /// Prop kind: 0 is a tree, 1 and 2 are bushes (odd and even index), and 3 is a statue.
        /// </summary>
        public int isbush;
        public static Texture2D diffuse;
        public static Texture2D snow;
        public static Texture2D desert;
        public static Shader shader;
        public static float scale = 1.0f;
        /// <summary>
        /// Uniform locations are looked up once in init; raylib returns -1 for a name the shader
        /// lacks.
        /// </summary>
        public static int shadertex0;
        public static int shadertex1;
        public static int modelMatrix;
        public static int projectionMatrix;
        public static int viewMatrix;
        public static int shadow;
        public static int struck;
        public static int poison;
        public static int colormask;
        public static int alpha;
        public static int eyepos;
        public static int hero1;
        public static int hero2;
        public static int hero3;
        public static int hero4;
        public static int hero5;
        public static int hero6;
        public static int hero7;
        public static int hero8;
        public static int hero9;
        public static int hero10;
        public static int hero11;
        public static int hero12;
        /// <summary>
        /// New props get a random angle in [0, 100) and integer x and z in [-400, 400), since
        /// Random.Next excludes its upper bound; y is always ground level.
        /// </summary>
        public Tree()
        {
            angle = (float)Unit.random.NextDouble() * 100.0f;
            x = (float)Unit.random.Next(-400, 400);
            z = (float)Unit.random.Next(-400, 400);
            y = 0.0f;
            isbush = 0;
        }
        public static void Reset()
        {
            // Indices 0 to maxtrees-1 are trees, starting with no collisions and radius 15.
            for (int i = 0; i < maxtrees;i++)
            {
                trees[i]=new Tree();
                trees[i].collisions = 0;
                trees[i].radius = 15;
            }
            for (int i = maxtrees; i < maxtrees+maxbush; i++)
            {
                trees[i] = new Tree();
                trees[i].radius = 5;
                trees[i].isbush = 1;
                // With maxtrees at 20 the first bush index, 20, is even, so bushes alternate 2, 1,
                // 2, and so on, starting with isbush 2.
                if (i % 2 == 0)
                {
                    trees[i].isbush = 2;
                }

            }
            for (int i = maxtrees+maxbush; i < maxtrees + maxbush+maxstatue; i++)
            {
                trees[i] = new Tree();
                trees[i].radius = 5;
                trees[i].isbush = 3;
                // Statues sit at indices 120 to 123, so i % 4 runs 0, 1, 2, 3 and each lands 200
                // to 400 units out on both axes in a different quadrant. For example, index 121
                // lands at x in [200, 400) and z in [-400, -200).
                switch (i % 4)
                {
                    case 0:
                        trees[i].x = (float)Unit.random.Next(-400, -200);
                        trees[i].z = (float)Unit.random.Next(-400, -200);
                        break;
                    case 1:
                        trees[i].x = (float)Unit.random.Next(200, 400);
                        trees[i].z = (float)Unit.random.Next(-400, -200);
                        break;
                    case 2:
                        trees[i].x = (float)Unit.random.Next(200, 400);
                        trees[i].z = (float)Unit.random.Next(200, 400);
                        break;
                    case 3:
                        trees[i].x = (float)Unit.random.Next(-400, -200);
                        trees[i].z = (float)Unit.random.Next(200, 400);
                        break;
                }
            }
            // One pass over tree pairs: whenever another tree is within 25 units, tree i moves 25
            // units directly away from it. For example, trees at (0,0,0) and (10,0,0) push tree 0
            // to (-25,0,0), after which tree 1 is 35 away and stays put. Bushes and statues are
            // not spaced.
            for (int i = 0; i < maxtrees; i++)
            {
                Vector3 pos = new Vector3(trees[i].x, trees[i].y, trees[i].z);
                for (int j = 0; j < maxtrees; j++)
                {
                    if (i != j)
                    {
                        Vector3 pos2 = new Vector3(trees[j].x, trees[j].y, trees[j].z);
                        if (Raymath.Vector3Distance(pos, pos2) < 25)
                        {
                            pos2 = Raymath.Vector3Normalize(Raymath.Vector3Subtract(pos, pos2));
                            pos2 = Raymath.Vector3Scale(pos2, 25);
                            trees[i].x += pos2.X;
                            trees[i].z += pos2.Z;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Dereferences every slot, so Reset or init must have filled the array first.
        /// </summary>
        public static void Update(Camera3D camera)
        {
            for (int i = 0; i < maxtrees + maxbush + maxstatue; i++)
            {
                trees[i].camdist = Raymath.Vector3Distance(camera.Position, new Vector3(trees[i].x, trees[i].y, trees[i].z));
                if (trees[i].isbush == 0)
                {
                    // Trees only: a tree with more than 180 collisions during a ground battle gets
                    // radius -100, otherwise 15. The counter then decays by one per call, so the
                    // radius returns to 15 once the counter is back at 180.
                    if (trees[i].collisions > 180 && Program.gamestate == Program.GROUNDBATTLE)
                    {
                        trees[i].radius = -100;
                    }
                    else
                    {
                        trees[i].radius = 15;
                    }
                    if (trees[i].collisions > 0)
                    {
                        trees[i].collisions--;
                    }
                }
            }
            // Replaces the shared array with its farthest-first ordering; if it was already in
            // order, the same array instance is kept.
            trees=QuickSort(trees);
        }
        /// <summary>
        /// Recursive sort into descending camdist order that returns a new array, or the input
        /// itself when its length is at most one or it is already non-increasing. The middle
        /// element is the pivot. Farther entries go before it and equal or nearer ones after it,
        /// each side sorted recursively. Example: distances [3, 9, 5] pick pivot 9, leave greater
        /// empty, sort less [3, 5] into [5, 3], and return [9, 5, 3].
        /// </summary>
        public static Tree[] QuickSort(Tree[] inarray)
        {
            if (inarray.Length <= 1) return inarray;
            // Looks for any entry farther than its predecessor; if there is none the array is
            // already farthest-first and is returned untouched. This also ends the recursion on
            // runs of equal distances, which all fall into less.
            int needssorting = 0;
            for (int i = 1; i < inarray.Length; i++)
            {
                if (inarray[i].camdist > inarray[i - 1].camdist)
                {
                    needssorting = 1;
                    break;
                }
            }
            if (needssorting == 0) return inarray;
            int pivotindex = inarray.Length / 2;
            float pivotvalue = inarray[pivotindex].camdist;

            int lesscount = 0;
            int greatercount = 0;
            for (int i = 0; i < inarray.Length; i++)
            {
                if (i == pivotindex) continue;
                if (inarray[i].camdist > pivotvalue)
                    greatercount++;
                else if (inarray[i].camdist <= pivotvalue && i != pivotindex)
                    lesscount++;
            }

            // create our arrays based on the above counts
            Tree[] less = new Tree[lesscount];
            Tree[] greater = new Tree[greatercount];
            int j = 0;

            // populate the arrays
            if (greatercount > 0)
            {
                for (int i = 0; i < inarray.Length; i++)
                {
                    if (i == pivotindex) continue;
                    else if (inarray[i].camdist > pivotvalue)
                    {
                        greater[j] = inarray[i];
                        j++;
                    }
                }
                greater = QuickSort(greater);
            }
            if (lesscount > 0)
            {
                j = 0;
                for (int i = 0; i < inarray.Length; i++)
                {
                    if (i == pivotindex) continue;
                    else if (inarray[i].camdist <= pivotvalue) // <= to catch duplicates of the pivot value
                    {
                        less[j] = inarray[i];
                        j++;
                    }
                }
                less = QuickSort(less);
            }


            // combine less + pivot + greater
            Tree[] outarray = new Tree[1 + greatercount + lesscount];
            j = 0; // this will be the pivot index for the output
            for (int i = 0; i < outarray.Length; i++)
            {
                if (i < greatercount) // fill out the beginning of the array with greater values
                {
                    outarray[i] = greater[j];
                    j++;
                }
                if (i == greatercount) // insert the pivot element in the middle
                {
                    outarray[i] = inarray[pivotindex];
                    j = 0;
                }
                if (i > greatercount) // populate the last of the values in the array with lesser values
                {
                    outarray[i] = less[j];
                    j++;
                }
            }
            return outarray;
        }

        /// <summary>
        /// Allocates fresh props with kinds set but radius and collisions left at zero, then loads
        /// the assets; Reset is what assigns radii and statue corners. It takes Ground.bloodtex's
        /// texture as it stands at this call, so that must be set up first.
        /// </summary>
        public static unsafe void init()
        {
            trees = new Tree[maxtrees+maxbush+maxstatue];

            for (int i = 0; i < maxtrees; i++)
            {
                trees[i] = new Tree();
            }
            for (int i = maxtrees; i < maxtrees + maxbush; i++)
            {
                trees[i] = new Tree();
                trees[i].isbush = 1;
                if (i % 2 == 0)
                {
                    trees[i].isbush = 2;
                }
            }
            for (int i = maxtrees+maxbush; i < maxtrees + maxbush + maxstatue; i++)
            {
                trees[i] = new Tree();
                trees[i].isbush = 3;
            }
            diffuse = LoadTexture("media/objects/atlasfoliage.png");
            // Each loaded texture, model and shader is registered with UnloadHelper.
            UnloadHelper.AddTexture(diffuse);
            snow = LoadTexture("media/objects/snowfoliage.png");
            UnloadHelper.AddTexture(snow);
            desert = LoadTexture("media/objects/desertfoliage.png");
            UnloadHelper.AddTexture(desert);
            model = LoadModel("media/objects/tree.obj");
            bush = LoadModel("media/objects/bush.obj");
            bush2 = LoadModel("media/objects/bush2.obj");
            statue = LoadModel("media/objects/statue.obj");
            UnloadHelper.AddModel(bush);
            UnloadHelper.AddModel(bush2);
            UnloadHelper.AddModel(statue);
            UnloadHelper.AddModel(model);
            shader = LoadShader("media/shaders/simpleshader.vs", "media/shaders/simpleshader.fs");
            UnloadHelper.AddShader(shader);
            shadertex0 = GetShaderLocation(shader, "texture0");
            shadertex1 = GetShaderLocation(shader, "texture1");
            modelMatrix = GetShaderLocation(shader, "modelMatrix");
            projectionMatrix = GetShaderLocation(shader, "projectionMatrix");
            viewMatrix = GetShaderLocation(shader, "viewMatrix");
            shadow = GetShaderLocation(shader, "shadow");
            struck = GetShaderLocation(shader, "struck");
            poison = GetShaderLocation(shader, "poison");
            colormask = GetShaderLocation(shader, "colormask");
            eyepos = GetShaderLocation(shader, "eyepos");
            alpha = GetShaderLocation(shader, "alpha");
            hero1 = GetShaderLocation(shader, "hero1");
            hero2 = GetShaderLocation(shader, "hero2");
            hero3 = GetShaderLocation(shader, "hero3");
            hero4 = GetShaderLocation(shader, "hero4");
            hero5 = GetShaderLocation(shader, "hero5");
            hero6 = GetShaderLocation(shader, "hero6");
            hero7 = GetShaderLocation(shader, "hero7");
            hero8 = GetShaderLocation(shader, "hero8");
            hero9 = GetShaderLocation(shader, "hero9");
            hero10 = GetShaderLocation(shader, "hero10");
            hero11 = GetShaderLocation(shader, "hero11");
            hero12 = GetShaderLocation(shader, "hero12");
            // Materials is a pointer, so -> sets the shader on each model's first material only.
            // All four models share the one shader and use the foliage atlas as albedo.
            model.Materials->Shader = shader;
            SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, diffuse);
            bush.Materials->Shader = shader;
            SetMaterialTexture(bush.Materials, MaterialMapIndex.Albedo, diffuse);
            bush2.Materials->Shader = shader;
            SetMaterialTexture(bush2.Materials, MaterialMapIndex.Albedo, diffuse);
            statue.Materials->Shader = shader;
            SetMaterialTexture(statue.Materials, MaterialMapIndex.Albedo, diffuse);
            // Each model's metalness slot carries Ground.bloodtex's texture as a second map
            // alongside the albedo.
            SetMaterialTexture(model.Materials, MaterialMapIndex.Metalness, Ground.bloodtex.Texture);
            SetMaterialTexture(bush.Materials, MaterialMapIndex.Metalness, Ground.bloodtex.Texture);
            SetMaterialTexture(bush2.Materials, MaterialMapIndex.Metalness, Ground.bloodtex.Texture);
            SetMaterialTexture(statue.Materials, MaterialMapIndex.Metalness, Ground.bloodtex.Texture);
            SetShaderValueTexture(shader, shadertex0, diffuse);
        }
    }
}
