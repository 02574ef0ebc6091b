/*
 * Keeps a fixed pool of ground objects (grass, grass clumps, rocks, trees, rocky outcrops and
 * craters), a separate bush list, and a 1000 by 1000 grid that maps world X and Z from -500 to 499
 * to cover and containment values. initgrasses must run first. It loads the shared atlas and bush
 * assets, then builds every pool entry in index order. Entries 0 to 9 are forced to types 0 to 9
 * and load the models, textures and shaders that later entries of the same type copy. ReInit fills
 * the grids, picks scales, fills bush slots and places ten craters through createcrater. draw sets
 * per-frame uniforms on the shared shaders, renders the pool in the type-grouped order that
 * initgrasses built, picks tree LODs by distance, and then draws the bushes.
 */
using Raylib_cs;
using System;
using System.Linq;
using System.Numerics;
using static Raylib_cs.Raylib;

namespace game3d
{
	class Grass
	{
			/// <summary>
			/// Moves the first idle crater from the reserved tail of the pool to (x, z) and marks a
			/// radius-40 square of cover around it. If every crater slot is already in use, nothing
			/// changes.
			/// </summary>
			public static unsafe void createcrater(float x, float z)
			{
				// Only the last crateroffset slots are searched; with the defaults that is indices
				// 4800 to 4999.
				for (int i = maxgrasses - crateroffset; i < maxgrasses; i++)
				{
					// A crater counts as idle while its y is below -10, the same test draw uses to
					// skip it, so raising y to 0.01 both claims the slot and makes it visible.
					if (grassarray[i].gtype == 4 && grassarray[i].y < -10)
					{
						grassarray[i].x = x;
						grassarray[i].y = 0.01f;
						grassarray[i].z = z;
						grassarray[i].sectorx = Program.GetSectorX(x, z);
						grassarray[i].sectorz = Program.GetSectorZ(x, z);
						grassarray[i].grassposition = new Vector3(grassarray[i].x, grassarray[i].y, grassarray[i].z);
					grassarray[i].angle = (float)(ship.random.NextDouble() * 7.0f);

					// setcover only turns empty cells into partial cover, so tree centres inside
					// the 81 by 81 cell square keep their value.
					setcover(x, z, 40);
					return;
					}
				}
			}
		public static int treetype = 0;
			/// <summary>
			/// When nonzero, the constructor binds a shader to each model and looks up the uniform
			/// locations that draw later passes to Ground.
			/// </summary>
			public static int useshader = 1;

