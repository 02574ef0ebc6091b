/*
 * Per-unit state and static helpers for units and ambient animals. ResetUnitMap, ClearCell,
 * SetCell and GetCell keep a 300 by 300 grid (unitmap) that maps a world x/z position to a unit
 * index, with -1 meaning empty. PrepareUnit reads shiptype and race, so those must be set before
 * it runs; it gives vehicles soldiertype -1, which later keeps them out of updatesquad's squad
 * counts. deadunit applies audio, score, wave pacing, scorch and smoke effects for unit i and may
 * revive a squad soldier through a living medic. updateanimals moves every animal each frame
 * toward a wandering target while pushing it away from live units and buildings.
 */
using Raylib_cs;
using System;


namespace game3d
{
partial class Unit
{
	public int drawn;
	public float distfromedge;
	public string[] objfile;
	public string texfile;
	public string specfile;
	public static Texture2D atlastexture;
	public Texture2D noisetex;
	/// <summary>
	/// Static, so one value is shared by every unit.
	/// </summary>
	public static int atlas=0;
	public int click;
	public int sizerank;
	public float bursttime;
	public float burstcount;
	public float burstdelay;
	public float alivetime;
	public float offy;
	public float ping;
	public int idlecount;
	public float shieldon;
	public float stuckcount;
	public float pathblockedtime;
	public float mefiredat;
	public int ammo;
	public int targetj;
	/// <summary>
	/// Held as a per-unit field, so it keeps its value between frames.
	/// </summary>
	public System.Numerics.Vector3 direction_shot_at_from;
	public static int uframe;
	public int chaosmarine;
	public int immobilised;
	public float cframe;
	public int weaponmode;
	public int inview;
	public int imoved;
	public static int prioritytarget;
	public int targetid;
	/// <summary>
	/// Allocated with maxunits entries in PrepareUnit and filled with -1.
	/// </summary>
	public float []distj;

	/// <summary>
	/// Weapon-mode values, presumably compared against weaponmode.
	/// </summary>
	public const int highexplosive=0;
	public const int machinegun=1;
	public const int armourpiercing=2;
	public int smokecanisters;
	public float commanddelay;
	public float camdist;
	/// <summary>
	/// Allocated with maxunits entries and filled with -1 in PrepareUnit; the matching max counter
	/// is reset to 0 there.
	/// </summary>
	public int []possiblepush;
	public int maxpossiblepush;
	public int []possibletarget;
	public int maxpossibletarget;
	public string name;
	public string rank;
	public int level;
	public string levelmsg;
	public float levelmsgtime;

	/// <summary>
	/// Values stored in soldiertype; 0 means not chosen yet and -1 marks a vehicle, both set in
	/// PrepareUnit.
	/// </summary>
	public const int MEDIC=1;
	public const int ENGINEER=2;
	public const int SERGEANT=3;
	public const int HEAVY=4;
	public const int bigdude=5;

	public int soldiertype;
	/// <summary>
	/// -1 means no squad. A unit whose leader equals its own index leads a squad, and updatesquad
	/// only acts for such a unit.
	/// </summary>
	public int leader;
	public static Random random;
	public int disperse;
	public int patrol;
	public float patrol_tx;
	public float patrol_tz;
	public float patroltime;
	public int selected;
	public float selectiontime;
	/// <summary>
	/// basehp is the full value; a medic revival in deadunit restores a third of it.
	/// </summary>
	public float hpo;
	public float hp;
	public float basehp;
	public float armour;
	public float armourdeflected;
	public float maxvel;
	public int clearingobstacles;
	public float firerange;
	public float damage;
	public float firetime;
	public float firedelay;
	public float working;
	public float workx;
	public float workz;
	public float throwinggrenade;
	public int numgrenades;
	public int worktype;

	public int shiptype;
	public int unittype;
	public int race;
	public int kills;
	public float angle;
	public float anglechangetime;
	public float lastdangle;
	public float lastdx;
	public float lastdz;
	public float ordertox;
	public float ordertoy;
	public float ordertoz;
	public float ordertime;
	public float orderframe;
	public float healingbary;

