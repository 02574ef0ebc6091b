/*
 * Builds a Unit by normalising its shiptype and race, flagging which animation frame slots it
 * uses, then either copying models, textures and shader from an earlier unit in unitarray or
 * loading them from media files. It finishes by caching shader uniform locations and binding the
 * shader and textures to the material of every flagged frame. Units must be constructed in id
 * order, because the constructor reads unitarray[0..id-1] as possible donors and, in atlas mode,
 * takes unit 0's shader. Scoring holds static score state: resetscore loads the stored high score
 * and sets the penalties, addtoscore applies event penalties, updatescore adds per-frame points
 * and records a new high score once the frame limit is reached.
 */
using Raylib_cs;
using System.Numerics;
using static Raylib_cs.Raylib;
using System.Runtime.InteropServices;

namespace game3d;

partial class Unit
{
    /// <summary>
    /// Shared static grid of 90000 ints, allocated once for the whole class.
    /// </summary>
    public static int[] unitmap = new int[90000];
    public static float pblock = 2f;
    public static float lastd=0.05f;
    public static int enemyinfantrycap = 80;
    public static int enemyvehiclecap = 35;
    public static int maxplayerinfantry = 50;
    public static int maxammo = 200;
    public static int maxunits = 430;
    public static int maxanimals = 10;
    /// <summary>
    /// Static initialisers run in textual order within this file, so maxanimals and maxunits must
    /// stay above these arrays or they would be sized 0.
    /// </summary>
    public static Unit[] animals = new Unit[maxanimals];
    public static Unit[] unitarray = new Unit[maxunits];
    /// <summary>
    /// Same length as unitarray, so an index into one is valid for the other.
    /// </summary>
    public static int[] orderarray = new int[maxunits];

    public static float delta = 1f;
    public static int CARGODROP = -1;
    public static int useshader=0;

