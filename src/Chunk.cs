/*
 * Simulates gore debris in two pools. Moving chunks fall under gravity, bounce on the ground plane
 * at y = 0 and leave splatter and droplet effects. Big chunks are placed in order through a
 * running index. init must fill both pools before any other call. CreateChunks and
 * CreateLargeChunkExplosion start bursts at a unit's position, UpdateChunks advances them by
 * Program.delta, and a chunk whose time expires during a ground contact may turn into a big chunk.
 * ClearChunks frees every slot and rewinds the big-chunk index.
 */
using System.Numerics;
using Raylib_cs;
using Rlgl = Raylib_cs.Rlgl;
using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;

namespace game3d;

class Chunk{
	public static int maxchunks = 500;
	public static int maxbigchunks = 2000;
	public static Chunk[] chunks = new Chunk[Chunk.maxchunks];
	public static Chunk[] bigchunks = new Chunk[Chunk.maxbigchunks];
	/// <summary>
	/// Next big-chunk slot. It only grows, and only ClearChunks resets it.
	/// </summary>
	public static int bigchunki = 0;
	public static Model model;
	public static Texture2D diffuse;
	public static Shader shader;
	public float x, y, z;
	public float vx, vy, vz;
	public float scale;
	static public int shadertex0 ; 
	static public int modelMatrix ;
	static public int projectionMatrix ;
	static public int viewMatrix ; 
	static public int shadow ; 
	static public int struck ; 
	static public int poison ; 
	static public int colormask ; 
	static public int alpha ; 
	static public int eyepos ; 
	static public int hero1;
	static public int hero2;
	static public int hero3;
    static public int hero4;
    static public int hero5;
    static public int hero6;
    static public int hero7;
    static public int hero8;
    static public int hero9;
    static public int hero10;
    static public int hero11;
    static public int hero12;
	public float lifetime;