	/// <summary>
	/// Shiptype value; ValidAnim, GetUnitScale, PrepareUnit and deadunit all treat it like the
	/// tanks.
	/// </summary>
	public const int SENTRY=12;
	public int cargo;
	public int cargostate;
	/// <summary>
	/// Values for cargostate.
	/// </summary>
	public const int CARGOFLYING=0;
	public const int CARGODESCENT=1;
	public const int CARGOUNLOAD=2;
	public const int CARGOASCENT=3;

	public int []animframes;

	public float aframe;
	public int amode;

	public Model []model;
	public UnitVertices []vertices;
	public Texture2D diffuse;
	public Texture2D specular;
	public Shader shader;
	public int shadertex0;
	public int groundfog;
	public int foga;
	public int fogr;
	public int fogg;
	public int fogb;
	public int shadertex1;
	public int shadertex2;
	public int ambientocclusion;
	public int modelMatrix;
	public int projectionMatrix;
	public int viewMatrix;
	public int eyepos;
	public int shadow;
	public int stype;
	public int shaderframe;
	public int shaderframespec;
	public int envmapping;

	public int healy;
	public int muzzle;
	public int muzzleflash;
	public int glow;
	public int night;

	public float x;
	public float y;
	public float z;
	public int sectorx;
	public int sectorz;
	public float vx;
	public float vy;
	public float vz;
	public int leftrightbarrel;

	public System.Numerics.Matrix4x4 rotationmatrix;
	public System.Numerics.Vector3 xaxis;
	public System.Numerics.Vector3 pos;
	public System.Numerics.Vector3 zaxis;
	public System.Numerics.Vector3 yaxis;

	public int waving;

	public static Model cmodel;
	public static Texture2D cdiffuse;
	public static Shader cshader;
	public static int cshadertex0;
	public static int cmodelMatrix;
	public static int cprojectionMatrix;
	public static int cviewMatrix;
	public static int cflag;
	public static Model csmodel;
	public static Texture2D csdiffuse;
	public static Shader csshader;
	public static int csshadertex0;
	public static int csmodelMatrix;
	public static int csprojectionMatrix;
	public static int csviewMatrix;
	public static Model smodel;
	public static Texture2D sdiffuse;
	public static Shader sshader;
	public static int sshadertex0;
	public static int smodelMatrix;
	public static int sprojectionMatrix;
	public static int sviewMatrix;

	public static void ResetUnitMap()
	{
		// Every cell is set to -1, so GetCell reports empty everywhere until SetCell fills cells
		// in again.
		for ( int j=0; j<unitmap.Length; j++ )
		{
			unitmap[j]=-1;
		}
	}

	public static void ClearCell( float x, float z )
	{
		// Each cell is 12 world units wide, with x = -750 mapping to column 0. For example, x = 0
		// gives 750/12 = 62.5, which truncates to column 62. Positions that land outside columns
		// and rows 0..299 are ignored.
		int xx=(int)((x+750)/12);
		int zz=(int)((z+750)/12);
		if ( xx >= 0 && zz >=0 && xx < 300 && zz < 300 )
		{
			unitmap[xx+zz*300]=-1;
		}
	}

	public static void SetCell( float x, float z, int i )
	{
		// Uses the same cell mapping as ClearCell. A later SetCell on the same cell overwrites the
		// earlier index, so each cell holds one unit.
		int xx=(int)((x+750)/12);
		int zz=(int)((z+750)/12);
		if ( xx >= 0 && zz >=0 && xx < 300 && zz < 300 )
		{
			unitmap[xx+zz*300]=i;
		}
	}

	public static int GetCell( float x, float z )
	{
		int xx=(int)((x+750)/12);
		int zz=(int)((z+750)/12);
		if ( xx >= 0 && zz >=0 && xx < 300 && zz < 300 )
		{
			// Row-major lookup: x = 0 and z = -750 give cell 62 + 0*300 = 62.
			return unitmap[xx+zz*300];
		}
		// Off-grid positions report -1, the same value as an empty cell.
		return -1;
	}