		/// <summary>
		/// Builds pool entry i with type grtype. Entries that first load a type's assets must
		/// already exist when later entries copy from grassarray[0], grassarray[gtype] or the fixed
		/// type slots, so entries have to be constructed in increasing index order.
		/// </summary>
		public unsafe Grass(int i, int grtype)
		{
			dangle = 1.0f;
			// Indices 0 to 9 ignore the requested type, so each of these slots owns the assets for
			// the type equal to its index.
			if (i < 10)
			{
				grtype = i;
			}
            gtype = grtype;
			angle = (float)random.NextDouble() * 20.0f - 10;
			// The snow texture is loaded once and shared. Every other entry reads it from slot 0,
			// so slot 0 must be built first.
			if (i == 0)
			{
				snow = LoadTexture("media/ground/snow2.png");
				UnloadHelper.AddTexture(snow);
			}
			else
			{
				snow = grassarray[0].snow;
			}


			// Type 0 is plain grass. Only slot 0 loads it; the texture and model come from the
			// atlas when atlas is set.
			if (gtype == 0)
			{
				if (i == 0)
				{
					if (atlas != 0)
					{
						//Load new atlas based object
						diffuse = atlasdiffuse;
	                    model = LoadModel("media/atlas1/grass2.obj");
                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
						objfile = "media/atlas1/grass2.obj";
                        UnloadHelper.AddModel(model);
                    }
					else
					{
						diffuse = LoadTexture("media/grass/grass.png");
						UnloadHelper.AddTexture(diffuse);
						model = LoadModel("media/grass/grass.obj");
						UnloadHelper.AddModel(model);
					}
				}
				else
				{
					diffuse = grassarray[0].diffuse;
					model = grassarray[0].model;
					texfile = grassarray[0].texfile;
					specfile = grassarray[0].specfile;
					objfile = grassarray[0].objfile;
				}
			}

			// Type 5 is a clump with a second model, a lower-detail mesh under the atlas or a
			// different clump mesh with its own texture without it. Slot 5 loads both, and other
			// type-5 entries copy them.
			if (gtype == 5)
			{
				if (i == 5)
				{
					if (atlas != 0)
					{
						//Load new atlas based object
						diffuse = atlasdiffuse;
						model = LoadModel("media/atlas1/grassclump2.obj");
						UnloadHelper.AddModel(model);

                        diffuse2 = atlasdiffuse;
                        model2 = LoadModel("media/atlas1/grassclump2_lod.obj");
                        UnloadHelper.AddModel(model2);
                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
						objfile= "media/atlas1/grassclump2.obj";

                    }
                    else
					{
						diffuse = LoadTexture("media/grass/grass.png");
						UnloadHelper.AddTexture(diffuse);
						model = LoadModel("media/grass/grassclump.obj");
						UnloadHelper.AddModel(model);

						diffuse2 = LoadTexture("media/grass/grasses.png");
						UnloadHelper.AddTexture(diffuse2);
						model2 = LoadModel("media/grass/grassclump2.obj");
						UnloadHelper.AddModel(model2);
					}
				}
				else
				{
					diffuse = grassarray[5].diffuse;
					model = grassarray[5].model;

					diffuse2 = grassarray[5].diffuse2;
					model2 = grassarray[5].model2;
					texfile = grassarray[5].texfile;
					specfile = grassarray[5].specfile;
					objfile = grassarray[5].objfile;
				}
			}

			// Type 10 is loaded only by slot 10 and always from the atlas files, with no non-atlas
			// fallback.
			if (gtype == 10)
			{
				if (i == 10)
				{
					//Load new atlas based object
					diffuse = atlasdiffuse;
					model = LoadModel("media/atlas1/mountain.obj");
					UnloadHelper.AddModel(model);
                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
                        objfile = "media/atlas1/mountain.obj";

                    }
                    else { 
					diffuse = grassarray[10].diffuse;
					model = grassarray[10].model;
					texfile = grassarray[10].texfile;
					specfile = grassarray[10].specfile;
					objfile = grassarray[10].objfile;
				}
			}

			// Types 1 and 2 are the two rock meshes, loaded by slots 1 and 2 and copied by other
			// rocks.
			if (gtype == 1)
			{
				if (i == 1)
				{
					if (atlas != 0)
					{
						//Load new atlas based object
						diffuse = atlasdiffuse;
                        model = LoadModel("media/atlas1/rock012.obj");

                        UnloadHelper.AddModel(model);
                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
                        objfile = "media/atlas1/rock012.obj";

                    }
					else
					{
						diffuse = LoadTexture("media/ground/rock01.png");
						UnloadHelper.AddTexture(diffuse);
						model = LoadModel("media/ground/rock01.obj");
						UnloadHelper.AddModel(model);
					}
				}
				else
				{
					diffuse = grassarray[1].diffuse;
					model = grassarray[1].model;
					texfile = grassarray[1].texfile;
					specfile = grassarray[1].specfile;
					objfile = grassarray[1].objfile;
				}
			}
			if (gtype == 2)
			{
				if (i == 2)
				{
					if (atlas != 0)
					{
						diffuse = atlasdiffuse;
                        model = LoadModel("media/atlas1/rock022.obj");
                        UnloadHelper.AddModel(model);
                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
                        objfile = "media/atlas1/rock022.obj";

                    }
					else
					{
						diffuse = LoadTexture("media/ground/rock02.png");
						UnloadHelper.AddTexture(diffuse);
						model = LoadModel("media/ground/rock02.obj");
						UnloadHelper.AddModel(model);
					}
				}
				else
				{
					diffuse = grassarray[2].diffuse;
					model = grassarray[2].model;
					texfile = grassarray[2].texfile;
					specfile = grassarray[2].specfile;
					objfile = grassarray[2].objfile;
				}
			}
			// Type 3 trees carry three variants. Under the atlas, each variant has a full model
			// and two LOD models, all using the atlas texture. Without the atlas, only three full
			// models with separate textures are loaded.
			if (gtype == 3)
			{
				if (i == 3)
				{
					if (atlas != 0)
					{
						diffuse = atlasdiffuse;diffuse2= atlasdiffuse;diffuse3= atlasdiffuse;
                        model = LoadModel("media/atlas1/tree01aclump.obj");

                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
                        objfile = "media/atlas1/tree01aclump.obj";

						UnloadHelper.AddModel(model);
						lod = LoadModel("media/atlas1/tree01aclump_lod1.obj");
                        UnloadHelper.AddModel(lod);
                        lod_1 = LoadModel("media/atlas1/tree01aclump_lod2.obj");
                        UnloadHelper.AddModel(lod_1);

                        model2 = LoadModel("media/atlas1/tree02aclump.obj");
                        UnloadHelper.AddModel(model2);
                        lod2 = LoadModel("media/atlas1/tree02aclump_lod1.obj");
                        UnloadHelper.AddModel(lod2);
                        lod_2 = LoadModel("media/atlas1/tree02aclump_lod2.obj");
                        UnloadHelper.AddModel(lod_2);



                        model3 = LoadModel("media/atlas1/tree03aclump.obj");
						UnloadHelper.AddModel(model3);   
                        lod3 = LoadModel("media/atlas1/tree03aclump_lod1.obj");
                        UnloadHelper.AddModel(lod3);
                        lod_3 = LoadModel("media/atlas1/tree03aclump_lod2.obj");
                        UnloadHelper.AddModel(lod_3);
                    }
					else
					{
						diffuse = LoadTexture("media/ground/tree1_branch.png");
						UnloadHelper.AddTexture(diffuse);
						model = LoadModel("media/ground/tree01.obj");
						UnloadHelper.AddModel(model);

						diffuse2 = LoadTexture("media/ground/elmleaves.png");
						UnloadHelper.AddTexture(diffuse2);
						model2 = LoadModel("media/ground/elmtree.obj");
						UnloadHelper.AddModel(model2);

						diffuse3 = LoadTexture("media/ground/birch.png");
						UnloadHelper.AddTexture(diffuse3);
						model3 = LoadModel("media/ground/birchtree.obj");
						UnloadHelper.AddModel(model3);
					}
				}
				else
				{
					// Every model, LOD and texture handle is copied from slot 3, so all type-3
					// entries share the same GPU resources.
					diffuse = grassarray[3].diffuse;
					model = grassarray[3].model;
					lod = grassarray[3].lod;
					lod_1 = grassarray[3].lod_1;

					diffuse2 = grassarray[3].diffuse2;
					model2 = grassarray[3].model2;
					lod2 = grassarray[3].lod2;
					lod_2 = grassarray[3].lod_2;

					diffuse3 = grassarray[3].diffuse3;
					model3 = grassarray[3].model3;
					lod3 = grassarray[3].lod3;
					lod_3 = grassarray[3].lod_3;
					texfile = grassarray[3].texfile;
					specfile = grassarray[3].specfile;
					objfile = grassarray[3].objfile;
				}
			}
			// Type 6 loads the same atlas tree meshes as type 3 but different clump meshes without
			// the atlas. It is loaded by slot 6.
			if (gtype == 6)
			{
				if (i == 6)
				{
					if (atlas != 0)
					{
						diffuse = atlasdiffuse;diffuse2= atlasdiffuse;diffuse3= atlasdiffuse;
                        model = LoadModel("media/atlas1/tree01aclump.obj");

                        UnloadHelper.AddModel(model);
                        lod = LoadModel("media/atlas1/tree01aclump_lod1.obj");
                        UnloadHelper.AddModel(lod);
                        lod_1 = LoadModel("media/atlas1/tree01aclump_lod2.obj");
                        UnloadHelper.AddModel(lod_1);

                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
                        objfile = "media/atlas1/tree01aclump.obj";

                        model2 = LoadModel("media/atlas1/tree02aclump.obj");
                        UnloadHelper.AddModel(model2);
                        lod2 = LoadModel("media/atlas1/tree02aclump_lod1.obj");
                        UnloadHelper.AddModel(lod2);
                        lod_2 = LoadModel("media/atlas1/tree02aclump_lod2.obj");
                        UnloadHelper.AddModel(lod_2);



                        model3 = LoadModel("media/atlas1/tree03aclump.obj");
                        UnloadHelper.AddModel(model3);
                        lod3 = LoadModel("media/atlas1/tree03aclump_lod1.obj");
                        UnloadHelper.AddModel(lod3);
                        lod_3 = LoadModel("media/atlas1/tree03aclump_lod2.obj");
                        UnloadHelper.AddModel(lod_3);
                    }
					else
					{
						diffuse = LoadTexture("media/ground/tree1_branch.png");
						UnloadHelper.AddTexture(diffuse);
						model = LoadModel("media/ground/tree01clump.obj");
						UnloadHelper.AddModel(model);

						diffuse2 = LoadTexture("media/ground/elmleaves.png");
						UnloadHelper.AddTexture(diffuse2);
						model2 = LoadModel("media/ground/elmtreeclump.obj");
						UnloadHelper.AddModel(model2);

						diffuse3 = LoadTexture("media/ground/birch.png");
						UnloadHelper.AddTexture(diffuse3);
						model3 = LoadModel("media/ground/birchtreeclump.obj");
						UnloadHelper.AddModel(model3);
					}
				}
				else
				{
					diffuse = grassarray[6].diffuse;
					model = grassarray[6].model;
					lod = grassarray[6].lod;
					lod_1 = grassarray[6].lod_1;

					diffuse2 = grassarray[6].diffuse2;
					model2 = grassarray[6].model2;
					lod2 = grassarray[6].lod2;
					lod_2 = grassarray[6].lod_2;

					diffuse3 = grassarray[6].diffuse3;
					model3 = grassarray[6].model3;
					lod3 = grassarray[6].lod3;
					lod_3 = grassarray[6].lod_3;
					texfile = grassarray[6].texfile;
					specfile = "";
					objfile = grassarray[6].objfile;
				}
			}
			// Types 7 to 9 are rocky outcrops and exist only in atlas form; gtype minus 6 picks
			// the file, so type 8 loads rockyoutcrop2.obj.
			if (gtype >= 7 && gtype < 10)
			{
				if (i == gtype)
				{
					//Available in all atlases
						diffuse = atlasdiffuse;
						//	rockyoutcrop01_Cube.001 = scale 15.875,33.688,20.75 seemed about right.
						model = LoadModel("media/atlas1/rockyoutcrop" + (gtype - 6) + ".obj");
						UnloadHelper.AddModel(model);
                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
                        objfile = "media/atlas1/rockyoutcrop" + (gtype - 6) + ".obj";

                    }
				else
				{
					diffuse = grassarray[gtype].diffuse;
					model = grassarray[gtype].model;
					texfile = grassarray[gtype].texfile;
					specfile = "";
					objfile = grassarray[gtype].objfile;
				}

			}
			// Type 4 is the crater mesh used by the reserved tail slots that createcrater
			// activates.
			if (gtype == 4)
			{
				if (i == gtype)
				{
					if (atlas != 0)
					{
					diffuse = atlasdiffuse;
					model = LoadModel("media/atlas1/crater2.obj");
					UnloadHelper.AddModel(model);
                        texfile = "media/atlas1/atlasfoliage.png";
                        specfile = "";
                        objfile = "media/atlas1/crater2.obj";

                    }
                    else
					{
					diffuse = LoadTexture("media/ground/crater.png");
					UnloadHelper.AddTexture(diffuse);
					model = LoadModel("media/ground/crater.obj");
					UnloadHelper.AddModel(model);
					}
				}
				else
				{
					diffuse = grassarray[gtype].diffuse;
					model = grassarray[gtype].model;
					texfile = grassarray[gtype].texfile;
					specfile = grassarray[gtype].specfile;
					objfile = grassarray[gtype].objfile;
				}
			}

			// Chooses the shader and binds it, together with the diffuse and snow textures, to
			// every model this entry holds.
			if (useshader != 0)
			{
				if (atlas != 0)
				{
					// With the atlas, a single shader built by slot 0 is shared by every entry of
					// every type.
					if (i == 0) //I is for the instance, gtype is an arguement and can be off from the instance number..
					{
						// The noise variant also receives the debuglighting integer once, at load
						// time; changing Program.debuglighting later does not reach this shader.
						if (Program.foliagenoise == 1)
						{
							shader = LoadShader("media/shaders/basicvertexshadersnowingwithcolorvariance.vs",
								"media/shaders/diffusepixelshader_withambient_withshadow_withnoise.fs");
							int debuglighting = GetShaderLocation(shader, "debuglighting");
							int debug = Program.debuglighting;
							SetShaderValueV(shader, debuglighting, &debug, ShaderUniformDataType.Int, 1);
						}
						//Solely for doing the shakey shakey... yea....yea......                        
						else {
						shader = LoadShader("media/shaders/basicvertexshadersnowingwithcolorvariance.vs",
							"media/shaders/diffusepixelshader_withambient_withshadow.fs");
						}
                        UnloadHelper.AddShader(shader);
					}
					else
					{
						shader = grassarray[0].shader;
                    }

				}
				else
				{

					// Without the atlas, each type's own slot builds a shader, so there are
					// separate shaders per type rather than one.
					if (i == gtype) //I is for the instance, gtype is an arguement and can be off from the instance number..
					{
                   
                        if (Program.foliagenoise == 1)
                        {
                            shader = LoadShader("media/shaders/basicvertexshadersnowing.vs",
                                "media/shaders/diffusepixelshader_withambient_withshadow_withnoise.fs");
                            int debuglighting = GetShaderLocation(shader, "debuglighting");
                            int debug = Program.debuglighting;
                            SetShaderValueV(shader, debuglighting, &debug, ShaderUniformDataType.Int, 1);
                        }
                        else
                        {
						//Solely for doing the shakey shakey... yea....yea......                        
						shader = LoadShader("media/shaders/basicvertexshadersnowing.vs",
							"media/shaders/diffusepixelshader_withambient_withshadow.fs");
						}
                        UnloadHelper.AddShader(shader);
                    }
					else
					{
						shader = grassarray[gtype].shader;
                  
                    }

				}
				// Uniform locations are looked up on each entry, but draw reads them only from
				// slots 0 to 10. Any uniform missing from the shader yields an unusable location.
				shadertex0 = GetShaderLocation(shader, "texture0");
				shadertex1 = GetShaderLocation(shader, "texture1");
				modelMatrix = GetShaderLocation(shader, "modelMatrix");
				projectionMatrix = GetShaderLocation(shader, "projectionMatrix");
				viewMatrix = GetShaderLocation(shader, "viewMatrix");
				shadow = GetShaderLocation(shader, "shadow");
				snowing = GetShaderLocation(shader, "snowing");
				envmapping = GetShaderLocation(shader, "debugenvmapping");
				sway = GetShaderLocation(shader, "sway");
				ambientocclusion = GetShaderLocation(shader, "ambientocclusion");
				eyepos = GetShaderLocation(shader, "eyepos");
				groundfog = GetShaderLocation(shader, "groundfog");
				fogr = GetShaderLocation(shader, "fogr");
				fogg = GetShaderLocation(shader, "fogg");
				fogb = GetShaderLocation(shader, "fogb");
				foga = GetShaderLocation(shader, "foga");
				night = GetShaderLocation(shader, "night");

				//Set this element as the model's shader:
				(*model.Materials).Shader = shader;
				SetMaterialTexture(model.Materials, MaterialMapIndex.Albedo,
					diffuse);
				SetMaterialTexture(model.Materials, MaterialMapIndex.Specular,
					snow);

				// Texture unit 0 gets the entry's diffuse texture and unit 1 gets the snow
				// texture; the same snow texture also fills the specular map slot of each
				// material.
				SetShaderValueTexture(shader, shadertex0, diffuse);
				SetShaderValueTexture(shader, shadertex1, snow);

				//Grass #3 needs a shader for objects...

				if (!((gtype != 3) && gtype != 6) || gtype == 5) //model2 exists, #3
				{
					// The enclosing test reduces to gtype 3, 5 or 6, the types that own a second
					// model. Only 3 and 6 also have the six LOD models, and all of them take the
					// first diffuse texture.
					if (gtype == 3 || gtype == 6) //tree's and clumps
					{
						//Set this element as the model's shader:
						(*lod.Materials).Shader = shader;
						SetMaterialTexture(lod.Materials, MaterialMapIndex.Albedo,
							diffuse);
						SetMaterialTexture(lod.Materials, MaterialMapIndex.Specular,
							snow);

						//Set this element as the model's shader:
						(*lod_1.Materials).Shader = shader;
						SetMaterialTexture(lod_1.Materials, MaterialMapIndex.Albedo,
							diffuse);
						SetMaterialTexture(lod_1.Materials, MaterialMapIndex.Specular,
							snow);

						//Set this element as the model's shader:
						(*lod2.Materials).Shader = shader;
						SetMaterialTexture(lod2.Materials, MaterialMapIndex.Albedo,
							diffuse);
						SetMaterialTexture(lod2.Materials, MaterialMapIndex.Specular,
							snow);

						//Set this element as the model's shader:
						(*lod_2.Materials).Shader = shader;
						SetMaterialTexture(lod_2.Materials, MaterialMapIndex.Albedo,
							diffuse);
						SetMaterialTexture(lod_2.Materials, MaterialMapIndex.Specular,
							snow);

						//Set this element as the model's shader:
						(*lod3.Materials).Shader = shader;
						SetMaterialTexture(lod3.Materials, MaterialMapIndex.Albedo,
							diffuse);
						SetMaterialTexture(lod3.Materials, MaterialMapIndex.Specular,
							snow);

						//Set this element as the model's shader:
						(*lod_3.Materials).Shader = shader;
						SetMaterialTexture(lod_3.Materials, MaterialMapIndex.Albedo,
							diffuse);
						SetMaterialTexture(lod_3.Materials, MaterialMapIndex.Specular,
							snow);

					}
					//Set this element as the model's shader:
					(*model2.Materials).Shader = shader;
					// model2 uses diffuse2, which under the atlas is the same atlas texture.
					SetMaterialTexture(model2.Materials, MaterialMapIndex.Albedo,
						diffuse2);
					SetMaterialTexture(model2.Materials, MaterialMapIndex.Specular,
						snow);

					SetShaderValueTexture(shader, shadertex1, snow);
					// Clumps (type 5) stop after model2 because they have no third model.
					if (gtype != 5) //model 5
					{
						//Set this element as the model's shader:
						(*model3.Materials).Shader = shader;
						SetMaterialTexture(model3.Materials, MaterialMapIndex.Albedo,
							diffuse3);
						SetMaterialTexture(model3.Materials, MaterialMapIndex.Specular,
							snow);

						SetShaderValueTexture(shader, shadertex1, snow);
					}
				}
			}
		}

