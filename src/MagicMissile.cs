/*
 * Runs one shared pool for two kinds of spell projectile, magic missiles and fireballs, marked per
 * slot by isfireball. Each kind has its own model and texture, and both use Ground's shader. init
 * must fill the pool first. The Fire methods check the caster, the Create methods claim the first
 * free slot, and UpdateMissiles moves every live projectile by Program.delta. It triggers an
 * impact effect in the update where the lifetime reaches zero. Fireballs fly at a fixed speed, so
 * their flight time depends on distance; missiles take a fixed time, so their speed depends on
 * distance.
 */
using System.Numerics;
using Raylib_cs;
using Rlgl = Raylib_cs.Rlgl;
using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;

namespace game3d;

class MagicMissile{
	public static int maxmissiles = 200;
	public static MagicMissile[] missiles = new MagicMissile[maxmissiles];
	public static Model model;
	public static Texture2D diffuse;
	public static Shader shader;
	public float x, y, z;
	public float vx, vy, vz;
	public static float scale;
	public static Model fmodel;
	public static Texture2D fdiffuse;
	public static float fscale;
	/// <summary>
	/// 1 marks a fireball and 0 a magic missile. It picks the movement, trail and impact in
	/// UpdateMissiles.
	/// </summary>
	public int isfireball;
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
	/// <summary>
	/// Remaining flight time; zero or below frees the slot. Clear sets it to 0 for every slot.
	/// </summary>
	public float lifetime;

