/*
 * Simulates up to 200 smoke emitters, each owning 50 particles held in parallel arrays, and draws
 * them blended from back to front. createsmokeemitter and createdirtclod claim an emitter whose
 * emitter_y is negative, starting their search from the nextfreesmoke hint. updatesmoke ages
 * emitters and particles, spawns at most one particle per emitter per call, drifts the particles
 * with a shared wind and partly orders them by height. draw sorts emitters by camera distance with
 * QuickSort and fades each particle by its remaining lifetime. init must run first, because it
 * creates random and every emitter.
 */
using System;
using System.ComponentModel.Design;
using Raylib_cs;
using System.Numerics;

namespace game3d
{
	class smoke
	{
		/// <summary>
		/// Wind heading in radians, rerolled by updatesmoke into the range 0 to 12; a value of 0
		/// also forces a reroll.
		/// </summary>
		public static float windangle;
		public static float windstr=0.1f;
		/// <summary>
		/// Index of an emitter found wholly idle on the last updatesmoke pass, or -1. The create
		/// methods consume it and search onward from it, so slots below it are not searched in that
		/// call.
		/// </summary>
		public static int nextfreesmoke=-1;
		public int sectorx;
		public int sectorz;
		public int emitter_is_dirt=0;
		public int inview;
		//LIST
		public float emitter_x;
		public float emitter_y;
		public float emitter_z;
		public Vector3 position;
		public float camdist;
		public static int changed=0;
		public float emitter_rate;
		public float emitter_life;
		public static int maxsmoke=200;
		/// <summary>
		/// One past the highest particle slot used. draw visits only particles below it, and
		/// emitters at 0 are left out of sorting.
		/// </summary>
		public int maxpi=0;
		public static int highest=1;
		public static smoke[] smokes=new smoke[maxsmoke];
		public static int maxp=50;
		public float[] x;
		public float[] y;
		public float[] z;
		public float[] vx;
		public float[] vy;
		public float[] vz;
		public float[] ay;
		public float[] lifetime;
		public int[] dirt;
		public float scale;
		//END LIST


		public static Model cmodel;
		public static Texture2D cdiffuse;
		public static Shader cshader;
		public static int cshadertex0;
		public static int cmodelMatrix;
		public static int cprojectionMatrix;
		public static int cviewMatrix;
		public static int calpha;

		public static Random random;

		public   smoke()
		{
			//LIST
			scale=1f;
			// A negative emitter_y marks the emitter as free. Every particle lifetime starts at 0,
			// which counts as free.
			emitter_y=-10;
			x=new float[maxp];
			y=new float[maxp];
			z=new float[maxp];
			vx=new float[maxp];
			vy=new float[maxp];
			vz=new float[maxp];
			ay=new float[maxp];
			dirt=new int[maxp];
			lifetime=new float[maxp];
			//END LIST
		}
		
		public static void createdirtclod(float x,float z)
		{
			int startat=0;
			if (nextfreesmoke>-1)
			{
				startat=nextfreesmoke;
				nextfreesmoke=-1;
			}
			for (int i=startat;i<maxsmoke;i++)
			{
				if (smokes[i].emitter_y<0)
				{
					smokes[i].emitter_is_dirt=1;
					if (i>=highest)
					{
						highest=i+1;
					}
					smokes[i].emitter_life=30f;
					smokes[i].emitter_y=10;
					smokes[i].emitter_x=x;
					smokes[i].emitter_z=z;
					smokes[i].position=new Vector3(x, 10f,z);
					smokes[i].inview=1;
					smokes[i].emitter_rate=0.02f+(float)random.NextDouble()*0.05f;
					//create first smoke
					for (int j=0;j<maxp;j++)
					{
						// Each free particle slot among the first 10 gets a burst particle with
						// 180 life, offset by -2.5 to 2.5 on X and Z and rising at 0.3. Free slots
						// from 10 up are only set to -1.
						if (smokes[i].lifetime[j]<=0)
						{
							smokes[i].lifetime[j]=-1;
							if (j<10)
							{
								smokes[i].lifetime[j]=180f;
								smokes[i].x[j]=x+((float)ship.random.NextDouble()*5f)-2.5f;
								smokes[i].z[j]=z+((float)ship.random.NextDouble()*5f)-2.5f;
								smokes[i].y[j]=10;
								smokes[i].sectorx=Program.GetSectorX(x,z);
								smokes[i].sectorz=Program.GetSectorZ(x,z);
								smokes[i].vy[j]=0.3f;
								smokes[i].dirt[j]=1;
								if (j>=smokes[i].maxpi)
								{
									smokes[i].maxpi=j+1;
								}
								changed=1;
							}
						}
					}
					break;
				}
			}
		}//END create dirt clod
	
