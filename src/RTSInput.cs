/*
 * Turns mouse input into RTS selection and orders. Each frame, updatemouse reads the GameUI click
 * and drag flags and keeps the drag rectangle corners in the shared static fields. It calls
 * selectunits to pick units or a building. On right-click it picks an enemy, converts the cursor
 * to a ground point and issues move or attack orders through orderunits and then
 * querymousetargetenemy. Picking projects mesh vertices or unit origins to the screen with the
 * camera and keeps the one nearest the cursor. The selection lives in selectedunits as indices
 * into Unit.unitarray, with null meaning none, and drawselection draws the rectangle from the same
 * corner fields.
 */
using System;
using Raylib_cs;
using System.Numerics;

namespace game3d;

/// <summary>
/// All members are static, so one selection and one drag state are shared by every caller in the
/// program.
/// </summary>
public class RTSInput
{
    /// <summary>
    /// Set to 1 once a voice line has played for the current order or drag, so only the first unit
    /// speaks; updatemouse sets it back to 0 on every call where no drag is in progress.
    /// </summary>
    public static int audioplayed=0;
    /// <summary>
    /// 0 while no drag is in progress and 1 while the left button is held with
    /// GameUI.JustClickedSelectionIcon at 0 or more; while it is 0, updatemouse keeps both
    /// rectangle corners on the cursor.
    /// </summary>
    public static int mousestate=0;
    /// <summary>
    /// Screen x of the drag start corner; with smy, fmx and fmy it forms the selection rectangle
    /// read by drawselection and selectunits.
    /// </summary>
    public static float smx;
    public static float smy;
    /// <summary>
    /// Screen x of the moving drag corner, refreshed from the cursor on each held frame.
    /// </summary>
    public static float fmx;
    public static float fmy;
    /// <summary>
    /// Indices into Unit.unitarray for the current selection: exactly one from a click, or up to 12
    /// from a rectangle, and never an empty array from code here; null means nothing is selected.
    /// Readers re-check hp and race before acting on an entry.
    /// </summary>
    public static int[] selectedunits;
    /// <summary>
    /// Result of the last full hover search, returned as is by mouseoverunit between searches; -1
    /// means nothing was under the cursor.
    /// </summary>
    public static int previousid=-1;
    /// <summary>
    /// Sums ship.delta between hover searches; once it passes 30 it is reset and a new search runs.
    /// </summary>
    public static float MOUSEOVERCHECKFRAME=0;


    /// <summary>
    /// Returns the index of the living own unit (race 1, not shiptype 3) under the cursor. If there
    /// is none, it returns the index of a living building, or -1. The full search runs only when
    /// the accumulator passes 30; other calls return previousid. Units are first filtered by their
    /// projected origin lying within 100 px of the cursor. They are then matched by the closest
    /// projected mesh vertex within 25 px.
    /// </summary>
    public static int mouseoverunit(Camera3D camera)
    {
        // E.g. with a delta of 16 per call, two calls reach 32, so about every second call
        // searches and the rest return the cached id.
        MOUSEOVERCHECKFRAME+=ship.delta;
        if (MOUSEOVERCHECKFRAME>30.0f)
        {
            MOUSEOVERCHECKFRAME=0;
        }
        else
        {
            return (previousid);
        }
        int id=-1;
        // Starts above the 25 px acceptance radius so any accepted vertex beats it; it is shared
        // across all candidates, so the closest vertex over every unit wins.
        float bestdistance=1000; 
        var p1=new Vector2(Raylib.GetMouseX(), Raylib.GetMouseY());
            for (int i2 = 0; i2 < Unit.maxunits; i2++)
            {
                if (Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==1&&Unit.unitarray[i2].shiptype!=3)
                {
                    var vector=new Vector3(Unit.unitarray[i2].x,Unit.unitarray[i2].y,Unit.unitarray[i2].z);
                    var res = Raylib.GetWorldToScreen(vector, camera);
                    var distance=Raymath.Vector2Distance(res,p1);
                    // Cheap origin test before the per-vertex loop; a unit whose mesh reaches the
                    // cursor but whose origin projects more than 100 px away is not found here,
                    // while selectunits allows 250 px.
                    if (distance<100)
                    {
                        //search vertex
                        if (Unit.unitarray[i2].vertices!=null)
                        {
                            // The animation frame, cut to an int, picks which vertex set in the
                            // unit's vertices array is tested.
                            int aframe2=(int)Unit.unitarray[i2].aframe;

                            float unitscale=Unit.GetUnitScale(i2);
                            float angle=Unit.unitarray[i2].angle;
						   if (Unit.unitarray[i2].shiptype==1)
						   {
							   // For shiptype 1 some frame ranges are snapped down, so e.g. frame
							   // 937 reads the set stored at 930 and frame 467 the set at 465.
							   if (aframe2>920&&aframe2<1020)
							   {
								   aframe2-=aframe2%10;
							   }
							    if (aframe2>=465&&aframe2<=520)
							   {
								   aframe2-=aframe2%5;
							   }
						   }
						   // Shiptype 11 snaps frames 11 to 89 to multiples of 5, e.g. 23 becomes
						   // 20; querymousetargetenemy and selectunits use the inclusive range 10
						   // to 90.
						   if (Unit.unitarray[i2].shiptype==11)
						   {
							   if (aframe2>10&&aframe2<90)
							   {
								   aframe2-=aframe2%5;
							   }
						   }
						   if (Unit.unitarray[i2].shiptype==21)
						   {
							   if (aframe2>920&&aframe2<1010)
							   {
								   aframe2-=aframe2%10;
							   }
						   }
                            // These shiptypes and Unit.SENTRY always test the set at frame 0,
                            // whatever their animation frame.
                            if (Unit.unitarray[i2].shiptype==2||Unit.unitarray[i2].shiptype==4||Unit.unitarray[i2].shiptype==Unit.SENTRY)
                            {
                                aframe2=0;
                            }

                            // Frames with no vertex set are skipped, so the unit cannot be picked
                            // while it shows them.
                            if (Unit.unitarray[i2].vertices[aframe2]!=null)
                            {
						    UnitVertices verts=Unit.unitarray[i2].vertices[aframe2];
						    if (verts!=null)
						    {
							    if (verts.Vertices!=null)
							    {
								    int max=verts.Vertices.Length;
								    for (int k=0;k<max;k++)
								    {
									    // Each model-space vertex is rotated about the Y axis by
									    // the unit angle and scaled by Unit.GetUnitScale, both
									    // about the model origin. Only then is it moved to the
									    // unit position, since rotating or scaling after the move
									    // would shift the point.
									    Vector3 vert=verts.Vertices[k];
									    //apply y-axis rotation
									    vert=Raymath.Vector3RotateByAxisAngle(vert,new Vector3(0,1,0),angle);
									    //apply scale
									    vert=Raymath.Vector3Scale(vert,unitscale);
									    //apply position
									    vert=Raymath.Vector3Add(vert,vector);
									    //calculate screen position of vert and mouse position
											   var res2 = Raylib.GetWorldToScreen(vert, camera);
											   // Reuses distance from the origin check; from here
											   // on it holds this vertex's screen distance from the
											   // cursor.
											   distance=Raymath.Vector2Distance(res2,p1);
									    if (distance<25)
									    {
                                            if (distance<bestdistance)
                                            {
                                                bestdistance=distance;
                            
                                                id=i2;
                                                // A vertex within 5 px counts as a sure hit and ends
                                                // this unit's vertex loop; the unit loop still
                                                // continues, and a later unit wins only with a
                                                // closer vertex.
                                                if (distance<5)
                                                {
                                                    break;
                                                }
                                            }
									    }
								    }
							    }
						    }
                        }
                        }
                    }
                }
            }
            // Cached even when -1, so a miss is also returned until the next full search.
            previousid=id;
            if (id!=-1)
            {
                // Called only for a unit hit, not for a building hit found below.
                Unit.WaveHelloMaybe(id);
            }
                 
            // Building fallback; bestdistance is still 1000 here because it only changes together
            // with id.
            if (id==-1)
            {
                  //check for buildings

                for (int i2 = 0; i2 < Building.maxbuildings; i2++)
                {
                    if (Building.buildingarray[i2].hp>0.0f)
                    {
                        if (Building.buildingarray[i2].vertices!=null)
                        {
                            // Buildings use one fixed scale and no rotation, unlike units.
                            float Scale=6.375f;

										   UnitVertices verts=Building.buildingarray[i2].vertices;
										   if (verts!=null)
										   {
											   if (verts.Vertices!=null)
											   {
                                                var vector=new Vector3(Building.buildingarray[i2].x,Building.buildingarray[i2].y,Building.buildingarray[i2].z);
												   int max=verts.Vertices.Length;
												   for (int k=0;k<max;k++)
												   {
													   Vector3 vert=verts.Vertices[k];
                                                       //apply scale
                                                       vert=Raymath.Vector3Scale(vert,Scale);
                                                       //apply position
                                                       vert=Raymath.Vector3Add(vert,vector);
                                                       //calculate screen position of vert and mouse position
                                                              var res2 = Raylib.GetWorldToScreen(vert, camera);
                                                              float distance2=Raymath.Vector2Distance(res2,p1);
                                                       if (distance2<25)
                                                       {
                                                           if (distance2<bestdistance)
                                                           {
                                                               bestdistance=distance2;
                                           
                                                               // From here id indexes Building.buildingarray, and
                                                               // the caller receives it in the same int that
                                                               // otherwise holds a unit index.
                                                               id=i2;
                                                               if (distance2<5)
                                                               {
                                                                   break;
                                                               }
                                                           }
                                                       }
												   }
											   }
										   }
                            
                        }
                    }
                }

                if (id!=-1)
                {
                    // previousid was set to -1 above; this replaces it with the building index so
                    // the cached value matches what is returned.
                    previousid=id;
                }
            }

        return (id);
    }

