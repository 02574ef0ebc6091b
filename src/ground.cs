/*
 * Loads and draws the game's ground, its sky and a ground-fog layer with raylib, keeping every
 * model, texture, shader and uniform location in static fields shared by all its methods.
 * initground must run first: it loads each resource, registers it with UnloadHelper, looks up the
 * uniform locations and binds shaders and textures to each model's first material. Each frame,
 * draw sends camera, fog, night, snow and ambient-occlusion values to the three shaders through
 * setuniforms. It then draws the sky around the camera, the ground at position and scale, and the
 * fog layer when GameUI.groundfog is nonzero. SwitchTexture swaps the ground's albedo between the
 * base map and four alternates.
 */
using System.Numerics;
using Raylib_cs;
using static Raylib_cs.Raylib;

namespace game3d
{
    class Ground
    {
        /// <summary>
        /// The ground model; its first material gets the ground shader and three textures in
        /// initground, and draw renders it at position, scaled by scale.
        /// </summary>
        public static Model model;
        public static Texture2D diffuse;
        /// <summary>
        /// Four alternative ground albedo maps, filled in initground; SwitchTexture picks among
        /// these and the base diffuse.
        /// </summary>
        public static Texture2D[] alt_diffuse;
        public static Texture2D snow;
        public static Texture2D noisetex;

        public static Shader shader;
        public static int transformset = 0;
        public static float wsize = 650.0f;