		/// <summary>
		/// Number of slots at the end of the pool reserved for craters; initgrasses forces these
		/// slots to type 4 and hides them.
		/// </summary>
		public static int crateroffset = 200;
		/// <summary>
		/// Pool size. grassarray and orderarray are sized from it when the class is first used, so
		/// a different value must be set before that.
		/// </summary>
		public static int maxgrasses = 5000;
		public static Grass[] grassarray=new Grass[maxgrasses];
		/// <summary>
		/// Draw order, filled by initgrasses: non-crater indices grouped by type 0 to 10, followed
		/// by the crater slots mapped to themselves.
		/// </summary>
		public static int[] orderarray=new int[maxgrasses];
        public Matrix4x4 shadowtransform;
        public Matrix4x4 transform;
		/// <summary>
		/// Cleared to 0 by ReInit each time the grids are rebuilt.
		/// </summary>
		public int transformset;
		public Vector3 grassposition;

		public int drawn;
		public float distfromedge;
		public float distfromcamera;
		public static Vector3 oldcameraposition;
		/// <summary>
		/// Shared atlas texture loaded by initgrasses; the constructors read it whenever atlas is
		/// nonzero.
		/// </summary>
		public static Texture2D atlasdiffuse;
		public int gtype=0;

		/// <summary>
		/// model2 and model3 are the second and third variants. lod and lod_1 are the medium and
		/// far versions of model, lod2 and lod_2 of model2, and lod3 and lod_3 of model3, matching
		/// the order draw selects them in.
		/// </summary>
		public Model model;
		public Texture2D diffuse;
		public Model model2;
		public Texture2D diffuse2;
		public Model model3;
		public Texture2D diffuse3;
		public Model lod;
		public Model lod2;
		public Model lod3;
		public Model lod_1;
		public Model lod_2;
		public Model lod_3;

