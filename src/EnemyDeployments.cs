/*
 * Loads per-level enemy counts from Program.levelfile into the static levels table. init replaces
 * every slot with a fresh zeroed entry, then reads the file line by line. Each "level=" line moves
 * to the next slot, and each recognised key after it sets that slot's random count or one of
 * sixteen enemy-kind counts. Any exception while reading is printed and stops parsing; slots
 * already filled keep their values and the rest stay zero.
 */
using System;
using System.IO;
namespace game3d
{
    class EnemyDeployments
    {
        /// <summary>
        /// One count per enemy kind, indexed in the order of the key switch in init: 0 is demon and
        /// 15 is skeleton warrior.
        /// </summary>
        public int[] quantities;
        public int randomq;
        public EnemyDeployments()
        {
            quantities = new int[16];
        }
        public static int maxdeployments = 50;
        public static EnemyDeployments[] levels=new EnemyDeployments[maxdeployments];
        public static void init()
        {
            // Reallocating and refilling every slot clears counts from an earlier load, so a level
            // the file does not describe reads as all zeros.
            levels=new EnemyDeployments[maxdeployments];
            for (int i = 0; i < maxdeployments; i++)
            {
                levels[i]=new EnemyDeployments();
            }
            try
            {
            string[] lines = System.IO.File.ReadAllLines(Program.levelfile);
                // Starts at -1 so the first level= line selects slot 0. Every other key writes to
                // the current slot, so the file must open with a level= line and hold at most
                // maxdeployments of them.
                int index = -1;
            for(int i = 0; i < lines.Length; i++)
            {
                // Needs an '=' after at least one character; lines with no '=', or starting with
                // one, are skipped.
                if (lines[i].IndexOf("=")>0)
                {
                    // The key is the exact text before the first '=', matched case-sensitively
                    // with spaces kept, so "dark archer" must appear just so. Unknown keys are
                    // ignored, and a repeated key overwrites the earlier value for that level.
                    switch(lines[i].Substring(0,lines[i].IndexOf("=")))
                    {
                        case "level":
                            index++;
                            break;
                        case "random":
                            levels[index].randomq = Program.readint(lines[i]);
                            break;
                        case "demon":
                            levels[index].quantities[0] = Program.readint(lines[i]);
                                break;
                            case "orc":
                            levels[index].quantities[1] = Program.readint(lines[i]);
                                break;
                            case "dark archer":
                            levels[index].quantities[2] = Program.readint(lines[i]);
                                break;
                        case "gargoyle":
                            levels[index].quantities[3] = Program.readint(lines[i]);
                            break;
                        case "ghoul":
                            levels[index].quantities[4] = Program.readint(lines[i]);
                            break;
                        case "goblin":
                            levels[index].quantities[5] = Program.readint(lines[i]);
                            break;
                        case "elemental":
                            levels[index].quantities[6] = Program.readint(lines[i]);
                            break;
                        case "mage":
                            levels[index].quantities[7] = Program.readint(lines[i]);
                            break;
                        case "minotaur":
                            levels[index].quantities[8] = Program.readint(lines[i]);
                            break;
                        case "skeleton archer":
                            levels[index].quantities[9] = Program.readint(lines[i]);
                            break;
                        case "spider":
                            levels[index].quantities[10] = Program.readint(lines[i]);
                            break;
                        case "troll":
                            levels[index].quantities[11] = Program.readint(lines[i]);
                            break;
                        case "zombie":
                            levels[index].quantities[12] = Program.readint(lines[i]);
                            break;
                        case "wight":
                            levels[index].quantities[13] = Program.readint(lines[i]);
                            break;
                        case "dark knight":
                            levels[index].quantities[14] = Program.readint(lines[i]);
                            break;
                        case "skeleton warrior":
                            levels[index].quantities[15] = Program.readint(lines[i]);
                            break;
                    }
                }
            }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }
    }
}