		public static void createsmokeemitter(float x,float z)
		{
			int startat=0;
			if (nextfreesmoke>-1)
			{
				startat=nextfreesmoke;
				nextfreesmoke=-1;
			}
			for (int i=startat;i<maxsmoke;i++)
			{
				if (smokes[i].emitter_y<0)
				{
					if (i>=highest)
					{
						highest=i+1;
					}
					smokes[i].emitter_is_dirt=0;
					// A smoke emitter lasts 1800 time units and starts with no particles. Its free
					// particle slots have their dirt flag cleared, so particles spawned in them
					// later age at the normal rate.
					smokes[i].emitter_life=1800f;
					smokes[i].emitter_y=10;
					smokes[i].emitter_x=x;
					smokes[i].emitter_z=z;
					smokes[i].position=new Vector3(x,10f,z);
					smokes[i].inview=1;
					smokes[i].emitter_rate=0.02f+(float)random.NextDouble()*0.05f;
					for (int j=0;j<maxp;j++)
					{
						if (smokes[i].lifetime[j]<=0)
						{
							smokes[i].lifetime[j]=-1;
							smokes[i].dirt[j]=0;
						}
					}
					break;
				}
			}
		}//END create smoke

		
		/// <summary>
		/// Orders emitters by camdist, largest first, for back-to-front drawing. Active emitters
		/// farther than the middle pivot go before it; all others, including any with a negative
		/// emitter_y, go after it, and each side is sorted recursively. An array of length 0 or 1,
		/// or one already non-increasing, is returned unchanged as the same object; otherwise a new
		/// array is built. Example: camdists 3, 9, 5 take pivot 9 and leave 3, 5 on the less side,
		/// which sorts to 5, 3, giving 9, 5, 3.
		/// </summary>
		public static smoke[] QuickSort(smoke[] inarray)
		{
			if (inarray.Length<=1)
			{
				return inarray;
			}

			int needssorting=0;
			for (int i=1;i<inarray.Length;i++)
			{
				if (inarray[i].camdist>inarray[i-1].camdist)
				{
					needssorting=1;
					break;
				}
			}
	
			if (needssorting==0)
			{
				return inarray;
			}
	
			int pivotindex=inarray.Length/2;
			float pivotvalue=inarray[pivotindex].camdist;
			int gtop=0;
			int ltop=0;
			for (int x=0;x<inarray.Length;x++)
			{
				if (x!=pivotindex)
				{
					if ((inarray[x].camdist>pivotvalue)&&(inarray[x].emitter_y>=0))
					{
						gtop++;
					}
					if (((inarray[x].camdist<=pivotvalue)||(inarray[x].emitter_y<0))&&(x!=pivotindex))
					{
						ltop++;
					}
				}
			}
	
			smoke[] greater=new smoke[gtop];
			smoke[] less=new smoke[ltop];
			int g=0;
			if (gtop>0)
			{
				for (int x=0;x<inarray.Length;x++)
				{
					if (x!=pivotindex)
					{
						if ((inarray[x].camdist>pivotvalue)&&(inarray[x].emitter_y>=0))
						{
							greater[g]=inarray[x];
							g++;
						}
					}
				}//x+
				greater=QuickSort(greater);	
			}//greater
	
			if (ltop>0)
			{
				g=0;
				for (int x=0;x<inarray.Length;x++)
				{
					if (x!=pivotindex)
					{
						if ((inarray[x].camdist<=pivotvalue)||(inarray[x].emitter_y<0))
						{
							less[g]=inarray[x];
							g++;
						}
					}
				}//x+
				less=QuickSort(less);		
			}//less
			
			// The result holds the gtop greater entries, then the pivot at index gtop, then the
			// less entries.
			smoke[] returnarray=new smoke[inarray.Length];
			g=0;
			for (int x=0;x<returnarray.Length;x++)
			{
				if (x<gtop)
				{
					returnarray[x]=greater[g];
					g++;
				}
				if (x==gtop)
				{
					returnarray[x]=inarray[pivotindex];
					g=0;
				}
				if (x>gtop)
				{
					returnarray[x]=less[g];
					g++;
				}
			}
			return returnarray;	
	
		}

