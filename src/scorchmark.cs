/*
 * Keeps a pool of up to 2000 flat scorch marks and three bombers, each kind with its own model and
 * shader. createscorchmark rejects a mark that is in cover or too near an existing one and may
 * wreck a nearby obstacle. It then fills the first free slot and raises maxcreated, which bounds
 * the loop in draw. updatebombers moves the bombers diagonally and respawns them while
 * Program.orbitalbombardment is above zero, and draw shows a bomber only while it is within ±1010
 * on X and Z. init must run before ReInit, updatebombers or draw, because it creates the Random,
 * the slots and the bomber objects.
 */
using System;
using System.ComponentModel.Design;
using Raylib_cs;
using System.Numerics;

namespace game3d
{
	class scorchmark
	{
		public static int maxscorches=2000;
		/// <summary>
		/// Highest scorch index filled since the last ReInit; draw loops from 0 up to and including
		/// it.
		/// </summary>
		public static int maxcreated=0;

		public float x;
		public float y;
		/// <summary>
		/// Random lift between 0 and 1, added to y when the mark is drawn. createscorchmark keeps
		/// it at least 0.025 away from nearby marks so that overlapping marks sit at different
		/// heights.
		/// </summary>
		public float offy;
		public float z;
		public int sectorx;
		public int sectorz;
		public Vector3 position;
		public float angle;
		public float scale;
		public int inview;

		public static Model cmodel;
		public static Texture2D cdiffuse;
		public static Shader cshader;
		public static int cshadertex0;
		public static int cmodelMatrix;
		public static int cprojectionMatrix;
		public static int cviewMatrix;
		public static int cgroundfog;
		public static int cfoga;
		public static int cfogr;
		public static int cfogg;
		public static int cfogb;
		public static int cnight;


		public static Model bmodel;
		public static Texture2D bdiffuse;
		public static Shader bshader;
		public static int bshadertex0;
		public static int bgroundfog;
		public static int bmodelMatrix;
		public static int bprojectionMatrix;
		public static int bviewMatrix;
		public static int bfoga;
		public static int bfogr;
		public static int bfogg;
		public static int bfogb;
		public static int bnight;



