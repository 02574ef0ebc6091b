using System;
using System.IO;
using System.Diagnostics;
using System.Numerics;
using static Raylib_cs.Raylib;
using static Raylib_cs.Rlgl;
using static Raylib_cs.Raymath;
using static Raylib_cs.Color;
using static Raylib_cs.Font;
using static Raylib_cs.CameraProjection;
using static Raylib_cs.CameraMode;
using static Raylib_cs.ConfigFlags;
using static Raylib_cs.KeyboardKey;
using static Raylib_cs.Sound;

namespace game3d
{
    class Audio
    {

        public static int[] norepeats = new int[60];
        public static int audioframe = 0;
        public static int musici = -1;
        public static float distance_multiplier = 1.0f;

        public static Sound[] selectinfantry = new Sound[3];
        public static Sound[] orderinfantry = new Sound[3];

        //improved unit sound
        public static Sound[] infantryselect;
        public static Sound[] infantrymove;
        public static Sound[] medicselect;
        public static Sound[] medicmove;
        public static Sound[] engineerselect;
        public static Sound[] engineermove;
        public static Sound[] sergeantselect;
        public static Sound[] sergeantmove;
        public static Sound[] heavyselect;
        public static Sound[] heavymove;
        public static Sound[] tankselect;
        public static Sound[] tankmove;
        public static Sound[] walkerselect;
        public static Sound[] walkermove;
        public static Sound[] outofammo;
        public static Sound[] flanking;
        public static Sound[] generalcombat;
        public static Sound[] crymedic;
        public static Sound[] tankdie;
        public static Sound[] infantryready;
        public static Sound[] walkerready;
        public static Sound[] tankready;
        public static Sound[] pilotchatter;
        public static Sound[] lostbarracks;
        public static Sound[] lostpower;
        public static Sound[] lostfactory;
        public static Sound[] losingradar;
        public static Sound[] lostair;


        /// <summary>
        /// Unit kinds, passed as u to PlayUnitSound.
        /// </summary>
        public const int INF = 1;
        public const int MED = 2;
        public const int ENG = 3;
        public const int SGT = 4;
        public const int HVY = 5;
        public const int TNK = 6;
        public const int WLK = 7;

        /// <summary>
        /// Actions and events, passed as a. COMBAT through PILOTCHATTER are also matched against u.
        /// </summary>
        public const int SEL = 1;
        public const int MOV = 2;
        public const int NOAMMO = 3;
        public const int FLANKING = 4;
        public const int LOSTBARRACKS = 5;
        public const int LOSTAIR = 6;
        public const int LOSTFACTORY = 7;
        public const int LOSTPOWER = 8;
        public const int LOSINGRADAR = 9;
        public const int COMBAT = 11;
        public const int CRYMEDIC = 12;
        public const int TANKDIE = 13;
        public const int INFREADY = 14;
        public const int WLKREADY = 15;
        public const int TNKREADY = 16;
        public const int PILOTCHATTER = 17;

        public static Sound[] battle = new Sound[13];
        public static long lastunitsound = 0;

        public static long lastselectsound = 0;

        public static Sound[] animalnoise = new Sound[1];
        public static long animalnoisetime = 0;


        public static Sound[] buildingclick = new Sound[10];
        public static Sound[] notification = new Sound[1];
        public static Sound[] click = new Sound[1];

        public static Sound[] rifle_fire = new Sound[4];

        public static Sound[] infantry_death = new Sound[20];
        public static Sound[] building_die = new Sound[5];

        /// <summary>
        /// Indices into voicenotify. maxnotify must be one more than the highest ALERT constant.
        /// </summary>
        public const int ALERT_BUILDINGLOST = 0;
        public const int ALERT_UNITREADY = 1;
        public const int ALERT_VEHICLEREADY = 2;
        public const int ALERT_RESEARCHCOMPLETE = 3;
        public const int ALERT_BATTLECRUISERLOST = 4;
        public const int ALERT_ENEMYWAVEINBOUND = 5;
        public const int ALERT_SUPPORTRECEIVED = 6;
        public const int ALERT_TANKIMMOBILISED = 7;
        public const int ALERT_VEHICLELOST = 8;
        public const int ALERT_ORBITAL = 9;
        public const int ALERT_UPGRADECOMPLETE = 10;
        public const int ALERT_AIRSTRIKE = 11;
        public static int maxnotify = 12;

        public static Sound[] voicenotify = new Sound[maxnotify];

        public static Random random;
        public static Stopwatch soundtimer;



        public static long lastriflesound = 0;
        public static long rifledelay = 135;
        public static long lastbattlesound = 0;
        public static long lastnotificationsound = 0;
        public static long notificationdelay = 200;
        public static long lastdeathsound = 0;
        public static long deathdelay = 150;