        /// <summary>
        /// Must run before draw or SwitchTexture, which read the models, shaders and locations
        /// stored here. Each resource is passed to UnloadHelper right after loading. The method is
        /// unsafe because it writes uniforms through pointers and sets shaders through the
        /// Materials pointer.
        /// </summary>
        public unsafe static void initground()
        {
            snow = LoadTexture("media/ground/snow2ground.png");
            UnloadHelper.AddTexture(snow);
            noisetex = LoadTexture("media/fx/noise.png");
            UnloadHelper.AddTexture(noisetex);
            diffuse = LoadTexture("media/ground/groundmap2.png");
            UnloadHelper.AddTexture(diffuse);
            alt_diffuse = new Texture2D[4];
            // Names are built from i + 1, so index 0 loads altdiffuse1.png and index 3 loads
            // altdiffuse4.png; after the loop texfile names the fourth.
            for (int i = 0; i < 4; i++)
            {
                alt_diffuse[i] = LoadTexture("media/ground/altdiffuse" + (i + 1).ToString() + ".png");
                texfile = "media/ground/altdiffuse" + (i + 1).ToString() + ".png";
                specfile = "";
                UnloadHelper.AddTexture(alt_diffuse[i]);

            }
            fogtex = LoadTexture("media/ground/fog.png");
            UnloadHelper.AddTexture(fogtex);
            
            model = LoadModel("media/ground/ground.obj");
            objfile = "media/ground/ground.obj";
            UnloadHelper.AddModel(model);
            fogmodel = LoadModel("media/ground/fog.obj");
            UnloadHelper.AddModel(fogmodel);

            skymodel = LoadModel("media/ground/sky2.obj");
            UnloadHelper.AddModel(skymodel);
            skydiffuse = LoadTexture("media/ground/sky.png");
            UnloadHelper.AddTexture(skydiffuse);


            // The sky is set up whatever useshader is; only the ground and fog shaders below
            // depend on it.
            skyshader = LoadShader("media/shaders/skyvshader.vs", "media/shaders/skyfshader.fs");

            int skydebug = GetShaderLocation(skyshader, "debuglighting");
            int skydebugval = Program.debuglighting;
            // debuglighting is written once here from the value Program.debuglighting has at load
            // time; setuniforms does not resend it each frame.
            SetShaderValueV(skyshader, skydebug, &skydebugval, ShaderUniformDataType.Int, 1);
            UnloadHelper.AddShader(skyshader);
            // Locations are looked up once and kept in fields, so draw can send values each frame
            // without name lookups.
            skymodelMatrix = GetShaderLocation(skyshader, "modelMatrix");
            skyprojectionMatrix = GetShaderLocation(skyshader, "projectionMatrix");
            skyviewMatrix = GetShaderLocation(skyshader, "viewMatrix");
            skyshadertex0 = GetShaderLocation(skyshader, "texture0");
            skyfogr = GetShaderLocation(skyshader, "fogr");
            skyfogg = GetShaderLocation(skyshader, "fogg");
            skyfogb = GetShaderLocation(skyshader, "fogb");
            skyfoga = GetShaderLocation(skyshader, "foga");
            skystep = GetShaderLocation(skyshader, "skystep");
            skynight = GetShaderLocation(skyshader, "night");
            // Only the first material of the sky model gets the shader and texture, since
            // Materials points at the first entry.
            skymodel.Materials->Shader = skyshader;
            SetMaterialTexture(skymodel.Materials, MaterialMapIndex.Albedo, skydiffuse);
            SetShaderValueTexture(skyshader, skyshadertex0, skydiffuse);

            if (useshader != 0)
            {
                // With foliage noise on, a fragment shader with noise is loaded and also gets the
                // debuglighting flag; the other branch sets no debuglighting value on the ground
                // shader.
                if (Program.foliagenoise == 1)
                {
                    shader = LoadShader("media/shaders/basicvertexshadersnowing.vs",
                        "media/shaders/diffusepixelshader_withambientoption_withnoise2a.fs"); 
                    int debug = GetShaderLocation(shader, "debuglighting");
                    int debugval = Program.debuglighting;
                    SetShaderValueV(shader, debug, &debugval, ShaderUniformDataType.Int, 1);
                }
                    
                else
                {
                    shader = LoadShader("media/shaders/basicvertexshadersnowing.vs",
                            "media/shaders/diffusepixelshader_withambientoption2.fs"); 
                }
                UnloadHelper.AddShader(shader);
                // The fog layer shares the ground's vertex shader but uses its own fragment shader
                // and a smaller set of uniforms.
                fogshader = LoadShader("media/shaders/basicvertexshadersnowing.vs",
                        "media/shaders/diffusepixelshader_withambientoption.fs");
                UnloadHelper.AddShader(fogshader);
                ambientocclusion = GetShaderLocation(shader, "ambientocclusion");
                shadertex0 = GetShaderLocation(shader, "texture0");
                shadertex1 = GetShaderLocation(shader, "texture1");
                shadertex2 = GetShaderLocation(shader, "texture2");
                modelMatrix = GetShaderLocation(shader, "modelMatrix");
                projectionMatrix = GetShaderLocation(shader, "projectionMatrix");
                viewMatrix = GetShaderLocation(shader, "viewMatrix");
                snowing = GetShaderLocation(shader, "snowing");
                shadow = GetShaderLocation(shader, "shadow");
                eyepos = GetShaderLocation(shader, "eyepos");
                groundfog = GetShaderLocation(shader, "groundfog");
                fogr = GetShaderLocation(shader, "fogr");
                fogg = GetShaderLocation(shader, "fogg");
                fogb = GetShaderLocation(shader, "fogb");
                foga = GetShaderLocation(shader, "foga");
                night = GetShaderLocation(shader, "night");
                fogambientocclusion = GetShaderLocation(fogshader, "ambientocclusion");
                fogshadertex0 = GetShaderLocation(fogshader, "texture0");
                fogmodelMatrix = GetShaderLocation(fogshader, "modelMatrix");
                fogprojectionMatrix = GetShaderLocation(fogshader, "projectionMatrix");
                fogviewMatrix = GetShaderLocation(fogshader, "viewMatrix");
                fogsnowing = GetShaderLocation(fogshader, "snowing");
                // Each texture goes both into a material map and into a sampler: diffuse as albedo
                // and texture0, snow as metalness and texture1, noise as normal and texture2.
                // SwitchTexture later replaces only the albedo and texture0 pair.
                model.Materials->Shader = shader;
                SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, diffuse);
                SetMaterialTexture(model.Materials, MaterialMapIndex.Metalness, snow);
                SetMaterialTexture(model.Materials, MaterialMapIndex.Normal, noisetex);
                SetShaderValueTexture(shader, shadertex0, diffuse);
                SetShaderValueTexture(shader, shadertex1, snow);
                SetShaderValueTexture(shader, shadertex2, noisetex);


                fogmodel.Materials->Shader = fogshader;
                SetMaterialTexture(fogmodel.Materials, MaterialMapIndex.Albedo, fogtex);
                SetShaderValueTexture(fogshader, fogshadertex0, fogtex);
            }

        }
        /// <summary>
        /// Shows alternate i on the ground; i must be 0 to 3, the bounds of alt_diffuse, and
        /// initground must have set shader and shadertex0.
        /// </summary>
        public unsafe static void SwitchTexture(int i)
        {
            SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, alt_diffuse[i]);
            SetShaderValueTexture(shader, shadertex0, alt_diffuse[i]);

        }
        public unsafe static void SwitchTexture()
        {
            // Next(0, 5) yields 0 to 4, five equally likely outcomes: 0 to 3 pick an alternate map
            // and 4 restores the base diffuse. For example, a roll of 2 shows altdiffuse3.png.
            int i = ship.random.Next(0, 5);
            if (i == 4)
            {
                SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, diffuse);
                SetShaderValueTexture(shader, shadertex0, diffuse);
                return;
            }
            SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo, alt_diffuse[i]);
            SetShaderValueTexture(shader, shadertex0, alt_diffuse[i]);

        }

        // the per-frame uniforms of a shader, by the locations it stored (-1 where it has none)
        public static void setuniforms(Shader s, Camera3D camera, int view, int projection, int eye, int fog, int r, int g, int b, int a, int nightloc, int snowloc, int ao)
        {
            SetShaderValueMatrix(s, view, GetCameraMatrix(camera));
            // The projection is whatever rlgl currently holds, so inside BeginMode3D it is the
            // camera's projection.
            SetShaderValueMatrix(s, projection, Rlgl.GetMatrixProjection());
            SetShaderValue(s, eye, camera.Position, ShaderUniformDataType.Vec3);
            SetShaderValue(s, fog, GameUI.groundfog, ShaderUniformDataType.Int);
            SetShaderValue(s, r, GameUI.fogr, ShaderUniformDataType.Float);
            SetShaderValue(s, g, GameUI.fogg, ShaderUniformDataType.Float);
            SetShaderValue(s, b, GameUI.fogb, ShaderUniformDataType.Float);
            SetShaderValue(s, a, GameUI.foga, ShaderUniformDataType.Float);
            SetShaderValue(s, nightloc, Program.nighttime, ShaderUniformDataType.Float);
            SetShaderValue(s, snowloc, GameUI.snowing, ShaderUniformDataType.Float);
            SetShaderValue(s, ao, Program.ambientocclusion, ShaderUniformDataType.Int);
        }

        // scale, then turn by angle (radians) about y, then move to pos; transposed into raylib's layout (as Raymath.MatrixRotateY/MatrixTranslate give it)
        public static Matrix4x4 transform(Vector3 pos, float angle, float sc)
        {
            // Example: transform((5,0,0), 0, 10) scales vertex (1,0,0) to (10,0,0), leaves it in
            // place for a zero turn, then moves it to (15,0,0).
            return Matrix4x4.Transpose(Matrix4x4.CreateScale(sc) * Matrix4x4.CreateRotationY(angle) * Matrix4x4.CreateTranslation(pos));
        }

        // draws each mesh of a model with a transform, which its shader also gets as modelMatrix
        public static void drawmodel(Model m, Shader s, int modelloc, Matrix4x4 t, Color tint)
        {
            SetShaderValueMatrix(s, modelloc, t);
            // Setting m.Transform makes DrawModel place the model by t, while the uniform gives
            // the same matrix to the shader's modelMatrix. The zero position and scale 1 add
            // nothing on top.
            m.Transform = t;
            DrawModel(m, Vector3.Zero, 1, tint);
        }

        // sky, ground and, when on, the ground fog layer
        public static void draw(Camera3D camera)
        {
            // The sky gets -1 for eye, fog flag, snow and ambient occlusion. The fog layer gets -1
            // for eye, fog flag, the fog colour and night, since its shader has no locations
            // stored for them.
            setuniforms(skyshader, camera, skyviewMatrix, skyprojectionMatrix, -1, -1, skyfogr, skyfogg, skyfogb, skyfoga, skynight, -1, -1);
            setuniforms(shader, camera, viewMatrix, projectionMatrix, eyepos, groundfog, fogr, fogg, fogb, foga, night, snowing, ambientocclusion);
            setuniforms(fogshader, camera, fogviewMatrix, fogprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, fogsnowing, fogambientocclusion);
            // Ground and fog share this transform so the fog layer lines up with the ground; the
            // sky is centred on the camera position instead, so it moves with the viewer.
            Matrix4x4 t = transform(position, 0, scale);
            drawmodel(skymodel, skyshader, skymodelMatrix, transform(camera.Position, 0, scale), Color.White);
            drawmodel(model, shader, modelMatrix, t, Color.White);
            // The fog layer is drawn last with alpha blending, so it blends over the ground
            // already drawn.
            if (GameUI.groundfog != 0)
            {
                BeginBlendMode(BlendMode.Alpha);
                drawmodel(fogmodel, fogshader, fogmodelMatrix, t, Color.White);
                EndBlendMode();
            }
        }

        /// <summary>
        /// While nonzero, initground loads the ground and fog shaders and binds their textures.
        /// </summary>
        public static int useshader = 1;
        /// <summary>
        /// Locations in the ground shader, filled by initground; draw sends them values each frame.
        /// </summary>
        public static int shadertex0;
        public static int shadertex1;
        public static int shadertex2;
        public static int ambientocclusion;
        public static int modelMatrix;
        public static int projectionMatrix;
        public static int viewMatrix;
        public static int snowing = 0;
        public static int shadow = 0;
        public static int eyepos;
        public static int groundfog;
        public static int fogr;
        public static int fogg;
        public static int fogb;
        public static int foga;
        public static int night;

        /// <summary>
        /// Fog-layer model, texture and shader, with that shader's locations, set up only when
        /// useshader is nonzero.
        /// </summary>
        public static Model fogmodel;
        public static Texture2D fogtex;
        public static Shader fogshader;
        public static int fogambientocclusion;
        public static int fogshadertex0;
        public static int fogmodelMatrix;
        public static int fogprojectionMatrix;
        public static int fogviewMatrix;
        public static int fogsnowing;

        /// <summary>
        /// Ground and fog are scaled by this and placed at position; the sky uses the same scale.
        /// </summary>
        public static float scale = 10.0f;
        public static Vector3 position = new Vector3(0, 0, 0);
        public static string objfile;
        public static string texfile;
        public static string specfile;
        /// <summary>
        /// Sky model, texture, shader and locations, set up in initground regardless of useshader.
        /// </summary>
        public static Model skymodel;
        public static Texture2D skydiffuse;
        public static Shader skyshader;
        public static int skymodelMatrix;
        public static int skyprojectionMatrix;
        public static int skyviewMatrix;
        public static int skyshadertex0;
        public static int skyfoga;
        public static int skyfogr;
        public static int skyfogg;
        public static int skyfogb;
        public static int skystep;
        public static int skynight;


    }
}