	/// <summary>
	/// Returns 1 only when animframe falls in one of the listed frame ranges for unit i's shiptype.
	/// Some ranges accept only every 5th or 10th frame. For shiptype 1, frame 470 is accepted
	/// because it lies in 465..520 and is a multiple of 5, while 471 is rejected. Shiptypes without
	/// a block here always return 0.
	/// </summary>
	public static int ValidAnim( int i, int animframe )
	{
		int shiptype=unitarray[i].shiptype;
		if ( shiptype == 1 )
		{
			if ( animframe >= 2 && animframe <= 29 )
			{
				return 1;
			}
			if ( animframe >= 242 && animframe <= 259 )
			{
				return 1;
			}
			if ( animframe >= 380 && animframe <= 395 )
			{
				return 1;
			}
			if ( animframe >= 405 && animframe <= 445 )
			{
				return 1;
			}
			if ( animframe >= 465 && animframe <= 520 )
			{
				if ( animframe % 5 != 0 )
				{
					return 0;
				}
				return 1;
			}
			if ( animframe >= 685 && animframe <= 725 )
			{
				return 1;
			}

			if ( animframe >= 920 && animframe <= 1010 )
			{
				if ( animframe % 10 != 0 )
				{
					return 0;
				}
				return 1;
			}
			if ( animframe == 1019 ) { return 1; }
		}
		if ( shiptype == 21 )
		{
			if ( animframe >= 2 && animframe <= 29 )
			{
				return 1;
			}
			if ( animframe >= 252 && animframe <= 259 )
			{
				return 1;
			}
			if ( animframe >= 380 && animframe <= 395 )
			{
				return 1;
			}
			if ( animframe >= 685 && animframe <= 725 )
			{
				return 1;
			}
			if ( animframe >= 920 && animframe <= 1010 )
			{
				if ( animframe % 10 != 0 )
				{
					return 0;
				}
				return 1;
			}
		}
		if ( shiptype == 11 )
		{
			if ( animframe >= 10 && animframe <= 90 )
			{
				if ( animframe % 5 != 0 )
				{
					return 0;
				}
				return 1;
			}
			if ( animframe >= 370 && animframe <= 410 )
			{
				return 1;
			}
			if ( animframe >= 930 && animframe <= 960 )
			{
				return 1;
			}
			if ( animframe >= 2195 && animframe <= 2235 )
			{
				return 1;
			}
			if ( animframe >= 2810 && animframe <= 2850 )
			{
				return 1;
			}
		}
		if ( shiptype == 5 )
		{
			if ( animframe >= 1 && animframe <= 60 )
			{
				return 1;
			}
			if ( animframe >= 400 && animframe <= 430 )
			{
				return 1;
			}
			if ( animframe >= 730 && animframe <= 840 )
			{
				if ( animframe % 5 != 0 )
				{
					return 0;
				}
				return 1;
			}
		}
		if ( shiptype == 6 )
		{
			if ( animframe >= 1 && animframe <= 60 )
			{
				return 1;
			}
			if ( animframe >= 400 && animframe <= 430 )
			{
				return 1;
			}
			if ( animframe >= 850 && animframe <= 950 )
			{
				return 1;
			}
			if ( animframe >= 1980 && animframe <= 1982 )
			{
				return 1;
			}
		}

		if ( shiptype == 2 ||
			shiptype == 3 ||
			shiptype == 4 ||
			shiptype == SENTRY )
		{
			// These types accept frame 0 and nothing else.
			if ( animframe != 0 )
			{
				return 0;
			}
			return 1;
		}
		return 0;
	}

	public static void WaveHelloMaybe( int i )
	{
		// Out-of-range indexes are ignored instead of indexing unitarray.
		if ( (i < 0) || (i > maxunits) )
		{
			return;
		}
		// Only idle (amode 0) units of race 1 whose shiptype ends in 1 (1, 11, 21) can wave.
		if ( unitarray[i].race == 1 && unitarray[i].amode == 0 && unitarray[i].shiptype%10 == 1 )
		{
			// Next(0,1000) < 50 gives a 5% chance on each call.
			if (ship.random.Next(0,1000) < 50 )
			{
				unitarray[i].amode = (int)ship.Amodecmd.wavehello;
				unitarray[i].aframe = (int)ship.Aframecmd.wave;
				// Shiptype 11 starts from its own wave frame; every other type uses the shared
				// wave frame.
				unitarray[i].waving = 1;
				if ( unitarray[i].shiptype == 11 )
				{
					unitarray[i].aframe = (int)ship.Aframecmd.karawave;
				}
			}
		}
	}