		public static void updatesmoke()
		{ 
			int inuse=0;

			//wind
			if ((windangle==0)||(ship.random.Next(0,1000)<2))
			{
				windangle=(float)ship.random.NextDouble()*12f;
			}//change
	
			//UPDATE EACH EMITTER
			for (int i=0;i<maxsmoke;i++)
			{
				int createsmoke=0;

				// inuse is reset for each emitter. It becomes 1 if the emitter is active or has
				// any particle that is living or newly spawned.
				inuse=0;
				if (smokes[i].emitter_y>=0)
				{//SECTIONA START

					smokes[i].emitter_life-=ship.delta; 
					// camdist, which draw sorts by, is refreshed only while the emitter is active.
					smokes[i].camdist=Raymath.Vector3Distance(explosion.campos,smokes[i].position);
					inuse=1;
					
					// An expired emitter stops spawning at once, but its living particles keep
					// updating until their lifetimes run out.
					if (smokes[i].emitter_life<=0)
					{
						smokes[i].emitter_y=-1;
					}
	
					if (random.NextDouble()<smokes[i].emitter_rate)
					{
						createsmoke=1;
					}
	
					if (smokes[i].emitter_y==-1)
					{
						createsmoke=0;
					}
					//SECTIONA END
				}

				float highesty=-100;
				int highestp=-1;
				//UPDATE EACH EMITTERS SMOKES
				for (int j=0;j<maxp;j++)
				{
					//SMOKE WAS IN WRONG ORDER, BUBBLESORT again for rendering order to work correctly
					//SECTIONB START
					if (j>1)
					{	
						if (smokes[i].y[j-2]>smokes[i].y[j-1])
						{
							int newptr=j-1;
							int oldptr=j-2;
					
							float i_lifetime=smokes[i].lifetime[newptr];
							float i_x=smokes[i].x[newptr];
							float i_y=smokes[i].y[newptr];
							float i_z=smokes[i].z[newptr];
							float i_vx=smokes[i].vx[newptr];
							float i_vy=smokes[i].vy[newptr];
							float i_vz=smokes[i].vz[newptr];
							int i_dirt=smokes[i].dirt[newptr];
							float i_ay=smokes[i].ay[newptr];
					
							smokes[i].lifetime[newptr]=smokes[i].lifetime[oldptr];
							smokes[i].x[newptr]=smokes[i].x[oldptr];
							smokes[i].y[newptr]=smokes[i].y[oldptr];
							smokes[i].z[newptr]=smokes[i].z[oldptr];
							smokes[i].vx[newptr]=smokes[i].vx[oldptr];
							smokes[i].vy[newptr]=smokes[i].vy[oldptr];
							smokes[i].vz[newptr]=smokes[i].vz[oldptr];
							smokes[i].dirt[newptr]=smokes[i].dirt[oldptr];
							smokes[i].ay[newptr]=smokes[i].ay[oldptr];
					
							smokes[i].lifetime[oldptr]=i_lifetime;
							smokes[i].x[oldptr]=i_x;
							smokes[i].y[oldptr]=i_y;
							smokes[i].z[oldptr]=i_z;
							smokes[i].vx[oldptr]=i_vx;
							smokes[i].vy[oldptr]=i_vy;
							smokes[i].vz[oldptr]=i_vz;
							smokes[i].dirt[oldptr]=i_dirt;
							smokes[i].ay[oldptr]=i_ay;
						}//oldptr<newptr
					}//j>1

	
			
					if (smokes[i].lifetime[j]>0)
					{
						inuse=1;
						smokes[i].lifetime[j]-=ship.delta;
						if (smokes[i].dirt[j]!=0)
						{
							// Dirt particles lose 5 times the frame delta in all, so a lifetime of
							// 180 lasts 36 units instead of 180.
							smokes[i].lifetime[j]-=(ship.delta*4f);
						}
						// Horizontal velocity is recomputed from the wind on every update with
						// magnitude windstr. vy grows by ay per call, not scaled by delta.
						smokes[i].vx[j]=windstr*(float)Math.Cos(windangle);
						smokes[i].vz[j]=windstr*(float)Math.Sin(windangle);
						smokes[i].x[j]+=(smokes[i].vx[j]*ship.delta);
						smokes[i].y[j]+=(smokes[i].vy[j]*ship.delta);
						smokes[i].z[j]+=(smokes[i].vz[j]*ship.delta);
						// Each living particle overwrites the emitter's sector, so it ends up as
						// the last living particle's sector.
						smokes[i].sectorx=Program.GetSectorX(smokes[i].x[j],smokes[i].z[j]);
						smokes[i].sectorz=Program.GetSectorZ(smokes[i].x[j],smokes[i].z[j]);
						smokes[i].vy[j]+=(smokes[i].ay[j]);
				
						if (j>=smokes[i].maxpi)
						{
							smokes[i].maxpi=j+1;
						}
						if (smokes[i].y[j]>highesty)
						{
							highesty=smokes[i].y[j];
							highestp=j;
						}
						changed=1;
					}//force of life
					else
					{
						// At most one dead slot is refilled per call, at the emitter position. Its
						// dirt and ay keep whatever values the slot already holds.
						if (createsmoke==1)//we have a smoke slot
						{
							inuse=1;
							smokes[i].lifetime[j]=180f;
							smokes[i].x[j]=smokes[i].emitter_x;
							smokes[i].y[j]=smokes[i].emitter_y;
							smokes[i].z[j]=smokes[i].emitter_z;
							smokes[i].sectorx=Program.GetSectorX(smokes[i].x[j],smokes[i].z[j]);
							smokes[i].sectorz=Program.GetSectorZ(smokes[i].x[j],smokes[i].z[j]);
							smokes[i].vy[j]=0.3f;
							changed=1;
							if (j>=smokes[i].maxpi)
							{
								smokes[i].maxpi=j+1;
							}
							createsmoke=0;
						}
					}
				//SECTIONB END

				}//END INNER LOOP
				// Swaps the highest particle found into slot maxpi-1, the last slot draw visits,
				// so it is drawn after the rest of this emitter.
				if (highestp!=-1)
				{
					if (smokes[i].maxpi>0)
					{
						int newptr=smokes[i].maxpi-1;
						int oldptr=highestp;
					
						float i_lifetime=smokes[i].lifetime[newptr];
						float i_x=smokes[i].x[newptr];
						float i_y=smokes[i].y[newptr];
						float i_z=smokes[i].z[newptr];
						float i_vx=smokes[i].vx[newptr];
						float i_vy=smokes[i].vy[newptr];
						float i_vz=smokes[i].vz[newptr];
						int i_dirt=smokes[i].dirt[newptr];
						float i_ay=smokes[i].ay[newptr];
					
						smokes[i].lifetime[newptr]=smokes[i].lifetime[oldptr];
						smokes[i].x[newptr]=smokes[i].x[oldptr];
						smokes[i].y[newptr]=smokes[i].y[oldptr];
						smokes[i].z[newptr]=smokes[i].z[oldptr];
						smokes[i].vx[newptr]=smokes[i].vx[oldptr];
						smokes[i].vy[newptr]=smokes[i].vy[oldptr];
						smokes[i].vz[newptr]=smokes[i].vz[oldptr];
						smokes[i].dirt[newptr]=smokes[i].dirt[oldptr];
						smokes[i].ay[newptr]=smokes[i].ay[oldptr];
					
						smokes[i].lifetime[oldptr]=i_lifetime;
						smokes[i].x[oldptr]=i_x;
						smokes[i].y[oldptr]=i_y;
						smokes[i].z[oldptr]=i_z;
						smokes[i].vx[oldptr]=i_vx;
						smokes[i].vy[oldptr]=i_vy;
						smokes[i].vz[oldptr]=i_vz;
						smokes[i].dirt[oldptr]=i_dirt;
						smokes[i].ay[oldptr]=i_ay;
					}
				}
				// An idle emitter becomes the search hint; when several are idle, the highest
				// index wins because later iterations overwrite the hint.
				if (inuse==0)
				{
					nextfreesmoke=i;
				}
			}//END OUTER LOOP
		}//END updatesmoke