		/// <summary>
		/// One bush model, texture and shader are shared by every bush slot.
		/// </summary>
		public static Model bush;
		public static Texture2D bushdiffuse;
		public static Shader bushshader;

		/// <summary>
		/// Number of type values, 0 to 10. It bounds the uniform setup loop in draw and the
		/// grouping loop in initgrasses.
		/// </summary>
		public static int maxgtype = 11;
		/// <summary>
		/// Uniform locations on bushshader, looked up in initgrasses and passed to Ground each
		/// frame.
		/// </summary>
		public static int bshadertex0;
		public static int bambientocclusion;
		public static int bmodelMatrix;
		public static int bprojectionMatrix;
		public static int bviewMatrix;
		public static int beyepos;
		public static int bgroundfog;
		public static int bfogr;
		public static int bfogg;
		public static int bfogb;
		public static int bfoga;
		public static int bnight;
		public static int benvmapping;
		/// <summary>
		/// Grid size in cells. A world coordinate is truncated toward zero and offset by 500, so
		/// world X from -500 to 499 falls inside.
		/// </summary>
		public static int maxx=1000;
		public static int maxz=1000;
		/// <summary>
		/// Cover per cell: 0 none, 1 partial near a tree or crater, 2 tree centre or temporary
		/// cover on empty ground, 3 temporary cover over partial cover.
		/// </summary>
		public static int[] cover=new int [maxx*maxz];
		/// <summary>
		/// Pool index of the outcrop or tree occupying a cell, or -1 after ReInit clears it.
		/// </summary>
		public static int[] inside = new int[maxx * maxz];
		/// <summary>
		/// Bush slots are free while bushposx is 0. Both ReInit and draw treat a zero X as an empty
		/// slot.
		/// </summary>
		public static int maxbush=300;
		public static float[] bushposx=new float[maxbush];
		public static float[] bushposz=new float[maxbush];
		public static float[] bushposangle = new float[maxbush];
		public static int[] bushdrawn=new int[maxbush];
		public static float[] bushdistfromedge=new float[maxbush];
		public static Vector3[] bushpos=new Vector3[maxbush];
		public static float[] bushdistfromcamera=new float[maxbush];
		public static int[] bushorderarray = new int[maxbush];
		public Texture2D snow;
		public Shader shader;
		/// <summary>
		/// Scale applied to every bush in draw.
		/// </summary>
		public static float scale=1;
		public string objfile;
		public string texfile;
		public string specfile;
		/// <summary>
		/// Set to 1 by initgrasses after loading the atlas texture; each constructor branch that
		/// tests it then loads the atlas meshes.
		/// </summary>
		public static int atlas=0;
		public int offscreen;
		public float angle;
		public float dangle;
		public float x;
		public float y;
		public float z;
		public int sectorx;
		public int sectorz;
		/// <summary>
		/// Per-entry draw scale, computed by ReInit.
		/// </summary>
		public float sc;
		public float unitunder;
		/// <summary>
		/// Uniform locations on this entry's shader, read by draw only from slots 0 to 10.
		/// </summary>
		public int shadertex0;
		public int shadertex1;
		public int ambientocclusion;
		public int modelMatrix;
		public int projectionMatrix;
		public int viewMatrix;
		public int shadow;
		public int snowing;
		public int sway;
		public int eyepos;
		public int groundfog;
		public int fogr;
		public int fogg;
		public int fogb;
		public int foga;
		public int night;
		public int envmapping;
		/// <summary>
		/// Created by initgrasses. ReInit and createcrater use ship.random instead.
		/// </summary>
		public static System.Random random;