	/// <summary>
	/// Right-click attack. Finds the living enemy unit (race 2) with a projected vertex nearest the
	/// cursor, within 25 px, using a 250 px origin pre-filter. If one is found, each qualifying
	/// selected unit gets it as its target and a move point at its fire range. updatemouse runs
	/// this after orderunits, so it overrides the plain move point and targetj. selectedunits is
	/// indexed without a null check, so the caller must ensure a selection exists.
	/// </summary>
	public static void querymousetargetenemy(Camera3D camera)
	{
		int id=-1;
		float bestdistance=1000; 
		var p1=new Vector2(Raylib.GetMouseX(), Raylib.GetMouseY());
		for (int i2 = 0; i2 < Unit.maxunits; i2++)
		{
			if (Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==2)
			{
				var vector=new Vector3(Unit.unitarray[i2].x,Unit.unitarray[i2].y,Unit.unitarray[i2].z);
				var res = Raylib.GetWorldToScreen(vector, camera);
				var distance=Raymath.Vector2Distance(res,p1);
				// Wider pre-filter than the 100 px in mouseoverunit, so enemies whose origin
				// projects well off the cursor are still tested vertex by vertex.
				if (distance<250)
				{
					//search vertex
					if (Unit.unitarray[i2].vertices!=null)
					{
						int aframe2=(int)Unit.unitarray[i2].aframe;

						float unitscale=Unit.GetUnitScale(i2);
						float angle=Unit.unitarray[i2].angle;
						if (Unit.unitarray[i2].shiptype==1)
						{
							if (aframe2>920&&aframe2<1020)
							{
								aframe2-=aframe2%10;
							}
							if (aframe2>=465&&aframe2<=520)
							{
								aframe2-=aframe2%5;
							}
						}
						if (Unit.unitarray[i2].shiptype==11)
						{
							if (aframe2>=10&&aframe2<=90)
							{
								aframe2-=aframe2%5;
							}
						}
						if (Unit.unitarray[i2].shiptype==21)
						{
							if (aframe2>=920&&aframe2<=1010)
							{
								aframe2-=aframe2%10;
							}
						}
                         if (Unit.unitarray[i2].shiptype==2||Unit.unitarray[i2].shiptype==4
                         ||Unit.unitarray[i2].shiptype==Unit.SENTRY)
                         {
                             aframe2=0;
                         }

                        if (Unit.unitarray[i2].vertices[aframe2]!=null)
                        {

						UnitVertices verts=Unit.unitarray[i2].vertices[aframe2];
						if (verts!=null)
						{
							if (verts.Vertices!=null)
							{
								int max=verts.Vertices.Length;
								for (int k=0;k<max;k++)
								{
									Vector3 vert=verts.Vertices[k];
									//apply y-axis rotation
									vert=Raymath.Vector3RotateByAxisAngle(vert,new Vector3(0,1,0),angle);
									//apply scale
									vert=Raymath.Vector3Scale(vert,unitscale);
									//apply position
									vert=Raymath.Vector3Add(vert,vector);
									//calculate screen position of vert and mouse position
											var res2 = Raylib.GetWorldToScreen(vert, camera);
											distance=Raymath.Vector2Distance(res2,p1);
									if (distance<25)
									{
                                        if (distance<bestdistance)
                                        {
                                            
                                            bestdistance=distance;
                                            // Plays each time a closer vertex is found, so it can
                                            // sound several times in one search.
                                            Audio.Notification();
                                            id=i2;
                                            if (distance<5)
                                            {

                                                break;
                                            }
                                        }
                                        }
								}
							}
						}
                        }
					}
				}
			}
		}
		// With no enemy under the cursor no unit is touched here, and the move order from
		// orderunits stands.
		if (id!=-1)
		{
                 for (int i2=0;i2<selectedunits.Length;i2++)
                 {
                     int selectedindex=selectedunits[i2];
                         //give orders
                        if (selectedindex!=-1)
                        {
                            // Dead, enemy and shiptype 3 entries get no attack order.
                            if (Unit.unitarray[selectedindex].hp>0.0f&&Unit.unitarray[selectedindex].race==1&&Unit.unitarray[selectedindex].shiptype!=3)
                            {
                        Unit.unitarray[selectedindex].targetj=id;
                        GameUI.SetMouseTargetType(GameUI.TARGETFIRE);
                    // The marker gets -1000 and the enemy index in place of a ground x and z.
                    GameUI.SetMouseTargetXZ(-1000,id);
                    
    
                        Unit.unitarray[selectedindex].distj[id]=-1;
    
    
                        // Both points are flattened to y 0, so range is measured on the ground
                        // plane only.
                        var p2=new Vector3(Unit.unitarray[id].x,0,Unit.unitarray[id].z);
                        var p1b=new Vector3(Unit.unitarray[selectedindex].x,0,Unit.unitarray[selectedindex].z);
                        float distance2=Raymath.Vector3Distance(p2,p1b);
                                var a=Raymath.Vector3Subtract(p2,p1b);
                                // Only units out of range get a new move point: the offset to the
                                // target is shortened by firerange, so the unit stops firerange
                                // away. E.g. unit at x 0, target at x 100, firerange 30: a gets
                                // length 70 and the order point becomes x 70, z 0. Units already
                                // in range keep the cursor point set by orderunits.
                                if (distance2>Unit.unitarray[selectedindex].firerange)
                                {
                                    a=Raymath.Vector3Scale(Raymath.Vector3Normalize(a),distance2-Unit.unitarray[selectedindex].firerange);
                                    
                                p1b=Raymath.Vector3Add(p1b,a);
                    
                    Unit.unitarray[selectedindex].ordertox=p1b.X;
                    Unit.unitarray[selectedindex].ordertoz=p1b.Z;
                                        }
                        }
                        }
                    }
        }
		
	}
    /// <summary>
    /// Per-frame mouse handler. Right-click sets the priority target, then moves and attack-targets
    /// the selection. A left click runs a point selection and ends any drag. Holding the left
    /// button grows the rectangle to the cursor and reselects every frame. While no drag is in
    /// progress the start corner follows the cursor, so the next drag begins where the button went
    /// down.
    /// </summary>
    public static void updatemouse(Camera3D camera)
    {
        
        //start process of summoning right-click action
        if (GameUI.rclick!=0)
        {
            // Runs before orderunits because orderunits copies Unit.prioritytarget into each
            // unit's targetid; it is set even with nothing selected, to -1 if no enemy is near.
            Unit.prioritytarget=selectenemy(camera);
            if (selectedunits!=null)
            {
                // Only the first entry's race decides whether orders go out; orderunits still
                // re-checks every unit.
                if (Unit.unitarray[selectedunits[0]].race==1)
                {
                    float p1x=Raylib.GetMouseX();
                    float p1z=Raylib.GetMouseY();
                    // The same cursor point is converted once per axis, and each call does a full
                    // grid search.
                    orderunits(ScreenToWorldX(camera,p1x,p1z),ScreenToWorldZ(camera,p1x,p1z));
                    // Must follow orderunits so its attack target and range-limited move point
                    // replace the plain move order.
                    querymousetargetenemy(camera);
                    Audio.Click();
                }
            }
        }
        //update mouse buttons
        if (GameUI.lclick!=0)
        {
            // selectunits runs before the corners are cleared, so when a drag ends it still sees
            // the rectangle, and the box result replaces the point-click result.
            if (Program.briefingframe<=0&&GameUI.NoDeselect==0)
            {
                selectunits(camera);
            }
            // These zeros do not last: with mousestate now 0, the block at the end of this method
            // copies the cursor into both corners in this same call.
            mousestate=0;
            smx=0;
            smy=0;
            fmx=0;
            fmy=0;
        }
        else
        {
            
            
            // While the button is held, selectunits is called every frame with lclick 0, so only
            // its rectangle step runs and the selection follows the box live.
            if (GameUI.ldown!=0&&GameUI.JustClickedSelectionIcon>=0)
            {
                fmx=Raylib.GetMouseX();
                fmy=Raylib.GetMouseY();
                    if (Program.briefingframe<=0&&GameUI.NoDeselect==0)
                    {
                        selectunits(camera);
                    }
    
                //is this a selection or a right click?
                mousestate=1;
            }
        }
        // Keeps both corners equal to the cursor, so drawselection and the rectangle step see an
        // empty box until a drag moves fmx and fmy; it also rearms the one-shot voice line.
        if (mousestate==0)
        {
            smx=Raylib.GetMouseX();
            smy=Raylib.GetMouseY();
            fmx=smx;
            fmy=smy;
            audioplayed=0;
        }
    }
     /// <summary>
     /// Clears the selected flag on every building slot, living or not.
     /// </summary>
     public static void deselectbuildings()
    {
	    for(int i=0;i<Building.maxbuildings;i++)
	    {
		    Building.buildingarray[i].selected=0;
	    }
    }
    /// <summary>
    /// With GameUI.NoDeselect at 1 this does nothing; otherwise it drops the unit selection and
    /// leaves building flags alone.
    /// </summary>
    public static void deselectall()
    {
        if (GameUI.NoDeselect==1)
        {
            //dummy operator             
        }
        else
        {
        deselectunits();
        }

    }
    /// <summary>
    /// Drops the unit selection by setting it to null; per-unit selected flags are not touched
    /// here.
    /// </summary>
    public static void deselectunits()
    {
        if (GameUI.NoDeselect==1)
        {
            //dummy operator             
        }
        else
        {
        selectedunits=null;
        }
    }