		// smoke puffs behind to front (QuickSort puts the farthest emitter first), fading with their lifetime
		public static void draw(Camera3D camera)
		{
			Ground.setuniforms(cshader, camera, cviewMatrix, cprojectionMatrix, -1, -1, -1, -1, -1, -1, -1, -1, -1);
			smoke[] sorted = QuickSort(Array.FindAll(smokes, e => e.maxpi > 0));
			Raylib.BeginBlendMode(BlendMode.Alpha);
			for (int i = 0; i < sorted.Length; i++)
			{
				smoke s = sorted[i];
				for (int j = 0; j < s.maxpi; j++)
				{
					if (s.lifetime[j] > 0)
					{
						// Opacity falls linearly with life (90 left gives 0.5) and is passed both
						// as the alpha uniform and as the colour tint.
						float alpha = s.lifetime[j] / 180f;
						Raylib.SetShaderValue(cshader, calpha, alpha, ShaderUniformDataType.Float);
						Ground.drawmodel(cmodel, cshader, cmodelMatrix, Ground.transform(new Vector3(s.x[j], s.y[j], s.z[j]), 0, s.scale), Raylib.ColorAlpha(Color.White, alpha));
					}
				}
			}
			Raylib.EndBlendMode();
		}

		public static unsafe void init()
		{
			random=new Random();
			smokes=new smoke[maxsmoke];
			for (int i=0;i<maxsmoke;i++)
			{
				smokes[i]=new smoke();
				// Refreshes the loading screen every 25 emitters, 8 times for 200.
				if (i%25==0)
				{
				GameUI.Loading("Please Wait....Loading.....FX", 10, Program.resy-56, GameUI.largefont, Color.LightGray, 1);
				}
			}
	
	
			// Load diffuse texture	
			cdiffuse=Raylib.LoadTexture("media/fx/smoke01.png");
			UnloadHelper.AddTexture(cdiffuse);

			// Load model
			cmodel = Raylib.LoadModel("media/fx/smoke01a.obj");
			UnloadHelper.AddModel(cmodel);

	
		cshader=Raylib.LoadShader("media/shaders/basicvertexshaderwithalpha.vs","media/shaders/basicpixelshaderwithalpha.fs");
		int debug=Raylib.GetShaderLocation(cshader, "debuglighting");
		int debugval=Program.debuglighting;//1 to overide the global lighting values with pure white white max ...for development purposes only
		Raylib.SetShaderValueV(cshader, debug, &debugval, ShaderUniformDataType.Int,1);

			UnloadHelper.AddShader(cshader);
			cshadertex0 = Raylib.GetShaderLocation(cshader, "texture0");
			cmodelMatrix = Raylib.GetShaderLocation(cshader, "modelMatrix");
			cprojectionMatrix = Raylib.GetShaderLocation(cshader, "projectionMatrix");
			cviewMatrix = Raylib.GetShaderLocation(cshader, "viewMatrix");
			calpha =Raylib.GetShaderLocation(cshader, "alpha");

			Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);

			cmodel.Materials[0].Shader=cshader;
			Raylib.SetMaterialTexture(&cmodel.Materials[0],MaterialMapIndex.Albedo,cdiffuse);
			
			Raylib.SetShaderValueTexture(cshader, cshadertex0, cdiffuse);

		}


		public static void ReInit()
		{
			// Frees every emitter and clears every particle. Setting maxpi to 0 keeps all emitters
			// out of draw until new particles are spawned.
			highest=1;
			for (int i=0;i<maxsmoke;i++)
			{
				smokes[i].emitter_y=-14f;
				smokes[i].emitter_life=0;
				for (int j=0;j<maxp;j++)
				{
					smokes[i].lifetime[j]=-1;
					smokes[i].x[j]=0;
					smokes[i].z[j]=0;
					smokes[i].maxpi=0;
				}
			}//emitters
		}//END REINIT

	}//END class SMOKE
}//END NAMESPACE