		/// <summary>
		/// Returns 1 only when the cell under (x, z) holds value 2, and 0 otherwise, including
		/// outside the grid.
		/// </summary>
		public static int istree(float x, float z)
		{
			// Truncation toward zero maps x = -3.7 to -3, so cell 497; both -0.9 and 0.9 land in
			// cell 500.
			int ix = (int)x+500;
			int iz = (int)z+500;
			if (ix >= 0 && iz >= 0 && ix < maxx && iz < maxz)
				if (cover[ix+iz*maxx]==2)
				{
				return 1;
				}

				return 0;
		}

		/// <summary>
		/// Returns the occupant index stored for the cell, or -1 for a point off the grid.
		/// </summary>
		public static int IsInside(float x, float z)
		{
			int ix = (int)x+500;
			int iz = (int)z+500;
			if (ix >= 0 && iz>=0 && ix < maxx && iz < maxz)
			{
				return inside[ix+iz*maxx];
			}
			else return -1;
		}

		/// <summary>
		/// Returns 1 for any nonzero cover value, so partial, tree and temporary cover all count.
		/// </summary>
		public static int incover(float x, float z)
		{
			int ix = (int)x+500;
			int iz = (int)z+500;
			if (ix >= 0 && iz >= 0 && ix < maxx && iz < maxz)
				if (cover[ix+iz*maxx]>0)
				{
				return 1;
				}

				return 0;
		}

		/// <summary>
		/// Undoes settemporarycover over a square of side 2 * (int)radius + 1 cells, clipped to the
		/// grid.
		/// </summary>
		public static void removetemporarycover(float x, float z, float radius)
		{
			int ix = (int)x+500;
			int iz = (int)z+500;
			for (int i = ix - (int)radius; i <= ix + (int)radius; i++)
			{
				for (int j = iz - (int)radius; j <= iz + (int)radius; j++)
				{
					if (i >= 0 && j>=0 && i < maxx && j < maxz)
					{
						{
							// Values 1 and 3 fall back to partial cover, and everything else goes
							// to 0. This includes tree centres (2), so a tree centre inside the
							// square is cleared as well.
							if (cover[i + j * maxx] == 1 || cover[i + j * maxx] == 3)
								cover[i + j * maxx] = 1;
							else
								cover[i + j * maxx] = 0;
						}
					}

				}
			}
		}

		/// <summary>
		/// Adds temporary cover over the same clipped square. Paired with removetemporarycover, a
		/// cell at 1 goes to 3 and back to 1, and a cell at 0 goes to 2 and back to 0.
		/// </summary>
		public static void settemporarycover(float x, float z, float radius)
		{
			int ix = (int)x+500;
			int iz = (int)z+500;
			for (int i = ix - (int)radius; i <= ix + (int)radius; i++)
			{
				for (int j = iz - (int)radius; j <= iz + (int)radius; j++)
				{
					if (i >= 0 && j >= 0 && i < maxx && j < maxz)
					{
						{
							if (cover[i + j * maxx] == 1 || cover[i + j * maxx] == 3)
								cover[i + j * maxx] = 3;
							else
								cover[i + j * maxx] = 2;
						}
					}

				}
			}
		}