	public MagicMissile(){
	}
	public static void Clear(){
		for(int i = 0;i < MagicMissile.maxmissiles;i++){
			MagicMissile.missiles[i].lifetime = 0;
		}
	}
	public static unsafe void init(){
		MagicMissile.missiles = new MagicMissile[MagicMissile.maxmissiles];
		scale = 4;
		for(int a = 0;a < MagicMissile.maxmissiles;a++){
			MagicMissile.missiles[a] = new MagicMissile();
		}
		model = LoadModel("media/objects/magicmissile.obj");
		diffuse = LoadTexture("media/objects/magicmissile.png"); 
		UnloadHelper.AddModel(model);
		UnloadHelper.AddTexture(diffuse);
		// The fireball model and texture are kept apart from the missile ones and scaled by fscale
		// rather than scale.
		fmodel = LoadModel("media/objects/fireball.obj");
		UnloadHelper.AddModel(fmodel);
		fdiffuse = LoadTexture("media/objects/fireball.png");
		UnloadHelper.AddTexture(fdiffuse);
		fscale = 3;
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
		fmodel.Materials[0].Shader = shader;
		SetMaterialTexture(fmodel.Materials,MaterialMapIndex.Albedo, fdiffuse);
		SetShaderValueTexture(shader, shadertex0, diffuse);
	}
	public static void FireFireballFromTo(int firer,int target){
		// Only a unit with a non-empty hero name, or a template with spellcasting above zero, can
		// fire. Otherwise nothing happens and no sound plays.
		if(Unit.unitarray[firer].heroname != "" || Unit.unitarray[firer].template.spellcasting > 0){
			Audio.PlayUnitSound(8,Unit.unitarray[firer].x,Unit.unitarray[firer].y,Unit.unitarray[firer].z);
			// Both points are raised by 0.7 of each unit's radius. Unlike arrows, there is no
			// extra height at the start.
			MagicMissile.CreateFireball(Unit.unitarray[firer].x,Unit.unitarray[firer].y+0.7f*Unit.unitarray[firer].template.radius,Unit.unitarray[firer].z,Unit.unitarray[target].x,Unit.unitarray[target].y+0.7f*Unit.unitarray[target].template.radius,Unit.unitarray[target].z);
		}
	}
	public static void CreateFireball(float sx,float sy,float sz,float fx,float fy,float fz){
		Vector3 dir = new Vector3(fx-sx, fy-sy, fz-sz);
		Vector3 dirn = Vector3Normalize(dir);
		float dist = Vector3Length(dir);
		float speed = 4f;
		// Constant speed of 4, so an 80-unit shot lives 20 and ends at the target point.
		float seconds = dist/speed;
		for(int i = 0;i < MagicMissile.maxmissiles;i++){
			if(MagicMissile.missiles[i].lifetime <= 0){
				MagicMissile.missiles[i].lifetime = seconds;
				// Slots are shared, so both Create methods always set the flag rather than
				// trusting the previous value.
				MagicMissile.missiles[i].isfireball = 1;
				MagicMissile.missiles[i].vx = speed*dirn.X; 
				MagicMissile.missiles[i].vy = speed*dirn.Y; 
				MagicMissile.missiles[i].vz = speed*dirn.Z; 
				MagicMissile.missiles[i].x = sx; 
				MagicMissile.missiles[i].y = sy; 
				MagicMissile.missiles[i].z = sz; 
				break;
			}
		}
	}
	public static void FireMissileFromTo(int firer,int target){
		if(Unit.unitarray[firer].heroname != "" || Unit.unitarray[firer].template.spellcasting > 0){
		MagicMissile.CreateMissile(Unit.unitarray[firer].x,Unit.unitarray[firer].y+0.7f*Unit.unitarray[firer].template.radius,Unit.unitarray[firer].z,Unit.unitarray[target].x,Unit.unitarray[target].y+0.7f*Unit.unitarray[target].template.radius,Unit.unitarray[target].z);
		}
	}
	public static void UpdateMissiles(){
		float k = Program.delta;
		for(int i = 0;i < MagicMissile.maxmissiles;i++){
			if(MagicMissile.missiles[i].lifetime > 0){
				MagicMissile.missiles[i].lifetime -= k;
				MagicMissile.missiles[i].x += MagicMissile.missiles[i].vx*k;
				MagicMissile.missiles[i].y += MagicMissile.missiles[i].vy*k;
				MagicMissile.missiles[i].z += MagicMissile.missiles[i].vz*k;
				if(MagicMissile.missiles[i].isfireball == 0){
				// Missiles weave sideways by adding sin of the lifetime to x and its negative to
				// z. This is added once per update, not scaled by k. With lifetime starting at
				// 188.4, the sine argument falls from 4.71 toward 0.
				MagicMissile.missiles[i].x += (float)Math.Sin(MagicMissile.missiles[i].lifetime*0.025f);
				MagicMissile.missiles[i].z += (float)Math.Sin(-MagicMissile.missiles[i].lifetime*0.025f);
				}else{
					Effect.CreateFireballTrail(MagicMissile.missiles[i].x,MagicMissile.missiles[i].y,MagicMissile.missiles[i].z);
				}
				// This fires only in the update where the lifetime crosses zero, because the slot
				// is skipped afterwards.
				if(MagicMissile.missiles[i].lifetime <= 0){
					if(MagicMissile.missiles[i].isfireball == 0){
						Effect.CreateMagicMissileImpact(MagicMissile.missiles[i].x,MagicMissile.missiles[i].y,MagicMissile.missiles[i].z);
					}else{
						Effect.CreateFireballImpact(MagicMissile.missiles[i].x,MagicMissile.missiles[i].y,MagicMissile.missiles[i].z);
						Audio.PlayUnitSound(9,MagicMissile.missiles[i].x,MagicMissile.missiles[i].y,MagicMissile.missiles[i].z);
					}
				}
			}
		}
	}
	public static void CreateMissile(float sx,float sy,float sz,float fx,float fy,float fz){
		Vector3 dir = new Vector3(fx-sx, fy-sy, fz-sz);
		Vector3 dirn = Vector3Normalize(dir);
		float dist = Vector3Length(dir);
		float flighttime = 188.4f;
		// Every missile takes 188.4 to arrive, so farther targets get faster missiles: 94.2 units
		// gives speed 0.5. A zero-length shot still claims the slot for the full time, with zero
		// velocity.
		float speed = dist/flighttime;
		for(int i = 0;i < MagicMissile.maxmissiles;i++){
			if(MagicMissile.missiles[i].lifetime <= 0){
				MagicMissile.missiles[i].lifetime = flighttime;
				MagicMissile.missiles[i].isfireball = 0;
				MagicMissile.missiles[i].vx = speed*dirn.X; 
				MagicMissile.missiles[i].vy = speed*dirn.Y; 
				MagicMissile.missiles[i].vz = speed*dirn.Z; 
				MagicMissile.missiles[i].x = sx; 
				MagicMissile.missiles[i].y = sy; 
				MagicMissile.missiles[i].z = sz; 
				break;
			}
		}
	}
}