        public static void CalculateDistanceMultiplier(int viewmode, float x, float y, float z)
        {
            distance_multiplier = 1.0f;

            Vector3 tg = new Vector3(x, y, z);
            float dist = 0;
            // View mode 0 measures from the camera target. Every other mode measures from the
            // camera position.
            if (viewmode == 0)
            {
                dist = Vector3Distance(tg, Program.audiocamera.Target);
                if (dist < 75)
                {
                    distance_multiplier = 1;
                }
                else
                {
                    // Beyond 75 units the factor is 1/(dist-74), scaled by 25 below. At dist 124
                    // that is 25/50 = 0.5. Anything under about 99 scales to 1 or more and is
                    // capped at 1.
                    distance_multiplier = 1.0f / (dist - 74);
                }
            }
            else
            {
                dist = Vector3Distance(tg, Program.audiocamera.Position);
                if (dist < 75)
                {
                    distance_multiplier = 1;
                }
                else
                {
                    distance_multiplier = 1.0f / (dist - 74);
                }
            }
            distance_multiplier *= 25f;
            if (distance_multiplier > 1f)
            {
                distance_multiplier = 1f;
            }
            // The floor keeps far-off sounds audible. Past about 150 units the factor stays at
            // 0.33.
            if (distance_multiplier < 0.33)
            {
                distance_multiplier = 0.33f;
            }
        }

        public static void ImprovedUnitSoundLoad()
        {
            Audio.lostbarracks = new Sound[1];
            Audio.lostpower = new Sound[1];
            Audio.lostfactory = new Sound[1];
            Audio.lostair = new Sound[1];
            Audio.losingradar = new Sound[1];
            lostfactory[0] = LoadSound("media/audio/notification/lostfactory.wav");
            UnloadHelper.AddSound(lostfactory[0]);
            lostair[0] = LoadSound("media/audio/notification/lostair.wav");
            UnloadHelper.AddSound(lostair[0]);
            losingradar[0] = LoadSound("media/audio/notification/losingradar.wav");
            UnloadHelper.AddSound(losingradar[0]);
            lostbarracks[0] = LoadSound("media/audio/notification/lostbarracks.wav");
            UnloadHelper.AddSound(lostbarracks[0]);
            lostpower[0] = LoadSound("media/audio/notification/lostpower.wav");
            UnloadHelper.AddSound(lostpower[0]);

            flanking = new Sound[2];
            flanking[0] = LoadSound("media/audio/notification/flank0.wav");
            flanking[1] = LoadSound("media/audio/notification/flank1.wav");
            UnloadHelper.AddSound(flanking[0]);
            UnloadHelper.AddSound(flanking[1]);

            pilotchatter = LoadFromPath("media/audio/pilotchatter");
            tankready = LoadFromPath("media/audio/tankready");
            walkerready = LoadFromPath("media/audio/walkerready");
            infantryready = LoadFromPath("media/audio/infantryready");
            tankdie = LoadFromPath("media/audio/tankdie");

            crymedic = LoadFromPath("media/audio/crymedic");
            outofammo = LoadFromPath("media/audio/ammo");
            generalcombat = LoadFromPath("media/audio/combat");

            infantryselect = LoadFromPath("media/audio/infantryselect");
            infantrymove = LoadFromPath("media/audio/infantrymove");
            medicselect = LoadFromPath("media/audio/medicselect");
            medicmove = LoadFromPath("media/audio/medicmove");
            engineerselect = LoadFromPath("media/audio/engineerselect");
            engineermove = LoadFromPath("media/audio/engineermove");
            sergeantselect = LoadFromPath("media/audio/sergeantselect");
            sergeantmove = LoadFromPath("media/audio/sergeantmove");
            heavyselect = LoadFromPath("media/audio/heavyselect");
            heavymove = LoadFromPath("media/audio/heavymove");
            tankselect = LoadFromPath("media/audio/tankselect");
            tankmove = LoadFromPath("media/audio/tankmove");
            walkerselect = LoadFromPath("media/audio/walkerselect");
            walkermove = LoadFromPath("media/audio/walkermove");
            
        }