		/// <summary>
		/// Marks empty cells in the square as partial cover and leaves any nonzero value unchanged;
		/// radius 40 covers 81 by 81 cells.
		/// </summary>
		public static void setcover(float x, float z, float radius)
		{
			int ix = (int)x+500;
			int iz = (int)z+500;
			for (int i = ix - (int)radius; i <= ix + (int)radius; i++)
			{
				for (int j = iz - (int)radius; j <= iz + (int)radius; j++)
				{
					if (i >= 0 && j >= 0 && i < maxx && j < maxz)
					{
					{
						if (cover[i + j * maxx] == 0)
							cover[i + j * maxx] = 1;
					}
					}

				}
			}
		}

		/// <summary>
		/// Loads shared assets and builds the whole pool. It must run before ReInit and draw, which
		/// read every slot and orderarray.
		/// </summary>
		public static unsafe void initgrasses()
		{
			// Because the flag is set just before the test, the atlas is loaded here and atlas
			// becomes 1 for every constructor that follows.
			Program.useatlas1 = 1;
			if (Program.useatlas1 != 0)
			{
				atlasdiffuse = LoadTexture("media/atlas1/atlasfoliage.png");
				SetTextureFilter(atlasdiffuse, TextureFilter.Bilinear);
                atlasdiffuse.Format = PixelFormat.UncompressedR8G8B8A8;
                UnloadHelper.AddTexture(atlasdiffuse);


				atlas = 1;
			}
			random = new Random();
			// The pool is reallocated here, so entries are rebuilt from scratch each time this
			// runs.
			grassarray = new Grass[maxgrasses];

			bushdiffuse = LoadTexture("media/atlas1/bushes1.png");
			SetTextureFilter(bushdiffuse, TextureFilter.Bilinear);
            bushdiffuse.Format = PixelFormat.UncompressedR8G8B8A8;
            UnloadHelper.AddTexture(bushdiffuse);

			bush = LoadModel("media/atlas1/bushes_a.obj");
			UnloadHelper.AddModel(bush);
			// The bush shader always uses the noise variant and gets its debuglighting value once,
			// here.
			bushshader = LoadShader("media/shaders/basicvertexshadersnowingwithcolorvariance.vs",
				"media/shaders/diffusepixelshader_withambient_withshadow_withnoise.fs");
			int debuglighting = GetShaderLocation(bushshader, "debuglighting");
			int debug = Program.debuglighting;
			SetShaderValueV(bushshader, debuglighting, &debug, ShaderUniformDataType.Int, 1);
            UnloadHelper.AddShader(bushshader);

			bshadertex0 = GetShaderLocation(bushshader, "texture0");
			bmodelMatrix = GetShaderLocation(bushshader, "modelMatrix");
			bprojectionMatrix = GetShaderLocation(bushshader, "projectionMatrix");
			bviewMatrix = GetShaderLocation(bushshader, "viewMatrix");
			bambientocclusion = GetShaderLocation(bushshader, "ambientocclusion");
			beyepos = GetShaderLocation(bushshader, "eyepos");
			bgroundfog = GetShaderLocation(bushshader, "groundfog");
			benvmapping = GetShaderLocation(bushshader, "debugenvmapping");
			bfogr = GetShaderLocation(bushshader, "fogr");
			bfogg = GetShaderLocation(bushshader, "fogg");
			bfogb = GetShaderLocation(bushshader, "fogb");
			bfoga = GetShaderLocation(bushshader, "foga");
			bnight = GetShaderLocation(bushshader, "night");

			//Set this element as the model's shader:
			(*bush.Materials).Shader = bushshader;
			SetMaterialTexture(bush.Materials, MaterialMapIndex.Albedo, bushdiffuse);
			SetShaderValueTexture(bushshader, bshadertex0, bushdiffuse);

			for (int i = 0; i < maxgrasses; i++)
			{
				int gtype = 0;
				// Updates the loading screen every 50 entries, 100 times for the default pool of
				// 5000.
				if (i % 50 == 0) GameUI.Loading("Please Wait....Loading.....FX", 10, Program.resy-56, GameUI.largefont, Color.LightGray, 10);
				// Slots 0 to 9 take their own index as type, which the constructor needs so that
				// it loads each type's assets there.
				if (i < 10)
				{
					gtype = i;
				}
				else
				{
					// The later random tests can overwrite earlier picks, so an outcrop can become
					// a rock or a tree. Outcrops are skipped entirely when Program.potato is
					// nonzero.
					if (random.NextDouble() < 0.02 && Program.potato==0) //Rocky Outcrops
					{
						gtype = random.Next(7, 10);
					}
					if (random.NextDouble() < 0.05) //Rocks
					{
						// Next(1, 3) returns 1 or 2, one of the two rock meshes.
						gtype = random.Next(1, 3);
						if (gtype > 2) gtype = 1;
						if (gtype < 1) gtype = 2;
					}
					// About 7.5 percent of entries become trees, and 40 percent of those become
					// tree clumps (type 6).
					if (random.NextDouble() < 0.075) //Trees
					{
						gtype = 3; //tree
						if (random.NextDouble() < 0.4 && i>10) gtype = 6;
					}
					// Only entries still at type 0 can turn into grass clumps, at a 10 percent
					// chance.
					if (gtype == 0 && i>10) //Grasses
					{
						if (random.NextDouble() < 0.1)
						{
							gtype = 5; //Clump
						}
					}

				}
				// The tail slots are forced to craters regardless of the random picks above.
				if (i >= maxgrasses - crateroffset)
				{
					gtype = 4;

				} //craters
				grassarray[i] = new Grass(i, gtype);


				grassarray[i].y = 0.01f;
				// Craters start at y -99.99, below the -10 threshold that draw skips and
				// createcrater treats as idle.
				if (gtype == 4)
				{
					grassarray[i].y = grassarray[i].y - 100;
				}
				// Default placement is uniform in a square from -425 to 425 on both axes.
				grassarray[i].x = (float)(random.NextDouble() * 850.0f - 425);
				grassarray[i].z = (float)(random.NextDouble() * 850.0f - 425);

				//BigTrees as distant VistaRing
				if (gtype == 10)
				{
					// Type 10 entries go on a ring of radius 700 to 900. The angle range 0 to 314
					// radians spans many full turns, so directions are spread around the ring.
					float d = 700 + (float)(ship.random.NextDouble() * 200);
					float a = (float)(ship.random.NextDouble() * 314);

					grassarray[i].x = (float)(d * Math.Cos(a));
					grassarray[i].z = (float)(d * Math.Sin(a));
					grassarray[i].angle = (float)(ship.random.NextDouble() * 314);
				}

				//NormalTrees aswell
				if (i > 3000 && gtype != 4)
				{
					// Every non-crater entry above index 3000 is moved onto a ring of radius 475
					// to 675, after the type-10 ring placement.
					float d = 475 + (float)(ship.random.NextDouble() * 200);
					float a = (float)(ship.random.NextDouble() * 314);

					grassarray[i].x = (float)(d * Math.Cos(a));
					grassarray[i].z = (float)(d * Math.Sin(a));
				}

				grassarray[i].grassposition = new Vector3(grassarray[i].x, grassarray[i].y, grassarray[i].z);
				// A clump that starts inside the central 250 by 250 square has each offending axis
				// rerolled up to ten times, until both axes are outside or the tries run out.
				if (gtype == 5)
				{
					if (Math.Abs(grassarray[i].x) < 125 && Math.Abs(grassarray[i].z) < 125)
					{
						for (int j = 0; j < 10; j++)
						{
							if (Math.Abs(grassarray[i].x) < 125)
							{
								grassarray[i].x = (float)(random.NextDouble() * 850.0f - 425);
							}
							if (Math.Abs(grassarray[i].z) < 125)
							{
								grassarray[i].z = (float)(random.NextDouble() * 850.0f - 425);
							}
						}
					}
				}

				// Trees get the same rerolling with a 115 limit, so they stay out of the central
				// area where the player starts.
				if (gtype == 3 || gtype == 6) //trees....not where player starts.......trees can't be near the landing pad
				{
					int ix, iz;
					for (int j = 0; j < 10; j++)
					{
						if (Math.Abs(grassarray[i].x) < 115)
						{
							grassarray[i].x = (float)(random.NextDouble() * 850.0f - 425);
						}
						if (Math.Abs(grassarray[i].z) < 115)
						{
							grassarray[i].z = (float)(random.NextDouble() * 850.0f - 425);
						}
					}
					ix = (int)grassarray[i].x+500;
					iz = (int)grassarray[i].z+500;
					if (ix >= 0 && iz >= 0 && ix < maxx && iz < maxz)
					{
						// Marks a 41 by 41 cell square around the tree as partial cover. ReInit
						// clears and rebuilds this, so it only holds until ReInit runs.
						for (int m = ix - 20; m <= ix + 20; m++)
						{
							for (int n = iz - 20; n <= iz + 20; n++)
							{
								if (m >= 0 && n >= 0 && m < maxx && n < maxz)
								{
									cover[m + n * maxx] = 1;
								}
							}
						}

					}
				}
			}
			// Groups non-crater indices by type, so that draw visits all entries of one type
			// together.
			int x = 0;
			//Array of sorted gtypes for faster rendering
			for (int j = 0; j < maxgtype; j++)
			{
				// x ends at the number of non-crater entries with types 0 to 10, which is every
				// one of them because random picks stay within 0 to 9.
				for (int i = 0; i < maxgrasses - crateroffset; i++)
				{
					if (grassarray[i].gtype == j) { orderarray[x] = i; x++; }
				}

				// Crater slots map to themselves. This loop repeats for each type but writes the
				// same values every time.
				for (int i = maxgrasses - crateroffset; i < maxgrasses; i++)
				{
					orderarray[i] = i;
				}
			}

		}