	/// <summary>
	/// Same as WaveHelloMaybe, but with no random roll.
	/// </summary>
	public static void WaveHello( int i )
	{
		if ( (i < 0) || (i > maxunits) )
		{
			return;
		}
		if ( unitarray[i].race == 1 && unitarray[i].amode == 0 && unitarray[i].shiptype%10 == 1 )
		{
			unitarray[i].amode = (int)ship.Amodecmd.wavehello;
			unitarray[i].aframe = (int)ship.Aframecmd.wave;
			unitarray[i].waving = 1;
			if ( unitarray[i].shiptype == 11 )
			{
				unitarray[i].aframe = (int)ship.Aframecmd.karawave;
			}
		}
	}

	// for updated models
	public static float GetUnitScale( int i )
	{
		// The scale is built up step by step, and later assignments override earlier ones. A
		// shiptype 1 unit at level 1 with 20 kills gets 7.5 + 0.25 + 15*0.05 = 8.5, because kills
		// are capped at 15 and only count below level 2.
		float sca=7.5f;
		int st=unitarray[i].soldiertype;
		if ( unitarray[i].shiptype == Unit.SENTRY ) { sca*=0.35f; }
		if ( unitarray[i].shiptype == 6 ) { sca*=0.44f; } // boss
		if ( unitarray[i].shiptype == 1 )
		{
			sca+=unitarray[i].level*0.25f;
			if ( unitarray[i].race == 2 ) // chaos
			{
				// Chaos units vary by index, from -0.5 to +0.45. For i = 3, that is (3-10)/10*0.5
				// = -0.35.
				sca += ((i%20)-10)/10.0f*0.5f;
			}
			if ( unitarray[i].level < 2 )
			{
				if ( unitarray[i].kills > 0 )
				{
					float ga=unitarray[i].kills;
					if ( ga > 15 ) { ga = 15; }
					sca+=ga*0.05f;
				}
			}
		}

		if ( unitarray[i].chaosmarine != 0 )
		{
			sca*=1.2f;
		}
		// This plain assignment replaces every adjustment made above. The shiptype factors below
		// are still applied after it.
		if ( st == Unit.bigdude )
		{
			sca=9; // larger for E3 trailer
		}

		// kara better bigger
		if ( unitarray[i].shiptype == 11 )
		{
			sca=9.5f;
		}

		// scales for old models, temporary
		// because helps make the game look more strategic
		if ( unitarray[i].shiptype == 5 ) { sca*=0.056f; }
		// For a tank this gives 7.5*18/720 = 0.1875.
		if ( unitarray[i].shiptype == 2 ) { sca*=18/720.0f; }
		if ( unitarray[i].shiptype == 3 ) { sca*=1f; }
		if ( unitarray[i].shiptype == 4 ) { sca*=0.41f; }
		if ( unitarray[i].shiptype == 21 ) { sca*=0.1f; }
		return sca;
	}

