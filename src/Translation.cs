/*
 * Picks a language, loads its font and its "english=translation" word list, and translates English
 * strings by looking them up. ResetLanguage unloads the fonts loaded for the previous language,
 * clears the word tables, sets the font sizes, and stores the language code and font path. init
 * then reads the word file, sorts both arrays together by English key, and loads a font holding
 * printable ASCII plus every character used in the translations. translate returns its input
 * unchanged until init has filled the tables, or when the language is English or unset.
 */
using System;
using System.Runtime.Versioning;
using System.Numerics;
using static Raylib_cs.Raylib;
using static game3d.GameUI;

using Raylib_cs;


namespace game3d
{
	class Translation
	{
		public static int ready = 0;
		public static int ON = 0;
		public static Raylib_cs.Font myfont = new Raylib_cs.Font();
		public static String[] enwords;
		public static String[] mywords;
		public static bool sorted = false;

		public static void ResetLanguage (int i)
		{
			// Teardown runs only when a language is already set, so the first call keeps the
			// GameUI font sizes. Sizes are 12/16/24 for i <= 0, 10/14/20 for i 1 to 3, and 7/9/12
			// for i 4.
			if (language != "")
			{
				for (int a = 0; a < UnloadHelper.maxfonts; a++)
				{
					UnloadFont(UnloadHelper.fonts[a]);
				}
				UnloadHelper.maxfonts = 0;
				language = "";
				Program.fontfile = "";
				ready = 0;
				ON = 0;
				sorted = false;
				enwords = null;
				mywords = null;
				smallfont = RescaleY(12);
				normalfont = RescaleY(16);
				largefont = RescaleY(24);

				if (i > 0) {
					smallfont = RescaleY(10);
					normalfont = RescaleY(14);
					largefont = RescaleY(20);
					if (i == 4)
					{
						smallfont = RescaleY(7);
						normalfont = RescaleY(9);
						largefont = RescaleY(12);
					}
				}
			}

			// Values above 4 reach the default case and leave language and fontfile empty.
			if (i <= 0)
			{
				language = "en";
				Program.fontfile = "media/txt/lang00.ttf";
				return;
			}
			switch (i)
			{
				case 1:
					language = "zh";
					Program.fontfile = "media/txt/lang01.ttf";
					return;
				case 2:
					language = "kr";
					Program.fontfile = "media/txt/lang02.otf";
					return;
				case 3:
					language = "th";
					Program.fontfile = "media/txt/lang03.ttf";
					return;
				case 4:
					language = "tr";
					Program.fontfile = "media/txt/lang04.ttf";
					return;
				default:
					return;
			}
		}

		// loads the font and the "english=translation" word pairs of the language in use
		public static void init(string fontfile, string wordfile)
		{
			if (System.IO.File.Exists(wordfile))
			{
				// Only lines with '=' after the first character are kept, and each line is split
				// at its first '='. For example, "Start=Go" gives key "Start" and value "Go", and
				// a value may itself contain '='.
				var lines = System.Array.FindAll(System.IO.File.ReadAllLines(wordfile), l => l.IndexOf('=') > 0);
				enwords = System.Array.ConvertAll(lines, l => l.Substring(0, l.IndexOf('=')));
				mywords = System.Array.ConvertAll(lines, l => l.Substring(l.IndexOf('=') + 1).TrimEnd('\r'));
				sort();
			}
			// The default font stays in use when no font path is given or the file is missing.
			myfont = GetFontDefault();
			if (fontfile != "" && System.IO.File.Exists(fontfile))
			{
				var codepoints = new System.Collections.Generic.SortedSet<int>();
				for (int c = 32; c < 127; c++) codepoints.Add(c);
				// If no word file was read, mywords may still be null, and the empty array keeps
				// the glyph set to ASCII.
				foreach (string w in mywords ?? new string[0])
				{
					foreach (char c in w) codepoints.Add(c);
				}
				int[] cp = new int[codepoints.Count];
				codepoints.CopyTo(cp);
				myfont = LoadFontEx(fontfile, 64, cp, cp.Length);
				// Registered fonts are the ones ResetLanguage unloads.
				UnloadHelper.AddFont(myfont);
			}
			ready = 1;
		}