	public Chunk(){
	}
	public static unsafe void init(){
		Chunk.chunks = new Chunk[Chunk.maxchunks];
		for(int a = 0;a < Chunk.maxchunks;a++){
			Chunk.chunks[a] = new Chunk();
		}
		Chunk.bigchunks = new Chunk[Chunk.maxbigchunks];
		for(int a = 0;a < Chunk.maxbigchunks;a++){
			Chunk.bigchunks[a] = new Chunk();
		}
		model = LoadModel("media/objects/Chunk.obj");
		diffuse = LoadTexture("media/objects/Chunk.png"); 
		UnloadHelper.AddModel(model);
		UnloadHelper.AddTexture(diffuse);
		shader = Ground.shader;
		shadertex0 = GetShaderLocation(shader, "texture0"); 
		modelMatrix = GetShaderLocation(shader, "modelMatrix"); 
		projectionMatrix = GetShaderLocation(shader, "projectionMatrix"); 
		viewMatrix = GetShaderLocation(shader, "viewMatrix"); 
		shadow = GetShaderLocation(shader, "shadow"); 
		struck = GetShaderLocation(shader, "struck"); 
		poison = GetShaderLocation(shader, "poison"); 
		colormask = GetShaderLocation(shader, "colormask"); 
		eyepos = GetShaderLocation(shader, "eyepos");
		alpha = GetShaderLocation(shader,"alpha");
		hero1 = GetShaderLocation(shader,"hero1");
		hero2 = GetShaderLocation(shader,"hero2");
		hero3 = GetShaderLocation(shader,"hero3");
		hero4 = GetShaderLocation(shader,"hero4");
		hero5 = GetShaderLocation(shader,"hero5");
		hero6 = GetShaderLocation(shader,"hero6");
		hero7 = GetShaderLocation(shader,"hero7");
		hero8 = GetShaderLocation(shader,"hero8");
		hero9 = GetShaderLocation(shader,"hero9");
		hero10 = GetShaderLocation(shader,"hero10");
		hero11 = GetShaderLocation(shader,"hero11");
		hero12 = GetShaderLocation(shader,"hero12");
		model.Materials[0].Shader = shader;
		SetMaterialTexture(model.Materials,MaterialMapIndex.Albedo, diffuse);
		SetShaderValueTexture(shader, shadertex0, diffuse);
	}
	public static void ClearChunks(){
		for(int i = 0;i < Chunk.maxchunks;i++){
			Chunk.chunks[i].lifetime = 0;
		}
		for(int i = 0;i < Chunk.maxbigchunks;i++){
			Chunk.bigchunks[i].lifetime = 0;
		}
		Chunk.bigchunki = 0;
	}
	public static void UpdateChunks(){
		float k = Program.delta;
		// This is subtracted after the move, so a new velocity only takes effect from the next
		// update.
		float gravity = 0.05f;
		for(int i = 0;i < Chunk.maxchunks;i++){
			if(Chunk.chunks[i].lifetime > 0){
				Chunk.chunks[i].lifetime -= k;
				Chunk.chunks[i].x += Chunk.chunks[i].vx*k;
				Chunk.chunks[i].y += Chunk.chunks[i].vy*k;
				Chunk.chunks[i].z += Chunk.chunks[i].vz*k;
				Effect.CreateChunkDroplets(Chunk.chunks[i].x,Chunk.chunks[i].y,Chunk.chunks[i].z);
				if(Chunk.chunks[i].y < 0){
					Chunk.chunks[i].y=0;
					// The chunk bounces back with 65% of its speed: a downward speed of 2 becomes
					// 1.3 upward.
					Chunk.chunks[i].vy*=-0.65f;
					BloodSplatter.CreateSplatter(Chunk.chunks[i].x,Chunk.chunks[i].z);
					// Expiry is only checked here, in the update where lifetime reaches zero.
					// After that the chunk is skipped, so a big chunk can only appear if that same
					// update ends below ground.
					if(Chunk.chunks[i].lifetime <= 0){
						if(Unit.random.Next(0,100) < 50){
							Chunk.CreateBigChunk(Chunk.chunks[i].x,Chunk.chunks[i].y,Chunk.chunks[i].z);
						}
					}
				}else{
					// While airborne, each update has a 20% chance of leaving a splatter beneath
					// the chunk.
					if(Unit.random.Next(0,100) < 20){
					BloodSplatter.CreateSplatter(Chunk.chunks[i].x,Chunk.chunks[i].z);
					}
				}
				Chunk.chunks[i].vy-=gravity*k;
			}
		}
	}
	public static void CreateBigChunk(float x,float y,float z){
		// The index advances even when slot b is still alive and nothing is placed. Trace: b =
		// 1997 makes the index 1998 and is placed, but b = 1998 makes it 1999 and returns. So the
		// usable slots are 0 to 1997 until ClearChunks runs.
		int b = Chunk.bigchunki;
		Chunk.bigchunki++;
		if(Chunk.bigchunki >= Chunk.maxbigchunks-1){
			return;
		}
		if(Chunk.bigchunks[b].lifetime <= 0){
			Chunk.bigchunks[b].lifetime = 1;
			// Next(-100,100) yields -100 to 99, so the scale ranges from 0.5 to about 1.3.
			Chunk.bigchunks[b].scale = 0.9f+0.4f*Unit.random.Next(-100,100)/100.0f;
			Chunk.bigchunks[b].x = x;
			// The y argument is not used; big chunks always lie on the ground plane.
			Chunk.bigchunks[b].y = 0;
			Chunk.bigchunks[b].z = z;
		}
	}
	public static void CreateChunks(int j){
		// A 12% chance per burst to set the camera shake to its maximum.
		if(Unit.random.Next(0,100) < 12){
			Program.camerashake = Program.maxcamshake;
		}
		// Gives 5 to 14 chunks per burst. Each one takes the first free slot, or is dropped when
		// the pool is full.
		int chnks = Unit.random.Next(5,15);
		for(int k=0;k < chnks;k++){
		for(int i = 0;i < Chunk.maxchunks;i++){
			if(Chunk.chunks[i].lifetime <= 0){
				// Speed factor of 0.325 to about 0.97.
				float h = 0.65f * Unit.random.Next(50,150)/100.0f;
				Chunk.chunks[i].lifetime = 90;
				Chunk.chunks[i].scale = 0.5f+0.2f*Unit.random.Next(-100,100)/100.0f;
				// Horizontal offsets range from -2 to about 1.93 around the unit, and the height
				// rises by 5 to 14.
				Chunk.chunks[i].x = Unit.unitarray[j].x + Unit.random.Next(-30,30)/15.0f;
				Chunk.chunks[i].y = Unit.unitarray[j].y + Unit.random.Next(5,15);
				Chunk.chunks[i].z = Unit.unitarray[j].z + Unit.random.Next(-30,30)/15.0f;
				Chunk.chunks[i].vx = h * Unit.random.Next(-100,100)/100.0f;
				// The vertical range is -1 to 1.99 times h, so most chunks are thrown upward.
				Chunk.chunks[i].vy = h * Unit.random.Next(-100,200)/100.0f;
				Chunk.chunks[i].vz = h * Unit.random.Next(-100,100)/100.0f;
				break;
			}
		}
		}
	}
	public static void CreateLargeChunkExplosion(int j){
		// Gives 30 to 59 chunks, with a wider speed factor (about 0.23 to 1.42). The horizontal
		// spread stays at -2 to about 1.99 because both the range and the divisor are ten times
		// larger. No camera shake is triggered.
		int chunks = Unit.random.Next(30,60);
		for(int k = 0;k < chunks;k++){
		for(int i = 0;i < Chunk.maxchunks;i++){
			if(Chunk.chunks[i].lifetime <= 0){
				float h = 0.65f * Unit.random.Next(35,220)/100.0f;
				Chunk.chunks[i].lifetime = 90;
				Chunk.chunks[i].scale = 0.5f+0.2f*Unit.random.Next(-100,100)/100.0f;
				Chunk.chunks[i].x = Unit.unitarray[j].x + Unit.random.Next(-300,300)/150.0f;
				Chunk.chunks[i].y = Unit.unitarray[j].y + Unit.random.Next(5,15);
				Chunk.chunks[i].z = Unit.unitarray[j].z + Unit.random.Next(-300,300)/150.0f;
				Chunk.chunks[i].vx = h * Unit.random.Next(-100,100)/100.0f;
				Chunk.chunks[i].vy = h * Unit.random.Next(-100,200)/100.0f;
				Chunk.chunks[i].vz = h * Unit.random.Next(-100,100)/100.0f;
				break;
			}
		}
		}
	}
}