	public void PrepareUnit()
	{
		// game initial, zero these
		// player dont get useless values
		possiblepush = new int[maxunits];
		// Every slot starts at -1, and both counters start at 0.
		possibletarget = new int[maxunits];
		distj = new float[maxunits];
		for ( int j=0; j < maxunits; j++ )
		{
			possiblepush[j]=-1;
			distj[j]=-1;
			possibletarget[j]=-1;
		}
		maxpossiblepush=0;
		maxpossibletarget=0;
		healingbary=-100;

		cframe=0;
		ordertoy=-200;
		orderframe=0;
		kills=0;
		working = 0;
		worktype = 0;
		immobilised = 0;
		selected = 0;
		disperse = 0;
		patrol = 0;
		leader = -1;
		// The vehicle branch below overrides this with -1. That marker excludes vehicles from
		// squad counting in updatesquad.
		soldiertype=0; // not chosen yet, choose
		level=0;
		cargo=0;
		ammo=maxammo;
		if ( shiptype == 2 || // tank
			shiptype == 4 || // enemy tank
			shiptype == 5 || // walker
			shiptype == SENTRY ||
			shiptype == 6 ) // boss
		{
			soldiertype=-1;
			// This is integer division, so an odd maxammo is rounded down.
			ammo=maxammo/2;
		}
		if ( shiptype == 1 ) // marine
		{
			// Next(2,7) has an exclusive upper bound, so marines start with 2 to 6 grenades. For
			// chaos, integer halving leaves 1 to 3.
			numgrenades=ship.random.Next(2,7);
			if (race==2) { numgrenades/=2; } // chaos, have less
		}
		if ( shiptype == 2 || // tank
			shiptype == 5 || // walker
			shiptype == 6 || // boss
			shiptype == 4 ) // enemy tank
		{
			// Sentries are not in this list, so their smokecanisters value is left unchanged.
			smokecanisters=5;
		}
	}

	public static void deadunit(int i)
	{
		float sca=2;
		Audio.Battle();
		if ( unitarray[i].race == 1 )
		{
			Scoring.addtoscore(Scoring.DEATH);
			if ( ship.random.NextDouble() < 0.03 )
			{
				// The distance multiplier is reset to 1 after each sound so it does not carry over
				// to later, unrelated sounds.
				Audio.CalculateDistanceMultiplier(Program.demomode,unitarray[i].x,unitarray[i].y,unitarray[i].z);
				Audio.PlayUnitSound(Audio.COMBAT,Audio.COMBAT); // player dies
				Audio.distance_multiplier=1;
			}
		}
		else
		{
			GameUI.killcount++;
			// This fires on every kill after the 1000th, not just once.
			if ( GameUI.killcount > 1000 )
			{
				GameUI.Achieve(4);
			}
		}
		// Shiptype values ending in 2 or higher get a larger scorch. The player also hears a
		// vehicle-lost alert for them.
		if ( unitarray[i].shiptype%10 > 1 )
		{
			sca=3.5f;
			if ( unitarray[i].race == 1 )
			{
				Audio.VoiceNotify(Audio.ALERT_VEHICLELOST);
			}
		}
		if ( unitarray[i].shiptype%10 != 1 )
		{
			Audio.CalculateDistanceMultiplier(Program.demomode,unitarray[i].x,unitarray[i].y,unitarray[i].z);
			Audio.PlayUnitSound(Audio.TANKDIE,Audio.TANKDIE);
			Audio.distance_multiplier=1;
		}

		if ( unitarray[i].shiptype == 2 || // tank
			unitarray[i].shiptype == 4 || // enemy tank
			unitarray[i].shiptype == SENTRY ||
			unitarray[i].shiptype == 6 ) // boss
		{
			// Two debris bursts and a camera shake for the heavy types. Other units get a 5%
			// chance of light debris sized 1 to 3.
			debris.DebrisExplosion(i,-1);
			debris.DebrisExplosion(i,-1);
			Program.camerashake=Program.maxcamshake-8;
		}
		else
		{
			if ( ship.random.Next(0,100) < 5 )
			{
				debris.LightDebrisExplosion(unitarray[i].x,unitarray[i].y,unitarray[i].z,1+(float)ship.random.NextDouble()*2);
			}
		}
		if ( unitarray[i].race == 2 ) // killed an enemy (player or ai)
		{
			Program.wavekills++;
			// The next wave is released once kills exceed the threshold. For example, if
			// wavekillsrequired is 0, the first kill starts a wave and the threshold becomes 30.
			// After that it rises by 20 each time.
			if ( Program.wavekills > Program.wavekillsrequired )
			{
				Program.wavekills=0;
				if ( Program.wavekillsrequired <= 0 )
				{
					Program.wavekillsrequired=10;
				}
				Program.wavekillsrequired+=20;
				if ( Program.wavetime <= 0 )
				{
					Program.wavetime=3000; // set the counter to countdown from start of game
				}
				Program.wavedelay=Program.wavetime; // send down
			}
		}
		// && binds tighter than ||, so the scorch always happens when potato is 0. Otherwise it
		// happens on a 30% chance.
		if ( Program.potato == 0 || Program.potato != 0 && ship.random.NextDouble() < 0.3 )
		{
			// With sca = 2 the size is 2*(10..19)/15, which is about 1.33 to 2.53. Vehicles use
			// sca = 3.5.
			scorchmark.createscorchmark(
				unitarray[i].x, unitarray[i].z,
				sca * ship.random.Next(10,20) / 15.0f
				);
			if ( unitarray[i].shiptype%10 != 1 )
			{
				smoke.createsmokeemitter(unitarray[i].x+ship.random.Next(-40,40),unitarray[i].z+ship.random.Next(-40,40));
			}
		}

		// if its soldier in a squad & the squad has a medic, chance to resurrect it
		if ( unitarray[i].race == 1 && unitarray[i].leader > -1 && unitarray[i].shiptype%10 == 1 )
		{
			for ( int w=0; w<maxunits; w++ )
			{
				if ( unitarray[w].leader == unitarray[i].leader )
				{
					if ( unitarray[w].soldiertype == MEDIC )
					{
						if ( unitarray[w].hp > 0 )
						{
							if ( i != w ) // not himself
							{
								// Each living medic in the squad, other than the dead unit itself,
								// rolls 1 to 6 on its own. A roll of 1 revives the unit; a
								// sergeant is also revived on a 2. That gives 1/6 per medic, or
								// 1/3 for a sergeant.
								int rando=random.Next(1,7);
								if ( rando== 1 || rando <= 2 && unitarray[i].soldiertype == SERGEANT )
								{
									// resurrected after being hit by medic
									unitarray[i].levelmsgtime=300;
									unitarray[i].levelmsg="MEDIC!";
									unitarray[i].hp=unitarray[i].basehp/3;
									unitarray[i].amode=(int)ship.Amodecmd.idle;
									unitarray[i].aframe=(int)ship.Aframecmd.getup;
								}
							}
						}
					}
				}
			}
		}
	}