		/// <summary>
		/// Selection sort: each pass takes the largest unused key and puts it in the last free
		/// slot, so the result is ascending. For keys b, a, c, c goes to slot 2, b to slot 1 and a
		/// to slot 0. Each pass scans every key, so the cost is quadratic.
		/// </summary>
		private static void sort()
		{
			string[] enbuffer = new string[enwords.Length];
			string[] mybuffer = new string[mywords.Length];
			bool[] used = new bool[enwords.Length];
			sorted = false;
			string highest_str = "";
			for (int i = 0; i < enwords.Length; i++)
			{
				enbuffer[i] = "";
				mybuffer[i]="";
				used[i] = false;
			}
			while (!sorted)
			{
				int highest = -1;
				highest_str = "";
				for (int i = 0; i < enwords.Length; i++)
				{
					if (String.Compare(enwords[i], highest_str) > 0 && !used[i] && enwords[i] != "")
					{
						highest_str = enwords[i];
						highest = i;
					}
				}
				if (highest != -1)
				{
					for (int i = enbuffer.Length-1; i >= 0; i--)
					{
						// A slot counts as free only when both buffers are empty there.
						if (enbuffer[i] == "" && mybuffer[i] == "")
						{
							enbuffer[i] = enwords[highest];
							mybuffer[i] = mywords[highest];
							used[highest] = true;
							break;
						}
					}
				} else
				{
					sorted = true;
				}
			}
			if (sorted)
			{
				for (int i = 0; i < enwords.Length; i++)
				{
					enwords[i] = enbuffer[i];
					mywords[i] = mybuffer[i];
				}
			}
		}
		/// <summary>
		/// Binary search over enwords, using the same String.Compare ordering as sort, so the two
		/// must stay in agreement.
		/// </summary>
		public static string translate(string word)
		{
			if (language=="en" || language=="")
			{
				return word;
			}
			if (mywords == null || enwords == null || enwords.Length == 0)
			{
				return word;
			}
			string output = "";
			int lowerBound = 0;
			int upperBound = enwords.Length - 1;
			int check = (lowerBound + upperBound) / 2;
			int prevcheck = check - 1;
			int failed = 0;
			while (output=="" && prevcheck!=check)
			{
				prevcheck = check;
				int compare = String.Compare(enwords[check], word);
				if (compare == 0)
				{
					output = mywords[check];
					return output;
				}
				// When lower + upper is odd, the midpoint rounds down, so the entry just above it
				// is checked too. This is how the last index is reached, for example "b" in [a,
				// b].
				if ((lowerBound + upperBound) % 2 != 0)
				{
					if (check + 1 <= upperBound)
					{
						if (String.Compare(enwords[check + 1], word) == 0)
						{
							output = mywords[check + 1];
							return output;
						}
					}
				}
				if (compare > 0)
				{
					// The bounds move to check rather than past it, so the range can stop
					// shrinking. When check repeats, the failed counter allows one more pass, and
					// the next repeat ends the loop.
					upperBound = check;
					check = (lowerBound + upperBound) / 2;
				}
				if (compare < 0)
				{
					lowerBound = check;
					check = (lowerBound + upperBound) / 2;
				}
				if (prevcheck==check)
				{
					failed++;
					if (failed<2)
					{
						prevcheck = check - 1;
                    }
				}
			}
			return word;
		}
		/// <summary>
		/// Indexes the sorted translations; bad input returns error text instead of throwing.
		/// </summary>
		public static string words(int i)
		{
			if (mywords == null)
			{
				return "err:(none)";
			}
			if (i < 0 || i >= mywords.Length )
			{
				return "err:(out)";
			}
			return mywords[i];
		}
		public static Raylib_cs.Font font()
		{
			return myfont;
		}

	}
}