		public static scorchmark[] scorches=new scorchmark[maxscorches];
		/// <summary>
		/// Bombers reuse this class only for position, angle and scale; init creates the three
		/// objects.
		/// </summary>
		public static scorchmark[] bombers=new scorchmark[3];
		public Matrix4x4 transform;
		public int transformset;
		public static int oldelement=-1;
		public static int newelement=-2;
		public static Random random;
//LIST
  public scorchmark()
{
scale=1f;
y=-10;
angle=(float)random.NextDouble()*7f;
}
		public static void ReInit()
		{
			maxcreated=0;
			for (int i=0;i<maxscorches;i++)
			{
				scorches[i].y=-10;
				scorches[i].transformset=0;
                             	scorches[i].position=new Vector3(scorches[i].x, 0, scorches[i].z);
			}
			oldelement=-1;
			newelement=-2;

			for (int i=0;i<3;i++)
			{
				bombers[i].y=-10;
				bombers[i].transformset=0;
                             	// 1011 lies just outside the ±1010 field, so bombers start hidden
                             	// until updatebombers respawns them.
                             	bombers[i].position=new Vector3(1011,0, 1011);
			}
		}//END REINIT

public static void updatebombers()
{
	for (int i=0;i<3;i++)
	{
		// A bomber outside the field is sent to the origin only while bombardment is active. The
		// origin test just below then respawns it in the same call.
		if ((Math.Abs(bombers[i].position.X)>1010)||(Math.Abs(bombers[i].position.Z)>1010))
		{
			if (Program.orbitalbombardment>0)
			{
				bombers[i].position=new Vector3(0,0,0);	
			}
		}
		if ((bombers[i].position.X==0)&&(bombers[i].position.Y==0)&&(bombers[i].position.Z==0))
		{
			// Next(-10,-5) yields -10 to -6, so X and Z start between -1000 and -600, at height
			// 10. Because Y is 10, a moving bomber never matches the origin test again.
			bombers[i].position=new Vector3((float)(ship.random.Next(-10,-5)*100), 10, (float)(ship.random.Next(-10,-5)*100));	
		}
	// Moves 1 unit on X and Z per call, not scaled by frame time; a bomber starting at X -800
	// needs 1811 calls to pass 1010.
	float speed=1f;
	Vector3 offset=new Vector3(1*speed,0,1*speed);
	bombers[i].position=Raymath.Vector3Add(offset,bombers[i].position);
	bombers[i].angle=3.9269876f;
	}
}


///////////////////////////////scorch

public static void createscorchmark(float x,float z,float scale)
{
if (Grass.incover(x,z)!=0)
{
return;//no scorch in cover
}


float maxscorchd=0.025f;
float overdist=10;

for (int i=0;i<maxscorches;i++)
{
if (scorches[i].y>=0)
{
float dist=scale;
if (scorches[i].scale>dist)
{
dist=scorches[i].scale;
}
// Square test on each axis using 10 times the larger of the two scales. For example, a new mark of
// scale 1 next to an existing mark of scale 2 is rejected if it is within 20 units on both X and
// Z.
if ((Math.Abs(scorches[i].x-x)<overdist*dist)&&(Math.Abs(scorches[i].z-z)<overdist*dist))
{
return;//too close to an existing scorch
}
}
}

// Next(0,100)<15 gives a 15 in 100 chance of sinking an obstacle to y -1000. Only the first
// obstacle with hp or height left that is within 20 units on both axes is hit.
if (ship.random.Next(0,100)<15)
{
for (int i=0;i<Obstacle.maxobstacles;i++)
{
	if ((Obstacle.obstaclearray[i].hp>0)||(Obstacle.obstaclearray[i].y>0))
	{
		if ((Math.Abs(x-Obstacle.obstaclearray[i].x)<20)&&(Math.Abs(z-Obstacle.obstaclearray[i].z)<20))
		{
			Obstacle.obstaclearray[i].y=-1000;
		break;//and box ruined
		}
	}
}
}


// Reuses the first slot with a negative y; if all 2000 slots are in use, the mark is dropped.
for (int i=0;i<maxscorches;i++)
{
if (scorches[i].y<0)//start loop for space
{
scorches[i].y=0.02f;
if (i>=maxcreated)
{
maxcreated=i;
}
scorches[i].angle=(float)random.NextDouble()*7f;
scorches[i].x=x;
scorches[i].z=z;
scorches[i].sectorx=Program.GetSectorX(x,z);
scorches[i].sectorz=Program.GetSectorZ(x,z);
scorches[i].offy=(float)random.NextDouble();
//////////////////
for (int j=0;j<i;j++)
{
if ((Math.Abs(x-scorches[j].x)<50)&&(Math.Abs(z-scorches[j].z)<50))//its close
{
if (Math.Abs(scorches[i].offy-scorches[j].offy)<maxscorchd)//the offset Y is too similar
{
scorches[i].offy+=maxscorchd;
}
}
}//end check similar
/////////////////
scorches[i].position=new Vector3(scorches[i].x, 0, scorches[i].z);
scorches[i].scale=scale;
scorches[i].inview=1;
newelement=i;
break;
}

}
	}