    /// <summary>
    /// Gives each living own selected unit (race 1, not shiptype 3) a move order to the world point
    /// tmx, tmz. This cancels patrol, dispersal, work and any explicit target. The same order goes
    /// to that unit's leader if the leader also qualifies. Nothing happens during the briefing.
    /// targetid takes Unit.prioritytarget, so that must be set first, as updatemouse does.
    /// </summary>
    public static void orderunits(float tmx,float tmz)
    {
		if (Program.briefingframe>0)
		{
			return;
		}

        if (selectedunits!=null)
        {
            for (int i=0;i<selectedunits.Length;i++)
            {
               if (Unit.unitarray[selectedunits[i]].hp>0.0f&&Unit.unitarray[selectedunits[i]].race==1&&Unit.unitarray[selectedunits[i]].shiptype!=3)
               {
            Unit.unitarray[selectedunits[i]].commanddelay=0f;
            Unit.unitarray[selectedunits[i]].patrol=0;
            Unit.unitarray[selectedunits[i]].disperse=0;
            Unit.unitarray[selectedunits[i]].ordertoy=-90;
            Unit.unitarray[selectedunits[i]].orderframe=300f;
            Unit.unitarray[selectedunits[i]].ordertox=tmx;
            Unit.unitarray[selectedunits[i]].ordertoz=tmz;
            Unit.unitarray[selectedunits[i]].ordertime=120;
            Unit.unitarray[selectedunits[i]].targetid=Unit.prioritytarget;
            // A plain move uses -2 here; querymousetargetenemy may later replace it with an enemy
            // index.
            Unit.unitarray[selectedunits[i]].targetj=-2;
            Unit.unitarray[selectedunits[i]].worktype=0;
            Unit.unitarray[selectedunits[i]].working=0;
            // A leader shared by several selected units is ordered once per such unit, each time
            // with the same values.
            if (Unit.unitarray[selectedunits[i]].leader!=-1)
            {
            int k=Unit.unitarray[selectedunits[i]].leader;
               if (Unit.unitarray[k].hp>0.0f&&Unit.unitarray[k].race==1&&Unit.unitarray[k].shiptype!=3)
               {
            Unit.unitarray[k].commanddelay=0f;
            Unit.unitarray[k].patrol=0;
            Unit.unitarray[k].disperse=0;
            Unit.unitarray[k].ordertoy=-90;
            Unit.unitarray[k].orderframe=300f;
            Unit.unitarray[k].ordertox=tmx;
            Unit.unitarray[k].ordertoz=tmz;
            Unit.unitarray[k].ordertime=120;
            Unit.unitarray[k].targetid=Unit.prioritytarget;
            Unit.unitarray[k].targetj=-2;
            Unit.unitarray[k].worktype=0;
            Unit.unitarray[k].working=0;
               }
            }
			
			// Set once per qualifying unit but always to the same point, so the marker ends at
			// tmx, tmz whenever at least one unit qualified.
			GameUI.SetMouseTargetType(GameUI.TARGETMOVE);
			GameUI.SetMouseTargetXZ(tmx,tmz);

            //Audio Playing
            if (i==0&&audioplayed==0)
            {
               audioplayed=1;
               int selectedindex=selectedunits[i];
				// Only entry 0 speaks, and only if it qualified above; if the first selected unit
				// is dead or not own, this order plays no voice. audioplayed then blocks further
				// lines until updatemouse sees no drag.
				Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[selectedindex].x,Unit.unitarray[selectedindex].y,Unit.unitarray[selectedindex].z);
               // The key is shiptype mod 10, so 1, 11 and 21 all land in case 1 and are voiced by
               // soldiertype; e.g. shiptype 21 with soldiertype 0 plays the INF sound. Remainders
               // without a case play nothing.
               switch (Unit.unitarray[selectedindex].shiptype%10)
               {
                   case 1:
                   //infantry
                   switch (Unit.unitarray[selectedindex].soldiertype)
                   {
                       case 0:
                          Audio.PlayUnitSound(Audio.INF,Audio.MOV);
                       break;
                       case Unit.MEDIC:
                          Audio.PlayUnitSound(Audio.MED,Audio.MOV);
                       break;
                       case Unit.ENGINEER:
                          Audio.PlayUnitSound(Audio.ENG,Audio.MOV);
                       break;
                       case Unit.SERGEANT:
                          Audio.PlayUnitSound(Audio.SGT,Audio.MOV);
                       break;
                       case Unit.HEAVY:
                          Audio.PlayUnitSound(Audio.HVY,Audio.MOV);
                       break;
                   }
                   break;
				   case 2:
                   Audio.PlayUnitSound(Audio.TNK,Audio.MOV);
				   break;
				   case 4:
                   Audio.PlayUnitSound(Audio.TNK,Audio.MOV);
				   break;
				   case 5:
                   Audio.PlayUnitSound(Audio.WLK,Audio.MOV);
				   break;
               }
					// Set back to 1 once the sound call is done, undoing
					// CalculateDistanceMultiplier for whatever plays next.
					Audio.distance_multiplier=1;
            }
           }
           }
        }
    }
   

    /// <summary>
    /// Finds the world X of the ground point (y 0) that projects nearest to screen point x, y, by
    /// search rather than ray casting. A coarse pass projects a grid from -700 to 670 in steps of
    /// 30 on both axes. A fine pass then scans steps of 3 within 60 units around the coarse best.
    /// Results land on a 3-unit lattice and stay within about -760 to 730 on each axis, so a cursor
    /// beyond the grid yields a point near its edge.
    /// </summary>
    public static float ScreenToWorldX(Camera3D camera,float x,float y)
{
var screenPos=new Vector2(x,y);
float nearestdistance=10000;
float bx=0;
float bz=0;

float x2=0;
float y2=0;


	//get position in world coordinates
	x2=-700;
		while (x2<700)
		{
			y2=-700;
			while (y2<700)
			{
				// Each probe is a full world-to-screen projection; this pass makes 47 by 47, that
				// is 2209, of them.
				Vector2 projected=Raylib.GetWorldToScreen(new Vector3(x2,0,y2), camera);
             float distance=Raymath.Vector2Distance(screenPos,projected);
             if (distance<nearestdistance)
             {
                  bx=x2;
                  bz=y2;
                  nearestdistance=distance;
             }
				y2+=30;
			}
			x2+=30;
		}
        // Reset so the fine pass is judged on its own probes; the coarse best also lies on the
        // fine grid, since 60 is 20 steps of 3, so the result is never farther from the cursor
        // than it.
        nearestdistance=10000;
 x2=bx;
			y2=bz;
    float bx2=bx;
	float bz2=bz;
    float k,j;

		//get position in world coordinates
	for (k=x2-60;k<x2+60;k+=3)
    {
		
		// E.g. a coarse best of x 100, z -200 is refined over x 40 to 157 and z -260 to -143, 40
		// by 40 probes.
		for (j=y2-60;j<y2+60;j+=3)
		{
				Vector2 projected=Raylib.GetWorldToScreen(new Vector3(k,0,j), camera);
             float distance=Raymath.Vector2Distance(screenPos,projected);
             if (distance<nearestdistance)
             {
                  bx2=k;
                  bz2=j;
                  nearestdistance=distance;
             }
		}
				
    }
// Only X is returned; the matching Z is dropped, and ScreenToWorldZ repeats the whole search to
// get it.
return(bx2);
}


