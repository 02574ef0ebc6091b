/*
 * Keeps a fixed pool of arrows that fly in straight lines from one unit toward another, sharing
 * one model, one texture and Ground's shader. init must run first because it fills the pool; after
 * that, each slot's lifetime alone marks it as in flight (above zero) or free. CreateArrow claims
 * the first free slot. UpdateArrows waits out the launch delay, then moves the arrow by
 * Program.delta each update and leaves a trail until its flight time runs out.
 */
using System.Numerics;
using Raylib_cs;
using Rlgl = Raylib_cs.Rlgl;
using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;

namespace game3d;

class Arrow{
	public static int maxarrows = 200;
	/// <summary>
	/// Holds only nulls until init fills it with instances, so Clear and UpdateArrows throw if
	/// called earlier.
	/// </summary>
	public static Arrow[] arrows = new Arrow[maxarrows];
	public static Model model;
	public static Texture2D diffuse;
	public static Shader shader;
	public float x, y, z;
	public float vx, vy, vz;
	public float angle;
	public static float scale;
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
	/// Remaining flight time in Program.delta units; zero or below frees the slot for CreateArrow.
	/// </summary>
	public float lifetime;
	/// <summary>
	/// While above zero, UpdateArrows only counts this down, so neither lifetime nor position
	/// changes yet.
	/// </summary>
	public float firedelay;

	public Arrow(){
	}
	public static void Clear(){
		for(int i = 0;i < Arrow.maxarrows;i++){
			Arrow.arrows[i].lifetime = 0;
		}
	}
	public static unsafe void init(){
		Arrow.arrows = new Arrow[Arrow.maxarrows];
		scale = 10;
		for(int a = 0;a < Arrow.maxarrows;a++){
			Arrow.arrows[a] = new Arrow();
		}
		model = LoadModel("media/objects/arrow.obj");
		diffuse = LoadTexture("media/objects/weapon.png"); 
		UnloadHelper.AddModel(model);
		UnloadHelper.AddTexture(diffuse);
		// The locations below are looked up in the shader Ground holds at this moment, so Ground's
		// shader has to be loaded first.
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
	public static void FireArrowFromTo(int firer,int target){
		// The start point is 5 units higher than the target point, and both are raised by 0.7 of
		// each unit's radius, so between units of equal size the shot slopes slightly downward.
		Arrow.CreateArrow(Unit.unitarray[firer].x,Unit.unitarray[firer].y+0.7f*Unit.unitarray[firer].template.radius+5,Unit.unitarray[firer].z,Unit.unitarray[target].x,Unit.unitarray[target].y+0.7f*Unit.unitarray[target].template.radius,Unit.unitarray[target].z);
	}
	public static void UpdateArrows(){
		float k = Program.delta;
		for(int i = 0;i < Arrow.maxarrows;i++){
			if(Arrow.arrows[i].lifetime > 0){
				if(Arrow.arrows[i].firedelay > 0){
					Arrow.arrows[i].firedelay -= k;
					continue;
				}
				Arrow.arrows[i].lifetime -= k;
				// The old position is kept so the trail covers exactly the stretch moved in this
				// update.
				float sx = Arrow.arrows[i].x;
				float sy = Arrow.arrows[i].y;
				float sz = Arrow.arrows[i].z;
				Arrow.arrows[i].x += Arrow.arrows[i].vx*k;
				Arrow.arrows[i].y += Arrow.arrows[i].vy*k;
				Arrow.arrows[i].z += Arrow.arrows[i].vz*k;
				Effect.ArrowTrail(sx,sy,sz,Arrow.arrows[i].x,Arrow.arrows[i].y,Arrow.arrows[i].z);
			}
		}
	}
	public static void CreateArrow(float sx,float sy,float sz,float fx,float fy,float fz){
		Vector3 dir = new Vector3(fx-sx, fy-sy, fz-sz);
		Vector3 dirn = Vector3Normalize(dir);
		float dist = Vector3Length(dir);
		float speed = 20f;
		// The flight time makes the arrow stop at the target point: a 100-unit shot at speed 20
		// lives 5. A zero-length shot gets lifetime 0, so its slot stays free and nothing flies.
		float seconds = dist/speed;
		for(int i = 0;i < Arrow.maxarrows;i++){
			if(Arrow.arrows[i].lifetime <= 0){
				Arrow.arrows[i].lifetime = seconds;
				Arrow.arrows[i].vx = speed*dirn.X; 
				Arrow.arrows[i].vy = speed*dirn.Y; 
				Arrow.arrows[i].vz = speed*dirn.Z; 
				Arrow.arrows[i].x = sx; 
				Arrow.arrows[i].y = sy; 
				Arrow.arrows[i].z = sz; 
				// Heading around the vertical axis, taken from the XZ direction and offset by 1.57
				// radians.
				Arrow.arrows[i].angle = (float)Math.Atan2(-dirn.Z,dirn.X)+1.57f;
				// Gives a whole-number delay of 5 to 8, because the upper bound of Next is
				// exclusive.
				Arrow.arrows[i].firedelay = Unit.random.Next(5,9);
				break;
			}
		}
	}
}
