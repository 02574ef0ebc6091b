/*
 * Keeps the game's interface and production state in static fields and draws the heads-up display,
 * menus, minimap, portraits and command panels with Raylib. Layout is given in a 1920x1080 design
 * space, which RescaleX and RescaleY scale to the real resolution. init loads the textures and
 * places buttons, preferences and ReloadGui read stored settings and layout overrides, and play
 * resets the battlefield for a new game. The panel methods only raise queue counters and request
 * flags; doupgrade, through doproduction and advancebuild, turns those counters into units and
 * ships via BuildUnit and BuildShip. Mouse state is shared through lclick, lpress, ldown, rclick
 * and mpressxy. A button acts only when the release lands on the button whose corner was recorded
 * at press time, and the button that acts zeroes lclick so no second button in the same frame acts
 * on it.
 */
using Raylib_cs;
using System;
using System.Numerics;

namespace game3d
{
    /// <summary>
    /// Every member is static, so there is one interface state for the whole process; play and
    /// resetupgrades put its per-game parts back to their starting values.
    /// </summary>
    public class GameUI
    {
        /// <summary>
        /// Nine textures, loaded from b1 to b9 by init. Building slot i uses entry i-1. Each
        /// texture is a 3x3 grid of 128-pixel tiles, and DoSelectionIcons picks the tile from the
        /// building's health in tenths.
        /// </summary>
        public static Texture2D[] buildingicon = new Texture2D[9];
        public static Texture2D mousecircle;
        /// <summary>
        /// Screen boxes for the eight achievements, laid out by init as four columns by two rows of
        /// 128-unit squares.
        /// </summary>
        public static int[] achieve_x = new int[8];
        public static int[] achieve_y = new int[8];
        public static int[] achieve_w = new int[8];
        public static int[] achieve_h = new int[8];
        /// <summary>
        /// One flag per achievement: 0 not yet earned, 1 earned. Achieve sets it and also writes
        /// the matching storage key.
        /// </summary>
        public static int[] achieved = new int[8];
        /// <summary>
        /// Banner timer for each achievement. Achieve starts it at 11. DoAchievements draws the
        /// banner while the value is from 10 up to but not including 1000, using the value itself,
        /// capped at 255, as opacity.
        /// </summary>
        public static float[] achievedalpha = new float[8];
        /// <summary>
        /// Banner captions, filled by index in init; DoAchievements passes them through DrawText,
        /// which translates them.
        /// </summary>
        public static string[] achieved_desc = new string[8];  
        public static Texture2D achievements;
        /// <summary>
        /// Opacity of the top-left status overlay. Messages fades it by 3 per delta and sets it
        /// back to 255 whenever a message or alert line is on screen.
        /// </summary>
        public static float overlay2alpha = 0;
        /// <summary>
        /// Tooltip text and life. settooltip sets tooltiptime to 120, Messages counts it down by 2
        /// per delta, and DoToolTips fades the box with it.
        /// </summary>
        public static string tooltip = "";
        public static float tooltiptime = 0;
        /// <summary>
        /// Tooltip box in design units. These start values are the same ones the one-argument
        /// settooltip restores on each call.
        /// </summary>
        public static float tooltip_x = 1570, tooltip_y = 650, tooltip_w = 275, tooltip_h = 40;
        public static int killcount = 0;
        /// <summary>
        /// Fog colour as 0..1 channel fractions plus an alpha of 80. play replaces the set with one
        /// of four presets chosen at random.
        /// </summary>
        public static float fogr = 107 / 255.0f, fogg = 111 / 255.0f, fogb = 97 / 255.0f, foga = 80;
        public static int extrafoliage = 0, reducefoliage = 0;
        /// <summary>
        /// While this is 1, BuildUnit leaves portraitmsg and portraiton alone. play sets it only
        /// around Scenario.SetupBattlefield.
        /// </summary>
        public static int NOPORTRAIT = 0;
        /// <summary>
        /// Easter egg clock: -1 or any value up to 0 means off. While it is positive, Messages
        /// steps it up each frame and turns it back to -1 once it passes 5400.
        /// </summary>
        public static int EasterEggTime = -1;
        public static int f3alpha = 0;
       
        /// <summary>
        /// Cleared to 0 by play at the start of each new game.
        /// </summary>
        public static int victory = 0;
        /// <summary>
        /// An empty value is read as "en" by DrawText the first time it sets up translation. It
        /// also selects the media/txt file of that name.
        /// </summary>
        public static string language = "";
        public static Texture2D EasterEggAnim;
        public static Sound EasterEggAudio;
        public static Shader EasterEggShader;
        //fonts
        public static Font gamefont;
        //ui imagery
        public static Texture2D[] icon = new Texture2D[17];
        public static Texture2D loadingbar;
        public static Texture2D loadingpanel;
        public static Texture2D overlay;
        public static Texture2D overlay2;
        public static Texture2D underlay;
        public static Texture2D menu_options;
        public static Texture2D scenario_tab;
        public static Texture2D assaulticon, defendericon, standardicon, tankicon, chaosicon, walkericon, sentryicon;
        /// <summary>
        /// Position of the last left press, packed as x + y*1920. A button treats a click as its
        /// own only when this equals its own corner packed the same way, so a press that starts on
        /// one button and is released on another does nothing.
        /// </summary>
        public static int mpressxy = -1;
        public static int JustClickedSelectionIcon = 0;        
        /// <summary>
        /// Top-left corner, in design units, of the grid of selected-unit icons drawn by
        /// DoSelectionIcons.
        /// </summary>
        public static int unit_x = 513, unit_y = 815;       
        public static Texture2D[] language_icon; // icons for selecting language
        public static int drawingabox = 0;
        /// <summary>
        /// Boxes for five language flags, laid out in one row by init.
        /// </summary>
        public static int[] language_x = new int[5];
        public static int[] language_y = new int[5];
        public static int[] language_w = new int[5];
        public static int[] language_h = new int[5];
        /// <summary>
        /// Cleared to 0 by play for each new game.
        /// </summary>
        public static float gameovertime = 0;
       
