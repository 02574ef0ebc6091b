/*
 * Holds a fixed set of crystal props scattered at random over the ground plane. Each crystal
 * shares one model, texture, scale and Ground's shader. init loads the assets once and creates the
 * instances; Reset only replaces the instances, which gives new positions and angles without
 * reloading anything.
 */
using System.Numerics;
using Raylib_cs;
using Rlgl = Raylib_cs.Rlgl;
using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;

namespace game3d;

class Crystal{
	public static int maxcrystals = 20;
	public static Crystal[] crystals = new Crystal[maxcrystals];
	public static Model model;
	public static Texture2D diffuse;
	public static Shader shader;
	public float x, y, z;
	/// <summary>
	/// Static, so all crystals are drawn at the same size.
	/// </summary>
	public static float scale = 5;
	public float angle;
	public static int shadertex0;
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

	public Crystal(){
		// The angle is a random value from 0 up to 100. The position uses whole numbers from -400
		// to 399 on x and z, on the ground plane.
		this.angle = (float)Unit.random.NextDouble()*100;
		this.x = Unit.random.Next(-400,400);
		this.z = Unit.random.Next(-400,400);
		this.y = 0;
		
	}
	public static void Reset(){
		for(int i = 0;i < Crystal.maxcrystals;i++){
			// Each call makes new objects, so anything holding an old crystal reference no longer
			// sees the live set.
			Crystal.crystals[i] = new Crystal();
		}
	}
	public static unsafe void init(){
		Crystal.crystals = new Crystal[Crystal.maxcrystals];
		for(int a = 0;a < Crystal.maxcrystals;a++){
			Crystal.crystals[a] = new Crystal();
		}
		diffuse = LoadTexture("media/objects/crystals.png"); 
		UnloadHelper.AddTexture(diffuse);
		model = LoadModel("media/objects/crystals.obj");
		UnloadHelper.AddModel(model);
		// The locations below come from the shader Ground holds now, so it has to be loaded before
		// init.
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
}