/// <summary>
/// Same two-pass grid search as ScreenToWorldX, returning the Z of the best point; with the same
/// camera and screen point both calls settle on the same ground point.
/// </summary>
public static float ScreenToWorldZ(Camera3D camera,float x,float y)
{
var screenPos=new Vector2(x,y);
float nearestdistance=10000;
float bx=0;
float bz=0;

float x2=0;
float y2=0;

//get position in world coordinates
	x2=-700;
		while (x2<700)
		{
			y2=-700;
			while (y2<700)
			{
				Vector2 projected=Raylib.GetWorldToScreen(new Vector3(x2,0,y2), camera);
             float distance=Raymath.Vector2Distance(screenPos,projected);
             if (distance<nearestdistance)
             {
                  bx=x2;
                  bz=y2;
                  nearestdistance=distance;
             }
				y2+=30;
			}
			x2+=30;
		}
        nearestdistance=10000;
 x2=bx;
			y2=bz;
	float bx2=bx;
	float bz2=bz;

	float k,j;
	//get position in world coordinates
	for (k=x2-60;k<x2+60;k+=3)
    {
		
		for (j=y2-60;j<y2+60;j+=3)
		{
				Vector2 projected=Raylib.GetWorldToScreen(new Vector3(k,0,j), camera);
             float distance=Raymath.Vector2Distance(screenPos,projected);
             if (distance<nearestdistance)
             {
                  bx2=k;
                  bz2=j;
                  nearestdistance=distance;
             }
		}	
    }
return (bz2);
}

	/// <summary>
	/// Draws the drag rectangle from the corner fields only when both width and height are nonzero;
	/// a purely horizontal or vertical drag draws nothing.
	/// </summary>
	public static void drawselection(Camera3D camera)
	{
		if (smx!=fmx&&smy!=fmy)
		{
			// The smaller coordinate of each pair becomes the top-left, so dragging up or left
			// works; e.g. smx 300 and fmx 100 give x 100 and width 200.
			var x=(int)smx;
			var y=(int)smy;
			if (x>fmx)
			{
				x=(int)fmx;
			}
			if (y>fmy)
			{
				y=(int)fmy;
			}
			var xw=(int)Math.Abs(fmx-smx);
			var yw=(int)Math.Abs(fmy-smy);
			// Three outlines, each one pixel larger on every side, make a 3 px border; it is drawn
			// 5 px right of and 20 px above the raw mouse rectangle.
			for (int i=0;i<3;i++)
			{
				Raylib.DrawRectangleLines(x-i+5,y-i-20,xw+2*i,yw+2*i,Color.Green);

			}
			// A box wider or taller than 100 px sets GameUI.NoExitToMenu to 1; nothing in this
			// method sets it back.
			if (xw>100||yw>100)
			{
				GameUI.NoExitToMenu=1;
			}
		}
	}

    /// <summary>
    /// Picks the living enemy (race 2) nearest the cursor for Unit.prioritytarget. Shiptype 1
    /// enemies within 50 px of a point 25 px above their projected position are preferred. Only if
    /// none qualify are shiptype 2, 4 or 6 enemies within 80 px tried. So a shiptype 1 enemy at 45
    /// px wins over a vehicle at 10 px. Plays a click on a hit and returns the index or -1.
    /// </summary>
    public static int selectenemy(Camera3D camera)
    {
        var p1=new Vector2(Raylib.GetMouseX(), Raylib.GetMouseY());
        //select enemy units
		int id=-1;
		float bestdistance=1000; 
            for (int i2 = 0; i2 < Unit.maxunits; i2++)
            {
                if (Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==2&&Unit.unitarray[i2].shiptype==1)
                {
                    var res = Raylib.GetWorldToScreen(Unit.unitarray[i2].pos, camera);
                    // Screen Y grows downward in Raylib, so subtracting 25 moves the test point
                    // above the unit's base.
                    res.Y-=25;
                    var distance=Raymath.Vector2Distance(res,p1);
                    if (distance<bestdistance)
                    {
                        // With shiptype 1 fixed by the filter above, the limit here works out to
                        // 50 px.
                        if (distance<50 || distance < 80 && (Unit.unitarray[i2].shiptype == 2 || Unit.unitarray[i2].shiptype == 4 || Unit.unitarray[i2].shiptype == 6))
                        {
                            bestdistance=distance;
                            id=i2;
                        }
                    }
                }
            }
        // Second pass runs only when no shiptype 1 enemy qualified; for these shiptypes the 80 px
        // clause always applies.
        if (id==-1)
        {
            bestdistance=1000;
            for (int i2 = 0; i2 < Unit.maxunits; i2++)
            {
                if (Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==2&&(Unit.unitarray[i2].shiptype==2||Unit.unitarray[i2].shiptype==4||Unit.unitarray[i2].shiptype==6))
                {
                    var res = Raylib.GetWorldToScreen(Unit.unitarray[i2].pos, camera);
                    res.Y-=25;
                    var distance=Raymath.Vector2Distance(res,p1);
                    if (distance<bestdistance)
                    {
                        if (distance<30 || distance < 80 && (Unit.unitarray[i2].shiptype==2||Unit.unitarray[i2].shiptype==4||Unit.unitarray[i2].shiptype==6))
                        {
                            bestdistance=distance;
                            id=i2;
                        }
                    }
                }
            }
        }
        //finalize selection
        if (id!=-1)
        {
            Audio.Click();
        }
        return(id);
    }
    
    /// <summary>
    /// A left click picks in stages: own units by mesh vertex, then enemy units by mesh vertex,
    /// then own units by raised position, then buildings. The first stage that finds something
    /// decides. After that, the rectangle step rebuilds the selection whenever the corners differ.
    /// If Program.togglepause is set, each unit's selected flag is synced to selectedunits. During
    /// a held drag lclick is 0, so only the rectangle and sync steps run.
    /// </summary>
    public static void selectunits(Camera3D camera)
    {
        if (GameUI.lclick!=0)
        {
            // Clears any single enemy pick; it is set again only when an enemy is clicked with no
            // own selection.
            GameUI.eselect=-1;
            //find closest unit to screen point - objective is to select right unit
            var p1=new Vector2(Raylib.GetMouseX(), Raylib.GetMouseY());
		    int id=-1;
		    float bestdistance=1000; 
                for (int i2 = 0; i2 < Unit.maxunits; i2++)
                {
                    if (Unit.unitarray[i2].shiptype!=3&&Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==1)
                    {
				        var vector=new Vector3(Unit.unitarray[i2].x,Unit.unitarray[i2].y,Unit.unitarray[i2].z);
				        var res = Raylib.GetWorldToScreen(vector, camera);
				        var distance=Raymath.Vector2Distance(res,p1);
					    // Own units use the wider 250 px origin pre-filter before the 25 px vertex
					    // test.
					    if (distance<250)
					    {
						    //search vertex
						    if (Unit.unitarray[i2].vertices!=null)
						    {
							    int aframe2=(int)Unit.unitarray[i2].aframe;
							    float unitscale=Unit.GetUnitScale(i2);
							    float angle=Unit.unitarray[i2].angle;
							    if (Unit.unitarray[i2].shiptype==1)
							    {
								    if (aframe2>920&&aframe2<1020)
								    {
									    aframe2-=aframe2%10;
								    }
								    if (aframe2>=465&&aframe2<=520)
								    {
									    aframe2-=aframe2%5;
								    }
							    }
							    if (Unit.unitarray[i2].shiptype==11)
							    {
								    if (aframe2>=10&&aframe2<=90)
								    {
									    aframe2-=aframe2%5;
								    }
							    }
							    if (Unit.unitarray[i2].shiptype==21)
							    {
								    if (aframe2>=920&&aframe2<=1010)
								    {
									    aframe2-=aframe2%10;
								    }
							    }
                                 if (Unit.unitarray[i2].shiptype==2||Unit.unitarray[i2].shiptype==4
                               ||Unit.unitarray[i2].shiptype==Unit.SENTRY)
                                 {
                                     aframe2=0;
                                 }
							    if (Unit.unitarray[i2].vertices[aframe2]!=null)
							    {
							    UnitVertices verts=Unit.unitarray[i2].vertices[aframe2];
							    if (verts!=null)
							    {
								    if (verts.Vertices!=null)
								    {
									    int max=verts.Vertices.Length;
									    for (int k=0;k<max;k++)
									    {
										    Vector3 vert=verts.Vertices[k];
										    //apply y-axis rotation
										    vert=Raymath.Vector3RotateByAxisAngle(vert,new Vector3(0,1,0),angle);
										    //apply scale
										    vert=Raymath.Vector3Scale(vert,unitscale);
										    //apply position
										    vert=Raymath.Vector3Add(vert,vector);
										    //calculate screen position of vert and mouse position
												   var res2 = Raylib.GetWorldToScreen(vert, camera);
												   distance=Raymath.Vector2Distance(res2,p1);
										    if (distance<25)
										    {
                                                if (distance<bestdistance)
                                                {
                                                    // Sounds on each closer vertex found, not only for
                                                    // the final pick.
                                                    Audio.Notification();
                                                    bestdistance=distance;                                   
                                                    id=i2;
                                                    if (distance<5)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
									    }
								    }
							    }
                                }
						    }
					    }
                    } 
                }
            //find enemies
            if (id==-1)
            {
                bestdistance=1000; 
                for (int i2 = 0; i2 < Unit.maxunits; i2++)
                {
                    // Reached only when no own unit was hit; this pass also skips Unit.SENTRY.
                    if (Unit.unitarray[i2].shiptype!=3&&Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==2&&Unit.unitarray[i2].shiptype!=Unit.SENTRY)
                    {
				        var vector=new Vector3(Unit.unitarray[i2].x,Unit.unitarray[i2].y,Unit.unitarray[i2].z);
				        var res = Raylib.GetWorldToScreen(vector, camera);
				        var distance=Raymath.Vector2Distance(res,p1);
					    if (distance<250)
					    {
						    //search vertex
						    if (Unit.unitarray[i2].vertices!=null)
						    {
							    int aframe2=(int)Unit.unitarray[i2].aframe;
							    float unitscale=Unit.GetUnitScale(i2);
							    float angle=Unit.unitarray[i2].angle;
							    if (Unit.unitarray[i2].shiptype==1)
							    {
								    if (aframe2>920&&aframe2<1020)
								    {
									    aframe2-=aframe2%10;
								    }
								    if (aframe2>=465&&aframe2<=520)
								    {
									    aframe2-=aframe2%5;
								    }
							    }
							    // Runs before the 11 and 21 snapping. Any shiptype whose last
							    // digit is above 1, except 6, tests frame 0. Shiptypes 1, 11 and
							    // 21 end in 1, so they keep their animation frame and snapping.
							    if (Unit.unitarray[i2].shiptype%10>1&&Unit.unitarray[i2].shiptype!=6)
							    {
								    aframe2=0;
							    }
							    if (Unit.unitarray[i2].shiptype==11)
							    {
								    if (aframe2>=10&&aframe2<=90)
								    {
									    aframe2-=aframe2%5;
								    }
							    }
							    if (Unit.unitarray[i2].shiptype==21)
							    {
								    if (aframe2>=920&&aframe2<=1010)
								    {
									    aframe2-=aframe2%10;
								    }
							    }
							    if (Unit.unitarray[i2].vertices[aframe2]!=null)
							    {
							    UnitVertices verts=Unit.unitarray[i2].vertices[aframe2];
							    if (verts!=null)
							    {
								    if (verts.Vertices!=null)
								    {
									    int max=verts.Vertices.Length;
									    for (int k=0;k<max;k++)
									    {
										    Vector3 vert=verts.Vertices[k];
										    //apply y-axis rotation
										    vert=Raymath.Vector3RotateByAxisAngle(vert,new Vector3(0,1,0),angle);
										    //apply scale
										    vert=Raymath.Vector3Scale(vert,unitscale);
										    //apply position
										    vert=Raymath.Vector3Add(vert,vector);
										    //calculate screen position of vert and mouse position
												   var res2 = Raylib.GetWorldToScreen(vert, camera);
												   distance=Raymath.Vector2Distance(res2,p1);
										    if (distance<25)
										    {
                                                if (distance<bestdistance)
                                                {
                                                    Audio.Notification();
                                                    bestdistance=distance;
                                                    id=i2;
                                                    if (distance<5)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
									    }
								    }
							    }
                                }
						    }
					    }
                    } 
                }
                // An enemy hit ends the method either way, skipping the rectangle step and the
                // flag sync. With own units selected the click changes nothing. With none, the
                // enemy index goes to GameUI.eselect.
                if (id!=-1)
                {
                    if (selectedunits==null)
                    {
                        GameUI.eselect=id;
                        Audio.Click();
                        return;
                    }
                    return;
                }
            }
                    //fix selection if we've got nothing
                    if (id==-1)
                    {
                        // Fallback when no mesh vertex was close: units are picked by their
                        // projected position raised 25 px, first own units whose shiptype ends in
                        // 1, within 50 px.
                        bestdistance=1000; 
                        //try to select any soldiers
                        for (int i2 = 0; i2 < Unit.maxunits; i2++)
                        {
                            if (Unit.unitarray[i2].shiptype!=3&&Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==1&&Unit.unitarray[i2].shiptype%10==1)
                            {
                                var res = Raylib.GetWorldToScreen(Unit.unitarray[i2].pos, camera);
                                res.Y-=25;
                                var distance=Raymath.Vector2Distance(res,p1);
                                if (distance<bestdistance)
                                {
                                // With a shiptype ending in 1 required above, the limit here works
                                // out to 50 px.
                                if (distance < 50 || distance < 80 && Unit.unitarray[i2].shiptype == 2)
                                {
                                
                                
                                    bestdistance=distance;
                                    id=i2;
                                }
                            }
                            }
                        }
                        //if not, then select any other unit
                        if (id==-1)
                        {
                            // Next, own shiptype 2 or 5 units, for which the 80 px clause always
                            // applies.
                            bestdistance=1000; 
                            for (int i2 = 0; i2 < Unit.maxunits; i2++)
                            {
                                if (Unit.unitarray[i2].shiptype!=3&&Unit.unitarray[i2].hp>0.0f&&Unit.unitarray[i2].race==1&&(Unit.unitarray[i2].shiptype==2||Unit.unitarray[i2].shiptype==5))
                                {
                                    var res = Raylib.GetWorldToScreen(Unit.unitarray[i2].pos, camera);
                                    res.Y-=25;
                                    var distance=Raymath.Vector2Distance(res,p1);
                                    if (distance<bestdistance)
                                    {
                                    if (distance < 30 || distance < 80 && (Unit.unitarray[i2].shiptype == 2||Unit.unitarray[i2].shiptype==5))
                                    {
                                    
                                    
                                        bestdistance=distance;
                                        id=i2;
                                    }							
                                }
                                }
                            }
                        }
                    }
                    
                   // Any unit hit from the stages above replaces the whole selection with that
                   // single unit, even if several were selected.
                   if (id!=-1)
                    {
                        selectedunits=new int[1];
                        selectedunits[0]=id;
				        Audio.Click();

				        Unit.WaveHello(id);
                        // The same selectiontime of 3 is set for each member by the rectangle
                        // step.
                        Unit.unitarray[id].selectiontime=3;
				        //Audio code Here
				        Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[id].x,Unit.unitarray[id].y,Unit.unitarray[id].z);
				        // Unit.SENTRY is matched as a whole value before the mod 10 reduction, so
				        // it reaches its own case; other shiptypes key on their last digit, e.g.
				        // 21 goes to case 1.
				        switch (Unit.unitarray[id].shiptype==Unit.SENTRY ? Unit.SENTRY : Unit.unitarray[id].shiptype%10)
				        {
				        case 1:
				        //infantry
				        if (Unit.unitarray[id].shiptype>1)
				        {
					        // Shiptypes 11 and 21 have fixed voice lines; any other shiptype above
					        // 1 ending in 1 plays nothing on a click.
					        if (Unit.unitarray[id].shiptype==11)
					        {
						        Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[id].x,Unit.unitarray[id].y,Unit.unitarray[id].z);
						        Audio.PlayUnitSound(Audio.SGT,Audio.SEL);
						        Audio.distance_multiplier=1;
					        }
					        if (Unit.unitarray[id].shiptype==21)
					        {
						        Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[id].x,Unit.unitarray[id].y,Unit.unitarray[id].z);
						        Audio.PlayUnitSound(Audio.HVY,Audio.SEL);
						        Audio.distance_multiplier=1;
					        }
						       
				        }
				        else
				        {
					        Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[id].x,Unit.unitarray[id].y,Unit.unitarray[id].z);
					        switch (Unit.unitarray[id].soldiertype)
					        {
						        case 0:
						        Audio.PlayUnitSound(Audio.INF,Audio.SEL);
						        break;
						        case Unit.MEDIC:
						        Audio.PlayUnitSound(Audio.MED,Audio.SEL);
						        break;
						        case Unit.ENGINEER:
						        Audio.PlayUnitSound(Audio.ENG,Audio.SEL);
						        break;
						        case Unit.SERGEANT:
						        Audio.PlayUnitSound(Audio.SGT,Audio.SEL);
						        break;
						        case Unit.HEAVY:
						        Audio.PlayUnitSound(Audio.HVY,Audio.SEL);
						        break;
					        }
					        Audio.distance_multiplier=1;
				        }
				        break;
				        case 2:
				        Audio.PlayUnitSound(Audio.TNK,Audio.SEL);
				        break;
                        case 4:
                        Audio.PlayUnitSound(Audio.TNK,Audio.SEL);
                        break;
				        case 5:
				        Audio.PlayUnitSound(Audio.WLK,Audio.SEL);
				        break;
				        case Unit.SENTRY:
				        Audio.PlayUnitSound(Audio.WLK,Audio.SEL);
				        break;
				        case 3:
				        break;
				        }
                   // Reset again here because the tank, walker and sentry cases play with the
                   // multiplier set before the switch.
                   Audio.distance_multiplier=1;
                   }
                    else
                    {
                         //check for buildings
                         for (int i=0;i<Building.maxbuildings;i++)
                        {
                            // If any living building is selected while deselection is locked, the
                            // click is ignored, leaving building and unit selection as they are.
                            if (Building.buildingarray[i].hp>0.0f)
                            {
                                if (Building.buildingarray[i].selected!=0)
                                {
                                 //do not de-select buildings
                                    if (GameUI.NoDeselect==1)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        for (int i=0;i<Building.maxbuildings;i++)
                        {
				                        // Each building is unselected in the same loop that scans
				                        // it, so afterwards only the hit building, if any, is
				                        // selected.
				                        Building.buildingarray[i].selected=0;
                            if (Building.buildingarray[i].hp>0.0f)
                            {
                                if (Building.buildingarray[i].vertices!=null)
                                {
                                    float Scale=6.375f;

										   UnitVertices verts=Building.buildingarray[i].vertices;
										   if (verts!=null)
										   {
											   if (verts.Vertices!=null)
											   {
                                                var vector=new Vector3(Building.buildingarray[i].x,Building.buildingarray[i].y,Building.buildingarray[i].z);
												   int max=verts.Vertices.Length;
												   for (int k=0;k<max;k++)
												   {
													   Vector3 vert=verts.Vertices[k];
                                                       //apply scale
                                                       vert=Raymath.Vector3Scale(vert,Scale);
                                                       //apply position
                                                       vert=Raymath.Vector3Add(vert,vector);
                                                       //calculate screen position of vert and mouse position
                                                              var res2 = Raylib.GetWorldToScreen(vert, camera);
                                                              float distance2=Raymath.Vector2Distance(res2,p1);
                                                       if (distance2<25)
                                                       {
                                                           // bestdistance is 1000 on entry, since the last
                                                           // fallback stage reset it and found nothing.
                                                           if (distance2<bestdistance)
                                                           {
                                               Audio.Notification();
                                                               bestdistance=distance2;
                                                               id=i;
                                                               if (distance2<5)
                                                               {
                                                                   break;
                                                               }
                                                           }
                                                       }
                                                   }
											   }
										   }
                            
                        }
                        }
                            }
                            // Choosing a building drops the unit selection; clicking empty ground
                            // leaves selectedunits as it was.
                            if (id!=-1)
                            {
								selectedunits=null;
                                Building.buildingarray[id].selected=1;
                            }
                    }
                    
        }
        
       
           // Rectangle step, reached both on the click call and on every held frame; like
           // drawselection, it needs both width and height nonzero.
           if (smx!=fmx&&smy!=fmy)
           {
               int uc=0;
	            float selectx=smx;
	            float selecty=smy;
	            float selectx2=fmx;
	            float selecty2=fmy;
               // Orders the corners so select* holds the smaller values; e.g. a drag from 300, 200
               // to 100, 50 tests x 100 to 300 and y 50 to 200.
               if (smx>fmx)
               {
	                selectx=fmx;
                    selectx2=smx;
               }
               if (smy>fmy)
               {
	                selecty=fmy;
	                selecty2=smy;
               }
                 // First pass only counts own living units whose projected origin lies inside the
                 // box, skipping shiptype 3, Unit.SENTRY and amode 100, to size the array.
                 for (int i=0;i<Unit.maxunits;i++)
                 {
                     if ((Unit.unitarray[i].hp<=0.0f&&Unit.unitarray[i].aframe>=259&&Unit.unitarray[i].aframe<270&&Unit.unitarray[i].shiptype==1)||Unit.unitarray[i].amode==100)
                     {
					    //dummy operator
 				     }
                     else

                     //exclude non-selectables
                     if (Unit.unitarray[i].shiptype==3||Unit.unitarray[i].shiptype==Unit.SENTRY)
                     {
                         //do nothing
                     }
                        else
                        if (Unit.unitarray[i].hp>0.0f&&Unit.unitarray[i].race==1)
                        {
				            var vector=new Vector3(Unit.unitarray[i].x,Unit.unitarray[i].y,Unit.unitarray[i].z);
				            var res = Raylib.GetWorldToScreen(vector, camera);
                            if (res.X>=selectx&&res.X<=selectx2&&res.Y>=selecty&&res.Y<=selecty2)
                            {
                                uc++;
                            }
                        }
                 }
                    // Capped at 12. The second pass fills entries in ascending unit index and
                    // stops at 12, so which units are kept depends on their index, not their place
                    // on screen.
                    if (uc>0)
                    {
	                if (uc>12)
	                {
		                uc=12;
	                }
                     
                     selectedunits=new int[uc];
                     int j=0;
                     for (int i=0;i<Unit.maxunits;i++)
                     {
	                     // This filter must match the counting pass, or fewer than uc entries get
	                     // written and the rest stay 0, which is itself a valid unit index.
	                     if (Unit.unitarray[i].shiptype==3||Unit.unitarray[i].shiptype==Unit.SENTRY||Unit.unitarray[i].amode==100)
	                     {
		                     //do nothing
	                     }
		                     else
                        if (Unit.unitarray[i].hp>0.0f&&Unit.unitarray[i].race==1)
                        {
				            var vector=new Vector3(Unit.unitarray[i].x,Unit.unitarray[i].y,Unit.unitarray[i].z);
				            var res = Raylib.GetWorldToScreen(vector, camera);
                            if (res.X>=selectx&&res.X<=selectx2&&res.Y>=selecty&&res.Y<=selecty2)
                            {
                                selectedunits[j]=i;
                                // While dragging this runs every frame, so members keep getting
                                // selectiontime 3 until the button is released.
                                Unit.unitarray[i].selectiontime=3;
                                
				                //Audio code Here
				                if (j==0&&audioplayed==0)
				                {
				                audioplayed=1;
				                // Only the first member speaks, once per drag, since audioplayed
				                // stays 1 until updatemouse sees no drag.
				                Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[i].x,Unit.unitarray[i].y,Unit.unitarray[i].z);
				                switch (Unit.unitarray[i].shiptype%10)
				                {
				                case 1:
				                //infantry
				                if (Unit.unitarray[i].shiptype>1)
				                {
					                // Here any shiptype above 1 ending in 1 other than 11 plays
					                // the HVY line, while the click path voices only 21 that way.
					                if (Unit.unitarray[i].shiptype==11)
					                {
						                Audio.PlayUnitSound(Audio.SGT,Audio.SEL);
					                }
					                else
					                {
						                Audio.PlayUnitSound(Audio.HVY,Audio.SEL);
					                }
                               }
                               else
                               {
					               switch (Unit.unitarray[i].soldiertype)
					               {
						               case 0:
						               Audio.PlayUnitSound(Audio.INF,Audio.SEL);
						               break;
						               case Unit.MEDIC:
						               Audio.PlayUnitSound(Audio.MED,Audio.SEL);
						               break;
						               case Unit.ENGINEER:
						               Audio.PlayUnitSound(Audio.ENG,Audio.SEL);
						               break;
						               case Unit.SERGEANT:
						               Audio.PlayUnitSound(Audio.SGT,Audio.SEL);
						               break;
						               case Unit.HEAVY:
						               Audio.PlayUnitSound(Audio.HVY,Audio.SEL);
						               break;
					               }

                                  }
					                break;
					                case 2:
					                Audio.PlayUnitSound(Audio.TNK,Audio.SEL);
					                break;
                                    case 4:
                                    Audio.PlayUnitSound(Audio.TNK,Audio.SEL);
                                    break;
					                case 5:
					                Audio.PlayUnitSound(Audio.WLK,Audio.SEL);
					                break;
					                }
					                Audio.distance_multiplier=1;
				                }
                                j++;
                                if (j>=uc)
                                {
                                 break;	
                                }
                            }
                        }								
                     }                      
                 }
                 else
                 {
                     // A box with nonzero width and height but no own units in it clears the
                     // selection.
                     selectedunits=null;
                 }
            }
            
            //selection display always handles this
            if (Program.togglepause!=0)
            {
                // The per-unit selected flags are rebuilt only while Program.togglepause is
                // nonzero: all are cleared, then race-1 members of selectedunits are set. The
                // early returns above skip this.
                for (int i3=0;i3<Unit.maxunits;i3++)
                {
                    Unit.unitarray[i3].selected=0;
                }
                if (selectedunits!=null)
                {
                for (int i=0;i<selectedunits.Length;i++)
                {
                    if (Unit.unitarray[selectedunits[i]].race==1)
                    {
				        Unit.unitarray[selectedunits[i]].selected=1;
                    }
                }
                }
            }
            
    }
}