		// scorch marks in use (y >= 0) lifted by their offy, and the orbital bombers while over the field
		public static void draw(Camera3D camera)
		{
			Ground.setuniforms(cshader, camera, cviewMatrix, cprojectionMatrix, -1, cgroundfog, cfogr, cfogg, cfogb, cfoga, cnight, -1, -1);
			Ground.setuniforms(bshader, camera, bviewMatrix, bprojectionMatrix, -1, bgroundfog, bfogr, bfogg, bfogb, bfoga, bnight, -1, -1);
			Raylib.BeginBlendMode(BlendMode.Alpha);
			for (int i = 0; i <= maxcreated; i++)
			{
				if (scorches[i].y >= 0)
				{
					Ground.drawmodel(cmodel, cshader, cmodelMatrix, Ground.transform(new Vector3(scorches[i].x, scorches[i].y + scorches[i].offy, scorches[i].z), scorches[i].angle, scorches[i].scale), Color.White);
				}
			}
			Raylib.EndBlendMode();
			// Bombers are drawn after the blend mode ends, so in this method only the scorch marks
			// are alpha blended.
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(bombers[i].position.X) <= 1010 && Math.Abs(bombers[i].position.Z) <= 1010)
				{
					Ground.drawmodel(bmodel, bshader, bmodelMatrix, Ground.transform(bombers[i].position, bombers[i].angle, bombers[i].scale), Color.White);
				}
			}
		}

		public static unsafe void init()
		{
			random=new Random();

			scorches=new scorchmark[maxscorches];
			for (int i=0;i<maxscorches;i++)
			{
				scorches[i]=new scorchmark();
			}

			// The scorch and bomber textures both come from Program.atlas_diffuse, not from a
			// file.
			cdiffuse=Program.atlas_diffuse;
			cdiffuse.Format=PixelFormat.UncompressedR8G8B8A8;
			// Load model
			cmodel = Raylib.LoadModel("media/fx/_scorch.obj");
			UnloadHelper.AddModel(cmodel);
	
		cshader=Raylib.LoadShader("media/shaders/basicvertexshader.vs","media/shaders/basicpixelshadera.fs");
		int debug=Raylib.GetShaderLocation(cshader, "debuglighting");
		int debugval=Program.debuglighting;//1 to overide the global lighting values with pure white white max ...for development purposes only
		Raylib.SetShaderValueV(cshader, debug, &debugval, ShaderUniformDataType.Int,1);

			UnloadHelper.AddShader(cshader);
			cshadertex0 = Raylib.GetShaderLocation(cshader, "texture0");
			cmodelMatrix = Raylib.GetShaderLocation(cshader, "modelMatrix");
			cprojectionMatrix = Raylib.GetShaderLocation(cshader, "projectionMatrix");
			cviewMatrix = Raylib.GetShaderLocation(cshader, "viewMatrix");

			cgroundfog = Raylib.GetShaderLocation(cshader, "groundfog");
			cfogr = Raylib.GetShaderLocation(cshader, "fogr");
			cfogg = Raylib.GetShaderLocation(cshader, "fogg");
			cfogb = Raylib.GetShaderLocation(cshader, "fogb");
			cfoga = Raylib.GetShaderLocation(cshader, "foga");
			cnight = Raylib.GetShaderLocation(cshader, "night");

			Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);

			cmodel.Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel.Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			
			Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);
///bombers
			for (int i=0;i<3;i++)
			{
				bombers[i]=new scorchmark();
			}


			bdiffuse=Program.atlas_diffuse;
			bdiffuse.Format=PixelFormat.UncompressedR8G8B8A8;
			// Load model
			bmodel = Raylib.LoadModel("media/fx/_orbitalbomber.obj");
			UnloadHelper.AddModel(bmodel);
	
		// Loads the same shader files as the scorch shader, but as a separate instance with its
		// own uniform locations.
		bshader=Raylib.LoadShader("media/shaders/basicvertexshader.vs","media/shaders/basicpixelshadera.fs");
		debug=Raylib.GetShaderLocation(bshader, "debuglighting");
		debugval=Program.debuglighting;//1 to overide the global lighting values with pure white white max ...for development purposes only
		Raylib.SetShaderValueV(bshader, debug, &debugval, ShaderUniformDataType.Int,1);

			UnloadHelper.AddShader(bshader);
			bshadertex0 = Raylib.GetShaderLocation(bshader, "texture0");
			bmodelMatrix = Raylib.GetShaderLocation(bshader, "modelMatrix");
			bprojectionMatrix = Raylib.GetShaderLocation(bshader, "projectionMatrix");
			bviewMatrix = Raylib.GetShaderLocation(bshader, "viewMatrix");

			bgroundfog = Raylib.GetShaderLocation(bshader, "groundfog");
			bfogr = Raylib.GetShaderLocation(bshader, "fogr");
			bfogg = Raylib.GetShaderLocation(bshader, "fogg");
			bfogb = Raylib.GetShaderLocation(bshader, "fogb");
			bfoga = Raylib.GetShaderLocation(bshader, "foga");
			bnight = Raylib.GetShaderLocation(bshader, "night");

			Raylib.SetShaderValueTexture(bshader, bshadertex0, bdiffuse);

			bmodel.Materials[0].Shader=bshader;
			Raylib.SetMaterialTexture(&bmodel.Materials[0],MaterialMapIndex.Albedo,bdiffuse);
			
			Raylib.SetShaderValueTexture(bshader, bshadertex0, bdiffuse);
		}



	}//END class scorchmark
}//END NAMESPACE