    // Constructor
    public unsafe Unit(int shiptype, int race, int id)
    {
		// In atlas mode only the first constructed unit loads the shared atlas texture and atlas
		// shader; setting Unit.atlas to 1 makes later constructions skip the load, and
		// UnloadHelper keeps the handles for release.
		if(Program.useatlas2!=0)
		{
			if(Unit.atlas==0)
			{
				Unit.atlastexture = LoadTexture("media/atlas2/atlasunits.png");
		        UnloadHelper.AddTexture(Unit.atlastexture);
		        shader = LoadShader("media/shaders/basicvertexshaderwithextras.vs", "media/shaders/diffusespecularpixelshader_withambientoption_withatlas_a.fs");
				UnloadHelper.AddShader(shader); 				
			}
			Unit.atlas=1;
		}   	
        // Only these shiptype/race pairs keep their shiptype; any other shiptype is clamped into
        // 1..2. The test uses the raw race, e.g. shiptype 3 with race 2 fails and becomes 2,
        // shiptype 0 becomes 1, while shiptype 4 passes for any race.
        if((shiptype==1&&race==1)||(shiptype==3&&race==1)||(shiptype==5&&race==1)||(shiptype==4&&race==2)||(shiptype==6&&race==2)||
        (shiptype==11)||(shiptype==21)||(shiptype==4)||(shiptype==Unit.SENTRY))
        {
    
        }
        else
        {
            if(shiptype<1)
            {
                shiptype=1;
            }
            if(shiptype>2)
            {
                shiptype=2;
            }
        }
        // Race is clamped after the shiptype test, so a race of 5 with shiptype 3 first turns
        // shiptype into 2, then race into 2.
        if(race<1){race=1;}
        if(race>2){race=2;}
        // These forced races match the only loading branches for these types: sentry loads only
        // for race 1, the boss (6) only for race 2.
        if(shiptype==Unit.SENTRY){race=1;}
        if(shiptype==6){race=2;}
        xaxis=new Vector3(1,0,0);
        yaxis = new Vector3(0,1,0);
        zaxis = new Vector3(0,0,-1);
        this.shiptype=shiptype;
        this.race=race;
        pos=new Vector3(0,0,0);
        // One flag per frame slot; a 1 means that slot index holds a model, and the index doubles
        // as the number in the .obj file name loaded below.
        animframes = new int[4000];

        // Infantry frame ranges; stepped loops flag sparse frames, e.g. 920..1010 step 10 flags
        // ten slots (920, 930, ..., 1010) and 465..520 step 5 flags twelve.
        if(shiptype == 1)
        {
            for (int i = 2; i <= 29; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 242; i <= 259; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 380; i <= 395; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 685; i <= 725; i++)
            {
                animframes[i] = 1;
            }

            // The grenade frames 405..445 are flagged, and so loaded or copied, only when
            // Program.usegrenades is nonzero.
            if (Program.usegrenades != 0)
            {
                for (int i = 405; i <= 445; i++)
                {
                    animframes[i] = 1;
                }
            }

            for (int i = 920; i <= 1010; i += 10)
            {
                animframes[i] = 1;
            }

            for (int i = 465; i <= 520; i += 5)
            {
                animframes[i] = 1;
            }

            animframes[1019] = 1;
        }

        // Frames for type 5; every flagged index stays below 900, the bound of its loading loop.
        if(shiptype == 5)
        {
            //walker
            for (int i = 1; i < 61; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 401; i < 431; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 730; i <= 840; i += 5)
            {
                animframes[i] = 1;
            }
        }

        // Type 11 uses slots up to 2850, which is why its loading loop runs to 3000 and the
        // material loop to 3200.
        if(shiptype == 11)
        {
            //assault
            for (int i = 10; i <= 90; i += 5)
            {
                animframes[i] = 1;
            }

            for (int i = 370; i <= 410; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 930; i <= 960; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 2810; i <= 2850; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 2195; i <= 2235; i++)
            {
                animframes[i] = 1;
            }
        }

        // Type 21 flags the same ranges as type 1 except the grenade and 465..520 sets and slot
        // 1019.
        if(shiptype == 21)
        {
            //defend
            for (int i = 920; i <= 1010; i += 10)
            {
                animframes[i] = 1;
            }

            for (int i = 2; i <= 29; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 242; i <= 259; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 380; i <= 395; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 685; i <= 725; i++)
            {
                animframes[i] = 1;
            }
        }

        // Type 6 flags up to slot 1982, inside its 3000-slot loading loop.
        if(shiptype == 6)
        {
            //bossmech
            for (int i = 1; i <= 60; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 400; i <= 430; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 850; i <= 950; i++)
            {
                animframes[i] = 1;
            }

            for (int i = 1980; i <= 1982; i++)
            {
                animframes[i] = 1;
            }
        }

        // Every other type is a single static model stored in slot 0.
        if(shiptype!=1&&shiptype!=5&&shiptype!=11&&shiptype!=21&&shiptype!=6)
        {
            animframes[0] = 1;
        }

        // Per-unit slot arrays sized like animframes; slots not flagged stay default and are never
        // touched.
        model=new Model[4000];
        vertices=new UnitVertices[4000];
        objfile=new string[4000];
        // Set to 1 when an earlier unit is found to share assets with; 0 sends the constructor to
        // the file-loading path.
        int f=0;
        // Scans only units with a lower id, so each of unitarray[0..id-1] must already be
        // constructed; for id 0 the loop does not run and assets are always loaded.
        for(int i=0;i<id;i++)
        {
            int match=0;
            // Non-infantry donors match on type and race alone. Infantry must also share the id
            // residue mod 6 (race 1) or mod 3 (race 2), the same split the loader uses to pick a
            // variant: race 1 id 7 matches donor 1 (both 1 mod 6), id 6 matches donor 0 (both 0,
            // the id%6==0 variant).
            if(unitarray[i].shiptype!=1)
            {
                match=1;
            }
            else
            {
                if(unitarray[i].race==1)
                {
                    if((i%6)==(id%6))
                    {
                        match=1;
                    }
                }
                else
                {
                    if((i%3)==(id%3))
                    {
                        match=1;
                    }
                }
            }
            // & on two bools evaluates both sides and gives the same result as &&.
            if(unitarray[i].race==race&&unitarray[i].shiptype==shiptype&match==1)
            {
                f=1;
                // Animated types copy every flagged slot below 3200; the rest copy only slot 0.
                if(shiptype==1||shiptype==5||shiptype==11||shiptype==21||(shiptype==6))
                {
                    if(race==1)
                    {
                        // In atlas mode only the shared atlas is assigned as diffuse and specular;
                        // otherwise the donor's textures and file names are taken over.
                        if(Unit.atlas!=0)
                        {
                            diffuse=atlastexture;
                            specular=atlastexture;
                        }
                        else
                        {
                            diffuse=unitarray[i].diffuse;
                            specular=unitarray[i].specular;
                            noisetex=unitarray[i].noisetex;
                            texfile=unitarray[i].texfile;
                            specfile=unitarray[i].specfile;
                        }
                        // Copying a Model copies its handles, so this unit and the donor share
                        // meshes and the Materials array; the material writes at the end of the
                        // constructor therefore also reach the donor's models.
                        for(int j=0;j<3200;j++)
                        {
                            if(animframes[j]==1)
                            {
                                model[j]=unitarray[i].model[j];
                                objfile[j]=unitarray[i].objfile[j];
                                vertices[j]=unitarray[i].vertices[j];
                            }
                        }
                        // In atlas mode every unit uses unit 0's shader instead of the donor's.
                        if(Unit.atlas!=0)
                        {
                            if(id>0)
                            {
                                shader = unitarray[0].shader;
                            }
                        }
                        else
                        {
                            shader=unitarray[i].shader;
                        }
                    }
                    else
                    {
                        if(Unit.atlas!=0)
                        {
                            diffuse=atlastexture;
                            specular=atlastexture;
                        }
                        else
                        {
                            diffuse=unitarray[i].diffuse;
                            specular=unitarray[i].specular;
                            texfile=unitarray[i].texfile;
                            specfile=unitarray[i].specfile;
                            noisetex=unitarray[i].noisetex;
                        }
                        for(int j=0;j<3200;j++)
                        {
                            if(animframes[j]==1)
                            {
                                model[j]=unitarray[i].model[j];
                                objfile[j]=unitarray[i].objfile[j];
                                vertices[j]=unitarray[i].vertices[j];
                            }
                        }
                        if(Unit.atlas!=0)
                        {
                            if(id>0)
                            {
                                shader = unitarray[0].shader;
                            }
                        }
                        else
                        {
                            shader=unitarray[i].shader;
                        }                        
                    }
                }
                else
                {
                    if(race==1)
                    {
                        if(Unit.atlas!=0)
                        {
                            diffuse=atlastexture;
                            specular=atlastexture;
                        }
                        else
                        {
                            diffuse=unitarray[i].diffuse;
                            specular=unitarray[i].specular;
                            texfile=unitarray[i].texfile;
                            specfile=unitarray[i].specfile;
                            noisetex=unitarray[i].noisetex;
                        }                        
                        for(int j=0;j<1;j++)
                        {
                            if(animframes[j]==1)
                            {
                                model[j]=unitarray[i].model[j];
                                objfile[j]=unitarray[i].objfile[j];
                                vertices[j]=unitarray[i].vertices[j];                                
                            }
                        }
                        if(Unit.atlas!=0)
                        {
                            if(id>0)
                            {
                                shader = unitarray[0].shader;
                            }
                        }
                        else
                        {
                            shader=unitarray[i].shader;
                        }    
                    }
                    else
                    {
                        if(Unit.atlas!=0)
                        {
                            diffuse=atlastexture;
                            specular=atlastexture;
                        }
                        else
                        {
                            diffuse=unitarray[i].diffuse;
                            specular=unitarray[i].specular;
                            texfile=unitarray[i].texfile;
                            specfile=unitarray[i].specfile;
                            noisetex=unitarray[i].noisetex;
                        }
                        for(int j=0;j<1;j++)
                        {
                            if(animframes[j]==1)
                            {
                                model[j]=unitarray[i].model[j];
                                objfile[j]=unitarray[i].objfile[j];
                                vertices[j]=unitarray[i].vertices[j];
                            }
                        }     
                        if(Unit.atlas!=0)
                        {
                            if(id>0)
                            {
                                shader = unitarray[0].shader;
                            }
                        }
                        else
                        {
                            shader=unitarray[i].shader;
                        }                                           
                    }
                }
                // Stops at the first matching donor, normally the lowest such id.
                break;
            }
        } 
         
        // Each loading unit loads its own noise texture, registered with UnloadHelper like every
        // asset loaded here.
        if(f==0) //not found, load from file or set up parameters
        {
            noisetex = LoadTexture("media/fx/grime.png");
            UnloadHelper.AddTexture(noisetex);
            if(race==1&&shiptype==1)
            {
                // Race 1 infantry with id divisible by 6 load their own textures when not in atlas
                // mode and take their frames from the alienheavyinfantry directory with plain
                // numbered names.
                if((id%6)==0)
                {
                    if(Unit.atlas==0)
                    {
                        diffuse=LoadTexture("media/humaninfantry/marine1_04.png");
                        UnloadHelper.AddTexture(diffuse);
                        specular=LoadTexture("media/humaninfantry/marine1_spec.png");
                        UnloadHelper.AddTexture(specular);
                        texfile="media/humaninfantry/marine1_04.png";
                        specfile="media/humaninfantry/marine1_spec.png";
                    }
                    else
                    {
                        diffuse=atlastexture;
                        specular=atlastexture;
                    }
                    for(int i=0;i<1200;i++)
                    {
                        if(animframes[i]==1)
                        {
                            model[i]=LoadModel("media/alienheavyinfantry/"+i+".obj");
                            objfile[i]="media/alienheavyinfantry/"+i+".obj";
                            vertices[i]=new UnitVertices("media/alienheavyinfantry/"+i+".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
                        }
                    }
                }
                else
                {
                    // The other race 1 infantry use the program-wide textures instead of loading
                    // new ones; texfile and specfile are still recorded.
                    if(Unit.atlas==0)
                    {
                        diffuse=Program.atlas_diffuse;
                        specular=Program.atlas_specular;
                        texfile="media/humaninfantry/marine1_04.png";
                        specfile="media/humaninfantry/marine1_spec.png";
                    }       
                    else
                    {
                        diffuse=atlastexture;
                        specular=atlastexture;
                    }                 
                    // 1200 covers every infantry slot flagged above, the highest being 1019.
                    for(int i=0;i<1200;i++)
                    {
                        if(animframes[i]==1)
                        {
                            model[i]=LoadModel("media/humaninfantry/_anim_"+i+".obj");
                            objfile[i]="media/humaninfantry/_anim_"+i+".obj";
                            vertices[i]=new UnitVertices("media/humaninfantry/_anim_"+i+".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
                        }
                    }

                }
            }
			if (race == 2 && shiptype == 1)
			{
				// Race 2 infantry split on id%3: multiples of 3 load the underscore-numbered files
				// from alienheavyinfantry, others the _anim_ files from alieninfantry.
				if ((id % 3) == 0)
				{
					if (Unit.atlas == 0)
					{
						diffuse=Program.atlas_diffuse;
						specular=Program.atlas_specular;
						texfile="media/alienheavyinfantry/marine1_07.png";
						specfile="media/alienheavyinfantry/marine1_spec.png";
					}
					else
					{
						diffuse=atlastexture;
						specular=atlastexture;
					}
					for (int i = 0; i < 1200; i++)
					{
						if(animframes[i]==1)
						{
							model[i] = LoadModel("media/alienheavyinfantry/_" + i + ".obj");
							objfile[i] ="media/alienheavyinfantry/_" + i + ".obj";
							vertices[i] = new UnitVertices("media/alienheavyinfantry/_" + i + ".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
						}
					}
				}
				else
				{
					if (Unit.atlas == 0)
					{
						diffuse=Program.atlas_diffuse;
						specular=Program.atlas_specular;
						texfile="media/alieninfantry/marine1_01.png";
						specfile="media/alieninfantry/marine1_spec.png";
					}
					else
					{
						diffuse=atlastexture;
						specular=atlastexture;
					}
					for (int i = 0; i < 1200; i++)
					{
						if(animframes[i]==1)
						{
							model[i] = LoadModel("media/alieninfantry/_anim_" + i + ".obj");
							objfile[i] = "media/alieninfantry/_anim_" + i + ".obj";
							vertices[i] = new UnitVertices("media/alieninfantry/_anim_" + i + ".obj", shiptype, race);
                            UnloadHelper.AddModel(model[i]);
						}
					}
				}
			}
           // Both races load the same assaultsoldier meshes and share the specular map; only the
           // diffuse texture differs.
           if(shiptype==11) // assault
           {
               if(race==1)
               {
					if(Unit.atlas==0)
					{
						diffuse=LoadTexture("media/assaultsoldier/warbot-h.png");
                        UnloadHelper.AddTexture(diffuse);
                        specular=LoadTexture("media/assaultsoldier/warbot-spec.png");
                        UnloadHelper.AddTexture(specular);
						texfile="media/assaultsoldier/warbot-h.png";
						specfile="media/assaultsoldier/warbot-spec.png";
					}
					else
					{
						diffuse=atlastexture;
						specular=atlastexture;
					}
					
	                for(int i=0;i<3000;i++)
	                {
	                    if(animframes[i]==1)
	                    {
	                        model[i]=LoadModel("media/assaultsoldier/"+i+".obj");
							objfile[i]="media/assaultsoldier/"+i+".obj";
							vertices[i] = new UnitVertices("media/assaultsoldier/"+i+".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
	                    }
	                }
               }
               else
               {
					if(Unit.atlas==0)
					{
						diffuse=LoadTexture("media/assaultsoldier/warbot-a.png");
                        UnloadHelper.AddTexture(diffuse);
                        specular=LoadTexture("media/assaultsoldier/warbot-spec.png");
                        UnloadHelper.AddTexture(specular);
						texfile="media/assaultsoldier/warbot-a.png";
						specfile="media/assaultsoldier/warbot-spec.png";
					}
					else
					{
						diffuse=atlastexture;
						specular=atlastexture;
					}

	                for(int i=0;i<3000;i++)
	                {
	                    if(animframes[i]==1)
	                    {
	                        model[i]=LoadModel("media/assaultsoldier/"+i+".obj");
							objfile[i]="media/assaultsoldier/"+i+".obj";
							vertices[i] = new UnitVertices("media/assaultsoldier/"+i+".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
	                    }
	                }                   
               }
           }
           if(shiptype==6) // Boss robot
           {
               // Only race 2 can reach here, since type 6 was forced to race 2 above; there is no
               // atlas branch, so in atlas mode the textures are assigned later, and only for id
               // above 0.
               if(race==2)
               {
					if(Unit.atlas==0)
					{
						diffuse=LoadTexture("media/boss/diffuse.png");
                        UnloadHelper.AddTexture(diffuse);
                        specular=LoadTexture("media/boss/specular.png");
                        UnloadHelper.AddTexture(specular);
						texfile="media/boss/diffuse.png";
						specfile="media/boss/specular.png";
					}

	                for(int i=0;i<3000;i++)
	                {
	                    if(animframes[i]==1)
	                    {
	                        model[i]=LoadModel("media/boss/_bossmech_"+i+".obj");
							objfile[i]="media/boss/_bossmech_"+i+".obj";
							vertices[i] = new UnitVertices("media/boss/_bossmech_"+i+".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
	                    }
	                }
               }
           }
           // Both races load the same defendersoldier meshes and differ only in the texture pair.
           if(shiptype==21) // defend
           {
               if(race==1)
               {
					if(Unit.atlas==0)
					{
						diffuse=LoadTexture("media/defendersoldier/wb_punisher-26.png");
                        UnloadHelper.AddTexture(diffuse);
                        specular=LoadTexture("media/defendersoldier/wb_punisher-26_spec.png");
                        UnloadHelper.AddTexture(specular);
						texfile="media/defendersoldier/wb_punisher-26.png";
						specfile="media/defendersoldier/wb_punisher-26_spec.png";
					}
					else
					{
						diffuse=atlastexture;
						specular=atlastexture;
					}

	                for(int i=0;i<3000;i++)
	                {
	                    if(animframes[i]==1)
	                    {
	                        model[i]=LoadModel("media/defendersoldier/"+i+".obj");
							objfile[i]="media/defendersoldier/"+i+".obj";
							vertices[i] = new UnitVertices("media/defendersoldier/"+i+".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
	                    }
	                }
               }
               else
               {
					if(Unit.atlas==0)
					{
						diffuse=LoadTexture("media/defendersoldier/wb_punisher-28.png");
                        UnloadHelper.AddTexture(diffuse);
                        specular=LoadTexture("media/defendersoldier/wb_punisher-28_spec.png");
                        UnloadHelper.AddTexture(specular);
						texfile="media/defendersoldier/wb_punisher-28.png";
						specfile="media/defendersoldier/wb_punisher-28_spec.png";
					}
					else
					{
						diffuse=atlastexture;
						specular=atlastexture;
					}

	                for(int i=0;i<3000;i++)
	                {
	                    if(animframes[i]==1)
	                    {
	                        model[i]=LoadModel("media/defendersoldier/"+i+".obj");
							objfile[i]="media/defendersoldier/"+i+".obj";
							vertices[i] = new UnitVertices("media/defendersoldier/"+i+".obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
	                    }
	                }                   
               }
           }
            // Single-model types below load one file into slot 0, guarded by the slot 0 flag set
            // earlier.
            if(race==1&&shiptype==2) // light tank
            {
				if(Unit.atlas==0)
				{
					diffuse=Program.atlas_diffuse;
					specular=Program.atlas_specular;
					texfile="media/humaninfantry/m3-2.png";
					specfile="media/humaninfantry/m3-2_spec.png";
				}
				else
				{
					diffuse=atlastexture;
					specular=atlastexture;
				}               
                for(int i=0;i<1;i++)
                {
                    if(animframes[i]==1)
                    {
                        model[i]=LoadModel("media/humaninfantry/_tank.obj");
						objfile[i]="media/humaninfantry/_tank.obj";
						vertices[i] = new UnitVertices("media/humaninfantry/_tank.obj",shiptype,race);
                        UnloadHelper.AddModel(model[i]);
                    }
                }
            }
            if(race==1&&shiptype==Unit.SENTRY) // sentry
            {
				if(Unit.atlas==0)
				{
					diffuse=Program.atlas_diffuse;
					specular=Program.atlas_specular;
					texfile="media/humaninfantry/sentry.png";
					specfile="media/humaninfantry/sentry_spec.png";
				}
				else
				{
					diffuse=atlastexture;
					specular=atlastexture;
				}
                for(int i=0;i<1;i++)
                {
                    if(animframes[i]==1)
                    {
                        model[i]=LoadModel("media/humaninfantry/_sentry.obj");
						objfile[i]="media/humaninfantry/_sentry.obj";
						vertices[i] = new UnitVertices("media/humaninfantry/_sentry.obj",shiptype,race);
                        UnloadHelper.AddModel(model[i]);
                    }
                }
            }
            
            if (race == 2 && shiptype == 2) // light tank
            {
					if (Unit.atlas == 0)
					{
						diffuse=Program.atlas_diffuse;
						specular=Program.atlas_specular;
						texfile="media/alieninfantry/ht-08-mt.png";
						specfile="media/alieninfantry/ht-08-mt_spec.png";
					}
					else
					{
						diffuse=atlastexture;
						specular=atlastexture;
					}
					for (int i = 0; i < 1; i++)
					{
						if(animframes[i]==1)
						{
							model[i] = LoadModel("media/alieninfantry/_tank.obj");
							objfile[i] ="media/alieninfantry/_tank.obj";
							vertices[i] = new UnitVertices("media/alieninfantry/_tank.obj",shiptype,race);
                            UnloadHelper.AddModel(model[i]);
						}
					}
			}
            // This branch assigns the model and file name but not a vertices entry.
            if(race==1&&shiptype==3) // gunship
            {
				if(Unit.atlas==0)
				{
					diffuse=Program.atlas_diffuse;
					specular=Program.atlas_specular;
					texfile="media/humaninfantry/gs-map.png";
					specfile="media/humaninfantry/gs-specular.png";
				}
				else
				{
					diffuse=atlastexture;
					specular=atlastexture;
				}
                for(int i=0;i<1;i++)
                {
                    if(animframes[i]==1)
                    {
                        model[i]=LoadModel("media/humaninfantry/_gunship.obj");
						objfile[i]="media/humaninfantry/_gunship.obj";
                        UnloadHelper.AddModel(model[i]);
                    }
                }
            }
            if(race==2&&shiptype==4) // assault tank
            {
				if(Unit.atlas==0)
				{
					diffuse=Program.atlas_diffuse;
					specular=Program.atlas_specular;
					texfile="media/alieninfantry/tank7a.png";
					specfile="media/alieninfantry/tank7-spec.png";
				}
				else
				{
					diffuse=atlastexture;
					specular=atlastexture;
				}
                for(int i=0;i<1;i++)
                {
                    if(animframes[i]==1)
                    {
                        model[i]=LoadModel("media/alieninfantry/_tank7.obj");
						objfile[i]="media/alieninfantry/_tank7.obj";
						vertices[i]=new UnitVertices("media/alieninfantry/_tank7.obj",shiptype,race);
                        UnloadHelper.AddModel(model[i]);
                    }
                }
            } 
            // Race 1 loads its own textures and the tank7.obj mesh, while race 2 above uses
            // program-wide textures and _tank7.obj.
            if(race==1&&shiptype==4) // assault tank
            {
				if(Unit.atlas==0)
				{
					diffuse=LoadTexture("media/alieninfantry/tank7a.png");
                    UnloadHelper.AddTexture(diffuse);
                    specular=LoadTexture("media/alieninfantry/tank7-spec.png");
                    UnloadHelper.AddTexture(specular);
					texfile="media/alieninfantry/tank7a.png";
					specfile="media/alieninfantry/tank7-spec.png";
				}
				else
				{
					diffuse=atlastexture;
					specular=atlastexture;
				}
                for(int i=0;i<1;i++)
                {
                    if(animframes[i]==1)
                    {
                        model[i]=LoadModel("media/alieninfantry/tank7.obj");
						objfile[i]="media/alieninfantry/tank7.obj";
						vertices[i]=new UnitVertices("media/alieninfantry/tank7.obj",shiptype,race);
                        UnloadHelper.AddModel(model[i]);
                    }
                }              
            }
            // Only race 1 can reach type 5, since race 2 type 5 was clamped to shiptype 2.
            if(race==1&&shiptype==5)
            {
				if(Unit.atlas==0)
				{
					diffuse=Program.atlas_diffuse;
					specular=Program.atlas_specular;
					texfile="media/humaninfantry/walker.png";
					specfile="media/humaninfantry/walker-spec.png";
				}
				else
				{
					diffuse=atlastexture;
					specular=atlastexture;
				}
                for(int i=0;i<900;i++)
                {
                    if(animframes[i]==1)
                    {
                        model[i]=LoadModel("media/humaninfantry/_mech"+i+".obj");
						objfile[i]="media/humaninfantry/_mech"+i+".obj";
						vertices[i]=new UnitVertices("media/humaninfantry/_mech"+i+".obj",shiptype,race);
                        UnloadHelper.AddModel(model[i]);
                    }
                }            
            }
            // Without the atlas each loading unit compiles its own shader and sets its
            // debuglighting int from Program.debuglighting once, at load time. In atlas mode units
            // above 0 reuse unit 0's shader; unit 0 keeps the one set in the atlas block.
            if(Unit.atlas==0)
            {
			    // shader
			    shader=LoadShader("media/shaders/basicvertexshaderwithextras.vs"
			    ,"media/shaders/diffusespecularpixelshader_withambientoption_a.fs");
			    int debuglighting=GetShaderLocation(shader,"debuglighting");
			    int xdebuglighting=Program.debuglighting;
			    unsafe{SetShaderValueV(shader,debuglighting,&xdebuglighting,ShaderUniformDataType.Int,1);}
			    UnloadHelper.AddShader(shader);
            }
            else if(id>0)
            {
                shader = unitarray[0].shader;
            }
        }
        // Uniform locations are cached per unit for the render code; a uniform the shader lacks
        // yields -1, which raylib's setters ignore.
        ambientocclusion = GetShaderLocation(shader,"ambientocclusion");
        shadertex0 = GetShaderLocation(shader,"texture0");
        shadertex1 = GetShaderLocation(shader,"texture1");
        shadertex2 = GetShaderLocation(shader,"texture2");
        modelMatrix = GetShaderLocation(shader, "modelMatrix");
        projectionMatrix = GetShaderLocation(shader, "projectionMatrix");
        viewMatrix = GetShaderLocation(shader, "viewMatrix");
        eyepos = GetShaderLocation(shader, "eyepos");
		shadow=GetShaderLocation(shader,"shadow");
		stype=GetShaderLocation(shader,"stype");
        groundfog=GetShaderLocation(shader,"groundfog");	
        envmapping=GetShaderLocation(shader,"debugenvmapping");
        healy=GetShaderLocation(shader,"healy");	
        muzzle=GetShaderLocation(shader,"muzzle");	
        fogr=GetShaderLocation(shader,"fogr");	
		fogg=GetShaderLocation(shader,"fogg");		
		fogb=GetShaderLocation(shader,"fogb");		
		foga=GetShaderLocation(shader,"foga");		
        glow=GetShaderLocation(shader,"glow");	
        night=GetShaderLocation(shader,"night");	
        // Binds the three textures to sampler slots 0..2 of the chosen shader.
        SetShaderValueTexture(shader,shadertex0,diffuse);
        SetShaderValueTexture(shader,shadertex1,specular);
        SetShaderValueTexture(shader,shadertex2,noisetex);
        // These frame uniforms are looked up only in atlas mode, where the atlas shader is used.
        if(Unit.atlas!=0)
        {
            shaderframe=GetShaderLocation(shader,"shaderframe");		
            shaderframespec=GetShaderLocation(shader,"shaderframespec");
        }
        int mx;
        mx = 0;
        // Atlas mode overrides whatever was copied or loaded: every unit after 0 ends with unit
        // 0's shader and the atlas texture.
        if (id > 0)
        {
            if (Unit.atlas != 0)
            {
                shader = unitarray[0].shader; // use the first unit's shader for all in atlas mode
                diffuse = atlastexture;
                specular = atlastexture;
            }
        }
        mx = 0;
        // For every flagged slot the model's first material gets this shader, with the specular
        // texture in the metalness map and the noise texture in the normal map; each flagged slot
        // below 3200 must hold a loaded or copied model.
        for (; mx < 3200; mx++)
        {
            if (animframes[mx] == 1)
            {
                // Set shader to be used by model
                model[mx].Materials->Shader = shader;

                SetMaterialTexture(&model[mx].Materials[0],
                MaterialMapIndex.Albedo, diffuse);
                SetMaterialTexture(&model[mx].Materials[0],
                MaterialMapIndex.Metalness, specular);
                SetMaterialTexture(&model[mx].Materials[0],
                MaterialMapIndex.Normal, noisetex);
            }
        }

        // Set again so the sampler bindings reflect the atlas override applied after the first
        // binding.
        SetShaderValueTexture(shader, shadertex0, diffuse);
        SetShaderValueTexture(shader, shadertex1, specular);
        SetShaderValueTexture(shader, shadertex2, noisetex);
    }
}

/// <summary>
/// Static score keeper; score is held at 1000 times the displayed value so per-frame fractions
/// accumulate.
/// </summary>
class Scoring
{
    public static long score;// use score/1000 to conver to display scale
    public static long highscore;

    /// <summary>
    /// These starting values are replaced by resetscore, which sets much larger penalties.
    /// </summary>
    public static long pointsperframe=6;// +6
    public static long pointsperbuild=-60; // -60
    public static long pointsperdeath=-120; // -120
    public static long pointsperbuilding=-2700;//-2,700
    public static long pointsperpause=-2;//-2
    /// <summary>
    /// Compared against maxframes to end scoring; EndGame moves it past the limit.
    /// </summary>
    public static long frame=0;
    public static long maxframes=36000; 
    /// <summary>
    /// Counts updatescore calls after the limit; only the first (value 1) may record a high score.
    /// </summary>
    public static long gameover =0;
    /// <summary>
    /// Zero until resetscore runs, and updatescore clamps score to it, so score stays 0 without a
    /// reset.
    /// </summary>
    public static long maxscore=0;

    public const int BUILD = 1;
    public const int DEATH = 2;
    public const int BUILDINGDIE = 3;

    /// <summary>
    /// Pushing frame past maxframes makes addtoscore ignore further events and sends updatescore to
    /// its end branch; a higher score is stored at once.
    /// </summary>
    public static void EndGame()
    {
		frame = maxframes + 1;
		if (score > highscore)
		{
		    highscore = score;
		    recordscore();
		}
    }

    public static void resetscore()
    {
        // An empty stored value becomes "0"; any value TryParse rejects leaves highscore at 0.
        string z = LocalStorage.getitem("highscore");
        if(z==""){z="0";}
		long.TryParse(z, out Scoring.highscore);
        score =0;
        frame=0;
        gameover =0;
        pointsperframe=6;
        // Penalties in internal units; addtoscore multiplies them by 20, e.g. a build costs -6000
        // × 20 = -120000, shown as -120.
        pointsperbuild=-6000;
        pointsperdeath=-12000;
        pointsperbuilding=-20000;
        pointsperpause=-2;//-2
        // 6 × 36000 × 10000 = 2,160,000,000, above the int range, which is why these fields are
        // long; displayed as 2,160,000.
        maxscore = pointsperframe * (Scoring.maxframes) * 10000;
    }
    public static void recordscore()
    {
        //record score

        LocalStorage.setitem("highscore",highscore.ToString());
        // Called after setitem so the stored high score is persisted.
        LocalStorage.finalise();
            
    }
    public static string displayscore()
    {
        // Integer division truncates toward zero, e.g. 1999 shows as 1.
        return (score/1000).ToString()+" / MAXIMUM: "+(maxscore/1000);
    }
    public static string displayhighscore()
    {
        return (highscore/1000).ToString() ;
    }

    /// <summary>
    /// c uses the BUILD, DEATH and BUILDINGDIE codes; any other value leaves score unchanged, e.g.
    /// DEATH adds -12000 × 20 = -240000, shown as -240.
    /// </summary>
    public static void addtoscore(int c)
    {
        
        long multiplier;
        multiplier=20;
        //c - 1=build, 2=death, 3 = building
        if(frame>=maxframes)
        {
            return;
        }
        switch(c)
        {
            case BUILD:
                score+=pointsperbuild*multiplier;
                break;
            case DEATH:
                score+=pointsperdeath*multiplier;
                break;
            case BUILDINGDIE:
                score+=pointsperbuilding*multiplier;
                break;
            default:
                break;
        }
    }
    public static void updatescore()
    {
        // Clamping happens before this call's addition, so until the next call the score can sit
        // slightly outside 0..maxscore.
        if(score<0){score =0;}
        if(score>maxscore){score=maxscore;}
        // Substate 1 freezes the score: nothing is added and the end check is skipped.
        if(Program.substate==1)
        {
        }
        else if(frame>=maxframes)
        {
            // Keeps counting on every call after the limit, so the high score check below runs
            // only on the first.
            gameover++;
            if(gameover==1)
            {
                if(score>highscore)
                {
                    //new highscore
                    highscore=score;
                    recordscore();
                }
            }
        }   
        else if(Program.gamestate == Program.MENU || Program.togglepause == 1)
        {
            // While in the menu or paused the score drains, e.g. with delta 1 it is -2 × 1 × 100 =
            // -200, shown as -0.2 per frame.
            score+= (long) (pointsperpause * ship.delta * 100);
        }     
        else
        {
            // Normal play adds 6 × delta × 100, e.g. 600 (0.6 displayed) at delta 1; the cast to
            // long truncates the fraction.
            score+= (long) (pointsperframe * ship.delta *100);
        }
    }
 
}