		// grass, rocks, trees (nearer models, then their two LODs further off), craters in use, and bushes
		public static void draw(Camera3D camera)
		{
			// Per-frame uniforms go to the shaders held by slots 0 to 10. Entries built with a
			// shared shader receive them through those slots.
			for (int i = 0; i < maxgtype; i++)
			{
				Grass g = grassarray[i];
				Ground.setuniforms(g.shader, camera, g.viewMatrix, g.projectionMatrix, g.eyepos, g.groundfog, g.fogr, g.fogg, g.fogb, g.foga, g.night, g.snowing, g.ambientocclusion);
			}
			// The bush shader receives -1 in place of a snowing location.
			Ground.setuniforms(bushshader, camera, bviewMatrix, bprojectionMatrix, beyepos, bgroundfog, bfogr, bfogg, bfogb, bfoga, bnight, -1, bambientocclusion);
			for (int j = 0; j < maxgrasses; j++)
			{
				Grass g = grassarray[orderarray[j]];
				// Idle craters are hidden below ground, so they are skipped instead of drawn.
				if (g.y < -10)
				{
					continue;
				}
				Model m = g.model;
				if (g.gtype == 3 || g.gtype == 6)
				{
					float d = Raymath.Vector3Distance(camera.Position, new Vector3(g.x, g.y, g.z));
					// For example, a tree 300 units from the camera gets level 1.
					int lodlevel = d < 250 ? 0 : (d < 500 ? 1 : 2);
					int variant = g.gtype == 3 ? orderarray[j] % 3 : 0; // clumps (6) load only the first tree
					// The case is variant * 3 + level, so pool index 4702 (remainder 1) at
					// distance 300 selects case 4, lod2.
					switch (variant * 3 + lodlevel)
					{
						case 0: m = g.model; break;
						case 1: m = g.lod; break;
						case 2: m = g.lod_1; break;
						case 3: m = g.model2; break;
						case 4: m = g.lod2; break;
						case 5: m = g.lod_2; break;
						case 6: m = g.model3; break;
						case 7: m = g.lod3; break;
						case 8: m = g.lod_3; break;
					}
				}
				// Every entry is drawn with its position, the Y-axis angle and the scale set by
				// ReInit.
				Ground.drawmodel(m, g.shader, g.modelMatrix, Ground.transform(new Vector3(g.x, g.y, g.z), g.angle, g.sc), Color.White);
			}
			for (int j = 0; j < maxbush; j++)
			{
				// Only filled bush slots are drawn. A bush whose X is exactly 0 is treated as
				// empty and is not drawn.
				if (bushposx[j] != 0)
				{
					Ground.drawmodel(bush, bushshader, bmodelMatrix, Ground.transform(bushpos[j], bushposangle[j], scale), Color.White);
				}
			}
		}