        /// <summary>
        /// Radar damage from 0 upward. drawminimap turns it into the opacity of a noise layer over
        /// the minimap, 255 times the value, and draws nothing while it is 0 or less.
        /// </summary>
        public static float radardamage = 0;
        /// <summary>
        /// World position under the mouse. InfoMouseOver treats an x of -1000 as "no ground under
        /// the pointer" and draws nothing then.
        /// </summary>
        public static float mouseoverworldx;
        public static float mouseoverworldz;
        public static float mouseoverchecktime = 0;
        public static int omx = 0, omy = 0;
        /// <summary>
        /// DrawHealth shows this unit's health bar and icons even though it is not a friendly unit.
        /// resetupgrades sets it back to -1.
        /// </summary>
        public static int eselect = -1; // enemy unit selected
        public static Texture2D targetmouse;
        public static Texture2D targetfire;
        public static Texture2D targetmove;
        public static Texture2D portraitnoise;
        /// <summary>
        /// Life of the special cursor. SetMouseTargetType sets 90, or 5 for the plain target
        /// cursor. DoMouseTarget takes 2 per delta off it, so 90 lasts 45 delta units.
        /// </summary>
        public static float targettime = 0;
        /// <summary>
        /// Cursor kind: one of the three constants below, or -1 once the timer has run out, in
        /// which case no special cursor is drawn.
        /// </summary>
        public static int targettype = 0;
        public const int TARGETMOVE = 1;
        public const int TARGETFIRE = 2;
        public const int TARGET = 0;
        /// <summary>
        /// Ground point of the current target. -1000 on either axis means no point.
        /// </summary>
        public static float targetx = 0;
        public static float targetz = 0;
        /// <summary>
        /// Unit index the target marker follows, or -1. SetMouseTargetXZ sets it only for a valid
        /// index.
        /// </summary>
        public static int targetj;
        /// <summary>
        /// Two sets of eight noise frames. The minimap and the comms window draw a random frame
        /// each time to give a static effect.
        /// </summary>
        public static Texture2D[] whitenoise = new Texture2D[8];
        public static Texture2D[] whitenoise2 = new Texture2D[8];       
        public static Texture2D minimap;
        public static Texture2D briefing;
        public static int mousehasmoved = 0;
        /// <summary>
        /// play sets this to 1 when a battle starts or resumes.
        /// </summary>
        public static int juststarted = 0;
        /// <summary>
        /// drawminimap sets this to 1, together with cameramovetox and cameramovetoz, while the
        /// left button is held over the minimap.
        /// </summary>
        public static int cameramoveto = 0;
        public static float cameramovetox = 0;
        public static float cameramovetoz = 0;
        /// <summary>
        /// resetsnowing holds the snow setting for the next game; play copies it into snowing after
        /// the battlefield is set up, and randomises it first in autoplay.
        /// </summary>
        public static float snowing = 0, resetsnowing = 0;
        public static int fog = 0;
        public static Texture2D outofammo;
        public static int mx;
        public static int my;
        /// <summary>
        /// Set to 1 when the pointer is over a button or the minimap. handleupgrade sets it back to
        /// 0 at its start, so it only keeps values set later in the same frame.
        /// </summary>
        public static int NoMoveCam = 0;
        /// <summary>
        /// Damage scale, 0.333 by default. preferences replaces it only with one of four exact
        /// stored strings.
        /// </summary>
        public static float damagemultiplier = 0.333f;
        /// <summary>
        /// 1 from the moment reinforcements are requested. While it is set, the request button
        /// cannot be used again and isairstrikeallowed returns 0.
        /// </summary>
        public static int requestdropship = 0;
        public static int requestairstrike = 0;
        public static Texture2D checkbox, uncheckbox;
        /// <summary>
        /// 0 or 1, drawn by the options screen as a check box. play randomises it in autoplay.
        /// </summary>
        public static int groundfog = 0;
        /// <summary>
        /// Loaded from the "superiorfleet" key by preferences.
        /// </summary>
        public static int spacesuperior = 0;
        /// <summary>
        /// Loaded from the "bloom" key by preferences as 0 or 1.
        /// </summary>
        public static int bloom = 0;
        /// <summary>
        /// Loads the stored preferences from LocalStorage, one key at a time. Each key changes its
        /// field only when the stored text exactly matches one of the listed cases. A missing key,
        /// a null value or any other text (for example "5" for difficulty) falls through the
        /// switch, and the current value is kept.
        /// </summary>
        public static void preferences()
        {
            string stotxt;
            // Only "1" to "4" are accepted, so Program.difficulty stays within 1..4 when it comes
            // from storage.
            stotxt = LocalStorage.getitem("difficulty");
            switch (stotxt)
            {
                case "1":
                    Program.difficulty = 1;
                    break;
                case "2":
                    Program.difficulty = 2;
                    break;
                case "3":
                    Program.difficulty = 3;
                    break;
                case "4":
                    Program.difficulty = 4;
                    break;
            }

            // The match is on text: "0.40" or "1" do not match "0.4" or "1.0", so damagemultiplier
            // keeps its current value, 0.333 at startup.
            stotxt = LocalStorage.getitem("damagemultiplier");
            switch (stotxt)
            {
                case "0.333":
                    damagemultiplier = 0.333f;
                    break;
                case "0.4":
                    damagemultiplier = 0.4f;
                    break;
                case "1.0":
                    damagemultiplier = 1.0f;
                    break;
                case "0.2":
                    damagemultiplier = 0.2f;
                    break;
            }

            // This one goes to Program.ambientocclusion, not to a field of this class.
            stotxt = LocalStorage.getitem("ambient");
            switch (stotxt)
            {
                case "1":
                    Program.ambientocclusion = 1;
                    break;
                case "0":
                    Program.ambientocclusion = 0;
                    break;
            }

            stotxt = LocalStorage.getitem("bloom");
            switch (stotxt)
            {
                case "1":
                    bloom = 1;
                    break;
                case "0":
                    bloom = 0;
                    break;
            }


            // "1" turns on the frame counter that Messages draws at design position (40, 300).
            stotxt = LocalStorage.getitem("showfps");
            switch (stotxt)
            {
                case "1":
                    showfps = 1;
                    break;
                case "0":
                    showfps = 0;
                    break;
            }

            // Stored in Program.noenemies as 0 or 1.
            stotxt = LocalStorage.getitem("noenemies");
            switch (stotxt)
            {
                case "1":
                    Program.noenemies = 1;
                    break;
                case "0":
                    Program.noenemies = 0;
                    break;
            }

            // Read into obey, the flag behind the obey check box laid out by obey_x..obey_h.
            stotxt = LocalStorage.getitem("alwaysobey");
            switch (stotxt)
            {
                case "1":
                    obey = 1;
                    break;
                case "0":
                    obey = 0;
                    break;
            }

            // Read into spacesuperior, which is also the field behind the check box at
            // spacesuperior_x.
            stotxt = LocalStorage.getitem("superiorfleet");
            switch (stotxt)
            {
                case "1":
                    spacesuperior = 1;
                    break;
                case "0":
                    spacesuperior = 0;
                    break;
            }

            // 0 or 1 into the ammo flag; the key and the field share the name.
            stotxt = LocalStorage.getitem("ammo");
            switch (stotxt)
            {
                case "1":
                    ammo = 1;
                    break;
                case "0":
                    ammo = 0;
                    break;
            }
            // The last key read; grenades follows the same 0/1 rule as the keys above.
            stotxt = LocalStorage.getitem("grenades");
            switch (stotxt)
            {
                case "1":
                    grenades = 1;
                    break;
                case "0":
                    grenades = 0;
                    break;
            }
        }
        /// <summary>
        /// Unlocks achievement i (0..7), once. An index outside 0..7 returns at once. Nothing is
        /// recorded during the intro or any automatic play mode, so demos never unlock
        /// achievements.
        /// </summary>
        public static void Achieve(int i)
        {
            if (i < 0 || i > 7)
            {
                return;
            }

            // Any non-zero automatic mode counts, so all five checks must stay 0 for the player to
            // earn an achievement.
            if (Program.intromode != 0 || Program.autorts != 0 || Program.autospace != 0 || Program.autoboth != 0 || Program.autoplay != 0)
            {
                return;
            }
            
            // A second call for an achievement that is already earned does nothing, so callers can
            // run their checks every frame.
            if (achieved[i] == 0)
            {                
                achieved[i] = 1;
                // 11 is just above the threshold of 10 in DoAchievements, so the banner starts
                // almost transparent and fades in.
                achievedalpha[i] = 11;
                // The stored key is "achievement_" plus the index, for example "achievement_3" for
                // Researched All Tech.
                LocalStorage.setitem("achievement_"+i.ToString(), "1");
                Audio.Notification();
            }
        }
        /// <summary>
        /// Draws the fading banner of each achievement earned in this session, stacked from the top
        /// left. c counts the banners drawn this frame, so the first visible banner sits at design
        /// y 248 and each later one 128 lower.
        /// </summary>
        public static void DoAchievements()
        {
            int c = 0;
            for (int i = 0; i < 8; i++)
            {
                // Achievements that were never triggered keep an alpha of 0 and are skipped.
                if (achievedalpha[i]>=10)
                {
                    // The timer grows by 2.5 per delta. Starting at 11, it reaches full opacity at
                    // 255 after about 98 delta units and stays solid until 1000, about 396 delta
                    // units in all.
                    achievedalpha[i] += ship.delta*2.5f;
                    // Past 1000 the timer keeps growing, but the banner is no longer drawn and no
                    // longer takes a row.
                    if (achievedalpha[i] < 1000)
                    {
                        c++;
                        int al = (int)achievedalpha[i];
                        // Clamps the opacity to the byte range that Color takes.
                        if (al>255)
                        {
                            al = 255;
                        }
                        if (al<0)
                        {
                            al = 0;
                        }
                        // The sheet is a 4x2 grid of 256-pixel tiles. For i = 5 the column is 5 %
                        // 4 = 1 and the row is (5 - 1) / 4 = 1, so the source is (256, 256).
                        Rectangle r = new Rectangle(i % 4*256, 256 * ((i - (i % 4)) / 4), 256, 256);
                        // Draws the 256-pixel tile scaled into a 128x128 design box at x 10.
                        Raylib.DrawTexturePro(achievements, r, new Rectangle(RescaleX(10), RescaleY(120+(c*128)), RescaleX(128), RescaleY(128)), new System.Numerics.Vector2(0, 0), 0.0f, new Color(255,255,255,al));
                        // The caption sits 132 units to the right of the icon and 40 units below
                        // its top, fading with it.
                        DrawText(achieved_desc[i], RescaleX(142), RescaleY(120 + (c * 128)+40), largefont, new Color(255,255,255,al));
                    }
                }
            }
        }
        /// <summary>
        /// Loads the animated intro texture that Messages draws while EasterEggTime is positive.
        /// Registering it with UnloadHelper keeps it on the same release path as the other
        /// textures.
        /// </summary>
        public static void LoadEasterEgg()
        {
            EasterEggAnim = Raylib.LoadTexture("media/audio/notification/easter_egg_intro.png");
            UnloadHelper.AddTexture(EasterEggAnim);
        }
        /// <summary>
        /// Draws txt translated, with an optional one-pixel black shadow. While Translation.ready
        /// is 0, each call first starts translation with the font and the language file, then
        /// changes the three font sizes. Example at 1080 lines: English makes largefont 24 - 4 =
        /// 20, any other language 24 + 14 = 38.
        /// </summary>
        public static void DrawText(string txt,int x,int y,int fontsize, Color c)
        {
            if (Translation.ready == 0)
            {
                // An empty language means English, so the file becomes media/txt/en.txt.
                if (language == "")
                {
                    language = "en";
                }
                // gamefont is taken from Translation after init, so every later draw uses the font
                // that matches the language file.
                Translation.init(Program.fontfile, "media/txt/" + language + ".txt");
                gamefont = Translation.myfont;
                if (language != "en")
                {
                    // The offsets are in design units run through RescaleY, so the growth scales
                    // with the screen height.
                    smallfont += RescaleY(5);
                    normalfont += RescaleY(8);
                    largefont += RescaleY(14);
                }
                else
                {
                    smallfont -= RescaleY(2);
                    normalfont -= RescaleY(3);
                    largefont -= RescaleY(4);                   
                }               
            }
            // Every string goes through translate on every call, including strings the caller
            // already translated.
            txt = Translation.translate(txt);
            // The shadow is drawn first and offset by one pixel, with the same alpha as the text
            // so both fade together.
            if (Program.textbk == 1)
            {
                Raylib.DrawTextEx(gamefont, txt, new System.Numerics.Vector2(x + 1, y + 1), fontsize, fontsize / 8, new Color(0, 0, 0, (int)c.A));
            }
            // Letter spacing is fontsize / 8 in integer math, so 16 gives 2 and anything under 8
            // gives 0.
            Raylib.DrawTextEx(gamefont, txt, new System.Numerics.Vector2(x, y), fontsize, fontsize / 8, c);
        }
        /// <summary>
        /// Lays static noise over the space comms view in proportion to the damage of each
        /// SPACECOMMS building. Example: hp 150 of 200 gives a ratio of 0.75, and opacity 255 - 191
        /// = 64 before flicker; a building at 0 hp gives fully opaque noise.
        /// </summary>
        public static void CommsDamage()
        {
            for (int i = 0; i < Building.maxbuildings; i++)
            {
                // Each matching building draws its own layer at the same spot, so with two damaged
                // ones the noise adds up.
                if (Building.buildingarray[i].category == Building.SPACECOMMS)
                {
                    var hpp = (Building.buildingarray[i].hp / Building.buildingarray[i].basehp);
                    var a = 255 - (int)(255 * hpp);
                    // Only partial damage flickers. Undamaged (0) and fully damaged (255) values
                    // stay steady.
                    if (a < 255 && a > 0)
                    {
                        // The flicker is ±32 on a sine of the unit frame counter, one cycle every
                        // 2π / 0.05 ≈ 126 frames.
                        float x = 32 * (float)System.Math.Sin((Unit.uframe) * 0.05f);
                        a += (int)(x);
                    }
                    // The flicker and negative health can push a out of 0..255, so it is clamped
                    // before going into Color.
                    if (a > 255)
                    {
                        a = 255;
                    }                    
                    if (a < 0)
                    {
                        a = 0;
                    }

                    // A random one of the eight whitenoise2 frames is chosen on each call, which
                    // makes the noise crawl.
                    Raylib.DrawTextureEx(whitenoise2[ship.random.Next(0, 8)], new System.Numerics.Vector2(RescaleX(1200), RescaleY(815)), 0, gscale, new Color(255, 255, 255, a));
                }
            }
        }
        /// <summary>
        /// Sets the target marker. An x of exactly -1000 is a flag: z then holds a unit index, and
        /// targetj follows that unit. Example: (-1000, 12) follows unit 12 when maxunits is above
        /// 12; (-1000, -3) leaves targetj at -1.
        /// </summary>
        public static void SetMouseTargetXZ(float x,float z)
        {
            targetx = x;
            targetz = z;
            // Cleared first, so a plain ground point drops any unit that was being followed
            // before.
            targetj = -1;
            // The (int) cast truncates, so 12.7 also selects unit 12.
            if (x==-1000 && (int)z>=0 && (int)z<Unit.maxunits)
            {
                targetj = (int)z;
            }
        }
        /// <summary>
        /// Starts a cursor of type i and clears the target point. It must be called before
        /// SetMouseTargetXZ, because it writes -1000 to targetx and targetz and would erase a point
        /// set earlier.
        /// </summary>
        public static void SetMouseTargetType(int i)
        {
            // Fire and move cursors live for 90; the plain target is cut to 5 further down so it
            // vanishes almost at once unless renewed.
            targettime = 90f;
            targettype = i;
            targetx = -1000;
            targetz = -1000;
            // Values out of range become the plain target cursor.
            if (targettype > 2)
            {
                targettype = 0;
            }
            if (targettype < 0)
            {
                targettype = 0;
            }
            if (targettype == 0)
            {
                targettime = 5;
            }
        }
        /// <summary>
        /// Draws the animated special cursor at the mouse position while its timer lasts. It also
        /// works out the screen position of the target point or unit, projected just above the
        /// ground at y 0.01.
        /// </summary>
        public static void DoMouseTarget(Camera3D camera)
        {
            int mx = Raylib.GetMouseX();
            int my = Raylib.GetMouseY();

            // The timer drops by 2 per delta. When it hits 0 or below, the type becomes -1 and the
            // switch below draws nothing.
            if (targettime > 0)
            {
                targettime -= ship.delta * 2;
            }
            else
            {
                // Expiry also drops the followed unit, so the next target starts clean.
                targettype = -1;
                targetj = -1;
            }
            //first to XZ coordinates
            float x = -1000;
            // -1000 stays in place unless a target point or a followed unit was found.
            float z = -1000;
            if (targetx > -1000 && targetz > -1000)
            {
                var vv2 = Raylib.GetWorldToScreen(new Vector3(targetx, 0.01f, targetz), camera);
                x = vv2.X;
                z = vv2.Y;
            }

            if (targetj != -1)
            {
                var vv2 = Raylib.GetWorldToScreen(new Vector3(Unit.unitarray[targetj].x, 0.01f, Unit.unitarray[targetj].z), camera);
                x = vv2.X;
                z = vv2.Y;
            }
            // The pulse is 0.95 + 0.25 sin(3 × uframe degrees), so the scale swings between 0.7
            // and 1.2 and repeats every 120 frames.
            float scalemultiplier = 0.95f + 0.25f * (float)System.Math.Sin((3 * Unit.uframe * 3.14159f / 180));

            switch (targettype)
            {
                case TARGET:
                    {
                        // The texture is drawn at 0.5 × gscale × pulse and moved up and left by 32
                        // × gscale × pulse, which puts the centre of a 128-pixel sprite on the
                        // mouse.
                        Raylib.DrawTextureEx(targetmouse, new System.Numerics.Vector2(mx - 32 * gscale * scalemultiplier, my - 32 * gscale * scalemultiplier), 0, 0.5f * gscale * scalemultiplier, Color.White);
                        break;
                    }
                // TARGETFIRE is drawn for one frame only: it then becomes TARGETMOVE, which shows
                // for the rest of the timer.
                case TARGETFIRE:
                    {
                        Raylib.DrawTextureEx(targetfire, new System.Numerics.Vector2(mx - 32 * gscale * scalemultiplier, my - 32 * gscale * scalemultiplier), 0, 0.5f * gscale * scalemultiplier, Color.White);
                        targettype = TARGETMOVE;
                        break;
                    }
                case TARGETMOVE:
                    {
                        Raylib.DrawTextureEx(targetmove, new System.Numerics.Vector2(mx - 32 * gscale * scalemultiplier, my - 32 * gscale * scalemultiplier), 0, 0.5f * gscale * scalemultiplier, Color.White);
                        break;
                    }
            }
        }
        /// <summary>
        /// Runs one research and production step. It does nothing while paused. Production runs
        /// even without a science facility, and research advances only while a SCIENCEFACILITY
        /// stands.
        /// </summary>
        public static void doupgrade()
        {
            if (Program.togglepause != 0)
            {
                return;
            }
            // Called before the science check, so losing the science facility stops research but
            // not the production queues.
            doproduction();
            if (Building.IsCategoryAlive(Building.SCIENCEFACILITY) == 0)
            {
                return;
            }
            // -1 means no research is chosen. resetupgrades puts it back to -1.
            if (upgradeselected != -1)
            {
                // The step is upgraderate × (1 - level × 0.125). It is not scaled by delta. At the
                // default 0.125 the step is 0.125 at level 0 (801 calls to pass 100) and 0.0625 at
                // level 4 (1601 calls).
                upgradepercent[upgradeselected] += upgraderate * (1f - upgradelevel[upgradeselected] * 0.125f);
                int oldlevel = upgradelevel[upgradeselected];
                // 100 must be passed, not just reached, before a level is gained. Any progress
                // past 100 is lost because percent goes back to 0.
                if (upgradepercent[upgradeselected] > 100)
                {
                    upgradepercent[upgradeselected] = 0;
                    upgradelevel[upgradeselected]++;
                    // The research-complete voice plays only on the step from level 4 to 5, the
                    // last level.
                    if (oldlevel == 4)
                    {
                        Audio.VoiceNotify(Audio.ALERT_RESEARCHCOMPLETE);
                    }
                }
                // A selected upgrade at level 5 keeps being stepped, but this clamp holds it at 5
                // with 0 percent, so it never goes past the top level.
                if (upgradelevel[upgradeselected] > 4)
                {
                    upgradepercent[upgradeselected] = 0;
                    upgradelevel[upgradeselected] = 5;
                }
            }
        }
        /// <summary>
        /// Loads layout overrides from media/txt/gui.txt, one "key=value" line per setting. The key
        /// is the exact, case-sensitive text before the first '='. Unknown keys are ignored, and a
        /// key that appears twice keeps its last value. Fields without a case here, such as bn_x or
        /// menu_y2, always keep their code defaults.
        /// </summary>
        public static void ReloadGui()
        {
            try
            {
                // If the file is missing or cannot be read, control goes straight to the catch
                // block and every layout field keeps its current value.
                string[] lines = System.IO.File.ReadAllLines("media/txt/gui.txt");
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    // IndexOf > 0 skips lines without '=' and lines that start with '=', since
                    // those have no key.
                    if (line.IndexOf("=") > 0)
                    {
                        // Only the text before the first '=' is the key, so "play_x=10=20" still
                        // matches play_x; how the value is read is up to Program.readint.
                        string key = line.Substring(0, line.IndexOf("="));
                        switch (key)
                        {
                            // Values are design-space units, like the defaults below, and are
                            // scaled when drawn.
                            case "minimap_x": minimap_x = Program.readint(line); break;
                            case "minimap_y": minimap_y = Program.readint(line); break;
                            case "ambientocclusion_x": ambientocclusion_x = Program.readint(line); break;
                            case "ambientocclusion_y": ambientocclusion_y = Program.readint(line); break;
                            case "ambientocclusion_w": ambientocclusion_w = Program.readint(line); break;
                            case "ambientocclusion_h": ambientocclusion_h = Program.readint(line); break;
                            case "blurfilter_x": blurfilter_x = Program.readint(line); break;
                            case "blurfilter_y": blurfilter_y = Program.readint(line); break;
                            case "blurfilter_w": blurfilter_w = Program.readint(line); break;
                            case "blurfilter_h": blurfilter_h = Program.readint(line); break;
                            case "sandbox_x": sandbox_x = Program.readint(line); break;
                            case "sandbox_y": sandbox_y = Program.readint(line); break;
                            case "sandbox_w": sandbox_w = Program.readint(line); break;
                            case "sandbox_h": sandbox_h = Program.readint(line); break;
                            case "spacesuperior_x": spacesuperior_x = Program.readint(line); break;
                            case "spacesuperior_y": spacesuperior_y = Program.readint(line); break;
                            case "spacesuperior_w": spacesuperior_w = Program.readint(line); break;
                            case "spacesuperior_h": spacesuperior_h = Program.readint(line); break;
                            case "groundfog_x": groundfog_x = Program.readint(line); break;
                            case "groundfog_y": groundfog_y = Program.readint(line); break;
                            case "groundfog_w": groundfog_w = Program.readint(line); break;
                            case "groundfog_h": groundfog_h = Program.readint(line); break;
                            case "treealpha_x": treealpha_x = Program.readint(line); break;
                            case "treealpha_y": treealpha_y = Program.readint(line); break;
                            case "treealpha_w": treealpha_w = Program.readint(line); break;
                            case "treealpha_h": treealpha_h = Program.readint(line); break;
                            case "obey_x": obey_x = Program.readint(line); break;
                            case "obey_y": obey_y = Program.readint(line); break;
                            case "obey_w": obey_w = Program.readint(line); break;
                            case "obey_h": obey_h = Program.readint(line); break;
                            case "snowing_x": snowing_x = Program.readint(line); break;
                            case "snowing_y": snowing_y = Program.readint(line); break;
                            case "snowing_w": snowing_w = Program.readint(line); break;
                            case "snowing_h": snowing_h = Program.readint(line); break;
                            case "spacewindow_x": spacewindow_x = Program.readint(line); break;
                            case "spacewindow_y": spacewindow_y = Program.readint(line); break;
                            case "spacewindow_w": spacewindow_w = Program.readint(line); break;
                            case "spacewindow_h": spacewindow_h = Program.readint(line); break;
                            case "veg_x": veg_x = Program.readint(line); break;
                            case "veg_y": veg_y = Program.readint(line); break;
                            case "veg_w": veg_w = Program.readint(line); break;
                            case "veg_h": veg_h = Program.readint(line); break;
                            case "fog_x": fog_x = Program.readint(line); break;
                            case "fog_y": fog_y = Program.readint(line); break;
                            case "fog_w": fog_w = Program.readint(line); break;
                            case "fog_h": fog_h = Program.readint(line); break;
                            case "togglewindow_x": togglewindow_x = Program.readint(line); break;
                            case "togglewindow_y": togglewindow_y = Program.readint(line); break;
                            case "togglewindow_w": togglewindow_w = Program.readint(line); break;
                            case "togglewindow_h": togglewindow_h = Program.readint(line); break;
                            case "showfps_x": showfps_x = Program.readint(line); break;
                            case "showfps_y": showfps_y = Program.readint(line); break;
                            case "showfps_w": showfps_w = Program.readint(line); break;
                            case "showfps_h": showfps_h = Program.readint(line); break;
                            case "ammo_x": ammo_x = Program.readint(line); break;
                            case "ammo_y": ammo_y = Program.readint(line); break;
                            case "ammo_w": ammo_w = Program.readint(line); break;
                            case "ammo_h": ammo_h = Program.readint(line); break;
                            case "grenades_x": grenades_x = Program.readint(line); break;
                            case "grenades_y": grenades_y = Program.readint(line); break;
                            case "grenades_w": grenades_w = Program.readint(line); break;
                            case "grenades_h": grenades_h = Program.readint(line); break;
                            case "freebuild_x": freebuild_x = Program.readint(line); break;
                            case "freebuild_y": freebuild_y = Program.readint(line); break;
                            case "freebuild_w": freebuild_w = Program.readint(line); break;
                            case "freebuild_h": freebuild_h = Program.readint(line); break;
                            case "damage_low_x": damage_low_x = Program.readint(line); break;
                            case "damage_low_y": damage_low_y = Program.readint(line); break;
                            case "damage_low_w": damage_low_w = Program.readint(line); break;
                            case "damage_low_h": damage_low_h = Program.readint(line); break;
                            case "damage_vlow_x": damage_vlow_x = Program.readint(line); break;
                            case "damage_vlow_y": damage_vlow_y = Program.readint(line); break;
                            case "damage_vlow_w": damage_vlow_w = Program.readint(line); break;
                            case "damage_vlow_h": damage_vlow_h = Program.readint(line); break;
                            case "damage_normal_x": damage_normal_x = Program.readint(line); break;
                            case "damage_normal_y": damage_normal_y = Program.readint(line); break;
                            case "damage_normal_w": damage_normal_w = Program.readint(line); break;
                            case "damage_normal_h": damage_normal_h = Program.readint(line); break;
                            case "research_slow_x": research_slow_x = Program.readint(line); break;
                            case "research_slow_y": research_slow_y = Program.readint(line); break;
                            case "research_slow_w": research_slow_w = Program.readint(line); break;
                            case "research_slow_h": research_slow_h = Program.readint(line); break;
                            case "research_normal_x": research_normal_x = Program.readint(line); break;
                            case "research_normal_y": research_normal_y = Program.readint(line); break;
                            case "research_normal_w": research_normal_w = Program.readint(line); break;
                            case "research_normal_h": research_normal_h = Program.readint(line); break;
                            case "research_fast_x": research_fast_x = Program.readint(line); break;
                            case "research_fast_y": research_fast_y = Program.readint(line); break;
                            case "research_fast_w": research_fast_w = Program.readint(line); break;
                            case "research_fast_h": research_fast_h = Program.readint(line); break;
                            case "difficulty1_x": difficulty1_x = Program.readint(line); break;
                            case "difficulty1_y": difficulty1_y = Program.readint(line); break;
                            case "difficulty1_w": difficulty1_w = Program.readint(line); break;
                            case "difficulty1_h": difficulty1_h = Program.readint(line); break;
                            case "difficulty2_x": difficulty2_x = Program.readint(line); break;
                            case "difficulty2_y": difficulty2_y = Program.readint(line); break;
                            case "difficulty2_w": difficulty2_w = Program.readint(line); break;
                            case "difficulty2_h": difficulty2_h = Program.readint(line); break;
                            case "difficulty3_x": difficulty3_x = Program.readint(line); break;
                            case "difficulty3_y": difficulty3_y = Program.readint(line); break;
                            case "difficulty3_w": difficulty3_w = Program.readint(line); break;
                            case "difficulty3_h": difficulty3_h = Program.readint(line); break;
                            case "difficulty4_x": difficulty4_x = Program.readint(line); break;
                            case "difficulty4_y": difficulty4_y = Program.readint(line); break;
                            case "difficulty4_w": difficulty4_w = Program.readint(line); break;
                            case "difficulty4_h": difficulty4_h = Program.readint(line); break;
                            case "ambient_x": ambient_x = Program.readint(line); break;
                            case "ambient_y": ambient_y = Program.readint(line); break;
                            case "ambient_w": ambient_w = Program.readint(line); break;
                            case "ambient_h": ambient_h = Program.readint(line); break;
                            case "performance_x": performance_x = Program.readint(line); break;
                            case "performance_y": performance_y = Program.readint(line); break;
                            case "performance_w": performance_w = Program.readint(line); break;
                            case "performance_h": performance_h = Program.readint(line); break;
                            case "bloom_x": bloom_x = Program.readint(line); break;
                            case "bloom_y": bloom_y = Program.readint(line); break;
                            case "bloom_w": bloom_w = Program.readint(line); break;
                            case "bloom_h": bloom_h = Program.readint(line); break;
                            case "quality_x": quality_x = Program.readint(line); break;
                            case "quality_y": quality_y = Program.readint(line); break;
                            case "quality_w": quality_w = Program.readint(line); break;
                            case "quality_h": quality_h = Program.readint(line); break;
                            case "highquality_x": highquality_x = Program.readint(line); break;
                            case "highquality_y": highquality_y = Program.readint(line); break;
                            case "highquality_w": highquality_w = Program.readint(line); break;
                            case "highquality_h": highquality_h = Program.readint(line); break;
                            case "audio_x": audio_x = Program.readint(line); break;
                            case "audio_y": audio_y = Program.readint(line); break;
                            case "audio_w": audio_w = Program.readint(line); break;
                            case "audio_h": audio_h = Program.readint(line); break;
                            case "music_x": music_x = Program.readint(line); break;
                            case "music_y": music_y = Program.readint(line); break;
                            case "music_w": music_w = Program.readint(line); break;
                            case "music_h": music_h = Program.readint(line); break;
                            case "tut_x": tut_x = Program.readint(line); break;
                            case "tut_y": tut_y = Program.readint(line); break;
                            case "tut_w": tut_w = Program.readint(line); break;
                            case "tut_h": tut_h = Program.readint(line); break;
                            case "etnk_x": etnk_x = Program.readint(line); break;
                            case "etnk_y": etnk_y = Program.readint(line); break;
                            case "etnk_w": etnk_w = Program.readint(line); break;
                            case "etnk_h": etnk_h = Program.readint(line); break;
                            case "einf_x": einf_x = Program.readint(line); break;
                            case "einf_y": einf_y = Program.readint(line); break;
                            case "einf_w": einf_w = Program.readint(line); break;
                            case "einf_h": einf_h = Program.readint(line); break;
                            case "ehov_x": ehov_x = Program.readint(line); break;
                            case "ehov_y": ehov_y = Program.readint(line); break;
                            case "ehov_w": ehov_w = Program.readint(line); break;
                            case "ehov_h": ehov_h = Program.readint(line); break;
                            case "options_x": options_x = Program.readint(line); break;
                            case "options_y": options_y = Program.readint(line); break;
                            case "options_w": options_w = Program.readint(line); break;
                            case "options_h": options_h = Program.readint(line); break;
                            case "credits_x": credits_x = Program.readint(line); break;
                            case "credits_y": credits_y = Program.readint(line); break;
                            case "credits_w": credits_w = Program.readint(line); break;
                            case "credits_h": credits_h = Program.readint(line); break;
                            case "play_x": play_x = Program.readint(line); break;
                            case "play_y": play_y = Program.readint(line); break;
                            case "play_w": play_w = Program.readint(line); break;
                            case "play_h": play_h = Program.readint(line); break;
                            case "mission_x": mission_x = Program.readint(line); break;
                            case "mission_y": mission_y = Program.readint(line); break;
                            case "mission_w": mission_w = Program.readint(line); break;
                            case "mission_h": mission_h = Program.readint(line); break;
                            case "scenario_x": scenario_x = Program.readint(line); break;
                            case "scenario_y": scenario_y = Program.readint(line); break;
                            case "scenario_w": scenario_w = Program.readint(line); break;
                            case "scenario_h": scenario_h = Program.readint(line); break;
                            case "quit_x": quit_x = Program.readint(line); break;
                            case "quit_y": quit_y = Program.readint(line); break;
                            case "quit_w": quit_w = Program.readint(line); break;
                            case "quit_h": quit_h = Program.readint(line); break;
                            case "panel_x": panel_x = Program.readint(line); break;
                            case "panel_y": panel_y = Program.readint(line); break;
                            case "panel_w": panel_w = Program.readint(line); break;
                            case "panel_h": panel_h = Program.readint(line); break;
                            case "bf_x": bf_x = Program.readint(line); break;
                            case "bf_y": bf_y = Program.readint(line); break;
                            case "bf_w": bf_w = Program.readint(line); break;
                            case "bf_h": bf_h = Program.readint(line); break;
                            case "bb_x": bb_x = Program.readint(line); break;
                            case "bb_y": bb_y = Program.readint(line); break;
                            case "bb_w": bb_w = Program.readint(line); break;
                            case "bb_h": bb_h = Program.readint(line); break;
                            case "bc_x": bc_x = Program.readint(line); break;
                            case "bc_y": bc_y = Program.readint(line); break;
                            case "bc_w": bc_w = Program.readint(line); break;
                            case "bc_h": bc_h = Program.readint(line); break;
                            case "bm_x": bm_x = Program.readint(line); break;
                            case "bm_y": bm_y = Program.readint(line); break;
                            case "bm_w": bm_w = Program.readint(line); break;
                            case "bm_h": bm_h = Program.readint(line); break;
                            case "bmi_x": bmi_x = Program.readint(line); break;
                            case "bmi_y": bmi_y = Program.readint(line); break;
                            case "bmi_w": bmi_w = Program.readint(line); break;
                            case "bmi_h": bmi_h = Program.readint(line); break;
                            case "bi_x": bi_x = Program.readint(line); break;
                            case "bi_y": bi_y = Program.readint(line); break;
                            case "bi_w": bi_w = Program.readint(line); break;
                            case "bi_h": bi_h = Program.readint(line); break;
                            case "tooltip_x": tooltip_x = Program.readint(line); break;
                            case "tooltip_y": tooltip_y = Program.readint(line); break;
                            case "tooltip_w": tooltip_w = Program.readint(line); break;
                            case "tooltip_h": tooltip_h = Program.readint(line); break;
                            case "bi2_x": bi2_x = Program.readint(line); break;
                            case "bi2_y": bi2_y = Program.readint(line); break;
                            case "bi2_w": bi2_w = Program.readint(line); break;
                            case "bi2_h": bi2_h = Program.readint(line); break;
                            case "ba_x": ba_x = Program.readint(line); break;
                            case "ba_y": ba_y = Program.readint(line); break;
                            case "ba_w": ba_w = Program.readint(line); break;
                            case "ba_h": ba_h = Program.readint(line); break;
                            case "bd_x": bd_x = Program.readint(line); break;
                            case "bd_y": bd_y = Program.readint(line); break;
                            case "bd_w": bd_w = Program.readint(line); break;
                            case "bd_h": bd_h = Program.readint(line); break;
                            case "t_x": t_x = Program.readint(line); break;
                            case "t_y": t_y = Program.readint(line); break;
                            case "t_w": t_w = Program.readint(line); break;
                            case "t_h": t_h = Program.readint(line); break;
                            case "ti_x": ti_x = Program.readint(line); break;
                            case "ti_y": ti_y = Program.readint(line); break;
                            case "ti_w": ti_w = Program.readint(line); break;
                            case "ti_h": ti_h = Program.readint(line); break;
                            case "ar_x": ar_x = Program.readint(line); break;
                            case "ar_y": ar_y = Program.readint(line); break;
                            case "ar_w": ar_w = Program.readint(line); break;
                            case "ar_h": ar_h = Program.readint(line); break;
                            case "tg_x": tg_x = Program.readint(line); break;
                            case "tg_y": tg_y = Program.readint(line); break;
                            case "tg_w": tg_w = Program.readint(line); break;
                            case "tg_h": tg_h = Program.readint(line); break;
                            case "wk1_x": wk1_x = Program.readint(line); break;
                            case "wk1_y": wk1_y = Program.readint(line); break;
                            case "wk1_w": wk1_w = Program.readint(line); break;
                            case "wk1_h": wk1_h = Program.readint(line); break;
                            case "wk2_x": wk2_x = Program.readint(line); break;
                            case "wk2_y": wk2_y = Program.readint(line); break;
                            case "wk2_w": wk2_w = Program.readint(line); break;
                            case "wk2_h": wk2_h = Program.readint(line); break;
                            case "wk3_x": wk3_x = Program.readint(line); break;
                            case "wk3_y": wk3_y = Program.readint(line); break;
                            case "wk3_w": wk3_w = Program.readint(line); break;
                            case "wk3_h": wk3_h = Program.readint(line); break;
                            case "disperse_x": disperse_x = Program.readint(line); break;
                            case "disperse_y": disperse_y = Program.readint(line); break;
                            case "disperse_w": disperse_w = Program.readint(line); break;
                            case "disperse_h": disperse_h = Program.readint(line); break;
                            // These two keys have no _x/_y suffix and set single numbers rather
                            // than a box.
                            case "working1": working1 = Program.readint(line); break;
                            case "working2": working2 = Program.readint(line); break;
                            case "patrol_x": patrol_x = Program.readint(line); break;
                            case "patrol_y": patrol_y = Program.readint(line); break;
                            case "patrol_w": patrol_w = Program.readint(line); break;
                            case "patrol_h": patrol_h = Program.readint(line); break;
                            case "sergeant_x": sergeant_x = Program.readint(line); break;
                            case "sergeant_y": sergeant_y = Program.readint(line); break;
                            case "sergeant_w": sergeant_w = Program.readint(line); break;
                            case "sergeant_h": sergeant_h = Program.readint(line); break;
                            case "medic_x": medic_x = Program.readint(line); break;
                            case "medic_y": medic_y = Program.readint(line); break;
                            case "medic_w": medic_w = Program.readint(line); break;
                            case "medic_h": medic_h = Program.readint(line); break;
                            case "heavy_x": heavy_x = Program.readint(line); break;
                            case "heavy_y": heavy_y = Program.readint(line); break;
                            case "heavy_w": heavy_w = Program.readint(line); break;
                            case "heavy_h": heavy_h = Program.readint(line); break;
                            case "engineer_x": engineer_x = Program.readint(line); break;
                            case "engineer_y": engineer_y = Program.readint(line); break;
                            case "engineer_w": engineer_w = Program.readint(line); break;
                            case "engineer_h": engineer_h = Program.readint(line); break;
                            // The deployment status only has a position, no width or height.
                            case "dep_x": dep_x = Program.readint(line); break;
                            case "dep_y": dep_y = Program.readint(line); break;
                            // Last key handled; any line after an exception is not processed.
                            case "menu_x": menu_x = Program.readint(line); break;
                            case "menu_y": menu_y = Program.readint(line); break;
                            case "menu_w": menu_w = Program.readint(line); break;
                            case "menu_h": menu_h = Program.readint(line); break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is printed and the method returns. Values assigned from lines before
                // the failure stay in effect.
                Console.WriteLine("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Slot indices into the upgrade arrays. The arrays hold 10 slots but only indices 0..8 are
        /// named here. resetupgrades therefore gives slot 9 an empty name, and handleupgrade skips
        /// it.
        /// </summary>
        public const int upgrade_medic_range = 0;
        public const int upgrade_eng_range = 1;
        public const int upgrade_bigger_ammo_belt = 2;
        public const int upgrade_better_ammo = 3;
        public const int upgrade_firing_range = 4;
        public const int upgrade_basic_training = 5;
        public const int upgrade_improved_armour = 6;
        public const int upgrade_tank_armour = 7;
        public const int upgrade_build_rate = 8;

        /// <summary>
        /// Button skins: the plain ones are drawn normally, and the "a" variants are drawn on top
        /// while hovered.
        /// </summary>
        public static Texture2D button01, button01b, button02, button02b, button03, button03b;
        public static Texture2D title;
        public static Texture2D button01a, checkboxa, button02a, uncheckboxa, button03a;
        public static Texture2D menubk, mainmenu, loadingbk, creditsbk;
        public static Texture2D portrait;
        /// <summary>
        /// Frame counter for the portrait animations, moved forward by Messages and wrapped to the
        /// length of the current sheet.
        /// </summary>
        public static float portraitframe = 0;
        public static Texture2D portrait2;
        public static Texture2D debriefbk, debriefpanel;
        public static float offset;

        /// <summary>
        /// Status line drawn by Messages while msgtime is positive. BuildShip, BuildUnit and
        /// BuildBuilding set msgtime to 120 when they post a message.
        /// </summary>
        public static string msg = "";
        public static float msgtime = 0;
        /// <summary>
        /// Portrait and announcement textures. Messages draws research, starship and wave for their
        /// matching portrait ids.
        /// </summary>
        public static Texture2D cruiserdead, wave0, wave1, sergeantdead, levelup, buildingdead, bombard, research, starship, wave;
        public static Texture2D medic, engineer, cover, sergeant, heavy;
        /// <summary>
        /// Screen size relative to the 1920x1080 layout, measured along the diagonal. init sets it,
        /// and it scales textures drawn at their native size.
        /// </summary>
        public static float gscale = 1;
        /// <summary>
        /// Progress toward the item at the front of each production queue. advancebuild adds to it
        /// and compares it with the matching *tobuild value.
        /// </summary>
        public static float fighterbuild = 0, bomberbuild = 0, cruiserbuild = 0, infantrybuild = 0, tankbuild = 0, mechbuild = 0 ;
        /// <summary>
        /// Improvements: 0 means not started, a value between 0 and 100 means researching, and 100
        /// or more means done.
        /// </summary>
        public static float tanktreadimprove = 0, fasterdropship = 0, mechupgrade = 0;
        /// <summary>
        /// Number of items waiting in each production queue. The panel buttons add one per click,
        /// and doproduction takes one off per finished item.
        /// </summary>
        public static int buildfighters = 0, buildbombers = 0, buildcruisers = 0, buildinfantry = 0, buildassaultinfantry = 0, builddefenders = 0, buildtank = 0, buildmech = 0;
        public static int togglespace = 0;
        public static float buildcapacity = 0;
        public static float fighterbuildtime = 0, bomberbuildtime = 0, cruiserbuildtime = 0, infantrybuildtime = 0, tankbuildtime = 0, mechbuildtime = 0;
        /// <summary>
        /// Main menu buttons in design units. init moves play, scenario, options, credits and quit
        /// into one column at x 90.
        /// </summary>
        public static int tut_x = 40, tut_y = 450, tut_w = 200, tut_h = 140;
        public static int scenario_x = 280, scenario_y = 850, scenario_w = 200, scenario_h = 140;


        /// <summary>
        /// ReloadGui can replace these menu boxes.
        /// </summary>
        public static int mission_x = 310, mission_y = 350, mission_w = 350, mission_h = 25;
        public static int options_x = 520, options_y = 850, options_w = 200, options_h = 140;
        public static int credits_x = 760, credits_y = 850, credits_w = 200, credits_h = 140;
        public static int play_x = 40, play_y = 840, play_w = 200, play_h = 140;
        public static int quit_x = 1000, quit_y = 850, quit_w = 200, quit_h = 140;
        /// <summary>
        /// Font sizes in pixels. DrawText changes them once, when it first sets up translation, by
        /// language.
        /// </summary>
        public static int smallfont = 12, normalfont = 16, largefont = 24;
        /// <summary>
        /// Command panel area along the right edge; it spans the full design height of 1080.
        /// </summary>
        public static int panel_x = 1645, panel_y = 0, panel_w = 285, panel_h = 1080;
        public static int bn_x = 1702, bn_y = 300;
        /// <summary>
        /// Command buttons share a 110-unit grid starting at (1570, 705). Buttons of different
        /// panels share corners, for example bf and bm; that works because handlebuilding draws
        /// only one category's buttons per selected building.
        /// </summary>
        public static int bf_x = 1570, bf_y = 705, bf_w = 110, bf_h = 110;
        public static int bb_x = 1680, bb_y = 705, bb_w = 110, bb_h = 110;
        public static int bc_x = 1790, bc_y = 705, bc_w = 110, bc_h = 110;
        public static int einf_x = 1680, einf_y = 815, einf_w = 110, einf_h = 110;
        public static int ehov_x = 1570, ehov_y = 815, ehov_w = 110, ehov_h = 110;
        public static int etnk_x = 1790, etnk_y = 815, etnk_w = 110, etnk_h = 110;
        public static int bm_x = 1570, bm_y = 705, bm_w = 110, bm_h = 110;
        public static int bmi_x = 1680, bmi_y = 705, bmi_w = 110, bmi_h = 110;
        public static int bi_x = 1570, bi_y = 705, bi_w = 110, bi_h = 110;
        public static int bi2_x = 1680, bi2_y = 815, bi2_w = 110, bi2_h = 110;
        public static int ba_x = 1680, ba_y = 705, ba_w = 110, ba_h = 110;
        public static int bd_x = 1790, bd_y = 705, bd_w = 110, bd_h = 110;
        public static int t_x = 1570, t_y = 705, t_w = 110, t_h = 110;
        public static int ti_x = 1680, ti_y = 705, ti_w = 110, ti_h = 110;
        /// <summary>
        /// The airstrike and faster-dropship buttons are wider (250) and sit higher in the panel
        /// than the 110-unit grid.
        /// </summary>
        public static int ar_x = 1690, ar_y = 330, ar_w = 250, ar_h = 110;
        public static int tg_x = 1686, tg_y = 580, tg_w = 250, tg_h = 110;
        public static int wk1_x = 1570, wk1_y = 705, wk1_w = 110, wk1_h = 110;
        public static int wk2_x = 1680, wk2_y = 705, wk2_w = 110, wk2_h = 110;
        public static int wk3_x = 1790, wk3_y = 925, wk3_w = 110, wk3_h = 110;
        public static int disperse_x = 1790, disperse_y = 705, disperse_w = 110, disperse_h = 110;
        /// <summary>
        /// Plain numbers that ReloadGui can set through the keys working1 and working2.
        /// </summary>
        public static int working1 = 0, working2 = 0;
        public static int patrol_x = 1570, patrol_y = 815, patrol_w = 110, patrol_h = 110;
        public static int sergeant_x = 1680, sergeant_y = 815, sergeant_w = 110, sergeant_h = 110;
        public static int medic_x = 1790, medic_y = 815, medic_w = 110, medic_h = 110;                
        public static int heavy_x = 1570, heavy_y = 925, heavy_w = 110, heavy_h = 110;
        public static int engineer_x = 1680, engineer_y = 925, engineer_w = 110, engineer_h = 110;
        public static int dep_x = 1570, dep_y = 925;

        /// <summary>
        /// Set to 0 to hide every health bar, icon and level message that DrawHealth draws.
        /// </summary>
        public static int togglehp = 1;
        /// <summary>
        /// Menu box; menu_y2 can't be set through ReloadGui.
        /// </summary>
        public static int menu_x = 1510, menu_y = 780, menu_y2 = -40;
        public static int menu_w = 250, menu_h = 110;
        /// <summary>
        /// Cost sets the build speed: the progress per delta is cost / 100000. Infantry at 25000
        /// gains 0.25 per delta and finishes 100 in 400 delta units, while a cruiser at 2500 needs
        /// 4000.
        /// </summary>
        public static float infantrycost = 25000, bombercost = 5000, fightercost=7500, cruisercost=2500, tankcost=6000, mechcost=10000;
        /// <summary>
        /// Progress needed to finish one item in each queue. At 100, the panel percent equals the
        /// raw progress.
        /// </summary>
        public static float fightertobuild = 100, bombertobuild = 100, cruisertobuild = 100, infantrytobuild = 100, tanktobuild = 100, mechtobuild = 100;


        //portraits
        public static int oportraiton = -1;
        /// <summary>
        /// Which portrait Messages draws. 0..2 use the portrait sheet, 3..4 use portrait2, and the
        /// research, starship and wave ids use their own textures.
        /// </summary>
        public static int portraiton = 0;
        /// <summary>
        /// Text under the portrait. While it is not empty, BuildShip and BuildUnit do not replace
        /// it, and selecting units does not change the portrait.
        /// </summary>
        public static string portraitmsg = "";
        /// <summary>
        /// Message life in delta units. Messages resets it to 360 when it has run out and clears
        /// portraitmsg at the end of the countdown.
        /// </summary>
        public static float portraittime = 0;
        /// <summary>
        /// Messages draws only the research, starship and wave ids with their own textures. Ids 5
        /// to 19 are folded back into 0..4 modulo 5, so 7 shows portrait 2 and 10 shows portrait 0.
        /// </summary>
        public static int battlecruiserdeadportraitid = 5;
        public static int waveportraitid = 22;
        public static int wave1portraitid = 7;
        public static int sergeantportraitid = 8;
        public static int levelupportraitid = 9;
        public static int buildinglostportraitid = 10;
        public static int bombardmentportraitid = 11;
        /// <summary>
        /// Ids at or above this value use the 12-column, 128-frame sheet layout in Messages.
        /// </summary>
        public static int researchportraitid = 20;
        public static int starshipportraitid = 21;
        //debrief
        public static string survivaltime = "";
        /// <summary>
        /// Debrief and credits anchor. DrawCredits sets dp_x and dp_y to (200, 220) each time it
        /// runs.
        /// </summary>
        public static int dp_x = -20, dp_y = 230;
        public static int casualtylist_x = 115, casualtylist_y = 580;
        public static int casualty_x = 67, casualty_y = 540;
        public static int bestsoldier_x = 67, bestsoldier_y = 500;
        public static int totalkills_x = 67, totalkills_y = 460;
        public static int survive_x = 67, survive_y = 420;
        public static int score_x = 67, score_y = 380;
        //loading
        public static float LoadingProgress=0;
        /// <summary>
        /// Scales each progress step passed to Loading, so a caller can stretch or shrink the bar
        /// without changing every call.
        /// </summary>
        public static float lmultiplier = 1f;
        /// <summary>
        /// Starts at 1.
        /// </summary>
        public static int inprogresschanged = 1;
        /// <summary>
        /// Shared mouse flags. Whichever handler acts on a click zeroes lclick or rclick, so the
        /// same click cannot trigger a second action later in the frame.
        /// </summary>
        public static int lclick = 0;
        public static int lpress = 0;
        public static int ldown = 0;
        public static int rclick = 0;
        /// <summary>
        /// Set to 1 when the pointer is over a button or icon.
        /// </summary>
        public static int NoDeselect = 0;
        public static int NoExitToMenu = 0;
        /// <summary>
        /// 1 means sound and music are on.
        /// </summary>
        public static int audioon = 1, musicon = 1;
        public static int research_pace = 0;

        //setup

        public static int minimap_x = 0, minimap_y = 705;
        /// <summary>
        /// The minimap is 330 design units square, with its top-left corner at minimap_x,
        /// minimap_y.
        /// </summary>
        public static int ambientocclusion_x = 280, ambientocclusion_y = 450, ambientocclusion_w = 256, ambientocclusion_h = 64;
        /// <summary>
        /// x values such as -3400 put a control left of the visible screen, so it is neither seen
        /// nor clickable.
        /// </summary>
        public static int blurfilter_x = -3400, blurfilter_y = 850, blurfilter_w = 256, blurfilter_h = 64;

        public static int groundfog_x = -3400, groundfog_y = 610, groundfog_w = 256, groundfog_h = 64;
        /// <summary>
        /// showfps, below, is the flag this check box stands for; preferences fills it from
        /// storage.
        /// </summary>
        public static int showfps_x = 310, showfps_y = 820, showfps_w = 256, showfps_h = 64;
        public static int showfps = 0;

        /// <summary>
        /// Screen box of the space view. CommsDamage draws its noise at (1200, 815), inside this
        /// box.
        /// </summary>
        public static int spacewindow_x = 1200, spacewindow_y = 820, spacewindow_w = 360, spacewindow_h = 220;

        public static int ammo_x = 1210, ammo_y = 350, ammo_w = 256, ammo_h = 64;

        public static int ammo = 0;

        public static int grenades_x = 310, grenades_y = 430, grenades_w = 256, grenades_h = 64;

        public static int grenades = 0;

        /// <summary>
        /// Placed far left of the visible area; sandbox itself, when non-zero, shows a sandbox note
        /// in the status overlay.
        /// </summary>
        public static int sandbox_x = -6400, sandbox_y = 850, sandbox_w = 256, sandbox_h = 64;
        public static int sandbox = 0;

        public static int spacesuperior_x = 910, spacesuperior_y = 350, spacesuperior_w = 256, spacesuperior_h = 64;

        public static int optionstab_x = 310, optionstab_y = 190;
        public static int gameplay_x = 310, gameplay_y = 290;
        public static int graphics_x = 310, graphics_y = 680;

        public static int obey_x = 610, obey_y = 350, obey_w = 256, obey_h = 64;


        public static int obey=0;
        public static int snowing_x = -3910, snowing_y = 350, snowing_w = 256, snowing_h = 64;

        public static int veg_x = -3400, veg_y = 450, veg_w = 256, veg_h = 64;

        public static int fog_x = 340, fog_y = 850, fog_w = 256, fog_h = 64;

        /// <summary>
        /// togglewindow is the current state; otogglewindow starts at -1.
        /// </summary>
        public static int togglewindow_x = 310, togglewindow_y = 740, togglewindow_w = 256, togglewindow_h = 64, togglewindow = 0, otogglewindow = -1;

        public static int freebuild_x = 310, freebuild_y = 350, freebuild_w = 256, freebuild_h = 64;

        public static int damage_low_x = 910, damage_low_y = 430, damage_low_w = 256, damage_low_h = 64;
        public static int damage_vlow_x = 610, damage_vlow_y = 430, damage_vlow_w = 256, damage_vlow_h = 64;
        public static int damage_normal_x = 1210, damage_normal_y = 430, damage_normal_w = 256, damage_normal_h = 64;

        public static int research_slow_x = 340, research_slow_y = 450, research_slow_w = 256, research_slow_h = 64;
        public static int research_normal_x = 340, research_normal_y = 530, research_normal_w = 256, research_normal_h = 64;
        public static int research_fast_x = 340, research_fast_y = 610, research_fast_w = 256, research_fast_h = 64;

        public static int difficulty1_x = 310, difficulty1_y = 510, difficulty1_w = 256, difficulty1_h = 64;
        public static int difficulty2_x = 610, difficulty2_y = 510, difficulty2_w = 256, difficulty2_h = 64;
        public static int difficulty3_x = 910, difficulty3_y = 510, difficulty3_w = 256, difficulty3_h = 64;
        public static int difficulty4_x = 1210, difficulty4_y = 510, difficulty4_w = 256, difficulty4_h = 64;

        public static int ambient_x = 610, ambient_y = 740, ambient_w = 256, ambient_h = 64;
        public static int treealpha_x = 610, treealpha_y = 820, treealpha_w = 256, treealpha_h = 64;
        public static int treealpha = 0;

        public static int performance_x = 910, performance_y = 740, performance_w = 256, performance_h = 64;
        public static int bloom_x = 910, bloom_y = 820, bloom_w = 256, bloom_h = 64;

        public static int highquality_x = 1210, highquality_y = 820, highquality_w = 256, highquality_h = 64;
        public static int quality_x = 1210, quality_y = 740, quality_w = 256, quality_h = 64;
        /// <summary>
        /// Graphics flags behind the quality, performance and highquality check boxes.
        /// </summary>
        public static int performance = 0, quality=0, highquality=0;

        public static int audio_x = 1660, audio_y = 925, audio_w = 128, audio_h = 64;

        public static int music_x = 1660, music_y = 845, music_w = 256, music_h = 64;

        //upgrades        
        public static int[] upgrade_x=new int[10],upgrade_y=new int[10], upgrade_w=new int[10], upgrade_h=new int[10];
        /// <summary>
        /// Upgrade slot that doupgrade advances, or -1 for none. handleupgrade sets it on click.
        /// </summary>
        public static int upgradeselected = -1;
        /// <summary>
        /// Progress of each slot toward its next level, from 0 to just over 100.
        /// </summary>
        public static float[] upgradepercent = new float[10];
        /// <summary>
        /// Level of each slot, 0..5. Other code reads entries through the upgrade_* constants, such
        /// as the ammo belt bonus in DrawHealth and the build-rate factor in advancebuild.
        /// </summary>
        public static int[] upgradelevel = new int[10];
        /// <summary>
        /// Translated names with a trailing space, set by resetupgrades. An empty name hides the
        /// slot.
        /// </summary>
        public static string[] upgradename = new string[10];
        /// <summary>
        /// Base research step per call, used for upgrade slots and, scaled by delta, for the
        /// building improvements.
        /// </summary>
        public static float upgraderate = 0.125f;

        /// <summary>
        /// Draws one complete loading frame, from BeginDrawing to EndDrawing, so it can be called
        /// between asset loads before the main loop runs. progress is added to the bar total, which
        /// is capped at 1920. Example: with lmultiplier 1, a total of 960 fills half of the
        /// 580-unit bar, 290 units.
        /// </summary>
        public static void Loading(string txt, int x, int y, int fontsize, Color c, float progress)
        {
            // Progress adds up across calls, so callers pass only the increment for each step.
            LoadingProgress += (progress * lmultiplier);
            if (LoadingProgress>1920)
            {
                LoadingProgress = 1920;
            }
            Raylib.BeginDrawing();
            Raylib.ClearBackground(Color.Black);
            Raylib.DrawTextureEx(loadingbk, new System.Numerics.Vector2(0, 0), 0, gscale, Color.White);
            Raylib.DrawTextureEx(loadingpanel, new System.Numerics.Vector2(RescaleX(0), RescaleY(900)), 0, gscale, Color.White);           
            // The yellow fill is drawn before the bar frame so the frame texture sits on top of
            // it.
            Raylib.DrawRectangle(RescaleX(670), RescaleY(1025), RescaleX((int)(580 * (LoadingProgress / 1920f))), RescaleY(20), new Color(255, 225, 55, 255));
            Raylib.DrawTextureEx(loadingbar, new System.Numerics.Vector2(RescaleX(648), RescaleY(985)), 0, gscale, Color.White);
            // The first DrawText call can set up translation, which is why loading text may show
            // after a short delay.
            DrawText(txt, RescaleX(670), RescaleY(960), fontsize, c);
            Raylib.EndDrawing();
        }
        /// <summary>
        /// Draws the isometric minimap and handles clicks on it; it does nothing outside ground
        /// battle. Mouse positions inside the 330-unit square are turned into world coordinates by
        /// a 45-degree turn, using (z, x) = 2 × (mx + my, mx - my) offsets from the centre. A left
        /// hold moves the camera there, and a right click orders the selected units there.
        /// </summary>
        public static void drawminimap(System.Numerics.Vector2 mouseposa)
        {
            if (Program.gamestate != Program.GROUNDBATTLE)
            {
                return;
            }

            // -1000 is kept when the mouse is off the minimap, and the 450 checks below then skip
            // the camera, order and viewport steps.
            float mmvx = -1000;
            float mmvz = -1000;

            Raylib.DrawTextureEx(minimap, new System.Numerics.Vector2(RescaleX(minimap_x), RescaleY(minimap_y)), 0, 1 * gscale, Color.White);            
            // Screen position of the centre of the map, 165 design units in from the corner.
            int mmox = RescaleX(minimap_x) + RescaleX(165);
            int mmoy = RescaleY(minimap_y) + RescaleY(165);

            int mmmx = Raylib.GetMouseX() - RescaleX(minimap_x);
            int mmmy = Raylib.GetMouseY() - RescaleY(minimap_y);

            // Hit test in screen pixels, since mmmx and mmmy were taken from the screen mouse
            // position.
            if (mmmx >= 0 && mmmy >= 0 && mmmx < RescaleX(330) && mmmy < RescaleY(330))
            {
                mmmx -= RescaleX(165);
                mmmy -= RescaleY(165);
                // Turns the screen offset by 45 degrees: an offset of (40, 0) pixels gives z = 20
                // and x = 20, which becomes (80, 80) world units after the ×4.
                mmvz = 0.5f * (mmmx + mmmy);
                mmvx = 0.5f * (mmmx - mmmy);
                mmvx *= 4;
                mmvz *= 4;

                if (ldown != 0)
                {
                    // Points beyond 450 on either axis, in the map's corners, are ignored.
                    if (Math.Abs(mmvx) < 450 && Math.Abs(mmvz) < 450)
                    {
                        cameramovetox = mmvx;
                        cameramovetoz = mmvz;
                        cameramoveto = 1;
                        // Zeroing lclick keeps the same press from also selecting or ordering in
                        // the 3D view.
                        lclick = 0;
                    }
                }
                if (rclick != 0)
                {
                    if (Math.Abs(mmvx) < 450 && Math.Abs(mmvz) < 450)
                    {
                        // A right click with nothing selected leaves rclick set for other
                        // handlers.
                        if (RTSInput.selectedunits != null)
                        {
                            RTSInput.orderunits(mmvx, mmvz);
                            rclick = 0;
                        }
                    }
                }
            }
            //draw identified structures
            for (int i = 0; i < Building.maxbuildings; i++)
            {
                // Live buildings are drawn as 6x6 white squares centred on their mapped point.
                if (Building.buildingarray[i].hp > 0)
                {
                    float bx = Building.buildingarray[i].x;
                    float bz = Building.buildingarray[i].z;
                    // World positions shrink by 0.185 and turn by 45 degrees: screen x grows with
                    // x + z and screen y with z - x.
                    bx *= 0.185f;
                    bz *= 0.185f;

                    float tx = mmox + RescaleX(bx + bz);
                    float tz = mmoy + RescaleY(bz - bx);
                    Raylib.DrawRectangle((int)tx - 3, (int)tz - 3, 6, 6, Color.White);
                }
            }
            //draw non identified enemy forces
            for (int i = 0; i < Unit.maxunits; i++)
            {
                // Units are drawn only when alive and within 130 scaled units of the centre on
                // both turned axes.
                if (Unit.unitarray[i].hp > 0)
                {
                    float bx = Unit.unitarray[i].x;
                    float bz = Unit.unitarray[i].z;
                    bx *= 0.185f;
                    bz *= 0.185f;

                    float tx = mmox + RescaleX(bx + bz);
                    float tz = mmoy + RescaleY(bz - bx);
                    //only draw if in range
                    if (Math.Abs(bx + bz) < 130 && Math.Abs(bz - bx) < 130)
                    {

                        // pingpos is the margin of the ping ring. It is 16 - ((ping × 6) mod 181)
                        // / 15 in whole numbers, so as ping falls from 30 to 1 the ring grows from
                        // 4 to 16 pixels, and the cycle repeats about every 30 ping units.
                        var pingpos = 0;
                        if (Unit.unitarray[i].ping > 0)
                        {                            
                            pingpos = 16 - (int)((Unit.unitarray[i].ping * 6) % 181) / 15;
                        }
                        // Race 1 is drawn green and race 2 red; units of any other race are not
                        // drawn.
                        if (Unit.unitarray[i].race == 1)
                        {
                            Raylib.DrawRectangle((int)tx, (int)tz, 4, 4, Color.Green);
                            if (Unit.unitarray[i].ping > 0)
                            {
                                Raylib.DrawRectangleLines((int)tx - pingpos, (int)tz - pingpos, 4 + pingpos * 2, 4 + pingpos * 2, Color.Green);
                            }
                        }
                        if (Unit.unitarray[i].race == 2)
                        {
                            Raylib.DrawRectangle((int)tx, (int)tz, 4, 4, Color.Red);
                            if (Unit.unitarray[i].ping > 0)
                            {
                                Raylib.DrawRectangleLines((int)tx - pingpos, (int)tz - pingpos, 4 + pingpos * 2, 4 + pingpos * 2, Color.Red);
                            }
                        }

                        // The ping runs down only while the unit is inside the drawn area, so a
                        // unit outside keeps its ping for later.
                        if (Unit.unitarray[i].ping > 0)
                        {
                            Unit.unitarray[i].ping -= ship.delta;
                        }
                    }

                }
            }
            // Draws the camera view box only while the mouse is over the minimap. It also sets
            // NoMoveCam so the pointer does not scroll the main camera then.
            if (Math.Abs(mmvx) < 450 && Math.Abs(mmvz) < 450)
            {
                // The box grows with zoom: at ZOOM 45, vw is 0.75 and the box is 120 design units
                // across, centred on the mouse.
                var vw = ((0.75f * Program.ZOOM) / 45);
                int vsmx = Raylib.GetMouseX() - RescaleX((int)(80 * vw));
                int vsmy = Raylib.GetMouseY() - RescaleY((int)(80 * vw));
                int vsx = RescaleX(160 * vw);
                int vsy = RescaleY(160 * vw);
                int vsminx = RescaleX(minimap_x + 36);
                int vsminy = RescaleY(minimap_y + 36);
                int vsmaxx = RescaleX(minimap_x) + (int)(330 * gscale) - RescaleX(32);
                int vsmaxy = RescaleY(minimap_y) + (int)(330 * gscale) - RescaleY(32);
                Color vsc = Color.White;
                // The four clamps keep the box inside the map, 36 units in from the top-left edge
                // and 32 in from the bottom-right.
                if (vsmx < vsminx)
                {
                    vsmx = vsminx;
                }
                if (vsmy < vsminy)
                {
                    vsmy = vsminy;
                }
                if (vsmx + vsx > vsmaxx)
                {
                    vsmx = vsmaxx - vsx;
                }
                if (vsmy + vsy > vsmaxy)
                {
                    vsmy = vsmaxy - vsy;
                }


                Raylib.DrawRectangleLines(vsmx, vsmy, vsx, vsy, vsc);
                NoMoveCam = 1;
            }


            // Noise over the minimap in proportion to radar damage: 0.5 gives opacity 127, with
            // the same ±32 flicker as the comms view when partly damaged.
            if (radardamage > 0)
            {
                var a = (int)(255 * radardamage);
                if (a < 255 && a > 0)
                {
                    float x = 32 * (float)System.Math.Sin((Unit.uframe) * 0.05f);
                    a += (int)(x);
                }
                if (a > 255)
                {
                    a = 255;
                }               
                if (a < 0)
                {
                    a = 0;
                }

                Raylib.DrawTextureEx(whitenoise[ship.random.Next(0, 8)], new System.Numerics.Vector2(RescaleX(minimap_x), RescaleY(minimap_y)), 0, 1 * gscale, new Color(255, 255, 255, a));
            }
        }
        /// <summary>
        /// Draws the research buttons of the science facility and lets the player choose which one
        /// doupgrade advances. mouseposa is compared with unscaled upgrade boxes, so it must be in
        /// 1920x1080 design units. When every named slot is at level 5 it unlocks achievement 3.
        /// </summary>
        public static void handleupgrade(System.Numerics.Vector2 mouseposa)
        {
            // Cleared before anything else, even when no science facility stands, so each frame
            // starts with the camera free to move.
            NoMoveCam = 0;
            if (Building.IsCategoryAlive(Building.SCIENCEFACILITY, 1) == 0)
            {
                return;
            }
            //buttons
            int done = 0;
            int cando = 0;

            
            // Slots with an empty name (slot 9 after resetupgrades) are neither drawn nor counted.
            for (int i = 0; i < 10; i++)
            {
                if (upgradename[i] != "")
                {
                    cando++;
                    Raylib.DrawTextureEx(button01, new System.Numerics.Vector2(RescaleX(upgrade_x[i]), RescaleY(upgrade_y[i])), 0, 0.33f * gscale, Color.White);
                    if (mouseposa.X > upgrade_x[i] && mouseposa.X < upgrade_x[i] + upgrade_w[i] && mouseposa.Y > upgrade_y[i] && mouseposa.Y < upgrade_y[i] + upgrade_h[i])
                    {
                        if (lpress!=0)
                        {
                            // The press is packed as x + y*1920 and compared again on release, so
                            // dragging from one slot onto another does not select it.
                            mpressxy = upgrade_x[i] + upgrade_y[i] * 1920;
                        }
                        NoMoveCam = 1;
                        NoDeselect = 1;
                        Raylib.DrawTextureEx(button01a, new System.Numerics.Vector2(RescaleX(upgrade_x[i]), RescaleY(upgrade_y[i])), 0, 0.33f * gscale, Color.White);
                        // Both lclick and a raw left release are accepted; lclick is zeroed so the
                        // click stops here.
                        if (lclick!=0 || Raylib.IsMouseButtonReleased(MouseButton.Left))
                        {
                            if (mpressxy == upgrade_x[i] + upgrade_y[i] * 1920)
                            {
                                Audio.Click();
                                upgradeselected = i;
                                lclick = 0;
                            }                           
                        }
                        // Hovering a slot that can still be researched shows the research portrait
                        // for 120 delta units with the slot's description, which the tooltip
                        // repeats.
                        if (upgradelevel[i] < 5)
                        {
                            portraiton = researchportraitid;
                            portraittime = 120;
                            switch (i)
                             {
                                case upgrade_basic_training:
                                    portraitmsg = "More Survivable Infantry";
                                    break;
                                case upgrade_better_ammo:
                                    portraitmsg = "Increased Infantry Damage";
                                    break;
                                case upgrade_bigger_ammo_belt:
                                    portraitmsg = "More Ammo For Infantry";
                                    break;
                                case upgrade_build_rate:
                                    portraitmsg = "Upgrade Production Rate";
                                    break;
                                case upgrade_eng_range:
                                    portraitmsg = @"Upgrade Engineer Repair Range";
                                    break;
                                case upgrade_firing_range:
                                    portraitmsg = "Upgrade Unit Firing Range";
                                    break;
                                case upgrade_improved_armour:
                                    portraitmsg = "Upgrade Infantry Armour";
                                    break;
                                case upgrade_tank_armour:
                                    portraitmsg = "Upgrade Tank Armour";
                                    break;
                                case upgrade_medic_range:
                                    portraitmsg = "Upgrade Medic Healing Range";
                                    break;                                
                            }
                            settooltip(portraitmsg);                                                     
                        }
                    }
                    //progress
                    Raylib.DrawRectangle(RescaleX(upgrade_x[i] + 10), RescaleY(upgrade_y[i] + upgrade_h[i] - 84), RescaleX((int)upgradepercent[i] * 0.8f), RescaleY(20), Color.SkyBlue);
                    if (upgradelevel[i] < 5)
                    {
                        // Level: followed by the number, for example Level:2. The label is
                        // translated here and then passed through translate again inside DrawText.
                        DrawText(Translation.translate("Level:") + upgradelevel[i].ToString(), RescaleX(upgrade_x[i] + 25), RescaleY(upgrade_y[i] + 10), normalfont, Color.White);
                        DrawText(((int)upgradepercent[i]).ToString() + "%", RescaleX(upgrade_x[i] + 25), RescaleY(upgrade_y[i] + upgrade_h[i] - 60), normalfont, Color.White);
                    }
                    else
                    {
                        DrawText("Max. Level", RescaleX(upgrade_x[i] + 17), RescaleY(upgrade_y[i] + 10), normalfont, Color.White);
                        // done counts maxed slots so that it can be compared with cando, the
                        // number of named slots.
                        done++;
                    }
                    DrawText(upgradename[i], RescaleX(upgrade_x[i] + 12), RescaleY(upgrade_y[i] + upgrade_h[i] - 30), smallfont, Color.White);

                }
            }
            if (done >= cando)
            {
                Achieve(3);
            }
        }
        /// <summary>
        /// Clears selection, build progress, queues, requests and research for a new game, and lays
        /// out the ten upgrade slots in rows of three from (1570, 705), 110 apart. Example: slot 4
        /// sits at (1680, 815) and slot 9 at (1570, 1035). The names are translated now, so a
        /// change of language shows on the buttons only after the next reset.
        /// </summary>
        public static void resetupgrades()
        {
            RTSInput.selectedunits = null;
            eselect = -1;
            fighterbuild = 0;
            tanktreadimprove = 0;
            fasterdropship = 0;
            mechupgrade = 0;

            bomberbuild = 0;
            cruiserbuild = 0;
            infantrybuild = 0;
            tankbuild = 0;
            mechbuild = 0;
            //launch buildings
            requestdropship = 0;
            // Clears the airstrike request together with the reinforcement request reset just
            // above.
            requestairstrike = 0;
            buildfighters = 0;
            buildbombers = 0;
            buildcruisers = 0;
            buildinfantry = 0;
            buildassaultinfantry = 0;
            builddefenders = 0;
            buildtank = 0;
            buildmech = 0;            
            // Research stops until the player picks a slot again.
            upgradeselected = -1;
            for (int i = 0; i < 10; i++)
            {
                upgrade_x[i] = 1570 + 110*(i%3);
                upgrade_y[i] = 705 +110* ((i - (i % 3))/3);
                upgrade_w[i] = 110;
                upgrade_h[i] = 110;
                upgradepercent[i] = 0;
                upgradelevel[i] = 0;                
                // Cleared first so any slot the switch does not name, only slot 9 here, stays
                // hidden.
                upgradename[i] = "";
                switch (i)
                {
                    case upgrade_basic_training:
                        // A space is appended after each translated name.
                        upgradename[i] = (Translation.translate("Training")+" ");
                        break;
                    case upgrade_better_ammo:
                        upgradename[i] = (Translation.translate("Damage") + " ");
                        break;
                    case upgrade_bigger_ammo_belt:
                        upgradename[i] = (Translation.translate("Ammo") + " ");
                        break;
                    case upgrade_firing_range:
                        upgradename[i] = (Translation.translate("Range") + " ");
                        break;
                    case upgrade_improved_armour:
                        upgradename[i] = (Translation.translate("Armour") + " ");
                        break;
                    case upgrade_eng_range:
                        upgradename[i] = (Translation.translate("Engineer") + " ");
                        break;
                    case upgrade_medic_range:
                        upgradename[i] = (Translation.translate("Medic") + " ");
                        break;
                    case upgrade_build_rate:
                        upgradename[i] = (Translation.translate("Build Rate") + " ");
                        break;
                    case upgrade_tank_armour:
                        upgradename[i] = (Translation.translate("Tank Armor") + " ");
                        break;
                }
            }          
        }

        // advances the first unit of a queue by its cost rate, faster with the Build Rate upgrade; 1 when it completes
        public static int advancebuild(ref int queued, ref float build, float tobuild, float cost)
        {
            // An empty queue, or a negative count, leaves the progress where it is and reports
            // nothing built.
            if (queued <= 0)
            {
                return 0;
            }
            // Per call: cost / 100000 × delta × (1 + 0.05 × Build Rate level). A tank (6000) at
            // level 2 and delta 1 gains 0.06 × 1.1 = 0.066, so it needs about 1516 calls to reach
            // 100.
            build += cost / 100000f * Program.delta * (1 + 0.05f * upgradelevel[upgrade_build_rate]);
            if (build < tobuild)
            {
                return 0;
            }
            // Progress past the target is dropped and only one item finishes per call, however
            // large delta is.
            build = 0;
            // The count is decremented here, before the caller builds anything; BuildUnit and
            // BuildShip can still find nothing to build, and the item is gone from the queue
            // anyway.
            queued--;
            return 1;
        }
        // an improvement, once started, goes on to 100 at the research rate
        public static float advanceimprove(float improve)
        {
            // 0 means "not started" and is returned unchanged. A value of 100 or more is finished.
            // The last step can overshoot 100.
            if (improve > 0 && improve < 100)
            {
                // At the default rate of 0.125, delta 1 and Build Rate level 0, an improvement
                // started at 0.125 needs about 800 calls to reach 100.
                improve += upgraderate * Program.delta * (1 + 0.05f * upgradelevel[upgrade_build_rate]);
            }
            return improve;
        }
        // the production queued at each building goes on while the building stands
        public static void doproduction()
        {
            // Each queue moves only while its building category stands. When a building falls, its
            // queue and progress stay as they are and continue if one of that category stands
            // again.
            if (Building.IsCategoryAlive(Building.SPACECOMMS) != 0)
            {
                // The numbers passed to BuildShip are ship types: 2 fighter, 3 bomber, 1 cruiser,
                // matching the messages in BuildShip.
                if (advancebuild(ref buildfighters, ref fighterbuild, fightertobuild, fightercost) != 0)
                {
                    BuildShip(2);
                }
                if (advancebuild(ref buildbombers, ref bomberbuild, bombertobuild, bombercost) != 0)
                {
                    BuildShip(3);
                }
                if (advancebuild(ref buildcruisers, ref cruiserbuild, cruisertobuild, cruisercost) != 0)
                {
                    BuildShip(1);
                }
            }
            if (Building.IsCategoryAlive(Building.HEAVYVEHICLES) != 0)
            {
                if (advancebuild(ref buildtank, ref tankbuild, tanktobuild, tankcost) != 0)
                {
                    BuildUnit(2);
                }
                tanktreadimprove = advanceimprove(tanktreadimprove);
            }
            // The three infantry queues share one timer. advancebuild decrements this local sum,
            // not the fields, so the code below picks which field to decrement.
            int queued = buildinfantry + buildassaultinfantry + builddefenders;
            if (Building.IsCategoryAlive(Building.BARRACKS) != 0 && advancebuild(ref queued, ref infantrybuild, infantrytobuild, infantrycost) != 0)
            {
                // Riflemen (type 1) come first, then assault infantry (11), then defenders (21).
                // The panel shows progress on the same queue in the same order.
                if (buildinfantry > 0)
                {
                    buildinfantry--;
                    BuildUnit(1);
                }
                else if (buildassaultinfantry > 0)
                {
                    buildassaultinfantry--;
                    BuildUnit(11);
                }
                else
                {
                    builddefenders--;
                    BuildUnit(21);
                }
            }
            if (Building.IsCategoryAlive(Building.ENGINEERING) != 0)
            {
                if (advancebuild(ref buildmech, ref mechbuild, mechtobuild, mechcost) != 0)
                {
                    // Type 5 is the walker, which BuildUnit places at the engineering building.
                    BuildUnit(5);
                }
                mechupgrade = advanceimprove(mechupgrade);
                //the engineering bay repairs damaged buildings at the rate an engineer does
                if (ship.random.NextDouble() < 0.02)
                {
                    BuildBuilding(Building.ENGINEERING);
                }
            }
            if (Building.IsCategoryAlive(Building.AIRTRAFFICCONTROL) != 0)
            {
                // The air traffic building's only timed job is the faster-dropship improvement;
                // dropships and airstrikes are set off by its buttons.
                fasterdropship = advanceimprove(fasterdropship);
            }
        }
        /// <summary>
        /// Source rectangle of the cell at (256, 256) in a 3x3 sheet of 128-pixel icons. That is
        /// the cell DoSelectionIcons picks for 80 percent health and above.
        /// </summary>
        public static Rectangle iconframe = new Rectangle(256, 256, 128, 128);
        /// <summary>
        /// Source rectangle covering the whole texture, for icons that are not sprite sheets.
        /// </summary>
        public static Rectangle whole(Texture2D tx)
        {
            return new Rectangle(0, 0, tx.Width, tx.Height);
        }
        // a command panel button at 1920x1080 geometry: hover, tooltip, queue and progress; 1 when clicked
        public static int panelbutton(string label, string tip, Texture2D tx, Rectangle src, int x, int y, int w, int h, float progress, int queued)
        {
            // mx and my are compared with unscaled coordinates, so they must hold design-space
            // positions. A button is known only by its top-left corner in mpressxy, so two buttons
            // sharing a corner would take each other's clicks.
            int clicked = 0;
            Texture2D bt = button01;
            if (mx > x && mx < x + w && my > y && my < y + h)
            {
                if (lpress != 0)
                {
                    mpressxy = x + y * 1920;
                }
                NoMoveCam = 1;
                NoDeselect = 1;
                bt = button01a;
                // The press must have started on this same button, and lclick is zeroed so no
                // later button can take the click.
                if (lclick != 0 && mpressxy == x + y * 1920)
                {
                    lclick = 0;
                    clicked = 1;
                }
                // Hovering resets the tooltip each frame, keeping it at full life while the
                // pointer stays.
                settooltip(tip);
            }
            // The frame fills the whole w×h box, and the icon is drawn over it 80 units square,
            // centred horizontally, 5 units from the top.
            Raylib.DrawTexturePro(bt, whole(bt), new Rectangle(RescaleX(x), RescaleY(y), RescaleX(w), RescaleY(h)), new Vector2(0, 0), 0, Color.White);
            Raylib.DrawTexturePro(tx, src, new Rectangle(RescaleX(x + w / 2 - 40), RescaleY(y + 5), RescaleX(80), RescaleY(80)), new Vector2(0, 0), 0, Color.White);
            if (progress > 0)
            {
                // Progress is clamped to 100. A 110-wide button at 50 percent gets a bar of 45
                // units, (110 - 20) × 50 / 100.
                progress = Math.Min(progress, 100);
                Raylib.DrawRectangle(RescaleX(x + 10), RescaleY(y + h - 84), RescaleX(progress * (w - 20) / 100f), RescaleY(20), Color.SkyBlue);
                DrawText(((int)progress).ToString() + "%", RescaleX(x + 25), RescaleY(y + h - 60), normalfont, Color.White);
            }
            if (queued > 0)
            {
                // The queue count shows as "x3" in the top-left corner when three items are
                // waiting.
                DrawText("x" + queued.ToString(), RescaleX(x + 10), RescaleY(y + 10), normalfont, Color.White);
            }
            DrawText(label, RescaleX(x + 12), RescaleY(y + h - 30), smallfont, Color.White);
            return clicked;
        }
        // the command panel of the selected building or soldiers
        public static void handlepanel()
        {
            // A unit selection comes first: when it is not null, no building panel is drawn, even
            // if a building is also selected.
            if (RTSInput.selectedunits != null)
            {
                handlesoldiers();
                return;
            }
            // Starts at 1, so building slot 0 never gets a panel. Each selected live building
            // draws its own panel, all at the same positions.
            for (int i = 1; i < Building.maxbuildings; i++)
            {
                if (Building.buildingarray[i].selected != 0 && Building.buildingarray[i].hp > 0)
                {
                    handlebuilding(Building.buildingarray[i].category);
                }
            }
        }
        /// <summary>
        /// Draws the buttons for building category c and turns clicks into queue entries or
        /// requests. For each button, panelbutton runs before the extra test, so a click on an
        /// improvement already under way is used up but does nothing. Any action plays the
        /// building's click sound once.
        /// </summary>
        public static void handlebuilding(int c)
        {
            int click = 0;
            // Game time for the IsReleased checks, which decide whether a gated button is drawn at
            // all.
            long ms = Program.gametimer.ElapsedMilliseconds;
            switch (c)
            {
                case Building.SPACECOMMS:
                    // The percent shown is progress × 100 / target, for example 25 of 100 shows
                    // 25%.
                    if (panelbutton("Fighter", "Build a fighter for the fleet in orbit", starship, whole(starship), bf_x, bf_y, bf_w, bf_h, fighterbuild * 100 / fightertobuild, buildfighters) != 0)
                    {
                        buildfighters++;
                        click = 1;
                    }
                    if (panelbutton("Bomber", "Build a bomber for the fleet in orbit", starship, whole(starship), bb_x, bb_y, bb_w, bb_h, bomberbuild * 100 / bombertobuild, buildbombers) != 0)
                    {
                        buildbombers++;
                        click = 1;
                    }
                    if (panelbutton("Cruiser", "Build a battle cruiser", starship, whole(starship), bc_x, bc_y, bc_w, bc_h, cruiserbuild * 100 / cruisertobuild, buildcruisers) != 0)
                    {
                        buildcruisers++;
                        click = 1;
                    }
                    break;
                case Building.HEAVYVEHICLES:
                    if (panelbutton("Tank", "Build a heavy tank", tankicon, iconframe, t_x, t_y, t_w, t_h, tankbuild * 100 / tanktobuild, buildtank) != 0)
                    {
                        buildtank++;
                        click = 1;
                    }
                    // The improvement can only be started from 0. It starts at upgraderate, so
                    // advanceimprove sees it as running.
                    if (panelbutton("Tank Treads", "Improve the treads of your tanks", tankicon, iconframe, ti_x, ti_y, ti_w, ti_h, tanktreadimprove, 0) != 0 && tanktreadimprove == 0)
                    {
                        tanktreadimprove = upgraderate;
                        click = 1;
                    }
                    break;
                case Building.AIRTRAFFICCONTROL:
                    // IsReleased is tested first, so until the item is released the button is not
                    // even drawn. A new request is accepted only while none is pending.
                    if (Program.IsReleased(1, 3, ms) != 0 && panelbutton("Reinforcements", "Request a dropship of reinforcements", standardicon, iconframe, bi2_x, bi2_y, bi2_w, bi2_h, 0, requestdropship) != 0 && requestdropship == 0)
                    {
                        requestdropship = 1;
                        click = 1;
                    }
                    // The tooltip says whether an airstrike is possible, and the click is acted on
                    // only when it is.
                    if (panelbutton("Airstrike", isairstrikeallowed() != 0 ? "Call your fighters and bombers down for an airstrike" : "No aircraft free for an airstrike", starship, whole(starship), ar_x, ar_y, ar_w, ar_h, 0, 0) != 0 && isairstrikeallowed() != 0)
                    {
                        callforairstrike();
                        click = 1;
                    }
                    if (panelbutton("Faster Dropship", "Improve the speed of your dropships", starship, whole(starship), tg_x, tg_y, tg_w, tg_h, fasterdropship, 0) != 0 && fasterdropship == 0)
                    {
                        fasterdropship = upgraderate;
                        click = 1;
                    }
                    if (requestdropship != 0)
                    {
                        DrawText("Dropship inbound", RescaleX(dep_x), RescaleY(dep_y), normalfont, Color.White);
                    }
                    break;
                case Building.BARRACKS:
                    // Progress is shown only on the queue that doproduction serves first, so the
                    // shared timer appears on one button at a time.
                    if (panelbutton("Infantry", "Train a rifleman", standardicon, iconframe, bi_x, bi_y, bi_w, bi_h, buildinfantry > 0 ? infantrybuild * 100 / infantrytobuild : 0, buildinfantry) != 0)
                    {
                        buildinfantry++;
                        click = 1;
                    }
                    if (panelbutton("Assault Inf.", "Train assault infantry", assaulticon, iconframe, ba_x, ba_y, ba_w, ba_h, buildinfantry == 0 && buildassaultinfantry > 0 ? infantrybuild * 100 / infantrytobuild : 0, buildassaultinfantry) != 0)
                    {
                        buildassaultinfantry++;
                        click = 1;
                    }
                    if (panelbutton("Defenders", "Train defenders", defendericon, iconframe, bd_x, bd_y, bd_w, bd_h, buildinfantry + buildassaultinfantry == 0 ? infantrybuild * 100 / infantrytobuild : 0, builddefenders) != 0)
                    {
                        builddefenders++;
                        click = 1;
                    }
                    break;
                case Building.ENGINEERING:
                    // Until release, the engineering building shows no buttons at all; the break
                    // also skips the click sound.
                    if (Program.IsReleased(1, 2, ms) == 0)
                    {
                        break;
                    }
                    if (panelbutton("Walker", "Build a WarMachine walker", walkericon, iconframe, bm_x, bm_y, bm_w, bm_h, mechbuild * 100 / mechtobuild, buildmech) != 0)
                    {
                        buildmech++;
                        click = 1;
                    }
                    if (panelbutton("Walker Upgrade", "Improve the armour and fire rate of new walkers", walkericon, iconframe, bmi_x, bmi_y, bmi_w, bmi_h, mechupgrade, 0) != 0 && mechupgrade == 0)
                    {
                        mechupgrade = upgraderate;
                        click = 1;
                    }
                    break;
            }
            if (click != 0)
            {
                Audio.BuildingClick(c);
            }
        }
        /// <summary>
        /// Draws the orders panel for the selected soldiers and applies the chosen order. Only live
        /// friendly infantry count, meaning race 1 with shiptype % 10 == 1, and the panel is hidden
        /// if the selection has none. Disperse, patrol and the engineer works reach every eligible
        /// soldier. Promotion and the specialist trainings stop after the first soldier that
        /// changes.
        /// </summary>
        public static void handlesoldiers()
        {
            int soldiers = 0;
            int engineers = 0;
            foreach (int g in RTSInput.selectedunits)
            {
                // shiptype % 10 == 1 covers riflemen (1), assault infantry (11) and defenders
                // (21), the infantry codes doproduction builds.
                if (Unit.unitarray[g].race == 1 && Unit.unitarray[g].hp > 0 && Unit.unitarray[g].shiptype % 10 == 1)
                {
                    soldiers++;
                    if (Unit.unitarray[g].soldiertype == Unit.ENGINEER)
                    {
                        engineers++;
                    }
                }
            }
            if (soldiers == 0)
            {
                return;
            }
            long ms = Program.gametimer.ElapsedMilliseconds;
            // Action codes: 1 disperse, 2 patrol, 3 sergeant, 4 medic, 5 engineer, 6 heavy, 7
            // razorwire, 8 tank traps, 9 sentry gun. At most one can be set per frame, since
            // panelbutton zeroes lclick.
            int action = 0;
            if (panelbutton("Disperse", "Spread out instead of keeping to the squad", cover, whole(cover), disperse_x, disperse_y, disperse_w, disperse_h, 0, 0) != 0)
            {
                action = 1;
            }
            if (panelbutton("Patrol", "Patrol around this position", standardicon, iconframe, patrol_x, patrol_y, patrol_w, patrol_h, 0, 0) != 0)
            {
                action = 2;
            }
            if (panelbutton("Sergeant", "Promote to sergeant, leading the soldiers near him", sergeant, whole(sergeant), sergeant_x, sergeant_y, sergeant_w, sergeant_h, 0, 0) != 0)
            {
                action = 3;
            }
            // Specialist buttons are drawn only once their research item is released.
            if (Program.IsReleased(1, 5, ms) != 0 && panelbutton("Medic", "Train as a medic", medic, whole(medic), medic_x, medic_y, medic_w, medic_h, 0, 0) != 0)
            {
                action = 4;
            }
            if (Program.IsReleased(1, 6, ms) != 0 && panelbutton("Engineer", "Train as an engineer", engineer, whole(engineer), engineer_x, engineer_y, engineer_w, engineer_h, 0, 0) != 0)
            {
                action = 5;
            }
            if (Program.IsReleased(1, 8, ms) != 0 && panelbutton("Heavy", "Train as an anti tank heavy", heavy, whole(heavy), heavy_x, heavy_y, heavy_w, heavy_h, 0, 0) != 0)
            {
                action = 6;
            }
            // Work orders appear only when at least one engineer is in the selection.
            if (engineers > 0)
            {
                if (panelbutton("Razorwire", "Lay razorwire here", engineer, whole(engineer), wk1_x, wk1_y, wk1_w, wk1_h, 0, 0) != 0)
                {
                    action = 7;
                }
                if (panelbutton("Tank Traps", "Place tank traps here", engineer, whole(engineer), wk2_x, wk2_y, wk2_w, wk2_h, 0, 0) != 0)
                {
                    action = 8;
                }
                if (panelbutton("Sentry Gun", "Build a sentry gun here", sentryicon, iconframe, wk3_x, wk3_y, wk3_w, wk3_h, 0, 0) != 0)
                {
                    action = 9;
                }
            }
            if (action == 0)
            {
                return;
            }
            // Promotion and training play a click; movement-type orders play the infantry move
            // sound.
            if (action >= 3 && action <= 6)
            {
                Audio.Click();
            }
            else
            {
                Audio.MoveInfantry();
            }
            // Indexed by action code, so action 4 gives Unit.MEDIC. The zeros at 0..2 are never
            // read.
            int[] soldiertypes = { 0, 0, 0, Unit.SERGEANT, Unit.MEDIC, Unit.ENGINEER, Unit.HEAVY };
            foreach (int g in RTSInput.selectedunits)
            {
                Unit u = Unit.unitarray[g];
                // Applies the same filter as the count above, so dead, enemy or vehicle units in
                // the selection are skipped.
                if (u.race != 1 || u.hp <= 0 || u.shiptype % 10 != 1)
                {
                    continue;
                }
                int before = u.soldiertype;
                switch (action)
                {
                    case 1:
                        // Disperse and patrol are opposite modes, so setting one clears the other.
                        u.disperse = 1;
                        u.patrol = 0;
                        break;
                    case 2:
                        u.patrol = 1;
                        u.disperse = 0;
                        break;
                    case 3:
                        // promoteunit checks on its own whether the soldier can be promoted.
                        promoteunit(g);
                        break;
                    case 4:
                    case 5:
                    case 6:
                        // Only untrained soldiers (type 0) can be trained, so a medic cannot
                        // become a heavy.
                        if (u.soldiertype == 0)
                        {
                            u.soldiertype = soldiertypes[action];
                            // Medics and engineers get a new rank label; heavies keep theirs.
                            u.rank = action == 4 ? "Mdc." : action == 5 ? "Eng." : u.rank;
                        }
                        break;
                    default:
                        if (u.soldiertype == Unit.ENGINEER)
                        {
                            // Actions 7, 8 and 9 become work types 1, 2 and 3 at the engineer's
                            // current position. Razorwire (1) takes 150 and the others 300.
                            u.worktype = action - 6;
                            u.workx = u.x;
                            u.workz = u.z;
                            u.working = u.worktype == 1 ? 150 : 300;
                        }
                        break;
                }
                //one soldier is promoted a click
                if (u.soldiertype != before)
                {
                    // A changed soldier type ends the loop, so each click trains or promotes just
                    // one soldier.
                    return;
                }
            }
        }
        /// <summary>
        /// Returns the translated shout for level-ups 1 to 5, and an empty string for any other
        /// level, so callers can test for "" to show nothing.
        /// </summary>
        public static string levelupmsg(int level)
        {
            switch (level)
            {
                case 1:
                    return Translation.translate("Yeah Baby!");

                case 2:
                    return Translation.translate("Come get some!");

                case 3:
                    return Translation.translate("Groovy!");

                case 4:
                    return Translation.translate("Hot stuff!");

                case 5:
                    return Translation.translate("Nasty!");
            }
            return "";
        }
        /// <summary>
        /// Draws the tooltip box and text while tooltiptime is positive. Both fade with the
        /// remaining time: at 60 of 120 the box has alpha 64 and the text 127.
        /// </summary>
        public static void DoToolTips()
        {
            if (tooltiptime <= 0)
            {
                return;
            }
            Raylib.DrawRectangle(RescaleX(tooltip_x), RescaleY(tooltip_y), RescaleX(tooltip_w), RescaleY(tooltip_h), new Color(0, 0, 0, (int)((128 * tooltiptime / 120))));
            DrawText(tooltip, RescaleX(tooltip_x + 10), RescaleY(tooltip_y + 10), smallfont, new Color(255, 255, 255, (int)(255 * tooltiptime / 120)));
        }
        /// <summary>
        /// Draws the per-frame messages: briefing, pause, research announcements, the animated
        /// portrait with its message, and the top-left status overlay. It also runs the tooltip,
        /// portrait, message and overlay timers, so it has to be called every frame for them to
        /// expire.
        /// </summary>
        public static void Messages()
        {
            // Tooltips fade at 2 per delta, so 120 lasts 60 delta units.
            if (tooltiptime > 0)
            {
                tooltiptime -= ship.delta * 2;
            }

            // The briefing image shows only while the briefing frame counter is between 200 and
            // 1140. play starts that counter at 2.
            if (Program.briefingframe > 200 && Program.briefingframe < 1140 && Program.gamestate == Program.GROUNDBATTLE)
            {
                Raylib.DrawTextureEx(briefing, new System.Numerics.Vector2(RescaleX(Program.resx / 2 - 50), RescaleY(Program.resy / 2) - 80), 0, gscale, Color.White);
            }

            if (Program.togglepause == 1 && Program.gamestate != Program.MENU)
            {
                // Passes raw pixel positions and size without rescaling.
                DrawText("Paused", Program.resx / 2 - 150, Program.resy / 2, 50, Color.White);
            }

            //portrait and research updated messages
            if (Program.GuiFlashOnRelease(1, 5, Program.gametimer.ElapsedMilliseconds) == 1 && Program.gamestate == Program.GROUNDBATTLE)
            {
                portraittime = 360;
                portraitmsg = "Medical Units Researched";
            }
            if (Program.GuiFlashOnRelease(1, 6, Program.gametimer.ElapsedMilliseconds) == 1 && Program.gamestate == Program.GROUNDBATTLE)
            {
                portraittime = 360;
                portraitmsg = "Engineering Units Researched";
            }
            if (Program.GuiFlashOnRelease(1, 8, Program.gametimer.ElapsedMilliseconds) == 1 && Program.gamestate == Program.GROUNDBATTLE)
            {
                portraittime = 360;
                portraitmsg = "Anti Tank Personnel Researched";
            }
            if (Program.GuiFlashOnRelease(1, 7, Program.gametimer.ElapsedMilliseconds) == 1 && Program.gamestate == Program.GROUNDBATTLE)
            {
                portraittime = 360;
                portraitmsg = "Leadership Skill Researched";
            }
            if (Program.GuiFlashOnRelease(1, 1, Program.gametimer.ElapsedMilliseconds) == 1 && Program.gamestate == Program.GROUNDBATTLE)
            {
                portraittime = 360;
                portraitmsg = "Hovertanks Researched";
            }
            if (Program.GuiFlashOnRelease(1, 2, Program.gametimer.ElapsedMilliseconds) == 1 && Program.gamestate == Program.GROUNDBATTLE)
            {
                portraittime = 360;
                portraitmsg = "WarMachines Researched";
            }
            if (Program.GuiFlashOnRelease(1, 3, Program.gametimer.ElapsedMilliseconds) == 1 && Program.gamestate == Program.GROUNDBATTLE)
            {
                portraittime = 360;
                portraitmsg = "Troop Transports Available";
            }

            //change focus based on selected unit
            if (Program.gamestate == Program.GROUNDBATTLE)
            {
                // q becomes 1 when at least one live friendly unit is selected; without it, or a
                // message, the portrait is hidden.
                var q = 0;
                // The portrait follows the selection only when no message is pending and the
                // easter egg is off.
                if (RTSInput.selectedunits != null && portraitmsg == "" && EasterEggTime <= 0)
                {
                    
                    //check if one are hovertanks or transports
                    portraiton = 0;
                    // Keeps the highest match: walker (shiptype 5) gives 4, tank (2) gives 3,
                    // defenders or a sergeant give 2, assault infantry or any specialist give 1,
                    // and riflemen stay at 0. The loop stops at the first walker, the highest
                    // level.
                    for (int i = 0; i < RTSInput.selectedunits.Length; i++)
                    {
                        int j = RTSInput.selectedunits[i];
                        if (Unit.unitarray[j].hp > 0)
                        {
                            if (Unit.unitarray[j].race == 1)
                            {
                                q = 1;
                                if (Unit.unitarray[j].shiptype == 1)
                                {
                                    if (portraiton == 0)
                                    {
                                        portraiton = 0;
                                    }
                                }
                                if (Unit.unitarray[j].shiptype == 11)
                                {
                                    if (portraiton < 1)
                                    {
                                        portraiton = 1;
                                    }
                                }
                                if (Unit.unitarray[j].shiptype == 21)
                                {
                                    if (portraiton < 2)
                                    {
                                        portraiton = 2;
                                    }
                                }
                                if (Unit.unitarray[j].soldiertype > 0)
                                {
                                    if (portraiton < 1)
                                    {
                                        portraiton = 1;
                                    }
                                }
                                if (Unit.unitarray[j].soldiertype == Unit.SERGEANT)
                                {
                                    if (portraiton < 2)
                                    {
                                        portraiton = 2;
                                    }
                                }
                                if (Unit.unitarray[j].shiptype == 2)
                                {
                                    if (portraiton < 3)
                                    {
                                        portraiton = 3;
                                    }
                                }
                                if (Unit.unitarray[j].shiptype == 5)
                                {
                                    if (portraiton < 4)
                                    {
                                        portraiton = 4;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                  
                }
                // Ids from 5 up to the research id are folded into 0..4, for example 9 becomes 4.
                if (portraiton > 4 && portraiton < researchportraitid)
                {
                    portraiton %= 5;
                }
               

                // Drawn when the id is a normal portrait or a special sheet and there is a message
                // or a selection, or at any time while the easter egg runs.
                if ((((portraiton >= 0 && portraiton < 5) || portraiton >= researchportraitid) && (portraitmsg != "" || q != 0)) || EasterEggTime>0)
                {
                    // Frames advance 0.2 per delta, and twice that on the special sheets.
                    portraitframe += 0.2f * ship.delta;
                    
                    if (portraiton >= researchportraitid)
                    {
                        portraitframe += 0.2f * ship.delta;
                    }
                    // Portraits 0..2 have 29 frames each (0..28), and portraits 3..4 have 20
                    // (0..19).
                    if (portraiton < 3)
                    {
                        if (portraitframe > 28)
                        {
                            portraitframe = 0;
                        }
                    }
                    if (portraiton >= 3 && portraiton<=4)
                    {
                        if (portraitframe > 19)
                        {
                            portraitframe = 0;
                        }
                    }

                    if (portraiton>4 && portraiton<10)
                    {
                        if (portraitframe > 19)
                        {
                          
                            portraitframe = 0;
                            
                        }
                    }
                    // The portrait sheet has 10 columns of 150x225 and 29 frames per portrait.
                    // Example: portrait 1 at frame 5 gives p = 34, column 4, row 3, so the source
                    // is (600, 675).
                    var p = (int)portraitframe + portraiton * 29;                   
                    var x = p % 10;
                    var y = (p - (p % 10)) / 10;
                    x *= 150;
                    y *= 225;

                    // portrait2 has 8 columns and 20 frames per portrait. Portrait 4 at frame 3
                    // gives p = 23, column 7, row 2, so the source is (1050, 450).
                    if (portraiton >= 3 && portraiton <=4)
                    {
                        p = (int)portraitframe + (portraiton - 3) * 20;
                        x = p % 8;
                        y = (p - (p % 8)) / 8;
                        x *= 150;
                        y *= 225;
                    }

                    // Above 4, the frame alone indexes an 8-column sheet; the research ids replace
                    // that just below.
                    if (portraiton >4 )
                    {
                        
                        p = (int)portraitframe;
                        x = p % 8;
                        y = (p - (p % 8)) / 8;
                        x *= 150;
                        y *= 225;
                    }
                    // Special sheets loop over 128 frames in 12 columns. Frame 30 gives column 6,
                    // row 2, so the source is (900, 450).
                    if (portraiton >= researchportraitid)
                    {
                        if (portraitframe > 127)
                        {
                            portraitframe = 0;
                        }
                        p = (int)portraitframe;
                        x = p % 12;
                        y = (p - (p % 12)) / 12;
                        x *= 150;
                        y *= 225;
                    }
                    
                    // The source is inset 4 pixels on each side of the 150x225 cell, giving
                    // 142x217.
                    Rectangle r = new Rectangle(x + 4, y + 4, 142, 217);

                    // During the easter egg the frame comes from its clock: 441 frames over 5400
                    // ticks, in a 21-column sheet of 160x90. At a clock of 2700 the frame is 220,
                    // column 10, row 10, so the source is (1600, 900).
                    if (EasterEggTime > 0)
                    {
                        portraiton = 1;
                        portraitframe = 441 * (EasterEggTime / 5400f);
                        if (portraitframe > 441)
                        {
                            portraitframe = 0;
                        }
                        p = (int)portraitframe;                       
                        x = p % 21;
                        y = (p - (p % 21)) / 21;
                        x *= 160;
                        y *= 90;
                        portraitmsg = "All your base, are belong to us!";
                        if (EasterEggTime>0)
                        {
                            // The clock runs one tick a frame, one more below 60 fps and another
                            // below 30 fps, so at 20 fps it advances 3 a frame and ends after
                            // about as much wall time as at full speed.
                            EasterEggTime++;
                        }
                        if (Program.fps<60 && EasterEggTime > 0)
                        {
                            EasterEggTime += 1;
                        }
                        if (Program.fps < 30 && EasterEggTime > 0)
                        {
                            EasterEggTime += 1;
                        }
                        // Past 5400 the clock goes to -1, which ends the easter egg on the next
                        // frame.
                        if (EasterEggTime>5400)
                        {
                            EasterEggTime = -1;
                        }

                        r = new Rectangle(x, y , 160, 90);
                    }

                    // Design position of the portrait window.
                    int prx = 345;
                    int pry = 810;
                    if (Program.gamestate != Program.MENU)
                    {                       
                        // After a message ends, oportraiton goes back to -1. It then counts down
                        // to -30, one step per frame, and for those 29 frames the noise sheet
                        // shows before the portrait appears.
                        if (oportraiton > -30 && EasterEggTime<=0)
                        {
                            //warming up noise
                            oportraiton--;
                            // The noise sheet has 8 frames of 150x225 in a single row.
                            if (portraitframe > 7)
                            {
                                portraitframe = 0;
                            }
                            p = (int)portraitframe;
                            x = p % 8;
                            y = 0;
                            x *= 150;
                            y *= 225;
                            r = new Rectangle(x, y, 150, 225);
                            Raylib.DrawTexturePro(portraitnoise, r, new Rectangle(RescaleX(prx), RescaleY(pry), RescaleX(150), RescaleY(225)), new Vector2(0, 0), 0.0f, Color.White);                            
                        }
                        else
                        {
                            // Portraits 0..2 come from the portrait texture, or from the easter
                            // egg animation while it runs, drawn larger at (1200, 820).
                            if (portraiton < 3)
                            {
                                if (EasterEggTime > 0)
                                {
                                    prx = 1200;
                                    pry = 820;
                                    Raylib.DrawTexturePro(EasterEggAnim, r, new Rectangle(RescaleX(prx), RescaleY(pry), RescaleX(352), RescaleY(198)), new Vector2(0, 0), 0.0f, Color.White);
                                }
                                else
                                {
                                    Raylib.DrawTexturePro(portrait, r, new Rectangle(RescaleX(prx), RescaleY(pry), RescaleX(150), RescaleY(225)), new Vector2(0, 0), 0.0f, Color.White);
                                }
                            }
                            else
                            {
                                if (portraiton < 5)
                                {
                                    Raylib.DrawTexturePro(portrait2, r, new Rectangle(RescaleX(prx), RescaleY(pry), RescaleX(150), RescaleY(225)), new Vector2(0, 0), 0.0f, Color.White);
                                }
                                else
                                {
                                    // Ids 5 and up that are not one of the three special ids draw
                                    // nothing here; only the message text shows.
                                    if (portraiton == researchportraitid)
                                    {
                                        Raylib.DrawTexturePro(research, r, new Rectangle(RescaleX(prx), RescaleY(pry), RescaleX(150), RescaleY(225)), new Vector2(0, 0), 0.0f, Color.White);
                                    }
                                    if (portraiton == starshipportraitid)
                                    {
                                        Raylib.DrawTexturePro(starship, r, new Rectangle(RescaleX(prx), RescaleY(pry), RescaleX(150), RescaleY(225)), new Vector2(0, 0), 0.0f, Color.White);
                                    }
                                    if (portraiton == waveportraitid)
                                    {
                                        Raylib.DrawTexturePro(wave, r, new Rectangle(RescaleX(prx), RescaleY(pry), RescaleX(150), RescaleY(225)), new Vector2(0, 0), 0.0f, Color.White);
                                    }
                                }
                            }
                        }
                        if (portraitmsg != "")
                        {
                            DrawText(portraitmsg, RescaleX(350), RescaleY(750), largefont, Color.LightGray);
                        }
                        // A time of 0 or less is reset to 360, which starts the countdown for a
                        // new message. When the countdown runs out, the message is cleared and the
                        // noise warm-up is re-armed.
                        if (portraittime <= 0)
                        {
                            portraittime = 360;
                        }
                        else
                        {
                            portraittime -= ship.delta;
                            if (portraittime <= 0)
                            {
                                portraitmsg = "";
                                oportraiton = -1;
                            }
                        }
                    }
                }
                else
                {
                    // With no message and no selection, the portrait is cleared and a hint to
                    // toggle the ground view is shown in its place.
                    portraitmsg = "";
                    oportraiton = -1;
                    DrawText("F5 to toggle Ground View", RescaleX(350), RescaleY(750), largefont, Color.LightGray);
                }
            }



            // The status overlay is left out during the space autoplay and the intro.
            if (Program.autospace == 0 && Program.intromode == 0)
            {
                if (overlay2alpha > 0)
                {
                    // The overlay fades at 3 per delta, so full opacity fades out in 85 delta
                    // units.
                    overlay2alpha -= ship.delta * 3;
                }
                else
                {
                    overlay2alpha = 0;
                }

                float a = overlay2alpha;

                if (a<0)
                {
                    a = 0;
                }
                if (a > 255)
                {
                    a = 255;
                }
                // The overlay is hidden in the menu and on substates 1, 2, 3 and 5.
                if (Program.substate != 2 && Program.substate != 5 && Program.substate != 3 && Program.substate != 1 && Program.gamestate != Program.MENU)
                {
                    Raylib.DrawTextureEx(button02, new System.Numerics.Vector2(RescaleX(10), RescaleY(20)), 0, 0.33f * gscale * 2, new Color(192, 192, 192, (int)a));

                    if (survivaltime != "")
                    {
                        DrawText(survivaltime, RescaleX(40), RescaleY(60), largefont, new Color(192, 192, 192, (int)a));
                    }
                    else
                    {
                        DrawText("Welcome to Conflict 3049", RescaleX(40), RescaleY(60), largefont, new Color(192, 192, 192, (int)a));
                    }

                    if (msg != "" && msgtime > 0)
                    {
                        DrawText(msg, RescaleX(40), RescaleY(90), largefont, new Color(192, 192, 192, (int)a));
                        // A live message holds the overlay at full opacity, so it only starts
                        // fading once the message ends.
                        overlay2alpha = 255;
                    }

                    if (killcount > 0)
                    {
                        DrawText("Kills:", RescaleX(240), RescaleY(60), largefont, new Color(192, 192, 192, (int)a));
                        DrawText(killcount.ToString(), RescaleX(330), RescaleY(60), largefont, new Color(192, 192, 192, (int)a));
                    }
                }
                // In the menu the method stops here, so the alert lines and the fps counter are
                // not drawn.
                if (Program.gamestate == Program.MENU)
                {
                    return;
                }
                var moveby = 0;
                if (Program.deploying > 0)
                {
                    // When troops are deploying, the bombardment line moves 30 units lower so the
                    // two do not overlap.
                    moveby = 30;
                    DrawText("Enemy Troops Deploying", RescaleX(40), RescaleY(120), largefont, new Color(192, 192, 192, (int)a));
                    overlay2alpha = 255;
                }
                if (Program.orbitalbombardment > 0)
                {
                    DrawText("Orbital Bombardment", RescaleX(40), RescaleY(120+moveby), largefont, new Color(192, 192, 192, (int)a));
                    overlay2alpha = 255;
                }
                if (overlay2alpha > 0)
                {
                    if (sandbox != 0)
                    {
                        DrawText("This is SANDBOX mode.", RescaleX(40), RescaleY(120 + moveby), largefont, new Color(192, 192, 192, (int)a));
                    }
                }
                // Drawn at full opacity, apart from the fading overlay.
                if (showfps != 0)
                {
                    DrawText(Program.fps.ToString(), RescaleX(40), RescaleY(300), smallfont, Color.LightGray);
                }
            }
        }

        // set up ui
        public static void init()
        {
            // Seeding with the current millisecond gives only 1000 possible seeds, enough to vary
            // the backgrounds from one run to the next.
            DateTimeOffset dateTimeOffset = DateTimeOffset.Now;
            System.Random rnd = new System.Random(dateTimeOffset.Millisecond);
            var rx = 0;
            // Next(1, 6) yields 1..5. n, m and m2 pick the credits, menu and debrief backgrounds,
            // and the loops try up to 11 times to make them differ. If that fails they can end up
            // equal.
            int n = rnd.Next(1, 6);
            int m = rnd.Next(1, 6);
            int r = 0;
            while (m == n)
            {
                m = rnd.Next(1, 6);
                r += 1;
                if (r > 10)
                {
                    r = 0;
                    break;
                }
            }
            int m2 = rnd.Next(1, 6);
            r = 0;
            while (m2 == m || m2 == n)
            {
                m2 = rnd.Next(1, 6);
                r += 1;
                if (r > 10)
                {
                    break;
                }
            }

            // rx stays 0, so the column of menu buttons sits at x 90.
            rx = 0;

            // The buttons are stacked 150 units apart from y 200, and the sound and music toggles
            // sit side by side at y 970.
            play_x = 90 + rx; play_y = 200;

            scenario_x = 90 + rx; scenario_y = 350;
            options_x = 90 + rx; options_y = 500;
            credits_x = 90 + rx; credits_y = 650;
            quit_x = 90 + rx; quit_y = 800;
            audio_x = 90 + rx; audio_y = 970;
            music_x = 220 + rx; music_y = 970;

            // The loading background uses Next(1, 5), so it is one of bk01 to bk04, while the
            // other backgrounds can also be bk05.
            loadingbk = Raylib.LoadTexture("media/gui/bk0" + rnd.Next(1, 5).ToString() + ".png");
            // Each texture is registered right after it is loaded so UnloadHelper releases it
            // later; the icon block below registers its seven textures only after loading all of
            // them.
            UnloadHelper.AddTexture(loadingbk);

            menu_options = Raylib.LoadTexture("media/gui/options.png");
            UnloadHelper.AddTexture(menu_options);
            // The scenario tab and the options menu share one texture object; it is registered
            // once.
            scenario_tab = menu_options;
            mainmenu = Raylib.LoadTexture("media/gui/mainmenu.png");
            UnloadHelper.AddTexture(mainmenu);
            loadingbar = Raylib.LoadTexture("media/gui/loadingbar.png");
            UnloadHelper.AddTexture(loadingbar);
            loadingpanel = Raylib.LoadTexture("media/gui/loadingpanel.png");
            UnloadHelper.AddTexture(loadingpanel);

            creditsbk = Raylib.LoadTexture("media/gui/bk0" + n.ToString() + ".png");
            UnloadHelper.AddTexture(creditsbk);
            menubk = Raylib.LoadTexture("media/gui/bk0" + m.ToString() + ".png");
            UnloadHelper.AddTexture(menubk);
            debriefbk = Raylib.LoadTexture("media/gui/bk0" + m2.ToString() + ".png");
            UnloadHelper.AddTexture(debriefbk);
            overlay = Raylib.LoadTexture("media/gui/overlay.png");
            UnloadHelper.AddTexture(overlay);
            overlay2 = Raylib.LoadTexture("media/gui/overlay2a.png");
            UnloadHelper.AddTexture(overlay2);
            underlay = Raylib.LoadTexture("media/gui/underlay.png");
            UnloadHelper.AddTexture(underlay);
            mousecircle = Raylib.LoadTexture("media/gui/mousecircle.png");
            UnloadHelper.AddTexture(mousecircle);
            // Files b1 to b9 go into indices 0 to 8.
            for (int i = 1; i <= 9; i++)
            {
                buildingicon[i - 1] = Raylib.LoadTexture("media/gui/b" + i.ToString() + ".png");
                UnloadHelper.AddTexture(buildingicon[i - 1]);
            }
            portraitnoise = Raylib.LoadTexture("media/gui/portraitnoise.png");
            UnloadHelper.AddTexture(portraitnoise);

            minimap = Raylib.LoadTexture("media/gui/minimap.png");
            UnloadHelper.AddTexture(minimap);

            outofammo = Raylib.LoadTexture("media/gui/outofammo.png");
            UnloadHelper.AddTexture(outofammo);

            button03 = Raylib.LoadTexture("media/gui/button03c.png");
            UnloadHelper.AddTexture(button03);
            // Both noise sets use files numbered 1 to 8 in array slots 0 to 7.
            for (int i = 0; i < 8; i++)
            {
                whitenoise[i] = Raylib.LoadTexture("media/gui/whitenoise" + (i + 1).ToString() + ".png");
                UnloadHelper.AddTexture(whitenoise[i]);
                whitenoise2[i] = Raylib.LoadTexture("media/gui/whitenoise2_" + (i + 1).ToString() + ".png");
                UnloadHelper.AddTexture(whitenoise2[i]);
            }

            for (int i = 0; i < 17; i++)
            {
                icon[i] = Raylib.LoadTexture("media/gui/icon" + i.ToString() + ".png");
                UnloadHelper.AddTexture(icon[i]);
            }

            button03b = Raylib.LoadTexture("media/gui/button03b.png");         
            UnloadHelper.AddTexture(button03b);

            button01 = Raylib.LoadTexture("media/gui/button01c.png");            
            UnloadHelper.AddTexture(button01);
            button01b = Raylib.LoadTexture("media/gui/button01b.png");            
            UnloadHelper.AddTexture(button01b);

            button02 = Raylib.LoadTexture("media/gui/button02c.png");           
            UnloadHelper.AddTexture(button02);
            button02b = Raylib.LoadTexture("media/gui/button02b.png");            
            UnloadHelper.AddTexture(button02b);

            button01a = Raylib.LoadTexture("media/gui/button01a.png");           
            UnloadHelper.AddTexture(button01a);
            button02a = Raylib.LoadTexture("media/gui/button02a.png");            
            UnloadHelper.AddTexture(button02a);
            button03a = Raylib.LoadTexture("media/gui/button03a.png");            
            UnloadHelper.AddTexture(button03a);
            checkboxa = Raylib.LoadTexture("media/gui/checkeda.png");            
            UnloadHelper.AddTexture(checkboxa);
            uncheckboxa = Raylib.LoadTexture("media/gui/uncheckeda.png");            
            UnloadHelper.AddTexture(uncheckboxa);
            portrait = Raylib.LoadTexture("media/gui/portrait.png");
            UnloadHelper.AddTexture(portrait);
            portrait2 = Raylib.LoadTexture("media/gui/portrait2.png");
            UnloadHelper.AddTexture(portrait2);
            research = Raylib.LoadTexture("media/gui/research.png");
            UnloadHelper.AddTexture(research);
            briefing = Raylib.LoadTexture("media/gui/briefing.png");
            UnloadHelper.AddTexture(briefing);
            starship = Raylib.LoadTexture("media/gui/starship.png");
            UnloadHelper.AddTexture(starship);
            wave = Raylib.LoadTexture("media/gui/wave.png");
            UnloadHelper.AddTexture(wave);

            sentryicon = Raylib.LoadTexture("media/gui/sentry.png");
            assaulticon = Raylib.LoadTexture("media/gui/assault.png");
            defendericon = Raylib.LoadTexture("media/gui/defender.png");
            standardicon = Raylib.LoadTexture("media/gui/standard.png");
            chaosicon = Raylib.LoadTexture("media/gui/chaos.png");
            tankicon = Raylib.LoadTexture("media/gui/tank.png");
            walkericon = Raylib.LoadTexture("media/gui/walker.png");
            UnloadHelper.AddTexture(assaulticon);
            UnloadHelper.AddTexture(sentryicon);
            UnloadHelper.AddTexture(defendericon);
            UnloadHelper.AddTexture(standardicon);
            UnloadHelper.AddTexture(chaosicon);
            UnloadHelper.AddTexture(tankicon);
            UnloadHelper.AddTexture(walkericon);

            achievements = Raylib.LoadTexture("media/gui/achievements.png");
            UnloadHelper.AddTexture(achievements);
            int count = 0;
            // Eight achievement boxes in two rows of four: x = 1368 + 128i, y = 704 + 128j, so box
            // 5 sits at (1496, 832).
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    achieve_x[count] = 1368 + i * 128;
                    achieve_y[count] = 640 + j * 128 + 64;
                    achieve_w[count] = 128;
                    achieve_h[count] = 128;
                    achievedalpha[count] = 0;
                    switch (count)
                    {
                        case 0:
                            achieved_desc[count] = "Survived 10 Minutes";
                            break;
                        case 1:
                            achieved_desc[count] = "Survived 20 Minutes";
                            break;
                        case 2:
                            achieved_desc[count] = "Survived 30+ Minutes";
                            break;
                        case 3:
                            achieved_desc[count] = "Researched All Tech";
                            break;
                        case 4:
                            achieved_desc[count] = "1000+ Kills";
                            break;
                        case 5:
                            achieved_desc[count] = "Individual 10+ Kills";
                            break;
                        case 6:
                            achieved_desc[count] = "Enemy Cruisers Eliminated";
                            break;
                        case 7:
                            achieved_desc[count] = "Individual 20+ Kills";
                            break;
                        default:
                            break;
                    }
                    count++;
                }
            }
            //language pics
            language_icon = new Texture2D[5];
            // Five flags in one row at y 40, x = 1520 + 80i, from 1520 to 1840.
            for (int i = 0; i < 5; i++)
            {
                language_icon[i] = Raylib.LoadTexture("media/gui/cflag00" + (i + 1).ToString() + ".png");
                UnloadHelper.AddTexture(language_icon[i]);
                language_y[i] = 40;
                language_w[i] = 64;
                language_h[i] = 64;
                language_x[i] = (80 * i) + (1600 - 80);
            }
            targetfire = Raylib.LoadTexture("media/gui/targetfire.png");
            UnloadHelper.AddTexture(targetfire);
            targetmouse = Raylib.LoadTexture("media/gui/targetmouse.png");
            UnloadHelper.AddTexture(targetmouse);
            targetmove = Raylib.LoadTexture("media/gui/targetmove.png");
            UnloadHelper.AddTexture(targetmove);
            debriefpanel = Raylib.LoadTexture("media/gui/debriefpanelc.png");
            UnloadHelper.AddTexture(debriefpanel);
            checkbox = Raylib.LoadTexture("media/gui/checkedc.png");
            UnloadHelper.AddTexture(checkbox);
            uncheckbox = Raylib.LoadTexture("media/gui/uncheckedc.png");
            UnloadHelper.AddTexture(uncheckbox);
            cover = Raylib.LoadTexture("media/gui/icon_cover.png");
            UnloadHelper.AddTexture(cover);
            sergeant = Raylib.LoadTexture("media/gui/icon_sergeant.png");
            UnloadHelper.AddTexture(sergeant);
            medic = Raylib.LoadTexture("media/gui/icon_medic.png");
            UnloadHelper.AddTexture(medic);
            engineer = Raylib.LoadTexture("media/gui/icon_engineer.png");
            UnloadHelper.AddTexture(engineer);
            heavy = Raylib.LoadTexture("media/gui/icon_heavy.png");
            UnloadHelper.AddTexture(heavy);

            title = Raylib.LoadTexture("media/gui/title.png");
            UnloadHelper.AddTexture(title);
            //whatever ratio we are testing
            var nres = (float)Math.Sqrt(4852800);
            // 4852800 is 1920² + 1080², so gscale is the ratio of the screen diagonal to the
            // design diagonal. At 1280x720 it comes to about 1468.6 / 2202.9 ≈ 0.667.
            var rres = (float)Math.Sqrt(Program.resx * Program.resx + Program.resy * Program.resy);
            gscale = rres / nres;            
        }
        /// <summary>
        /// Launches one ship of the given type by bringing back the first dead friendly ship slot
        /// of that type. Type 1 is a cruiser, 2 a fighter and 3 a bomber. If no such slot is dead,
        /// nothing is launched, even though the queue has already been decremented.
        /// </summary>
        public static void BuildShip(int shiptype)
        {
            for (int i = 0; i < ship.maxships; i++)
            {
                if (ship.shiparray[i].hp <= 0 && ship.shiparray[i].race == 1 && ship.shiparray[i].shiptype == shiptype)
                {
                    // The ship comes back at full base hp.
                    ship.shiparray[i].hp = ship.shiparray[i].basehp;
                    msgtime = 120;
                    switch (shiptype)
                    {
                        case 1:
                            msg = "Cruiser Launched";
                            // Each type starts its flyby in its own slot: cruiser slot 0 at x
                            // -3000, fighter slot 1 at -2900, bomber slot 2 at -2800, all at z
                            // -1000.
                            flyby.x[0] = -3000;
                            flyby.z[0] = -1000;
                            // The arrival message takes the portrait only when no other message is
                            // showing.
                            if (portraitmsg == "")
                            {
                                portraitmsg = "Battle cruiser entering sector.";
                                portraiton = starshipportraitid;
                            }
                            break;
                        case 2:
                            msg = "Fighter Launched";
                            flyby.x[1] = -2900;
                            flyby.z[1] = -1000;
                            if (portraitmsg == "")
                            {
                                portraitmsg = "Entering your sector, commander!";
                                portraiton = starshipportraitid;
                            }
                            break;
                        case 3:
                            msg = "Bomber Launched";
                            flyby.x[2] = -2800;
                            flyby.z[2] = -1000;
                            if (portraitmsg == "")
                            {
                                portraitmsg = "Entering your sector, commander!";
                                portraiton = starshipportraitid;
                            }
                            break;
                    }
                    // Friendly ships end up 1000 lower in z than before (+1000 then -2000). The
                    // race test always holds here, because the loop only picks friendly ships.
                    ship.shiparray[i].z += 1000;
                    if (ship.shiparray[i].race == 1)
                    {
                        ship.shiparray[i].z -= 2000;
                    }
                    ship.shiparray[i].deadframe = 0;
                    return;
                }
            }
        }
        /// <summary>
        /// Draws health bars, specialist icons, out-of-ammo markers and level messages over units
        /// and buildings in ground battle. It also refills ammo when the mouse is near an
        /// out-of-ammo marker, and shows the target cursor over a unit. megascale = 45 / ZOOM: at
        /// ZOOM 45 it is 1, at ZOOM 90 it is 0.5.
        /// </summary>
        public static void DrawHealth(Camera3D camera)
        {
            if (togglehp == 0)
            {
                return;
            }
            int mx = Raylib.GetMouseX();
            int my = Raylib.GetMouseY();

            float megascale = 45 / Program.ZOOM;

            if (Program.gamestate == Program.GROUNDBATTLE)
            {


                // The hover cursor starts only when the previous cursor has all but run out, so
                // fire and move cursors are not cut short.
                if (targettime <= 1)
                {
                    int i = RTSInput.mouseoverunit(camera);
                    if (i != -1)
                    {
                        SetMouseTargetType(GameUI.TARGET);
                    }
                }


                for (int i = 0; i < Unit.maxunits; i++)
                {
                    // Each unit is projected at five points: 15 and 24 above its base for the icon
                    // and bar rows, 10 to each side for the bar width, and its base.
                    var vv2 = Raylib.GetWorldToScreen(new Vector3(Unit.unitarray[i].x, Unit.unitarray[i].y + 15, Unit.unitarray[i].z), camera);
                    var vv2b = Raylib.GetWorldToScreen(new Vector3(Unit.unitarray[i].x, Unit.unitarray[i].y + 24, Unit.unitarray[i].z), camera);
                    var vv2c = Raylib.GetWorldToScreen(new Vector3(Unit.unitarray[i].x - 10, Unit.unitarray[i].y + 15, Unit.unitarray[i].z), camera);
                    var vv2d = Raylib.GetWorldToScreen(new Vector3(Unit.unitarray[i].x + 10, Unit.unitarray[i].y + 15, Unit.unitarray[i].z), camera);
                    var vv2e = Raylib.GetWorldToScreen(new Vector3(Unit.unitarray[i].x, Unit.unitarray[i].y, Unit.unitarray[i].z), camera);
                    if ((Unit.unitarray[i].race == 1 || eselect == i) && Unit.unitarray[i].hp > 0)
                    {
                        // Out-of-ammo markers show only for friendly infantry, shiptype % 10 == 1.
                        if (Unit.unitarray[i].ammo <= 0 && Unit.unitarray[i].race == 1 && Unit.unitarray[i].shiptype % 10 == 1 && Unit.unitarray[i].hp > 0)
                        {
                            Raylib.DrawTextureEx(outofammo, new System.Numerics.Vector2((int)(vv2.X) - RescaleX(128), (int)(vv2.Y) - RescaleY(32)), 0, gscale, Color.White);
                            // Moving the mouse within 100 pixels of the marker refills ammo to
                            // maxammo plus 50 per Ammo upgrade level, for example +100 at level 2.
                            if (Math.Abs(mx - vv2.X) < 100 && Math.Abs(my - vv2.Y - RescaleY(32)) < 100)
                            {
                                int buff = 50 * upgradelevel[upgrade_bigger_ammo_belt];
                                Unit.unitarray[i].ammo = Unit.maxammo + buff;
                            }
                        }
                    }
                    // The immobilised label is for shiptypes 2 and 4 only, and it moves the label
                    // point up by 32 × megascale design units.
                    if (Unit.unitarray[i].hp > 0 && (Unit.unitarray[i].shiptype == 2 || Unit.unitarray[i].shiptype == 4) && Unit.unitarray[i].immobilised != 0)
                    {
                        vv2.Y -= RescaleY(32 * megascale);
                        DrawText("Immobilised", (int)vv2.X, (int)vv2.Y, smallfont, Color.LightGray);
                    }


                    if (Unit.unitarray[i].hp > 0 && (Unit.unitarray[i].race == 1 || i == eselect))
                    {
                        // Icons and the health bar are drawn only for selected friendly units and
                        // the picked enemy; level messages below also show for unselected friendly
                        // units.
                        if (Unit.unitarray[i].selected != 0 || i == eselect)
                        {
                            // The cover icon sits over the right-hand projected point and the
                            // specialist icon over the left-hand one.
                            if (Grass.incover(Unit.unitarray[i].x, Unit.unitarray[i].z) == 1)
                            {
                                Raylib.DrawTextureEx(cover, new System.Numerics.Vector2(vv2d.X - 16 * gscale * megascale, vv2.Y - 16 * gscale * megascale), 0, 0.5f * gscale * megascale, Color.White);
                            }
                            switch (Unit.unitarray[i].soldiertype)
                            {
                                case Unit.MEDIC:
                                    Raylib.DrawTextureEx(medic, new System.Numerics.Vector2(vv2c.X - 16 * gscale * megascale, vv2.Y - 16 * gscale * megascale), 0, 0.5f * gscale * megascale, Color.White);
                                    break;
                                case Unit.SERGEANT:
                                    Raylib.DrawTextureEx(sergeant, new System.Numerics.Vector2(vv2c.X - 16 * gscale * megascale, vv2.Y - 16 * gscale * megascale), 0, 0.5f * gscale * megascale, Color.White);
                                    break;
                                case Unit.ENGINEER:
                                    Raylib.DrawTextureEx(engineer, new System.Numerics.Vector2(vv2c.X - 16 * gscale * megascale, vv2.Y - 16 * gscale * megascale), 0, 0.5f * gscale * megascale, Color.White);
                                    break;
                                case Unit.HEAVY:
                                    Raylib.DrawTextureEx(heavy, new System.Numerics.Vector2(vv2c.X - 16 * gscale * megascale, vv2.Y - 16 * gscale * megascale), 0, 0.5f * gscale * megascale, Color.White);
                                    break;
                            }


                            // The bar is half the projected 20-unit width, times megascale. If
                            // that width is 40 pixels and hp is half of basehp, ww is 20 and www
                            // is 20.
                            var maxwidth = (int)((vv2d.X - vv2c.X) * megascale * 0.5f);
                            var height = (int)(8 * megascale);
                            var ww = (int)(Unit.unitarray[i].hp * maxwidth / Unit.unitarray[i].basehp);
                            var www = maxwidth - ww;
                            //border
                            Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 - height / 2, (int)vv2b.Y - height / 4, maxwidth + height / 2 + height / 2, height, new Color((int)Color.Green.R, (int)Color.Green.G, (int)Color.Green.B, 64));


                            // Green pips are height/2 wide, spaced height/2 + 1 apart. With height
                            // 8 they are 4 wide at offsets 0, 5, 10 and 15; the red pips then fill
                            // from ww at a spacing of 4.
                            for (int j = 0; j < ww; j += height / 2 + 1)
                            {
                                Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 + j, (int)vv2b.Y, height / 2, height / 2, Color.Green);
                            }
                            for (int j = 0; j < www; j += height / 2)
                            {
                                Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 + ww + j, (int)vv2b.Y, height / 2, height / 2, Color.Red);
                            }
                        }
                        if (Unit.unitarray[i].levelmsgtime > 0 && Unit.unitarray[i].race == 1)
                        {
                            if (Unit.unitarray[i].levelmsg != "")
                            {
                                DrawText(Unit.unitarray[i].levelmsg, (int)vv2.X, (int)vv2.Y - smallfont * 3, (int)(smallfont * megascale), Color.LightGray);
                            }
                        }
                    }
                }


                // Buildings start at index 1 and get no bars in demo or video mode.
                for (int i = 1; i < Building.maxbuildings; i++)
                {
                    if (Building.buildingarray[i].hp > 0 && Program.demomode == 0 && Program.videomode == 0)
                    {
                        var vv2 = Raylib.GetWorldToScreen(new Vector3(Building.buildingarray[i].x, Building.buildingarray[i].y, Building.buildingarray[i].z), camera);
                        vv2.Y -= RescaleY(100);
                        // Bar sizes shrink with zoom: at ZOOM 45 the bar is 64 pixels wide and 8
                        // high.
                        int maxwidth = (int)(2880 / Program.ZOOM);
                        int height = (int)(360 / Program.ZOOM);
                        var ww = (int)(Building.buildingarray[i].hp * maxwidth / Building.buildingarray[i].basehp);
                        var www = maxwidth - ww;
                        // The name is white when the building is selected and light grey when it
                        // is not.
                        if (Building.buildingarray[i].selected != 0)
                        {
                            DrawText(Building.buildingarray[i].name, (int)vv2.X - maxwidth / 2 - height / 4, (int)vv2.Y - height / 4 - (int)((normalfont * 45/Program.ZOOM)), (int)(normalfont * 45 / Program.ZOOM), Color.White);
                        }
                        else
                        {
                            DrawText(Building.buildingarray[i].name, (int)vv2.X - maxwidth / 2 - height / 4, (int)vv2.Y - height / 4 - (int)((normalfont * 45 / Program.ZOOM)), (int)(normalfont * 45 / Program.ZOOM), Color.LightGray);
                        }
                        //border
                        Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 - height / 4, (int)vv2.Y - height / 4, maxwidth + height / 2, height, new Color((int)Color.Green.R, (int)Color.Green.G, (int)Color.Green.B, 64));

                        for (int j = 0; j < ww; j += height / 2 + 1)
                        {
                            Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 + j, (int)vv2.Y, height / 2, height / 2, Color.Green);
                        }
                        for (int j = 0; j < www; j += height / 2)
                        {
                            Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 + ww + j, (int)vv2.Y, height / 2, height / 2, Color.Red);
                        }
                        if (Building.buildingarray[i].strucktime > 0)
                        {
                            // A struck building flashes: for 10 of every 20 struck-time ticks,
                            // yellow pips are drawn over the health pips.
                            if (Building.buildingarray[i].strucktime % 20 < 10)
                            {
                                for (int j = 0; j < ww; j += height / 2)
                                {
                                    Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 + j, (int)vv2.Y, height / 2, height / 2, Color.Yellow);
                                }
                                for (int j = 0; j < www; j += height / 2)
                                {
                                    Raylib.DrawRectangle((int)vv2.X - maxwidth / 2 + ww + j, (int)vv2.Y, height / 2, height / 2, Color.Red);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Brings an enemy of the given type back to life at one of five attack points. The first
        /// dead enemy slot of that type is used, and if none is dead nothing happens. A
        /// non-negative qrs_preferred biases the choice: two rerolls raise its chance from 1 in 5
        /// to 1 - (4/5)³ ≈ 49%.
        /// </summary>
        public static void BuildEnemy(int unittype)
        {

            for (int i = 0; i < Unit.maxunits; i++)
            {
                if (Unit.unitarray[i].hp <= 0 && Unit.unitarray[i].race == 2 && Unit.unitarray[i].shiptype == unittype)
                {
                    // Ping 180 makes the minimap draw a pulsing ring around the new unit.
                    Unit.unitarray[i].ping = 180;
                    Unit.unitarray[i].hp = Unit.unitarray[i].basehp;
                    int start = ship.random.Next(0, 5);
                    for (int j = 0; j < 2; j++)
                    {
                        // A roll that already hit the preferred point is kept; only misses are
                        // rerolled.
                        if (start != Program.qrs_preferred && Program.qrs_preferred >= 0)
                        {
                            start = ship.random.Next(0, 5);
                        }
                    }
                    Unit.unitarray[i].x = ship.AttackFromX(start);
                    Unit.unitarray[i].z = ship.AttackFromZ(start);

                    Unit.unitarray[i].amode = 0;
                    Unit.unitarray[i].immobilised = 0;
                    // PrepareUnit runs after the position and state are set, so it sees the spawn
                    // point.
                    Unit.unitarray[i].PrepareUnit();
                    return;
                }
            }
        }
        /// <summary>
        /// Brings a friendly unit of the given type back to life, places it and sends it a short
        /// distance away. Infantry are capped at Unit.maxplayerinfantry live soldiers. Only a dead
        /// slot with exactly this shiptype can be used; when there is none, or the cap is reached,
        /// nothing happens, though the queue has already been decremented.
        /// </summary>
        public static void BuildUnit(int unittype)
        {
            // Any type ending in 1 is infantry and counts toward the cap.
            if (unittype % 10 == 1)
            {
                var count = 0;
                for (int i = 0; i < Unit.maxunits; i++)
                {
                    //player infantry count
                    if (Unit.unitarray[i].race == 1)
                    {
                        if (Unit.unitarray[i].hp > 0)
                        {
                            if (Unit.unitarray[i].shiptype % 10 == 1)
                            {
                                count++;
                                // The method returns as soon as the count reaches the cap, so
                                // nothing is built when the field is full.
                                if (count >= Unit.maxplayerinfantry)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < Unit.maxunits; i++)
            {
                if (Unit.unitarray[i].race == 1 && Unit.unitarray[i].hp <= 0 && Unit.unitarray[i].shiptype == unittype)
                {
                    // The unit gets full hp and is prepared before its position is set below.
                    Unit.unitarray[i].hp = Unit.unitarray[i].basehp;
                    Unit.unitarray[i].PrepareUnit();
                    Unit.unitarray[i].ping = 180;
                    msgtime = 120;
                    if (unittype % 10 == 1)
                    {
                        msg = "Infantry Trained";

                        // Trained infantry get a new name, the rank Pvt. and cleared kills and
                        // level, so a reused slot does not keep the dead soldier's record.
                        Unit.unitarray[i].name = Namelist.pickname();
                        Unit.unitarray[i].rank = "Pvt.";
                        Unit.unitarray[i].kills = 0;
                        Unit.unitarray[i].level = 0;
                        if (portraitmsg == "" && NOPORTRAIT == 0)
                        {
                            portraitmsg = "Pvt " + Unit.unitarray[i].name + " "+Translation.translate("reporting for duty, Sir!");
                            portraiton = 1;
                        }

                    }
                    else
                    {
                        // Type 5 is the walker; the sentry has its own message; any other
                        // non-infantry type is announced as a tank.
                        if (unittype == 5)
                        {
                            msg = "WarMachine Produced";
                            if (portraitmsg == "" && NOPORTRAIT == 0)
                            {
                                portraitmsg = "WarMachine ready to go, Sir!";
                                portraiton = 3;
                            }
                        }
                        else
                        {
                            if (unittype == Unit.SENTRY)
                            {
                                msg = "Sentry Produced";
                                if (portraitmsg == "" && NOPORTRAIT == 0)
                                {
                                    portraitmsg = "Sentry Gun Ready, Sir!";
                                    portraiton = 1;
                                }
                            }
                            else
                            {
                                msg = "Tank Produced";
                                if (portraitmsg == "" && NOPORTRAIT == 0)
                                {
                                    portraitmsg = "Tank ready to go, Sir!";
                                    portraiton = 2;
                                }
                            }
                        }

                    }
                    //find spawn point
                    float bix = (float)ship.random.NextDouble() * 300f - 150f;
                    float biz = (float)ship.random.NextDouble() * 300f - 150f;
                    float closestb = -1;
                    int safety = 0;
                    // closestb starts at -1 so the loop always runs at least once outside intro
                    // mode.
                    while (closestb < 50 && safety < 1000 && Program.intromode == 0)
                    {
                        safety++;
                        bix = (float)ship.random.NextDouble() * 300f - 150f;
                        biz = (float)ship.random.NextDouble() * 300f - 150f;
                        var closest = 10000f;
                        for (int j = 0; j < Building.maxbuildings; j++)
                        {
                            if (Building.buildingarray[j].hp > 0)
                            {
                                var bix2 = Building.buildingarray[j].x;
                                var biz2 = Building.buildingarray[j].z;
                                closestb = (float)Math.Sqrt((bix - bix2) * (bix - bix2) + (biz - biz2) * (biz - biz2));
                                if (closestb < closest)
                                {
                                    closest = closestb;
                                }
                            }
                        }
                        closestb = closest;
                    }
                    Unit.unitarray[i].x = bix;
                    Unit.unitarray[i].z = biz;
                    // Outside intro mode, the random point is replaced by a spot 10 units off the
                    // first live barracks for infantry, the heavy-vehicle building for tanks (2)
                    // or the engineering building for walkers (5). If none stands, the random
                    // point stays.
                    if (Unit.unitarray[i].shiptype % 10 == 1 && Program.intromode == 0)
                    {
                        for (int j = 0; j < Building.maxbuildings; j++)
                        {
                            if (Building.buildingarray[j].hp > 0)
                            {
                                if (Building.buildingarray[j].category == Building.BARRACKS)
                                {
                                    Unit.unitarray[i].x = Building.buildingarray[j].x + 10;
                                    Unit.unitarray[i].z = Building.buildingarray[j].z + 10;
                                    break;
                                }
                            }
                        }
                    }
                    else if (Program.intromode == 0)
                    {
                        for (int j = 0; j < Building.maxbuildings; j++)
                        {
                            if (Building.buildingarray[j].hp > 0)
                            {
                                if (Building.buildingarray[j].category == Building.HEAVYVEHICLES && unittype == 2)
                                {
                                    Unit.unitarray[i].x = Building.buildingarray[j].x + 10;
                                    Unit.unitarray[i].z = Building.buildingarray[j].z + 10;
                                    break;
                                }
                                if (Building.buildingarray[j].category == Building.ENGINEERING && unittype == 5)
                                {
                                    Unit.unitarray[i].x = Building.buildingarray[j].x + 10;
                                    Unit.unitarray[i].z = Building.buildingarray[j].z + 10;
                                    break;
                                }
                            }
                        }
                    }


                    // Draws a move order within -50..49 of the spawn until one axis is more than
                    // 15 away, so the new unit visibly walks off. If 100 tries fail, the last draw
                    // is used.
                    safety = 0;
                    while (true)
                    {
                        safety++;
                        if (safety > 100)
                        {
                            break;
                        }
                        Unit.unitarray[i].ordertox = Unit.unitarray[i].x + ship.random.Next(-50, 50);
                        Unit.unitarray[i].ordertoz = Unit.unitarray[i].z + ship.random.Next(-50, 50);
                        if (Math.Abs(Unit.unitarray[i].ordertox - Unit.unitarray[i].x) > 15 || Math.Abs(Unit.unitarray[i].ordertoz - Unit.unitarray[i].z) > 15)
                        {
                            break;
                        }
                    }
                    Unit.unitarray[i].ordertoy = -90;
                    // When a cargo-drop unit exists, the new unit starts at its position and gets
                    // a wider ±70 order. The ready sounds are skipped in that case.
                    if (Unit.CARGODROP != -1)
                    {
                        float bx = Unit.unitarray[Unit.CARGODROP].x;
                        float bz = Unit.unitarray[Unit.CARGODROP].z;
                        Unit.unitarray[i].x = bx;
                        Unit.unitarray[i].z = bz;
                        Unit.unitarray[i].ordertoy = -90;
                        Unit.unitarray[i].ordertox = bx + ship.random.Next(-70, 70);
                        Unit.unitarray[i].ordertoz = bz + ship.random.Next(-70, 70);
                    }
                    else
                    {
                        if (Unit.unitarray[i].shiptype % 10 == 1)
                        {
                            // Half the time a voice alert plays, otherwise a unit sound scaled by
                            // distance. The distance multiplier is put back to 1 afterwards so
                            // later sounds are not affected.
                            if (ship.random.Next(0, 100) < 50)
                            {
                                Audio.VoiceNotify(Audio.ALERT_UNITREADY);
                            }
                            else
                            {
                                Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[i].x, Unit.unitarray[i].y, Unit.unitarray[i].z);
                                Audio.PlayUnitSound(Audio.INFREADY, Audio.INFREADY);
                                Audio.distance_multiplier = 1;
                            }

                        }
                        else
                        {
                            if (ship.random.Next(0, 100) < 50)
                            {
                                Audio.VoiceNotify(Audio.ALERT_VEHICLEREADY);
                            }
                            else
                            {
                                Audio.CalculateDistanceMultiplier(Program.demomode, Unit.unitarray[i].x, Unit.unitarray[i].y, Unit.unitarray[i].z);
                                if (Unit.unitarray[i].shiptype == 2)
                                {
                                    Audio.PlayUnitSound(Audio.TNKREADY, Audio.TNKREADY);
                                }
                                if (Unit.unitarray[i].shiptype == 5)
                                {
                                    Audio.PlayUnitSound(Audio.WLKREADY, Audio.WLKREADY);
                                }
                                Audio.distance_multiplier = 1;
                            }
                        }
                    }
                    // A sentry is placed next to the first unit whose worktype is -1, with a fixed
                    // order point and ordertoy -200.
                    if (Unit.unitarray[i].shiptype == Unit.SENTRY)
                    {
                        //set fixed position
                        for (int j = 0; j < Unit.unitarray.Length; j++)
                        {
                            if (Unit.unitarray[j].worktype == -1)
                            {
                                Unit.unitarray[i].x = Unit.unitarray[j].x + 1;
                                Unit.unitarray[i].z = Unit.unitarray[j].z + 1;
                                Unit.unitarray[i].ordertox = Unit.unitarray[i].x + 1;
                                Unit.unitarray[i].ordertoz = Unit.unitarray[i].z + 1;
                                Unit.unitarray[i].ordertoy = -200;
                                break;
                            }
                        }
                    }
                    Unit.unitarray[i].amode = 0;
                    Unit.unitarray[i].immobilised = 0;
                    // Walkers built after the walker improvement finishes get 1 more armour and 1
                    // less burst time each.
                    if (Unit.unitarray[i].shiptype == 5)
                    {
                        if (mechupgrade >= 100)
                        {
                            Unit.unitarray[i].armour += 1;
                            Unit.unitarray[i].bursttime -= 1;
                        }
                    }

                    Scoring.addtoscore(Scoring.BUILD);

                    return;
                }
            }
        }
        /// <summary>
        /// Adds 1 hp to every damaged building that is still standing, each call. Dead buildings
        /// (hp 0 or less) are left alone. A building that reaches basehp is clamped and "Building
        /// Repaired" is posted; for example hp 499.5 of 500 becomes 500 exactly.
        /// </summary>
        public static void BuildBuilding(int btype)
        {
            for (int i = 0; i < Building.maxbuildings; i++)
            {
                if (Building.buildingarray[i].hp < Building.buildingarray[i].basehp && Building.buildingarray[i].hp > 0)
                {
                    Building.buildingarray[i].hp += 1;
                    if (Building.buildingarray[i].hp >= Building.buildingarray[i].basehp)
                    {
                        msgtime = 120;
                        msg = "Building Repaired";
                        Building.buildingarray[i].hp = Building.buildingarray[i].basehp;
                    }
                }
            }
        }
        /// <summary>
        /// Draws the credits screen, one line after another, with a running text position. For
        /// languages other than English, largefont is set to 20 design units for the duration of
        /// the call and restored at the end, so an early return added here would leave it changed.
        /// With largefont 24, headings are 32 pixels high, each line moves down 32 and section gaps
        /// add 23.
        /// </summary>
        public static void DrawCredits()
        {
            var largefontcopy = largefont;
            if (language != "en" && language!="")
            {
                largefont = RescaleY(20);
            }
            Raylib.DrawTextureEx(creditsbk, new System.Numerics.Vector2(0, 0), 0, gscale, Color.White);
            Raylib.DrawTextureEx(menu_options, new System.Numerics.Vector2(0, 0), 0, gscale, Color.White);          

            DrawText("Version:"+Program.Version, RescaleX(1710), RescaleY(1060), normalfont, Color.LightGray);
            // Sets the shared debrief anchor for good, not only for this screen.
            dp_x = 200;
            dp_y = 220;
            int tx = RescaleX(dp_x + 90);
            int ty = RescaleY(dp_y + 40);
            DrawText("Credits...", RescaleX(optionstab_x), RescaleY(optionstab_y), largefont * 2 + largefont / 3, Color.LightGray);
           

            ty += (largefont + largefont / 3);
            ty += largefont / 3 + largefont / 7 + largefont / 2;

            // Each nesting level moves the text 20 design units to the right, and the matching -20
            // steps move it back.
            tx += RescaleX(20);
            DrawText("Design and Development...", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3);
            ty += largefont / 3;

            tx += RescaleX(20);
            DrawText("Alex Carter", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3);
            ty += largefont / 3 + largefont / 7 + largefont / 2;

            tx += RescaleX(-20);
            DrawText("2D Artworks...", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3);
            ty += largefont / 3;

            tx += RescaleX(20);
            DrawText("Jordan Reyes, Sam Whitfield, Chris Dunmore, Robin Hale-Avery Stone, Alex Carter", tx, ty, largefont, Color.LightGray);
            tx += RescaleX(-20);

            ty += (largefont + largefont / 3);
            ty += largefont / 3 + largefont / 7 + largefont / 2;
            DrawText("3D Models...", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3);
            ty += largefont / 3 + largefont / 7;

            tx += RescaleX(20);
            DrawText("Space Ships...", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            tx += RescaleX(20);
            DrawText("Angry Fly", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            tx += RescaleX(-20);
            DrawText("Ground Based Combat Units...", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            tx += RescaleX(20);
            DrawText("3drt.com", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            tx += RescaleX(-20);
            DrawText("Others...", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            tx += RescaleX(20);
            DrawText("Arteria/Yertari/Dexsoft", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);
            DrawText("3dTotal", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            tx += RescaleX(-20);

            //audio


            tx += RescaleX(-40);
            ty += largefont / 3 + largefont / 7 + largefont / 2;
            DrawText("Audio..", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);
            ty += largefont / 3 + largefont / 7;

            tx += RescaleX(20);
            DrawText("Effects by Soundrangers", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);
            DrawText("Suno AI Music", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);
            DrawText("Hume AI Voice", tx, ty, largefont, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            tx += RescaleX(-20);

            ty += largefont / 3 + largefont / 7 + largefont / 2;

            DrawText("Thanks for playing...", tx, ty, largefont + largefont / 3, Color.LightGray);
            ty += (largefont + largefont / 3 + largefont / 7);

            // Restores the size saved at the start, undoing the change for other languages.
            largefont = largefontcopy;
        }
        public static void InfoMouseOver()
        {
            if (Raylib.GetMouseY() > RescaleY(700) )
            {
                return;
            }

            if (mouseoverworldx == -1000)
            {
                return;
            }

            if (Grass.incover(mouseoverworldx, mouseoverworldz) != 0)
            {
                DrawText("Cover:Protection from Direct Fire", Raylib.GetMouseX() + 32, Raylib.GetMouseY(), normalfont, Color.LightGray);
            }

            for (int i = 0; i < Unit.maxanimals; i++)
            {
                if (Unit.animals[i].hp > 0 )
                {
                    if (Math.Abs(Unit.animals[i].x - mouseoverworldx) < 35 && Math.Abs(Unit.animals[i].z - mouseoverworldz) < 35)
                    {
                        DrawText("Harmless Wildlife", Raylib.GetMouseX() + 32, Raylib.GetMouseY() + normalfont + normalfont / 2, normalfont, Color.LightGray);

                        // lclick is not zeroed here, so the same click can still select or order
                        // in other handlers.
                        if (lclick != 0)
                        {
                            Audio.AnimalNoise();
                            Unit.animals[i].click++;
                            // The 11th click triggers the explosion. The counter is reset after
                            // the animal moves, so the next sequence starts over.
                            if (Unit.animals[i].click > 10)
                            {
                                debris.AnimalExplosion(i);
                                Unit.animals[i].x = ship.random.Next(-500, 500);
                                Unit.animals[i].z = ship.random.Next(-500, 500);
                                Unit.animals[i].click = 0;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws the selection panel in ground battle: the selected building's icon, name, hp and
        /// role, or a grid of selected-unit icons that can each be clicked to select that unit
        /// alone. Icon art is chosen by health: hp percent rounded down to tens, then divided by 10
        /// and capped at 8, picks a cell in a 3x3 sheet.
        /// </summary>
        public static void DoSelectionIcons()
        {
            if (Program.gamestate == Program.GROUNDBATTLE)
            {
                if (RTSInput.selectedunits == null)
                {
                    for (int i = 0; i < Building.maxbuildings; i++)
                    {
                        // Only slots 1 to 9 have icons, matching the nine entries of buildingicon.
                        if (Building.buildingarray[i].selected != 0 && Building.buildingarray[i].hp > 0 && i >= 1 && i <= 9)
                        {

                            // Example: 73 percent becomes 70, then 7, which is column 1, row 2, so
                            // the source is (128, 256). 100 percent gives 10, capped to 8.
                            var p = (int)(Building.buildingarray[i].hp * 100 / Building.buildingarray[i].basehp);
                            p = p - p % 10;
                            p /= 10;
                            if (p > 8)
                            {
                                p = 8;
                            }
                            int px = 128 * (p % 3);
                            int py = 128 * ((p - (p % 3)) / 3);
                            Rectangle rec = new Rectangle(px, py, 128, 128);
                            Texture2D tx = buildingicon[i - 1];
                            int movex = 0;
                            int movey = 0;
                            string fulltext = "";

                            // The role text depends on the slot index, not on the building's
                            // category.
                            switch (i)
                            {
                                case 1:
                                    fulltext = "Produces space ships to fight the enemy in orbit.";
                                    break;
                                case 2:
                                    fulltext = "Produces heavy tanks to fight on land.";
                                    break;
                                case 3:
                                    fulltext = "Requests reinforcements from other battlefields.";
                                    break;
                                case 4:
                                    fulltext = "Trains infantry to fight on land.";
                                    break;
                                case 5:
                                    fulltext = "Generates power for your other structures.";
                                    break;
                                case 6:
                                    fulltext = "Scans the surrounding area for hostile activity";
                                    break;
                                case 7:
                                    fulltext = "Produces heavy combat vehicles, such as walkers.";
                                    break;
                                case 8:
                                    fulltext = "Researches new technology to aid in your defence.";
                                    break;
                                case 9:
                                    fulltext = "Generates power for your other structures.";
                                    break;
                            }

                            int xx = RescaleX(535);
                            int yy = RescaleY(830);
                            movex = RescaleX(movex);
                            movey = RescaleY(movey);
                            Raylib.DrawTexturePro(tx, rec, new Rectangle(xx + movex, yy + movey, RescaleX(180), RescaleY(180)), new Vector2(0, 0), 0.0f, Color.White);
                            xx += RescaleX(200);
                            yy += (RescaleY((int)((normalfont + 10) * 1.4f)));
                            DrawText(Building.buildingarray[i].name, xx, yy, normalfont, Color.LightGray);
                            DrawText(((int)Building.buildingarray[i].hp).ToString() + " / " + ((int)Building.buildingarray[i].basehp).ToString() + " HP", xx, yy + (normalfont + 10), normalfont, Color.LightGray);
                            DrawText(fulltext, xx, yy + (normalfont + 10) * 2, normalfont, Color.LightGray);

                        }
                    }
                }
                if (RTSInput.selectedunits != null)
                {
                    int x = 0;
                    int y = 0;
                    int newselect = -1;
                    for (int i = 0; i < RTSInput.selectedunits.Length; i++)
                    {
                        // Icons go six to a row, 110 design units apart, from (unit_x, unit_y). xx
                        // and yy are screen pixels.
                        var xx = x * RescaleX(110) + RescaleX(unit_x);
                        var yy = y * RescaleY(110) + RescaleY(unit_y);
                        int g = RTSInput.selectedunits[i];
                        // Dead and enemy entries draw nothing, but they still take a cell, because
                        // x moves on for every entry.
                        if (Unit.unitarray[g].race == 1 && Unit.unitarray[g].hp > 0)
                        {
                            var p = (int)(Unit.unitarray[g].hp * 100 / Unit.unitarray[g].basehp);
                            p = p - p % 10;
                            p /= 10;
                            if (p > 8)
                            {
                                p = 8;
                            }
                            int px = 128 * (p % 3);
                            int py = 128 * ((p - (p % 3)) / 3);
                            Rectangle rec = new Rectangle(px, py, 128, 128);
                            Texture2D tx = standardicon;
                            int movex = 0;
                            int movey = 0;
                            string unittype = "Rifleman";
                            string designation = "";
                            string fulltext = ((int)Unit.unitarray[g].hp).ToString() + "/" + ((int)Unit.unitarray[g].basehp).ToString();
                            string level = "Level:" + Unit.unitarray[g].level.ToString();
                            Color txc = Color.LightGray;
                            if (Unit.unitarray[g].soldiertype == Unit.MEDIC)
                            {
                                designation = "Medic";
                                txc = Color.White;
                            }
                            if (Unit.unitarray[g].soldiertype == Unit.ENGINEER)
                            {
                                designation = "Engineer";
                                txc = Color.Yellow;
                            }
                            if (Unit.unitarray[g].soldiertype == Unit.SERGEANT)
                            {
                                designation = "Sergeant";
                                txc = Color.Purple;
                            }
                            if (Unit.unitarray[g].soldiertype == Unit.HEAVY)
                            {
                                designation = "Heavy";
                                txc = new Color(50, 255, 255, 255);
                            }
                            // Each shiptype has its own texture and nudge, so icons of different
                            // sizes line up in the frame.
                            switch (Unit.unitarray[g].shiptype)
                            {
                                case 1:
                                    tx = standardicon;
                                    movex = RescaleX(-14);
                                    movey = RescaleY(-11);
                                    break;
                                case 12:
                                    tx = sentryicon;
                                    unittype = "Sentry Gun";
                                    movex = RescaleX(-6);
                                    movey = RescaleY(-8);
                                    break;
                                case 11:
                                    tx = assaulticon;
                                    unittype = "Assault Inf.";
                                    movex = RescaleX(-6);
                                    movey = RescaleY(-16);
                                    break;
                                case 21:
                                    tx = defendericon;
                                    unittype = "Defenders";
                                    movex = RescaleX(-18);
                                    movey = RescaleY(-18);
                                    break;
                                case 2:
                                    tx = tankicon;
                                    unittype = "Tank";
                                    movex = RescaleX(-14);
                                    movey = RescaleY(-20);
                                    break;
                                case 5:
                                    tx = walkericon;
                                    unittype = "Walker";
                                    movex = RescaleX(-16);
                                    movey = RescaleY(-13);
                                    break;
                            }
                            movex += RescaleX(5);
                            Raylib.DrawTextureEx(button01, new System.Numerics.Vector2(xx, yy), 0, gscale * 0.33f, Color.White);

                            // mx and my are scaled to screen pixels to match xx and yy.
                            if (mx * (float)Program.resx / 1920 > xx && my * (float)Program.resy / 1080 > yy && mx * (float)Program.resx / 1920 < xx + 110 && my * (float)Program.resy / 1080 < yy + 110)
                            {
                                NoDeselect = 1;
                                Raylib.DrawTextureEx(button01a, new System.Numerics.Vector2(xx, yy), 0, gscale * 0.33f, Color.White);
                                if (lpress!=0)
                                {
                                    // The press is packed from screen coordinates, unlike the
                                    // design coordinates used in panelbutton.
                                    mpressxy = xx + yy * 1920;
                                }
                                if (lclick!=0)
                                {
                                    if (mpressxy == xx + yy * 1920)
                                    {
                                        newselect = g;
                                    }
                                }

                                // Hovering shows the specialist title if there is one, otherwise
                                // the unit type, above the icon.
                                if (designation != "")
                                {
                                    settooltip(designation, xx + 15, yy - 45, 100, 40);
                                }
                                else
                                {
                                    if (unittype!="")
                                    {
                                        settooltip(unittype, xx + 15, yy - 45, 100, 40);
                                    }
                                }
                            }
                            Raylib.DrawTexturePro(tx, rec, new Rectangle(xx + movex, yy + movey, RescaleX(128), RescaleY(128)), new Vector2(0, 0), 0.0f, Color.White);
                            DrawText(unittype, xx + 15, yy + 15, smallfont, txc);
                            if (designation != "")
                            {
                                DrawText(designation, xx + 15, yy + smallfont + 15+5, smallfont, txc);
                            }
                            DrawText(fulltext, xx + 15, yy + (smallfont * 2) + 15+10, smallfont, txc);
                            if (Unit.unitarray[g].level > 0)
                            {
                                DrawText(level, xx + 15, yy + (smallfont * 3) + 30, smallfont, txc);
                            }
                        }

                        x++;
                        if (x > 5)
                        {
                            x = 0;
                            y++;
                        }
                    }
                    // Replaces the selection with the one clicked unit, clears every unit's
                    // selected flag, resets the drag state and clears all mouse flags, so the
                    // click does not also act in the world.
                    if (newselect != -1)
                    {
                        RTSInput.selectedunits = null;
                        RTSInput.selectedunits = new int[1];
                        RTSInput.selectedunits[0] = newselect;
                        RTSInput.mousestate = 0;
                        RTSInput.smx = 0;
                        RTSInput.smy = 0;
                        RTSInput.fmx = 0;
                        RTSInput.fmy = 0;
                        for (int j = 0; j < Unit.maxunits; j++)
                        {
                            Unit.unitarray[j].selected = 0;
                        }
                        Unit.unitarray[newselect].selected = 1;
                        Unit.WaveHello(newselect);
                        Audio.Notification();
                        if (Unit.unitarray[newselect].shiptype % 10 == 1)
                        {
                            Audio.SelectInfantry();
                        }
                        lpress = 0;
                        lclick = 0;
                        ldown = 0;
                    }
                }

            }
        }
        /// <summary>
        /// Returns 1 when an airstrike can be called. That needs no pending reinforcements, no
        /// dropship improvement in progress, and at least one live friendly ship of type 2 or
        /// higher at an index above 0. Ship 0 never counts.
        /// </summary>
        public static int isairstrikeallowed()
        {

            if (requestdropship != 0)
            {
                return 0;
            }
            else if (fasterdropship > 0 && fasterdropship < 100)
            {
                return 0;
            }
            else
            {

                for (int i = 0; i < ship.shiparray.Length; i++)
                {
                    if (ship.shiparray[i].race == 1)
                    {
                        if (ship.shiparray[i].shiptype >= 2)
                        {
                            if (ship.shiparray[i].hp > 0)
                            {
                                if (i > 0)
                                {
                                    return 1;
                                }
                            }
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Tooltip at a chosen position; the size reverts to the default.
        /// </summary>
        public static void settooltip(string msg, int x, int y)
        {
            settooltip(msg);
            tooltip_x = x;
            tooltip_y = y;
        }
        /// <summary>
        /// Tooltip with its own position and size, set after the one-argument call has reset them.
        /// </summary>
        public static void settooltip(string msg, int x, int y,int w,int h)
        {
            settooltip(msg);
            tooltip_x = x;
            tooltip_y = y;
            tooltip_w = w;
            tooltip_h = h;
        }
        /// <summary>
        /// Sets the text and a life of 120, and puts the box back at its default place and size.
        /// Calling this after one of the overloads above therefore undoes their custom position.
        /// </summary>
        public static void settooltip(string msg)
        {
            tooltip = msg;
            tooltiptime = 120;
            tooltip_x = 1570;
            tooltip_y = 650;
            tooltip_w = 275;
            tooltip_h = 40;
        }
        /// <summary>
        /// Sends one friendly aircraft on an airstrike by taking it out of the fleet (hp 0) and
        /// marking a free flyby slot. Slots 3 to 6 take fighters (type 2) and slots 7 to 10 bombers
        /// (type 3). The first free slot whose aircraft type has a live ship at an index above 0 is
        /// used, and at most one ship goes per call. BuildShip can later bring the ship back.
        /// </summary>
        public static void callforairstrike()
        {
            for (int j = 3; j < 11; j++)
            {
                if (flyby.airstrike[j] == 0)
                {
                    // If no fighter is alive, the remaining free fighter slots fail too and the
                    // search goes on to the bomber slots.
                    if (j < 7)
                    {
                        for (int i = 0; i < ship.shiparray.Length; i++)
                        {
                            if (ship.shiparray[i].race == 1 && ship.shiparray[i].shiptype == 2 && ship.shiparray[i].hp > 0 && i > 0)
                            {
                                flyby.airstrike[j] = 1;
                                ship.shiparray[i].hp = 0;
                                Audio.VoiceNotify(Audio.ALERT_AIRSTRIKE);
                                return;
                            }
                        }

                    }
                    else
                    {
                        for (int i = 0; i < ship.shiparray.Length; i++)
                        {
                            if (ship.shiparray[i].race == 1 && ship.shiparray[i].shiptype == 3 && ship.shiparray[i].hp > 0 && i > 0)
                            {
                                flyby.airstrike[j] = 1;
                                ship.shiparray[i].hp = 0;
                                Audio.VoiceNotify(Audio.ALERT_AIRSTRIKE);
                                return;
                            }
                        }
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Promotes soldier k to sergeant and gives him up to four nearby followers. Only a live,
        /// friendly, untrained soldier without a leader can be promoted. The sergeant becomes his
        /// own leader, so he is not counted among his followers.
        /// </summary>
        public static void promoteunit(int k)
        {
            if (Unit.unitarray[k].race == 1 && Unit.unitarray[k].hp > 0 && Unit.unitarray[k].soldiertype == 0 && Unit.unitarray[k].leader == -1)
            {
                //Promote him to sergeant
                Unit.unitarray[k].soldiertype = Unit.SERGEANT;
                // The sergeant leads himself, which marks him as taken for the scan below.
                Unit.unitarray[k].rank = "Sgt.";
                Unit.unitarray[k].leader = k;
                // o counts down the follower places, starting at four.
                int o = 4;
                for (int i = 0; i < Unit.maxunits; i++)
                {
                    //friendly within 75 metres
                    if (Unit.unitarray[i].race == 1 && Unit.unitarray[i].hp > 0 && Unit.unitarray[i].leader == -1 && Unit.unitarray[i].soldiertype >=0 )
                    {

                        // Followers must be within 75 world units. They are taken in array order,
                        // not by distance.
                        float val = Raylib_cs.Raymath.Vector3Distance(Unit.unitarray[i].pos, Unit.unitarray[k].pos);
                        if (val < 75)
                        {
                            o--;
                            Unit.unitarray[i].leader = k;
                            if (o <= 0)
                            {
                                //and promote a corporal too
                                if (Unit.unitarray[i].rank == "Pvt.")
                                {
                                    // The fourth follower becomes a corporal if he is a private,
                                    // and the scan stops there.
                                    Unit.unitarray[i].rank = "Cpl.";
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts or resumes a battle from the menu. A game already in progress resumes at its
        /// saved state with the timer running again. A new game loads the default or chosen
        /// scenario, then resets buildings, obstacles, weather, scores, units, effects and
        /// upgrades, sets up the battlefield and restores every ship to full hp.
        /// </summary>
        public static void play()
        {
            Audio.Click();
            lclick = 0;
            Program.gamestate = Program.GROUNDBATTLE;
            juststarted = 1;
            // -1 resets the free-slot markers of sparks, smoke and explosions before the effects
            // are reinitialised below.
            spark.nextfreespark = -1;
            smoke.nextfreesmoke = -1;
            explosion.nextfreeexplosion = -1;
            //resume from autoplay
            if (Program.inprogress == 1)
            {
                Program.gametimer.Start();                
                Program.gamestate = Program.oldstate;
            }
            if (Program.inprogress == 0)
            {
                if (Program.substate == 0)
                {
                    
                    // Substate 0 means the default battle; any other substate loads the chosen
                    // scenario.
                    Scenario.ms.defaults();
                }
                else
                {
                    Scenario.pickscenario(Scenario.scenario_in_play);
                }

                // Starts the briefing counter that Messages uses to show the briefing image
                // between 200 and 1140.
                Program.briefingframe = 2;

                RTSInput.deselectall();
                Program.tutorial = 0;
                Program.tutorialstage = 0;
                
                Program.gametimer.Reset();
                Program.gametimer.Start();

                ship.deploycount = 0;

                
                // restore buildings

                for (int i = 0; i < Building.maxbuildings; i++)
                {
                    // All buildings get full health, and their healing bar position is set to
                    // -100.
                    Building.buildingarray[i].hp = Building.buildingarray[i].basehp;                    
                    Building.buildingarray[i].healingbary = -100;
                }
                for (int i = 0; i < Obstacle.maxobstacles; i++)
                {                        
                    Obstacle.obstaclearray[i].hp = 0;
                    Obstacle.obstaclearray[i].distfromedge = 0;                                       
                }
                Obstacle.any = 0;
                    // One of four ground textures is chosen at random.
                    Ground.SwitchTexture(ship.random.Next(0, 4));

                Program.orbitalbombardment = 0;
                radardamage = 0;
                killcount = 0;
                if (Program.autoplay != 0)
                {
                    // Any non-zero autoplay value is reset to 1. Snow and ground fog are
                    // randomised only in autoplay.
                    Program.autoplay = 1;
                    resetsnowing = ship.random.Next(0, 2);
                    groundfog = ship.random.Next(0, 2);
                }
                // The foliage reduction is drawn from -5 up to the base + 4 and raised to at least
                // the base, so with a base of 3 it lands in 3..7.
                var rreducefoliage = ship.random.Next(-5, Program.reducefoliage + 5);
                if (rreducefoliage < Program.reducefoliage)
                {
                    rreducefoliage = Program.reducefoliage;
                }
                reducefoliage = rreducefoliage;
                // One of the four fog presets is chosen at random.
                var foggy = ship.random.Next(0, 4);
                switch (foggy)
                {
                    case 0:
                        fogr = 107 / 255.0f; fogg = 111 / 255.0f; fogb = 97 / 255.0f; foga = 80;
                        break;
                    case 1:
                        fogr = 141 / 255.0f; fogg = 201 / 255.0f; fogb = 201 / 255.0f; foga = 80;
                        break;
                    case 2:
                        fogr = 128 / 255.0f; fogg = 147 / 255.0f; fogb = 147 / 255.0f; foga = 80;
                        break;
                    
                    case 3:
                        fogr = 232 / 255.0f; fogg = 166 / 255.0f; fogb = 94 / 255.0f; foga = 80;
                        break;
                }
                Program.nighttime = 0;
                gameovertime = 0;
                victory = 0;
                Scoring.resetscore();
                Unit.ReInit();
                bodies.ReInit();
                // resetupgrades runs after the unit reset and before both battlefield setups, so
                // the starting units see clear queues and upgrades.
                resetupgrades();
                Grass.ReInit();
                scorchmark.ReInit();
                explosion.maxcreated = 0;
                smoke.ReInit();
                spark.ReInit();
                debris.ReInit();
                alientree.ReInit();
                Program.msg = "";
                Program.togglepause = 0;
                Unit.SetupBattlefield();
                // NOPORTRAIT hides unit portraits only while the scenario places its starting
                // forces, and is turned back off right after.
                NOPORTRAIT = 1; 
                Scenario.SetupBattlefield();
                NOPORTRAIT = 0;

                snowing = resetsnowing;                

                for (int i = 0; i < ship.maxships; i++)
                {
                    // Friendly ships move 1000 lower in z, the same shift BuildShip applies, and
                    // enemy ships move 1000 higher. The move is relative to where each ship was.
                    ship.shiparray[i].hp = ship.shiparray[i].basehp;
                    ship.shiparray[i].z += 1000;
                    ship.shiparray[i].dodeploy = 0;
                    if (ship.shiparray[i].race == 1)
                    {
                        ship.shiparray[i].z -= 2000;
                    }
                    ship.shiparray[i].deadframe = 0;
                }
                flyby.ReInit();
            }
        }
        /// <summary>
        /// Maps a design x from the 1920-wide layout to screen pixels and truncates. At a width of
        /// 1280, 1570 becomes 1046 and -3400 becomes -2266.
        /// </summary>
        public static int RescaleX(int x)
        {
            x = (int)((float)x * (float)Program.resx / 1920);
            return x;
        }

        /// <summary>
        /// Maps a design y from the 1080-high layout to screen pixels and truncates; at a height of
        /// 720, 705 becomes 470.
        /// </summary>
        public static int RescaleY(int x)
        {
            x = (int)((float)x * (float)Program.resy / 1080);
            return x;
        }

        /// <summary>
        /// Float version of RescaleX, so fractional design values such as 160 × vw are scaled
        /// before they are truncated.
        /// </summary>
        public static int RescaleX(float x)
        {
            int y = (int)(x * (float)Program.resx / 1920);
            return y;
        }

        /// <summary>
        /// Float version of RescaleY; it truncates toward zero like the int version.
        /// </summary>
        public static int RescaleY(float x)
        {
            int y = (int)(x * (float)Program.resy / 1080);
            return y;
        }
    }
}
