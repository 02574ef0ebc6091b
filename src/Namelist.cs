/*
 * Hands out random surnames and records the fallen in parallel arrays: index i of casualtylist and
 * casualtykills is one soldier, and entries 0 through lastcasualty are filled.
 */
using System;

namespace game3d
{
    // Soldiers' names, and the roll of the fallen shown at the end of a battle.
    class Namelist
    {
        public static int maxcasualties = 50;
        public static int lastcasualty = -1;
        /// <summary>
        /// Both arrays are sized from maxcasualties when the class initialises, so changing
        /// maxcasualties later does not resize them.
        /// </summary>
        public static string[] casualtylist = new string[maxcasualties];
        public static int[] casualtykills = new int[maxcasualties];
        static Random random = new Random();
        static string[] surnames = {
            "Adams", "Baker", "Carter", "Dawson", "Ellis", "Fischer", "Garcia", "Hughes", "Ivanov", "Jensen",
            "Kowalski", "Larsen", "Murphy", "Novak", "Okafor", "Patel", "Quinn", "Reyes", "Schmidt", "Tanaka",
            "Usman", "Vargas", "Walsh", "Xu", "Young", "Zhang", "Brooks", "Cole", "Drake", "Finch",
            "Grant", "Hale", "Irwin", "Kane", "Lowe", "Mercer", "Nash", "Owens", "Price", "Rourke",
            "Stone", "Turner", "Voss", "Wade", "Kim", "Singh", "Moreau", "Rossi", "Silva", "Yilmaz" };

        public static string pickname()
        {
            // Next excludes its upper bound, so every index from 0 to Length-1 is possible.
            return surnames[random.Next(0, surnames.Length)];
        }

        public static void addcasualty(string name, int kills)
        {
            // Once all 50 slots are filled, further casualties are dropped silently.
            if (lastcasualty + 1 < maxcasualties)
            {
                lastcasualty++;
                casualtylist[lastcasualty] = name;
                casualtykills[lastcasualty] = kills;
            }
        }
    }
}
