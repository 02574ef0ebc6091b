/*
 * Scatters a fixed pool of 1000 alien plants over the ground and draws them with six shared plant
 * models. init must run first: it creates the static Random that the constructor reads, fills the
 * pool, loads the texture, models and shader, and caches the uniform locations. ReInit then places
 * every plant near a grass cell of type 3 or 6 and builds orderarray, which draw walks so that
 * plants sharing a model (index modulo 6) are drawn one after another. A y below zero marks a free
 * slot, and createalientree fills such a slot.
 */
using System;
using System.ComponentModel.Design;
using Raylib_cs;
using System.Numerics;

namespace game3d
{
    class alientree
	{
		public static int maxalientrees=1000;

		public float x;//can be lost as well as position
		public float y;
		public float z;
		public Vector3 position;
        public float angle;
        public float scale;
        public int inview;
        public int drawn;
		public string objfile;
		public string texfile;
		public string specfile;

		public static Texture2D cdiffuse;
		public static Shader cshader;
		public static int cshadertex0;

        /////////////////////batch instancing data
        public static int cmodelMatrix;
        public static int cgroundfog;
        public static int cfogr;
        public static int cfogg;
        public static int cfogb;
        public static int cfoga;
        public static int cnight;
        public static int cprojectionMatrix;
        public static int cviewMatrix;
        public static int ambientocclusion;
        public Matrix4x4 transform;
        public int transformset;
        /////////////////////
        public static alientree[] alientrees=new alientree[maxalientrees];
        /// <summary>
        /// Draw order, filled by ReInit: all indices with i%6==0 come first, then those with
        /// remainder 1, and so on. With 1000 plants, groups 0 to 3 hold 167 entries each and groups
        /// 4 and 5 hold 166.
        /// </summary>
        public static int[] orderarray=new int[maxalientrees];
        /// <summary>
        /// One model per plant shape; plant i is drawn with cmodel[i % 6].
        /// </summary>
        public static Model[] cmodel=new Model[6];
public static Random random;
//LIST
  public alientree()
{
// Scale lies between (0.2*0.4+1)*0.65 = 0.702 and (1.2*0.4+1)*0.65 = 0.962 unless createalientree
// overrides it. A y of -10 marks the slot free, and angle falls in 0 to 7.
scale=((float)random.NextDouble()+0.2f)*0.4f+1f;
scale*=0.65f;
y=-10;
angle=(float)random.NextDouble()*7f;
}
		public static void ReInit()
		{
			for (int i=0;i<maxalientrees;i++)
			{
                alientrees[i].y=0.01f;
                                alientrees[i].inview=1;
                                alientrees[i].transformset=0;//ReInit
				// Starts at a random grass index and scans forward until it finds a cell of type 3
				// or 6. Past maxgrasses-crateroffset the scan wraps to 0, so the scan only stops
				// if at least one such cell exists.
				int ptr=random.Next(0, Grass.maxgrasses-Grass.crateroffset);
				while ((Grass.grassarray[ptr].gtype!=3)&&(Grass.grassarray[ptr].gtype!=6))
				{
					ptr++;
					if (ptr>Grass.maxgrasses-Grass.crateroffset)
					{
						ptr=0;
					}
				}
				// Next(-15,15) yields -15 to 14, so each plant lands up to that far from its grass
				// cell on each axis.
				alientrees[i].x=Grass.grassarray[ptr].x+random.Next(-15,15);
				alientrees[i].z=Grass.grassarray[ptr].z+random.Next(-15,15);
           			alientrees[i].position=new Vector3(alientrees[i].x, 0, alientrees[i].z);
			}

int start=0;
// Buckets the indices by remainder mod 6, e.g. 0, 6, 12 ... 996, then 1, 7 ..., so that
// consecutive draws reuse the same model.
for (int j=0;j<6;j++)
{
	for (int i=0;i<maxalientrees;i++)
	{
		if (i%6==j)
		{
			orderarray[start]=i;
			start++;
		}
	}//i
}
		}//END REINIT
			

		public static void createalientree(float x,float z,float scale)
		{

			// Takes the first slot with a negative y. If there is none, nothing is created; note
			// that ReInit leaves every slot at y 0.01.
			for (int i=0;i<maxalientrees;i++)
	 		{
  				if (alientrees[i].y<0)
				{
				
					alientrees[i].y=0.01f;
            				alientrees[i].angle=(float)random.NextDouble()*7f;
					alientrees[i].x=x;
					alientrees[i].z=z;
        			   	alientrees[i].position=new Vector3(x, 0, z);
                                alientrees[i].inview=1;
                               	// A scale of 0 keeps the random scale set by the constructor.
                               	if (scale!=0)
				{
                               		alientrees[i].scale=scale;
				}

					break;
				}//room in array
			}//loop array


		}//end createalientree