        public static void PlayUnitSound(int u, int a)
        {
            // The random drop runs before the throttle, so a dropped general-combat call (95% of
            // them) does not block the next unit sound.
            if (u == COMBAT || a == COMBAT)
            {
                if (ship.random.NextDouble() < 0.95)
                {
                    return;
                }
            }
            if (u == CRYMEDIC || a == CRYMEDIC)
            {
                if (ship.random.NextDouble() < 0.8)
                {
                    return;
                }
            }
            // lastunitsound holds the earliest time the next unit sound may play, not the time the
            // last one played. So calls are spaced at least 150 ms apart.
            if (Audio.soundtimer.ElapsedMilliseconds < Audio.lastunitsound)
            {
                return;
            }
            // The throttle is advanced before the audio-off check, so calls made with sound off
            // still use up the 150 ms window.
            Audio.lastunitsound = Audio.soundtimer.ElapsedMilliseconds + 150;
            if (GameUI.audioon == 0)
            {
                return;
            }

            Sound[] s = null;
            switch (u)
            {
                case INF:
                    if (a == SEL)
                    {
                        s = Audio.infantryselect;
                    }
                    if (a == MOV)
                    {
                        s = Audio.infantrymove;
                    }
                    break;
                case MED:
                    if (a == SEL)
                    {
                        s = Audio.medicselect;
                    }
                    if (a == MOV)
                    {
                        s = Audio.medicmove;
                    }
                    break;
                case ENG:
                    if (a == SEL)
                    {
                        s = Audio.engineerselect;
                    }
                    if (a == MOV)
                    {
                        s = Audio.engineermove;
                    }
                    break;
                case SGT:
                    if (a == SEL)
                    {
                        s = Audio.sergeantselect;
                    }
                    if (a == MOV)
                    {
                        s = Audio.sergeantmove;
                    }
                    break;
                case HVY:
                    if (a == SEL)
                    {
                        s = Audio.heavyselect;
                    }
                    if (a == MOV)
                    {
                        s = Audio.heavymove;
                    }
                    break;
                case TNK:
                    if (a == SEL)
                    {
                        s = Audio.tankselect;
                    }
                    if (a == MOV)
                    {
                        s = Audio.tankmove;
                    }
                    break;
                case WLK:
                    if (a == SEL)
                    {
                        s = Audio.walkerselect;
                    }
                    if (a == MOV)
                    {
                        s = Audio.walkermove;
                    }
                    break;
            }
            if (a == NOAMMO)
            {
                s = Audio.outofammo;
            }
            if (a == FLANKING)
            {
                s = Audio.flanking;
            }
            switch (a)
            {
                case LOSTBARRACKS:
                    s = Audio.lostbarracks;
                    break;
                case LOSTPOWER:
                    s = Audio.lostpower;
                    break;
                case LOSTFACTORY:
                    s = Audio.lostfactory;
                    break;
                case LOSTAIR:
                    s = Audio.lostair;
                    break;
                case LOSINGRADAR:
                    s = Audio.losingradar;
                    break;
            }

            // These checks run after the unit switch and overwrite its pick. A call with COMBAT,
            // CRYMEDIC, TANKDIE or a READY code therefore plays that pool whatever u is.
            if (u == COMBAT || a == COMBAT)
            {
                s = Audio.generalcombat;
            }
            if (u == CRYMEDIC || a == CRYMEDIC)
            {
                s = Audio.crymedic;
            }
            if (u == TANKDIE || a == TANKDIE)
            {
                s = Audio.tankdie;
            }
            if (u == INFREADY || a == INFREADY)
            {
                if (Program.intromode != 0)
                {
                    return;
                }
                s = Audio.infantryready;
            }
            if (u == WLKREADY || a == WLKREADY)
            {
                if (Program.intromode != 0)
                {
                    return;
                }
                s = Audio.walkerready;
            }
            if (u == TNKREADY || a == TNKREADY)
            {
                if (Program.intromode != 0)
                {
                    return;
                }
                s = Audio.tankready;
            }

            if (u == PILOTCHATTER || a == PILOTCHATTER)
            {
                // Only values 0-250 of 0-999 pass, so about 25% of pilot-chatter requests go on.
                // They go on only during a space battle. Every other sound needs a ground battle.
                if (ship.random.Next(0, 1000) > 250)
                {
                    return;
                }
                if (!(Program.gamestate == Program.SPACEBATTLE))
                {
                    return;
                }
                s = Audio.pilotchatter;
            }
            else
            {


                if (!(Program.gamestate == Program.GROUNDBATTLE))
                {
                    return;
                }
            }

            // s stays null when u and a match no pool, or when LoadFromPath returned null for an
            // empty folder. Both cases are silent.
            if (s == null)
            {
                return;
            }
            if (s.Length == 0)
            {
                return;
            }
            int q = ship.random.Next(0, s.Length);
            int dups = 0;
            // The 60-slot norepeats array is split in two: slots 0-29 remember recent unit sounds
            // and slots 30-59 remember voice notifications. Each call first clears one random slot
            // of its half, so old entries fade out at random instead of in a fixed order.
            norepeats[ship.random.Next(0, 30)] = 0;
            for (int nr = 0; nr < 30; nr++)
            {
                // A key packs unit kind, action and clip index, e.g. u=INF(1), a=MOV(2), q=3 gives
                // 10203. Keys stay distinct only while a and q are below 100.
                if (norepeats[nr] == u * 10000 + a * 100 + q)
                {
                    dups++;
                }
            }
            // If two or more of the last remembered plays used this exact clip, the request is
            // dropped. This stops one line being spammed when many units respond at once.
            if (dups >= 2)
            {
                return;
            }
            // audioframe is shared with VoiceNotify, so both halves move forward on one counter.
            // It is incremented before the write, so the first entry lands in slot 1, not slot 0.
            Audio.audioframe++;
            Audio.audioframe %= 30;
            norepeats[audioframe] = u * 10000 + a * 100 + q;
            // distance_multiplier is whatever the last CalculateDistanceMultiplier call left. The
            // caller has to set it for this sound's position first.
            float volume = mvolume * Program.sfactor;
            SetSoundVolume(s[q], volume * Audio.distance_multiplier);
            PlaySound(s[q]);
        }



