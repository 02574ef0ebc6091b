/*
 * Loads vertex positions from a text file whose vertex lines begin with "v ", and stores the given
 * ship type and race values alongside them. A first pass counts the vertex lines to size the
 * array. A second pass then parses each of those lines into a Vector3, in file order.
 */
using System;
using System.Numerics;
using System.IO;
using System.Globalization;

namespace game3d
{
    internal class UnitVertices
    {
        public Vector3[] Vertices;
        public int shiptype;
        public int race;
        public UnitVertices(string file, int s, int r) {
            // Stays null if the file has no vertex lines, or if reading throws before the array is
            // allocated.
            Vertices = null;
            NumberStyles styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;
            // The fixed en-US culture makes "." the decimal separator whatever the machine's
            // locale.
            CultureInfo provider = CultureInfo.CreateSpecificCulture("en-US");
            int vcount = 0;
            shiptype = s;
            race = r;
            try {
                string[] lines = File.ReadAllLines(file);
                for (int x=0;x<lines.Length;x++)
                {
                    // Both passes skip lines of three characters or fewer, so the count and the
                    // parse see the same lines.
                    if (lines[x].Length > 3)
                    {
                        if (lines[x].Substring(0, 2)=="v ") {
                            vcount++;
                        }
                    }
                }
                if (vcount>0) {
                    Vertices = new Vector3[vcount];
                    int n = 0;
                    for (int x = 0; x < lines.Length; x++)
                    {
                        if (lines[x].Length > 3)
                        {
                            if (lines[x].Substring(0, 2) == "v ")
                            {
                                string stxt = lines[x].Substring(2);
                                string[] split = stxt.Split(" ");
                                if (split != null) {
                                    // Only lines with exactly three single-space-separated fields
                                    // are stored. Otherwise n does not advance, and the trailing
                                    // slots stay zero vectors. A field that fails to parse becomes
                                    // 0.
                                    if (split.Length == 3) { 
                                        float vx = 0;
                                        float vy = 0;
                                        float vz = 0;
                                        float.TryParse(split[0], styles, provider, out vx);
                                        float.TryParse(split[1], styles, provider, out vy);
                                        float.TryParse(split[2], styles, provider, out vz);
                                        Vertices[n] = new Vector3(vx, vy, vz);
                                        n++;
                                    }
                                }
                            }
                        }
                        if (n >= vcount)
                            break;
                    }
                }
            }catch (Exception ex) {
                // Errors are only printed, leaving Vertices null or partly filled.
                Console.WriteLine("Error:"+ex.Message);
            }
        }

    }
}
