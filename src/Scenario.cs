/*
 * Parses the scenarios file once, when the class is first used, into one array of trimmed
 * key=value lines per scenario. pickscenario copies a scenario's deployment flags into ms over
 * fresh defaults, and SetupBattlefield builds the starting units of the scenario numbered by
 * scenario_in_play.
 */
using System.Collections.Generic;
using System.IO;

namespace game3d
{
    // Scenarios: which enemies may land and which units each side starts with, read from media/txt/scenarios.txt.
    class Scenario
    {
        public class Settings
        {
            public int etank_can_deploy, ehover_can_deploy, einfantry_can_deploy, eassault_can_deploy, edefender_can_deploy;
            public int fleets_active;

            /// <summary>
            /// Every flag starts at 1, so a scenario only needs to list the ones it changes.
            /// </summary>
            public void defaults()
            {
                etank_can_deploy = 1;
                ehover_can_deploy = 1;
                einfantry_can_deploy = 1;
                eassault_can_deploy = 1;
                edefender_can_deploy = 1;
                fleets_active = 1;
            }
        }

        public static Settings ms = new Settings();
        public static int scenario_in_play = 0;
        // the key=value lines of each scenario, the first being its name
        public static List<string[]> scenarios;

        static Scenario()
        {
            ms.defaults();
            scenarios = new List<string[]>();
            List<string> current = null;
            foreach (string line in File.ReadAllLines("media/txt/scenarios.txt"))
            {
                if (line.StartsWith("name="))
                {
                    current = new List<string>();
                    // Reserves the scenario's slot; each added line replaces it with a fresh
                    // snapshot, and the name line itself always fills it since its '=' is at index
                    // 4.
                    scenarios.Add(null);
                }
                // Lines before the first "name=" line are skipped, as are lines whose '=' is
                // missing or first; the StartsWith test sees the untrimmed line.
                if (current != null && line.IndexOf('=') > 0)
                {
                    current.Add(line.Trim());
                    scenarios[scenarios.Count - 1] = current.ToArray();
                }
            }
        }

        // scenario n counts from 1
        public static void pickscenario(int n)
        {
            ms.defaults();
            foreach (string line in scenarios[n - 1])
            {
                // Keys not matched, such as name, unit and enemy, leave ms unchanged.
                switch (line.Substring(0, line.IndexOf('=')))
                {
                    case "etank_can_deploy": ms.etank_can_deploy = Program.readint(line); break;
                    case "ehover_can_deploy": ms.ehover_can_deploy = Program.readint(line); break;
                    case "einfantry_can_deploy": ms.einfantry_can_deploy = Program.readint(line); break;
                    case "eassault_can_deploy": ms.eassault_can_deploy = Program.readint(line); break;
                    case "edefender_can_deploy": ms.edefender_can_deploy = Program.readint(line); break;
                    case "fleets_active": ms.fleets_active = Program.readint(line); break;
                }
            }
        }

        // places the units the scenario in play starts with
        public static void SetupBattlefield()
        {
            if (Program.substate == 0)
            {
                return;
            }
            // scenario_in_play counts from 1 like n in pickscenario, so it must be set before this
            // runs; each unit= and enemy= line builds one unit in file order.
            foreach (string line in scenarios[scenario_in_play - 1])
            {
                if (line.StartsWith("unit="))
                {
                    GameUI.BuildUnit(Program.readint(line));
                }
                if (line.StartsWith("enemy="))
                {
                    GameUI.BuildEnemy(Program.readint(line));
                }
            }
        }
    }
}