	public static void updatesquad( int i )
	{
		// Only a squad leader, whose leader field equals its own index, recruits.
		if ( unitarray[i].leader != i ) { return; }

		// Count the squad
		int count=0;
		int lastid=i;
		for ( int w=0; w<maxunits; w++ )
		{
			if ( unitarray[w].race == 1 )
			{
				if ( unitarray[w].hp > 0 )
				{
					if ( unitarray[w].leader == unitarray[i].leader )
					{
						if ( unitarray[w].soldiertype >= 0 )
						{
							count++;
							// The squad is full at 5 + level living soldiers. Vehicles are skipped
							// because their soldiertype is -1.
							if ( count > 4 + unitarray[i].level )
							{
								return;
							}
						}
					}
				}
			}
		}

		// count should be < 5 by now, with just 1 marine, otherwise abort
		for ( int w=0; w<maxunits; w++ )
		{
			if ( unitarray[w].race == 1 )
			{
				if ( unitarray[w].hp > 0 )
				{
					if ( unitarray[w].leader == -1 )
					{
						if ( unitarray[w].soldiertype >= 0 )
						{
							// lastid is never changed, so every recruit must be within 75 units of
							// the leader.
							float dist=Raylib_cs.Raymath.Vector3Distance(unitarray[w].pos,unitarray[lastid].pos);
							if ( dist < 75 )
							{
								count++;
								// The recruit is assigned before the cap check, so the squad can
								// reach exactly 5 + level members and no more.
								unitarray[w].leader = unitarray[i].leader;
								if ( count > 4 + unitarray[i].level )
								{
									return;
								}
							}
						}
					}
				}
			}
		}
	}