		/// <summary>
		/// Rebuilds the cover and inside grids, scales and bush slots from the current pool, then
		/// places ten new craters; it needs initgrasses to have filled grassarray.
		/// </summary>
		public static void ReInit()
		{
			// Every cell's cover is reset to 0 and its inside value to -1, so markings from
			// initgrasses and earlier calls are discarded.
			for (int i = 0; i < cover.Length; i++)
			{
				cover[i] = 0;
				inside[i] = -1;
			}
			for (int i = 0; i < maxgrasses; i++)
			{
				grassarray[i].distfromedge = 0;
				grassarray[i].transformset = 0;
				grassarray[i].grassposition = new Vector3(grassarray[i].x, grassarray[i].y, grassarray[i].z);
				grassarray[i].sectorx = Program.GetSectorX(grassarray[i].x, grassarray[i].z);
				grassarray[i].sectorz = Program.GetSectorZ(grassarray[i].x, grassarray[i].z);
				// Base scale from the index: (i % 30 - 30) / 15 lies between -2 and about -0.067,
				// so the base lies between 1.75 and about 3.68; i = 15 gives 2.75.
				float sc = 3.75f + ((i % 30) - 30) / 15.0f;
				// Rocks get a random scale from 0.05 to 0.15 and a random angle from 0 to 7.
				if (grassarray[i].gtype > 0 && grassarray[i].gtype<3)
				{
					sc = 0.05f+(float)(ship.random.NextDouble()*0.1f);
					grassarray[i].angle = (float)(ship.random.NextDouble() * 7.0f);
				}
				if (grassarray[i].gtype == 3 || grassarray[i].gtype==6)
				{
					// The 0.125 step makes nearly every index hit a clamp; i = 15 keeps 0.175, i =
					// 16 gives 0.3 and is clamped to 0.19.
					sc = 0.175f + (i % 30 - 15) * 0.125f;
					if (sc < 0.13f) sc = 0.13f;
					if (sc > 0.19f) { sc = 0.19f; }
				}
				// Grass and clumps take 45 percent of the base scale, doubled unless
				// Program.potato is set; i = 15 gives 2.75 * 0.45 * 2 = 2.475.
				if (grassarray[i].gtype == 0 || grassarray[i].gtype==5)
				{
					sc = sc * 0.45f;
					{ if (Program.potato == 0 && grassarray[i].gtype != 10) sc = sc * 2; }
				}
				// Type 10 becomes twice the base scale times a random factor from 0.65 to 1.65,
				// times 0.085.
				if (grassarray[i].gtype == 10)
				{
					sc = sc * 2;
					sc = sc * (float)(ship.random.NextDouble() + 0.65f);
					sc = sc * 0.085f;
				}
				// Trees end between 0.2275 and 0.3325 after this factor. Each tree also claims the
				// first empty bush slot, and once all 300 slots are filled, later trees get no
				// bush.
				if (grassarray[i].gtype == 3 || grassarray[i].gtype == 6)
				{
					sc = sc * 1.75f;
					// Bush slots are not cleared by this method, so slots filled by an earlier
					// call stay filled and keep their position.
					for (int j = 0; j < maxbush; j++)
					{
						if (bushposx[j] == 0)
						{
							bushposx[j] = grassarray[i].x;
							bushposz[j] = grassarray[i].z;
							bushpos[j] = new Vector3(bushposx[j], 0.01f, bushposz[j]);
							// The angle is derived from the position and then scaled by 0.8 until
							// it lies within -12 to 12. For x = 10, z = 0, the value starts at
							// 1230 and ends near 11.34 after 21 steps.
							if (bushposangle[j] == 0)
							{
								bushposangle[j] = grassarray[i].x * 123f + grassarray[i].z * 321f;
								while (bushposangle[j] > 12)
								{
									bushposangle[j] = bushposangle[j] * 0.8f;
								}
								while (bushposangle[j] < -12)
								{
									bushposangle[j] = bushposangle[j] * 0.8f;
								}
							}
							break;
						}
					}
				}
				grassarray[i].sc = sc;
				// Craters are hidden again, so any placed earlier return to idle before the ten
				// new ones below.
				if (grassarray[i].gtype == 4) //Craters
				{
					grassarray[i].y = -100;
				}
				// Outcrops mark a 21 by 21 cell square with their index, which IsInside reports.
				if (grassarray[i].gtype >= 7 && grassarray[i].gtype <= 9)
				{
					for (int j = -10; j <= 10; j++)
					{
						for (int k = -10; k <= 10; k++)
						{
							int x = (int)grassarray[i].x+500 + j;
							int z = (int)grassarray[i].z+500 + k;
							if (x >= 0 && z >= 0 && x < maxx && z < maxz)
								inside[x+z*maxx] = i;
						}
					}
				}
				// Trees mark only their centre cell in inside, and get cover 2 at the centre with
				// partial cover across the surrounding 41 by 41 square.
				if (grassarray[i].gtype == 3 || grassarray[i].gtype == 6) //tree's and clumps
				{
					int x = (int)grassarray[i].x+500;
					int z = (int)grassarray[i].z+500;
					if (x >= 0 && z >= 0 && x < maxx && z < maxz)
					{
						inside[x + z * maxx] = i; //inside of tree
						for (int m = x - 20; m <= x + 20; m++)
						{
							for (int n = z - 20; n <= z + 20; n++)
							{
								if (m >= 0 && n >= 0 && m < maxx && n < maxz)
								{
									// The centre is set to 2 before the empty-cell test, so the
									// test that follows does not turn it into 1.
									if (m==x && n==z)
									cover[m + n * maxx] = 2; //center of tree
									if (cover[m + n * maxx] <=0)
										cover[m + n * maxx] = 1; //partially covered
								}
							}
						}
					}
				}
			}
			// Ten craters are placed at random integer positions from -300 to 299, limited by the
			// 200 reserved crater slots.
			for (int i = 0; i < 10; i++)
			{
				createcrater(ship.random.Next(-300, 300), ship.random.Next(-300, 300));
			}
		}
			
}
}