        /// <summary>
        /// Returns null for an empty path or a folder with no audio files. Otherwise it returns one
        /// loaded sound per file. Directory.GetFiles throws if the folder is missing, and its file
        /// order is not guaranteed.
        /// </summary>
        public static Sound[] LoadFromPath(string path)
        {
            Sound[] usnd = null;
            if (path == "")
            {
                return null;
            }
            string[] all = Directory.GetFiles(path);
            if (all != null)
            {
                int i = 0;
                for (int x = 0; x < all.Length; x++)
                {
                    // The extension test is a substring match, so a name that only contains ".wav"
                    // also counts. Both passes use the same test, so the count always matches the
                    // number of loads.
                    if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                    {
                        i++;
                    }
                }
                if (i > 0)
                {

                    usnd = new Sound[i];
                    i = 0;
                    for (int x = 0; x < all.Length; x++)
                    {
                        if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                        {
                            usnd[i] = LoadSound(all[x]);
                            // Each loaded sound is registered with UnloadHelper so it is released
                            // along with the rest.
                            UnloadHelper.AddSound(usnd[i]);
                            i++;
                        }
                    }
                }
                else
                {
                    usnd = null;
                }

            }
            return usnd;

        }
        public static Music music;

        public static int musicplaying = 0;

        public static void UpdateMusic()
        {
            int change = 0;
            if (change == 0 && musicplaying > 0)
            {
                if(IsMusicStreamPlaying(Audio.music) == true)
                {
                    float totallength = GetMusicTimeLength(Audio.music);
            float elapsed = GetMusicTimePlayed(Audio.music);
            // The 0.01 keeps the division finite if the stream reports zero length.
            float prog = elapsed / (totallength + 0.01f);
            // The last 2% of the track is cut off so the next track is picked here, not after the
            // stream ends on its own.
            if (prog >= 0.98)
            {
                change = 1;
            }

            SetMusicVolume(music, mvolume * Program.mfactor);
            // Fade in over the first 5% of the track: at prog 0.025 the volume is half.
            if (prog < 0.05)
            {
                SetMusicVolume(music, mvolume * (prog / 0.05f) * Program.mfactor);
            }
            // Fade out over the last 7.5%: at prog 0.9625 the volume is half. When the track is
            // cut at 0.98, it is still at about 27%.
            if (prog > 0.925)
            {
                SetMusicVolume(music, mvolume * ((1 - prog) / 0.075f) * Program.mfactor);
            }
                }
            }
            // On quit, the stream is stopped and unloaded once, and state is reset to 0 so it is
            // not unloaded twice.
            if (Program.QUITGAME != 0)
            {
                if (Audio.musicplaying != 0)
                {
                    StopMusicStream(music);
                    UnloadMusicStream(music);
                    Audio.musicplaying = 0;
                }
                return;
            }
            // musicplaying: 1 means a loaded stream is playing. -1 means a stream is stopped but
            // still loaded. 0 means nothing is loaded.
            if (Audio.musicplaying > 0)
            {
                if (IsMusicStreamPlaying(Audio.music) == true)
                {
                    if (change != 0)
                    {
                        StopMusicStream(music);
                        Audio.musicplaying = -1;
                    }
                    else
                    {
                        // inprogresschanged records gamestate/2 from when the track was chosen. A
                        // change in that value, or music being switched off, stops the track
                        // unless the game is in progress with music on.
                        if (GameUI.musicon == 0 || (GameUI.inprogresschanged != Program.gamestate / 2) || (GameUI.inprogresschanged == 0 && Program.inprogress != 0))
                        {
                            if (Program.inprogress != 1 || GameUI.musicon == 0)
                            {
                                StopMusicStream(music);
                                Audio.musicplaying = -1;
                            }
                            else
                            {
                                // The stream has to be fed with UpdateMusicStream every frame or
                                // playback stalls.
                                UpdateMusicStream(music);
                            }
                        }
                        else
                        {
                            UpdateMusicStream(music);
                        }
                    }
                }
                else
                {
                    Audio.musicplaying = -1;
                }

                // A track that is still playing ends the update here. A finished or stopped one
                // falls through to pick a new track.
                if (change == 0)
                {
                    return;
                }

            }
            if (GameUI.musicon == 0)
            {
                Audio.omusicon = GameUI.musicon;
                return;
            }
            string path = "media/audio/music/";
            int allow = 0;
            // allow is set only on the frame music is switched back on during a game in progress.
            // It lets a new track start despite the in-progress guard below.
            if (GameUI.musicon == 1 && !(Audio.omusicon == GameUI.musicon))
            {
                if (Program.inprogress == 1)
                {
                    allow = 1;
                }
            }
            Audio.omusicon = GameUI.musicon;
            // While a game is in progress, a new track starts only when music was just enabled or
            // the last track ran to its cut-off.
            if (Program.inprogress != 0 && allow == 0 && change == 0)
            {
                return;
            }
            if (Program.gamestate == Program.MENU && (allow == 0 || Program.inprogress == 0))
            {
                path = "media/audio/menumusic/";
            }
            GameUI.inprogresschanged = Program.gamestate / 2;
            if (Program.inprogress != 0 && allow == 0)
            {
                GameUI.inprogresschanged = 0;
            }
            string[] all = Directory.GetFiles(path);
            if (all != null)
            {
                int i = 0;
                int mati = -1;
                for (int x = 0; x < all.Length; x++)
                {
                    if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                    {
                        // The file at index musici, the last non-menu track, is left out of the
                        // count. This keeps the same track from playing twice in a row.
                        if (x != Audio.musici)
                        {
                            i++;
                        }
                    }
                    if (all[x].IndexOf("March of the Titans.mp3") >= 0)
                    {
                        // mati is taken after the increment, so it is the 1-based candidate number
                        // that the countdown below expects.
                        mati = i;
                    }
                }

                if (i > 0)
                {
                    // re is in 1..i, and the loop below counts down over the candidates to the
                    // re-th one. For example, with 3 candidates and re=2, the second matching file
                    // plays.
                    int re = 1 + Audio.random.Next(0, i);
                    if(Program.intromode != 0 && mati >= 0)
                    {
                        re = mati;
                        Audio.musici = -1;
                    }

                    for (int x = 0; x < all.Length; x++)
                    {
                        if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                        {
                            if (x != Audio.musici)
                            {
                                re--;
                                if (re <= 0)
                                {
                                    // Unload only in state -1. In state 0 no stream is loaded, for
                                    // example after the quit path below has already unloaded it.
                                    if (Audio.musicplaying < 0)
                                    {
                                        UnloadMusicStream(Audio.music);
                                    }
                                    Audio.music = LoadMusicStream(all[x]);
                                    PlayMusicStream(Audio.music);
                                    // Menu tracks never set musici, so they don't affect which
                                    // in-game track is skipped.
                                    if (!(Program.gamestate == Program.MENU))
                                    {
                                        Audio.musici = x;
                                    }
                                    Audio.musicplaying = 1;
                                    break;

                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty music folder switches music off, so the folder is not scanned again
                    // every frame.
                    GameUI.musicon = 0;
                }

            }
            else
            {
                GameUI.musicon = 0;
            }


        }

        public static int omusicon = -1;

        public static void LoadNotifications()
        {
            voicenotify[ALERT_BUILDINGLOST] = LoadSound("media/audio/notification/buildinglost.wav");
            voicenotify[ALERT_VEHICLEREADY] = LoadSound("media/audio/notification/vehicleready.wav");
            voicenotify[ALERT_BATTLECRUISERLOST] = LoadSound("media/audio/notification/battlecruiserlost.wav");
            voicenotify[ALERT_ENEMYWAVEINBOUND] = LoadSound("media/audio/notification/inbound.wav");
            voicenotify[ALERT_RESEARCHCOMPLETE] = LoadSound("media/audio/notification/researchcomplete.wav");
            voicenotify[ALERT_SUPPORTRECEIVED] = LoadSound("media/audio/notification/reinforcements.wav");
            voicenotify[ALERT_TANKIMMOBILISED] = LoadSound("media/audio/notification/immobilised.wav");
            voicenotify[ALERT_VEHICLELOST] = LoadSound("media/audio/notification/vehiclelost.wav");
            voicenotify[ALERT_UNITREADY] = LoadSound("media/audio/notification/unitready.wav");
            voicenotify[ALERT_ORBITAL] = LoadSound("media/audio/notification/orbital.wav");
            voicenotify[Audio.ALERT_UPGRADECOMPLETE] = LoadSound("media/audio/notification/upgradecomplete.wav");
            voicenotify[ALERT_AIRSTRIKE] = LoadSound("media/audio/notification/airstrike.wav");
            // Every slot up to maxnotify is registered, so every ALERT index must be loaded above.
            for (int i = 0; i < Audio.maxnotify; i++)
            {
                UnloadHelper.AddSound(voicenotify[i]);
            }

        }


        public static void VoiceNotify(int i)
        {
            if (GameUI.audioon == 0)
            {
                return;
            }
            float volume = mvolume * Program.sfactor;
            if (i < 0 || i >= maxnotify)
            {
                return;
            }
            norepeats[ship.random.Next(0, 30) + 30] = 0;
            int dups = 0;
            // Notification keys are offset by 100000 and use the upper half of norepeats. For
            // example, ALERT_ORBITAL becomes 100009.
            int idup = i + 100000;
            for (int nr = 0; nr < 30; nr++)
            {
                if (norepeats[nr + 30] == idup)
                {
                    dups++;
                }
            }
            if (dups >= 2)
            {
                return;
            }
            Audio.audioframe++;
            Audio.audioframe %= 30;
            norepeats[audioframe + 30] = idup;
            SetSoundVolume(voicenotify[i], volume * Audio.distance_multiplier);
            PlaySound(voicenotify[i]);
        }


        public static void LoadAudio()
        {
            LoadNotifications();
            notification[0] = LoadSound("media/audio/notification/execute_01.wav");
            UnloadHelper.AddSound(notification[0]);
            Audio.click[0] = LoadSound("media/audio/click/click_01.wav");
            UnloadHelper.AddSound(click[0]);

            // Rifle clips are named 1.wav to 4.wav. Animal and building clips below start at
            // 0.wav.
            for (int i = 0; i < 4; i++)
            {
                rifle_fire[i] = LoadSound("media/audio/rifle/" + (i + 1).ToString() + ".wav");
                UnloadHelper.AddSound(rifle_fire[i]);
            }


            for (int i = 0; i < Audio.animalnoise.Length; i++)
            {
                animalnoise[i] = LoadSound("media/audio/animalnoise/" + i.ToString() + ".wav");
                UnloadHelper.AddSound(animalnoise[i]);
            }

            // Files 1-9 are zero-padded (death01-death09). Files 10-20 are not.
            for (int i = 0; i < 9; i++)
            {
                infantry_death[i] = LoadSound("media/audio/death/death0" + (i + 1).ToString() + ".wav");
            }
            for (int i = 9; i < 20; i++)
            {
                infantry_death[i] = LoadSound("media/audio/death/death" + (i + 1).ToString() + ".wav");
            }
            for (int i = 0; i < 20; i++)
            {
                UnloadHelper.AddSound(infantry_death[i]);
            }
            for (int i = 0; i < 5; i++)
            {
                Audio.building_die[i] = LoadSound("media/audio/buildingdie/" + i.ToString() + ".wav");
                UnloadHelper.AddSound(building_die[i]);
            }

            ImprovedUnitSoundLoad();
            PrepareBattleAudio();
        }

        public static void PrepareBattleAudio()
        {
            string path = "media/audio/battle/";
            string[] all = Directory.GetFiles(path);
            if (all != null)
            {
                int i = 0;
                for (int x = 0; x < all.Length; x++)
                {
                    if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                    {
                        i++;
                    }
                }
                if (i > 0)
                {

                    // The placeholder array is replaced to match the folder. With no files it
                    // becomes null, which Battle checks for.
                    Audio.battle = new Sound[i];
                    i = 0;
                    for (int x = 0; x < all.Length; x++)
                    {
                        if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                        {
                            Audio.battle[i] = LoadSound(all[x]);
                            UnloadHelper.AddSound(battle[i]);
                            i++;
                        }
                    }
                }
                else
                {
                    Audio.battle = null;
                }
            }
        }


        public static void PrepareSelectInfantry()
        {
            string path = "media/audio/voiceselect/";
            string[] all = Directory.GetFiles(path);
            if (all != null)
            {
                int i = 0;
                for (int x = 0; x < all.Length; x++)
                {
                    if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                    {
                        i++;
                    }
                }
                if (i > 0)
                {

                    // Replaced by one entry per file, or null when the folder has none.
                    // SelectInfantry returns early on null.
                    Audio.selectinfantry = new Sound[i];
                    i = 0;
                    for (int x = 0; x < all.Length; x++)
                    {
                        if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                        {
                            Audio.selectinfantry[i] = LoadSound(all[x]);
                            UnloadHelper.AddSound(selectinfantry[i]);
                            i++;
                        }
                    }
                }
                else
                {
                    Audio.selectinfantry = null;
                }
            }
        }
        public static void PrepareOrderInfantry()
        {

            string path = "media/audio/voicemove/";
            string[] all = Directory.GetFiles(path);
            if (all != null)
            {
                int i = 0;
                for (int x = 0; x < all.Length; x++)
                {
                    if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                    {
                        i++;
                    }
                }
                if (i > 0)
                {

                    Audio.orderinfantry = new Sound[i];
                    i = 0;
                    for (int x = 0; x < all.Length; x++)
                    {
                        if (all[x].IndexOf(".wav") >= 0 || all[x].IndexOf(".mp3") >= 0 || all[x].IndexOf(".ogg") >= 0)
                        {
                            Audio.orderinfantry[i] = LoadSound(all[x]);
                            UnloadHelper.AddSound(orderinfantry[i]);
                            i++;
                        }
                    }
                }
                else
                {
                    Audio.orderinfantry = null;
                }
            }
        }


        public static float mvolume = 1.0f;

        public static void Click()
        {
            // The volume is applied even when audio is off, so the clip has the current level once
            // audio is turned on.
            float volume = mvolume * Program.sfactor;
            SetSoundVolume(Audio.click[0], volume);
            if (GameUI.audioon == 1)
            {
                PlaySound(Audio.click[0]);
            }
        }

        public static void AnimalNoise()
        {
            if (Audio.soundtimer.ElapsedMilliseconds < Audio.animalnoisetime)
            {
                return;
            }
            // Like lastunitsound, this stores the earliest time of the next allowed noise, 300 ms
            // after this one.
            Audio.animalnoisetime = Audio.soundtimer.ElapsedMilliseconds + 300;
            int anum = ship.random.Next(0, Audio.animalnoise.Length);
            float volume = mvolume * Program.sfactor;
            SetSoundVolume(Audio.animalnoise[anum], volume * distance_multiplier);
            if (GameUI.audioon == 1)
            {
                PlaySound(Audio.animalnoise[anum]);

            }
        }
        public static void BuildingClick(int c)
        {
            float volume = mvolume * Program.sfactor;
            if (c < 0 || c >= Audio.buildingclick.Length)
            {
                return;
            }
            if (GameUI.audioon == 0)
            {
                return;
            }
            SetSoundVolume(Audio.buildingclick[c], volume * distance_multiplier);
            PlaySound(Audio.buildingclick[c]);
        }
        public static void Notification()
        {
            long now = Audio.soundtimer.ElapsedMilliseconds;
            float volume = mvolume * Program.sfactor;
            // Notifications closer together than notificationdelay (200 ms) are dropped.
            if (Math.Abs(now - Audio.lastnotificationsound) < Audio.notificationdelay)
            {
                return;
            }
            Audio.lastnotificationsound = now;
            SetSoundVolume(Audio.notification[0], volume * distance_multiplier);
            if (GameUI.audioon == 1)
            {
                PlaySound(Audio.notification[0]);

            }
        }
        public static void Battle()
        {

            if (Audio.battle == null)
            {
                return;
            }
            if (!(Program.gamestate == Program.GROUNDBATTLE))
            {
                return;
            }
            if (GameUI.audioon == 0)
            {
                return;
            }
            long now = Audio.soundtimer.ElapsedMilliseconds;
            // At most one ambient battle sound per second. Math.Abs also blocks a timestamp that
            // lies in the future.
            if (Math.Abs(now - Audio.lastbattlesound) < 1000)
            {
                return;
            }
            Audio.lastbattlesound = now;
            int i = Audio.random.Next(0, Audio.battle.Length);
            // Base volume is 0.1-0.35 of the master. Above a master volume of 0.11 it is scaled
            // again by 0.2-0.8, so ambient battle stays below unit speech.
            float volume = mvolume * Program.sfactor * ((float)(Audio.random.NextDouble() * 0.25 + 0.1));
            if (mvolume > 0.11)
            {
                volume *= ((float)(Audio.random.NextDouble() * 0.6 + 0.2));
            }
            if (GameUI.musicon != 0)
            {
                // Boosted while music plays so the ambience is not lost under it.
                volume *= 1.25f;
            }
            SetSoundVolume(Audio.battle[i], volume);
            PlaySound(Audio.battle[i]);
        }
        public static void SelectInfantry()
        {
            if (Audio.selectinfantry == null)
            {
                return;
            }
            if (!(Program.gamestate == Program.GROUNDBATTLE))
            {
                return;
            }
            long now = Audio.soundtimer.ElapsedMilliseconds;
            // Selection voices are spaced at least 500 ms apart. Move orders have no such spacing.
            if (Math.Abs(now - Audio.lastselectsound) < 500)
            {
                return;
            }
            Audio.lastselectsound = now;
            int i = Audio.random.Next(0, Audio.selectinfantry.Length);
            float volume = mvolume * 0.125f * Program.sfactor;
            SetSoundVolume(Audio.selectinfantry[i], volume * distance_multiplier);
            if (GameUI.audioon == 1)
            {
                PlaySound(Audio.selectinfantry[i]);

            }
        }
        public static void MoveInfantry()
        {
            if (Audio.orderinfantry == null)
            {
                return;
            }
            if (!(Program.gamestate == Program.GROUNDBATTLE))
            {
                return;
            }
            int i = Audio.random.Next(0, Audio.orderinfantry.Length);
            float volume = mvolume * 0.125f * Program.sfactor;
            SetSoundVolume(Audio.orderinfantry[i], volume * distance_multiplier);
            if (GameUI.audioon == 1)
            {
                PlaySound(Audio.orderinfantry[i]);
            }
        }

        public static void RifleFire(int j)
        {
            if (!(Program.gamestate == Program.GROUNDBATTLE))
            {
                return;
            }
            // Only about 5% of calls get past this point. This thins out gunfire when many units
            // shoot every frame.
            if (Audio.random.NextDouble() > 0.05)
            {
                return;
            }
            long now = Audio.soundtimer.ElapsedMilliseconds;
            if (Math.Abs(now - Audio.lastriflesound) < Audio.rifledelay)
            {
                return;
            }
            int ac = Audio.random.Next(0, 4);
            float volume = (float)Audio.random.NextDouble() * 0.5f + 0.2f;
            if (j >= 0 && j < Unit.maxunits)
            {
                // Linear fade with camera distance: camdist 300 halves the volume. Past 600 the
                // product goes negative and is set to 0.01 below.
                volume *= (1f - (Unit.unitarray[j].camdist / 600f));
            }
            if (volume < 0)
            {
                volume = 0.01f;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            volume *= (mvolume * Program.sfactor);
            SetSoundVolume(Audio.rifle_fire[ac], volume * distance_multiplier);
            if (GameUI.audioon == 1)
            {
                PlaySound(Audio.rifle_fire[ac]);

            }
            // The timestamp is set even when audio is off, so rifle spacing does not depend on the
            // audio toggle.
            Audio.lastriflesound = Audio.soundtimer.ElapsedMilliseconds;

        }
        public static void Death(int j)
        {
            if (GameUI.audioon == 0)
            {
                return;
            }
            if (!(Program.gamestate == Program.GROUNDBATTLE))
            {
                return;
            }
            long now = Audio.soundtimer.ElapsedMilliseconds;
            if (Math.Abs(now - Audio.lastdeathsound) < Audio.deathdelay)
            {
                return;
            }
            int ac = Audio.random.Next(0, 20);
            float volume = (float)Audio.random.NextDouble() * 0.5f + 0.2f;
            if (j >= 0 && j < Unit.maxunits)
            {
                volume *= (1f - (Unit.unitarray[j].camdist / 600f));
            }
            // Death sounds get a further 0.6 on top of the same distance fade as gunfire.
            volume *= (0.6f);
            if (volume < 0)
            {
                volume = 0.01f;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            volume *= (mvolume * Program.sfactor);
            SetSoundVolume(Audio.infantry_death[ac], volume * distance_multiplier);
            if (GameUI.audioon == 1)
            {
                PlaySound(Audio.infantry_death[ac]);
            }
            Audio.lastdeathsound = Audio.soundtimer.ElapsedMilliseconds;

        }
        public static void Building_Death()
        {
            if (!(Program.gamestate == Program.GROUNDBATTLE))
            {
                return;
            }
            if (GameUI.audioon == 0)
            {
                return;
            }
            int ac = Audio.random.Next(0, 5);
            // Random base volume 0.2-0.7, later multiplied by 0.6, giving 0.12-0.42.
            float volume = (float)Audio.random.NextDouble() * 0.5f + 0.2f;
            volume *= (0.6f);
            if (volume < 0)
            {
                volume = 0.01f;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            volume *= (mvolume * Program.sfactor);
            SetSoundVolume(Audio.building_die[ac], volume * distance_multiplier);
            PlaySound(Audio.building_die[ac]);
        }

        /// <summary>
        /// The sound functions read random and soundtimer, so none of them may run before this
        /// method finishes. LoadAudio does not use either of them.
        /// </summary>
        public static void InitAudio()
        {
            LoadAudio();
            Audio.random = new Random();
            Audio.soundtimer = new Stopwatch();
            // Reset and Start give a timer from zero. All throttle timestamps are compared against
            // it in milliseconds.
            Audio.soundtimer.Reset();
            Audio.soundtimer.Start();
        }
    }
}
