/*
 * Draws lightning as many short straight segments kept in a fixed pool. Each segment has its own
 * start, end, colour and lifetime. CreateLightningBolt turns a start and end point into a jagged
 * chain of segments. CreateArc links two units and CreateRadialArc spreads bolts around one unit;
 * both play a sound and restore the default colour afterwards. UpdateLightning counts lifetimes
 * down by Program.delta, and slots whose lifetime is zero or below are reused.
 */
using System.Numerics;
using Raylib_cs;
using Rlgl = Raylib_cs.Rlgl;
using static Raylib_cs.Raylib;
using static Raylib_cs.Raymath;

namespace game3d;

class Lightning{
	public static int maxbolts = 1000;
	public static Lightning[] bolts = new Lightning[maxbolts];
	public float lifetime;
	public float sx, sy, sz, fx, fy, fz;
	public int placed;
	public Color c;
	/// <summary>
	/// Copied into each segment when it is created. A caller can change this just before CreateArc
	/// or CreateRadialArc, and both reset it to blue afterwards.
	/// </summary>
	public static Color LCOLOR = new Color(32,128,255,255);
	public static int arcs = 0;

	public Lightning(){
	}
	public static void init(){
		bolts = new Lightning[maxbolts];
		for(int a = 0;a < maxbolts;a++){
			bolts[a] = new Lightning();
		}

	}
	public static void ClearLightning(){
		for(int i = 0;i < maxbolts;i++){
			bolts[i].lifetime = 0;
		}
	}
		public static void CreateRadialArc(int i,float radius){
			Lightning.arcs = 4;
			Audio.PlayUnitSound(7,Unit.unitarray[i].x,Unit.unitarray[i].y,Unit.unitarray[i].z);
			int chunks = 16;
			float r = radius;
				for(int k=0;k<chunks;k++){
					// The x and z offsets each use their own random angle from 0 to 6.27. So end
					// points fall anywhere within ±r of the unit on each axis, not on a single
					// circle.
					float destx = Unit.unitarray[i].x + r*(float)Math.Sin(Unit.random.Next(0,628)/100.0f);
					float destz = Unit.unitarray[i].z + r*(float)Math.Cos(Unit.random.Next(0,628)/100.0f);
					Lightning.CreateLightningBolt(Unit.unitarray[i].x,Unit.unitarray[i].y+1,Unit.unitarray[i].z,destx,Unit.unitarray[i].y,destz,10);
				}
			Lightning.LCOLOR = new Color(32,128,255,255);
		}
		public static void CreateArc(int i,int j){
			Lightning.arcs = 6;
			Audio.PlayUnitSound(7,Unit.unitarray[j].x,Unit.unitarray[j].y,Unit.unitarray[j].z);
			// 24 segments from 10 units above the firer to 10 units above the target; the impact
			// effect is placed at the target.
			Lightning.CreateLightningBolt(Unit.unitarray[i].x,Unit.unitarray[i].y+10,Unit.unitarray[i].z,Unit.unitarray[j].x,Unit.unitarray[j].y+10,Unit.unitarray[j].z,24);
			Effect.CreateLightningImpact(Unit.unitarray[j].x,Unit.unitarray[j].y,Unit.unitarray[j].z);
			Lightning.LCOLOR = new Color(32,128,255,255);
		}
	public static void UpdateLightning(){
		float k = Program.delta;
		for(int i = 0;i < maxbolts;i++){
			if(bolts[i].lifetime > 0){
				bolts[i].lifetime -= k;
			}
		}
	}
	public static void CreateLightningBolt(float sx,float sy,float sz,float fx,float fy,float fz,float chunks){
		float nvx;
		float nvy;
		float nvz;
		float dx = sx;
		float dy = sy;
		float dz = sz;
		float px = sx;
		float py = sy;
		float pz = sz;
		// The jitter grows with the bolt's length. It is held at 1 or more so very short bolts
		// still wobble.
		float awayfromstraight = (float)Math.Sqrt((sx-fx)*(sx-fx) + (sy-fy)*(sy-fy) + (sz-fz)*(sz-fz));
		if(awayfromstraight<1){
			awayfromstraight = 1;
		}
		for(int i = 0;i < chunks;i++){
			nvx = (fx-sx)/chunks;
			nvy = (fy-sy)/chunks;
			nvz = (fz-sz)/chunks;
			dx += nvx;
			dy += nvy;
			dz += nvz;
			// The jitter is added to the running point, so offsets build up along the bolt. For a
			// 100-unit bolt, each step can move up to ±4 horizontally and ±3 vertically.
			nvx = Unit.random.Next(-100,100)/100.0f * awayfromstraight*0.04f;
			nvy = Unit.random.Next(-100,100)/100.0f * awayfromstraight*0.03f;
			nvz = Unit.random.Next(-100,100)/100.0f * awayfromstraight*0.04f;
			dx += nvx;
			dy += nvy;
			dz += nvz;
			// If the pool is full, this segment is skipped, but the next one still starts from the
			// jittered point.
			for(int j = 0;j < Lightning.maxbolts;j++){
				if(Lightning.bolts[j].lifetime <= 0){
					Lightning.bolts[j].sx = px;
					Lightning.bolts[j].sy = py;
					Lightning.bolts[j].sz = pz;
					Lightning.bolts[j].fx = dx;
					Lightning.bolts[j].fy = dy;
					Lightning.bolts[j].fz = dz;
					Lightning.bolts[j].placed = 1;
					Lightning.bolts[j].lifetime = 3.0f;
					Lightning.bolts[j].c = LCOLOR;
					break;
				}
			}
			px = dx;
			py = dy;
			pz = dz;
		}
		// A closing segment from the last jittered point to the exact end point, so every bolt
		// ends on its target. A call with chunks = 10 uses 11 slots.
		for(int j = 0;j < Lightning.maxbolts;j++){
				if(Lightning.bolts[j].lifetime <= 0){
					Lightning.bolts[j].sx = dx;
					Lightning.bolts[j].sy = dy;
					Lightning.bolts[j].sz = dz;
					Lightning.bolts[j].fx = fx;
					Lightning.bolts[j].fy = fy;
					Lightning.bolts[j].fz = fz;
					Lightning.bolts[j].placed = 1;
					Lightning.bolts[j].lifetime = 3.0f;
					Lightning.bolts[j].c = LCOLOR;
					break;
				}
			}
	}
}