	public static void updateanimals( Raylib_cs.Camera3D camera )
	{
		// update all animal positions
		for ( int i=0; i<maxanimals; i++ )
		{
			float ox=animals[i].x;
			float oz=animals[i].z;
			// The sector is worked out from the position at the start of the frame, before this
			// frame's movement.
			animals[i].sectorx = Program.GetSectorX(ox,oz);
			animals[i].sectorz = Program.GetSectorZ(ox,oz);
			float xx=ox;
			float zz=oz;
			float oangle=animals[i].angle;
			// Targets are clamped to ±400 on each axis. An axis within 110 of the centre is
			// re-rolled, but the new roll is only checked again on the next frame.
			if ( animals[i].ordertox < -400 ) { animals[i].ordertox=-400; }
			if ( animals[i].ordertox > 400 ) { animals[i].ordertox=400; }
			if ( animals[i].ordertoz < -400 ) { animals[i].ordertoz=-400; }
			if ( animals[i].ordertoz > 400 ) { animals[i].ordertoz=400; }
			if ( Math.Abs(animals[i].ordertox) < 110 ) { animals[i].ordertox=random.Next(-400,400); }
			if ( Math.Abs(animals[i].ordertoz) < 110 ) { animals[i].ordertoz=random.Next(-400,400); }

			float distj=0;

			// Stop animals going near units
			for ( int j=0; j<maxunits; j++ )
			{
				if ( unitarray[j].hp > 0 )
				{
					animals[i].pos=new System.Numerics.Vector3(animals[i].x,0,animals[i].z);
					System.Numerics.Vector3 v2=new System.Numerics.Vector3(unitarray[j].x,0,unitarray[j].z);
					// Each live unit within 80 pushes the animal's target 20 units straight away
					// from it.
					if ( Raylib_cs.Raymath.Vector3Distance(animals[i].pos,v2) < 80 )
					{
						System.Numerics.Vector3 v3=Raylib_cs.Raymath.Vector3Normalize(Raylib_cs.Raymath.Vector3Subtract(animals[i].pos,v2));
						animals[i].ordertox+=v3.X*20;
						animals[i].ordertoz+=v3.Z*20;
					}
				}
			}

			for ( int j=0; j<Building.maxbuildings; j++ )
			{
				if ( Building.buildingarray[j].hp > 0 )
				{
					animals[i].pos=new System.Numerics.Vector3(animals[i].x,0,animals[i].z);
					System.Numerics.Vector3 v2=new System.Numerics.Vector3(Building.buildingarray[j].x,Building.buildingarray[j].y,Building.buildingarray[j].z);
					distj = Raylib_cs.Raymath.Vector3Distance(animals[i].pos,v2);
					float buildingkeepaway=45;
					// Buildings 1 and 2 get a wider keep-away distance.
					if ( j == 2 ) { buildingkeepaway=60; }
					if ( j == 1 ) { buildingkeepaway=60; }
					// An animal inside a building (other than building 0) is treated as touching
					// it, so it is pushed out even far from the building's centre.
					if ( Building.IsInside(animals[i].x,animals[i].z) == j && j > 0 )
						{ distj=0.001f; }
					if ( distj < buildingkeepaway )
					{
						// The animal steps 1 unit directly away from the building and picks a new
						// random target, so it does not walk straight back in.
						System.Numerics.Vector3 v3=Raylib_cs.Raymath.Vector3Scale(Raylib_cs.Raymath.Vector3Normalize(Raylib_cs.Raymath.Vector3Subtract(animals[i].pos,v2)),1.0f);
						animals[i].x+=v3.X;
						animals[i].z+=v3.Z;
						// we need a unit vector
						animals[i].vx=v3.X;
						animals[i].vz=v3.Z; // cheap
						animals[i].pos=new System.Numerics.Vector3(animals[i].x,0,animals[i].z);
						// also find new order-to for when it hits building
						animals[i].ordertox=ship.random.Next(-350,350);
						animals[i].ordertoz=ship.random.Next(-350,350);
					}
				}
			}
			System.Numerics.Vector3 va=new System.Numerics.Vector3(animals[i].ordertox,0,animals[i].ordertoz);
			animals[i].pos=new System.Numerics.Vector3(animals[i].x,0,animals[i].z);
			va=Raylib_cs.Raymath.Vector3Subtract(va,animals[i].pos);
			distj=Raylib_cs.Raymath.Vector3Length(va);
			if ( distj > 20 )
			{
				// While the target is more than 20 away, the countdown is refilled every frame. It
				// only runs down while the target is between 5 and 20 away.
				animals[i].orderframe=240; // balance*4 secs to go
			}
			if ( distj > 5 && animals[i].orderframe > 0 )
			{
				animals[i].orderframe-=ship.delta;
				float smf=0.075f;
				// A step of 0.075*delta toward the target. The velocity stores the same direction
				// at speed 0.075.
				System.Numerics.Vector3 vc=Raylib_cs.Raymath.Vector3Scale(Raylib_cs.Raymath.Vector3Normalize(va),smf*ship.delta);
				animals[i].x+=vc.X;
				animals[i].z+=vc.Z;
				vc=Raylib_cs.Raymath.Vector3Normalize(vc);
				animals[i].vx = vc.X * smf;
				animals[i].vz = vc.Z * smf;
				animals[i].amode=1;
				if ( animals[i].aframe > (int)ship.Aframecmd.animalmidpoint0+30.0f )
				{
					animals[i].aframe=(int)ship.Aframecmd.animalmidpoint0;
				}
				System.Numerics.Vector3 v2=new System.Numerics.Vector3(0,0,1);
				animals[i].angle = Raylib_cs.Raymath.Vector3Angle(va,v2).Y; // new contra
			}
			// Once within 20 of the target, a new target is picked within ±50 of the current
			// position, so the animal keeps wandering.
			if ( distj <= 20 )
			{
				animals[i].ordertox=animals[i].x+random.Next(-50,50);
				animals[i].ordertoz=animals[i].z+random.Next(-50,50);
			}
			animals[i].updatevectors();
			animals[i].aframe+=ship.delta*0.5f;
			float dax=animals[i].x-xx;
			float daz=animals[i].z-zz;
			animals[i].amode=1;
			// The heading comes from this frame's actual movement and overrides the angle set
			// above. Moving along +z gives atan2(-d,0) + π/2 = 0, and moving along +x gives π/2.
			animals[i].angle = (float)Math.Atan2(-daz,dax)+1.570795f;

			// Walk anim
			int cc;
			cc=0;
			// Any frame outside the 30-frame walk cycle restarts at its first frame.
			if ( animals[i].aframe >= (int)ship.Aframecmd.animalmidpoint0 && animals[i].aframe <= (int)ship.Aframecmd.animalmidpoint0+30.0f ) { cc=1; }
			if ( cc == 0 )
			{
				animals[i].aframe=(int)ship.Aframecmd.animalmidpoint0;
			}

			if ( oangle != animals[i].angle )
			{
				// After a turn, the angle is held at its old value until anglechangetime runs out.
				// This spaces heading changes apart.
				if ( animals[i].anglechangetime > 0 )
				{
					animals[i].anglechangetime-=delta;
					animals[i].angle=oangle;
				}
				else
				{
					animals[i].anglechangetime=2;
					// turn anti-clockwise whichever is closest! awesome!
					float w=1;
					// A gap larger than π means the short way round goes the other direction. From
					// 0.1 toward 6.0, w becomes -1, so the angle steps down by 0.125*delta.
					if ( Math.Abs( oangle-animals[i].angle ) > 3.14f ) { w=-1; }
					double ca=Math.Cos(oangle);
					double sa=Math.Sin(oangle);
					double cb=Math.Cos(animals[i].angle);
					double sb=Math.Sin(animals[i].angle);
					double dangle=ca*cb+sa*sb; // dotproduct
					// The dot product is the cosine of the angle gap. Gaps under about 18° (cosine
					// ≥ 0.95) snap straight to the new heading; wider ones turn 0.125*delta per
					// frame.
					if ( dangle < 0.95 )
					{
						// turn
						if ( animals[i].angle > oangle )
						{
							animals[i].angle=oangle+0.125f*w*ship.delta;
						}
						else
						{
							animals[i].angle=oangle-0.125f*w*ship.delta;
						}
					}
				}
			}
			// imoved is 1 only if the position changed during this frame's update.
			if ( animals[i].x == ox && animals[i].z == oz )
			{
				animals[i].imoved=0;
			}
			else
			{
				animals[i].imoved=1;
			}
		}
	}
}

}
