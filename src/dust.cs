/*
 * Loads the dust and space-background assets through raylib and registers each loaded texture,
 * model and shader with UnloadHelper. initdust fills a static pool of dust particles at random
 * points in a cube, caches the dust shader's uniform locations, and shows a loading message as it
 * goes. initspace builds two static background objects, and it loads and assigns a shader only
 * when useshader is nonzero.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using Raylib_cs;
using static Raylib_cs.Raylib;
using static Raylib_cs.Rlgl;
using static Raylib_cs.Raymath;

namespace game3d
{
    class dust
    {

        public static Random random;
        public static int maxdust = 10000;
        /// <summary>
        /// Sized from maxdust's starting value; initdust fills every slot up to the same count.
        /// </summary>
        public static dust[] dustarray = new dust[maxdust];
        public static float delta = 1.0f;
        public float x, y, z;

        public Vector3 position;
        public dust()
        {
        }

        public static float performance = 1000.0f;//frame time in msec
        public static Model cmodel;
        public static Texture2D cdiffuse;
        public static Shader cshader;
        public static int cshadertex0;
        public static int cmodelMatrix, cprojectionMatrix, cviewMatrix;



        public static void initdust()
        {
            random = new Random();


			cdiffuse = LoadTexture("media/fx/dusttex.png");
			UnloadHelper.AddTexture(cdiffuse);
			cmodel = LoadModel("media/fx/dust.obj");
			UnloadHelper.AddModel(cmodel);
			cshader = LoadShader("media/shaders/simpleshader.vs", "media/shaders/simpleshader.fs");
			UnloadHelper.AddShader(cshader);
			cshadertex0 = GetShaderLocation(cshader, "texture0");
			cmodelMatrix = GetShaderLocation(cshader, "modelMatrix");
			cprojectionMatrix = GetShaderLocation(cshader, "projectionMatrix");
			cviewMatrix = GetShaderLocation(cshader, "viewMatrix");
			for (int i = 0; i < maxdust; i++)
			{

				dustarray[i] = new dust();
				// NextDouble returns values in [0,1), so each coordinate lies in [-500,500); for
				// example, 0.25 maps to -250.
				dustarray[i].x = (float)(random.NextDouble() * 1000.0 - 500.0);
				dustarray[i].y = (float)(random.NextDouble() * 1000.0 - 500.0);
				dustarray[i].z = (float)(random.NextDouble() * 1000.0 - 500.0);

				// Vector3 is a struct, so this copies x, y and z once, and later changes to those
				// fields do not move position.
				dustarray[i].position = new Vector3(dustarray[i].x, dustarray[i].y, dustarray[i].z);
				// Redraws the loading screen on every 50th particle, which is 200 times for 10000
				// particles.
				if (i % 50 == 0)
				{
					GameUI.Loading("Please Wait....Loading.....SPACE SHIPS", 10, Program.resy - 56, GameUI.largefont, Color.LightGray, 1.0f);
				}

			}
		}


	}


	class spacebk
	{
		public static Random random;
		public static int useshader = 0;//if 0 then you dont need to load any textures or use shaders
		public static spacebk SPACE, SPACE2;
		public Texture2D diffuse;
		public Model model;
		public Shader shader;

		public float x, y, z;

		public float scale;

		public int shadertex0;

		public int modelMatrix, projectionMatrix, viewMatrix;

		public spacebk()
		{


			scale = 0.1f;
			x = 0; y = 0; z = 0;



		}


		public static unsafe void initspace()
		{
			random = new Random();
			SPACE = new spacebk();

			

			SPACE.diffuse = LoadTexture("media/fx/sp0.png");
			UnloadHelper.AddTexture(SPACE.diffuse);
			SPACE.model = LoadModel("media/fx/space.obj");
			UnloadHelper.AddModel(SPACE.model);

			SPACE2 = new spacebk();
			// SPACE2 gets a model only, with no diffuse texture or shader.
			SPACE2.model = LoadModel("media/fx/planet.obj");
			UnloadHelper.AddModel(SPACE2.model);

			// With the default of 0, SPACE keeps the model's default materials, and its shader
			// location fields stay 0.
			if (useshader != 0)
			{
				SPACE.shader = LoadShader("media/shaders/simple2a.vs", "media/shaders/simple2a.fs");
				UnloadHelper.AddShader(SPACE.shader);
				SPACE.shadertex0 = GetShaderLocation(SPACE.shader, "texture0");

				SPACE.modelMatrix = GetShaderLocation(SPACE.shader, "modelMatrix");
				SPACE.projectionMatrix = GetShaderLocation(SPACE.shader, "projectionMatrix");
				SPACE.viewMatrix = GetShaderLocation(SPACE.shader, "viewMatrix");
				// Assigning the shader to every material makes the whole model draw with it, and
				// texture0 is bound once here.
				for (int i = 0; i < SPACE.model.MaterialCount; i++)
				{
					SPACE.model.Materials[i].Shader = SPACE.shader;
				}
				SetShaderValueTexture(SPACE.shader, SPACE.shadertex0, SPACE.diffuse);
			}
		}




	}


}