		// the alien plants in use (y >= 0), model by group i%6 as orderarray groups them
		public static void draw(Camera3D camera)
		{
			Ground.setuniforms(cshader, camera, cviewMatrix, cprojectionMatrix, -1, cgroundfog, cfogr, cfogg, cfogb, cfoga, cnight, -1, ambientocclusion);
			for (int j = 0; j < maxalientrees; j++)
			{
				int i = orderarray[j];
				// Drawing uses the x, y, z fields rather than position.
				if (alientrees[i].y >= 0)
				{
					Ground.drawmodel(cmodel[i % 6], cshader, cmodelMatrix, Ground.transform(new Vector3(alientrees[i].x, alientrees[i].y, alientrees[i].z), alientrees[i].angle, alientrees[i].scale), Color.White);
				}
			}
		}

		public static unsafe void init()
		{
                        random=new Random();
		
			alientrees=new alientree[maxalientrees];
			for (int i=0;i<maxalientrees;i++)
			{
				alientrees[i]=new alientree();	//init the arrays

			string tid=(i+1).ToString();
			alientrees[i].texfile="media/tree/alientrees.png";
			alientrees[i].specfile="";//blank  for no spec mask
			alientrees[i].objfile="media/tree/plant_"+tid+"_group.obj";
			}

		cdiffuse=Raylib.LoadTexture("media/tree/alientrees.png");
		UnloadHelper.AddTexture(cdiffuse);

			// Load models
			for (int i=0;i<6;i++)
			{
				// Loads the six models plant_1 to plant_6. Each is registered with UnloadHelper,
				// as are the texture and the shader.
				cmodel[i]=Raylib.LoadModel("media/tree/plant_"+(i+1).ToString()+"_group.obj");
				UnloadHelper.AddModel(cmodel[i]);
			}

			// With Program.foliagenoise at 1 the noise pixel shader is used, and only this branch
			// sets its debuglighting uniform from Program.debuglighting.
			if (Program.foliagenoise==1)
			{
				cshader=Raylib.LoadShader("media/shaders/basicvertexshadersnowing.vs","media/shaders/diffusepixelshader_withambientoption_withnoisea.fs");		
				int debug=Raylib.GetShaderLocation(cshader, "debuglighting");
				int debugval=Program.debuglighting;//1 to overide the global lighting values with pure white white max ...for development purposes only
				Raylib.SetShaderValueV(cshader, debug, &debugval, ShaderUniformDataType.Int,1);
			}
			else
			{
				cshader=Raylib.LoadShader("media/shaders/basicvertexshadersnowing.vs","media/shaders/diffusepixelshader_withambientoption.fs");
			}

			UnloadHelper.AddShader(cshader);
			cshadertex0 = Raylib.GetShaderLocation(cshader, "texture0");
        /////////////////////batch instancing data setup
        cmodelMatrix = Raylib.GetShaderLocation(cshader, "modelMatrix");
        cprojectionMatrix = Raylib.GetShaderLocation(cshader, "projectionMatrix");
        cviewMatrix = Raylib.GetShaderLocation(cshader, "viewMatrix");
        cgroundfog = Raylib.GetShaderLocation(cshader, "groundfog");
        cfogr = Raylib.GetShaderLocation(cshader, "fogr");
        cfogg = Raylib.GetShaderLocation(cshader, "fogg");
        cfogb = Raylib.GetShaderLocation(cshader, "fogb");
        cfoga = Raylib.GetShaderLocation(cshader, "foga");
        cnight = Raylib.GetShaderLocation(cshader, "night");
        ambientocclusion = Raylib.GetShaderLocation(cshader, "ambientocclusion");
        /////////////////////
			Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);
			// All six models get the same shader and use the shared diffuse texture as their
			// albedo map.
			cmodel[0].Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel[0].Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			cmodel[1].Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel[1].Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			cmodel[2].Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel[2].Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			cmodel[3].Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel[3].Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			cmodel[4].Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel[4].Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			cmodel[5].Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel[5].Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			
			Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);
		}

	}//END class ALIENTREE
}//END NAMESPACE
