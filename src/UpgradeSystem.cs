/*
 * Keeps the upgrade catalogue: a flat table whose first four entries boost every unit and whose
 * other entries each boost one unit template in one of four stat categories. init builds the table
 * with qty zero and first-level descriptions. ApplyUpgrade buys one more level of an entry and
 * recomputes its effect fraction and description from qty. ApplyUpgradeToUnits turns all bought
 * entries into extra stats on the live units, and GetValue computes the same kind of bonus for a
 * single template.
 */
using Raylib_cs;
using static Raylib_cs.Raylib;
namespace game3d
{
    class Upgrades
    {
        public const int DAMAGE = 0;
        public const int HEALTH = 1;
        public const int SPEED = 2;
        public const int MOVESPEED = 3;
        /// <summary>
        /// Entry i has category i % 4 among the four global entries and (i - 4) % 4 after them, so
        /// each unit template owns a block of four consecutive entries in this order.
        /// </summary>
        public const int NCATEGORIES = 4;
        /// <summary>
        /// init overwrites this with 68, which is 4 global entries plus 16 templates times 4
        /// categories, so UnitTemplate.templates must hold at least 16 entries.
        /// </summary>
        public static int maxupgrades = 51;
        public static Upgrades[] upgrades = new Upgrades[maxupgrades];
        public string description;
        public int category;
        /// <summary>
        /// Index of the targeted unit template, or -1 for an entry that applies to every template.
        /// </summary>
        public int unit;
        /// <summary>
        /// Fraction of the base stat added, e.g. 0.1 for +10%; stays 0 until the entry is bought.
        /// </summary>
        public float effect;
        /// <summary>
        /// Levels bought; only entries with qty above zero count in the bonus calculations.
        /// </summary>
        public int qty;
        public Upgrades()
        {

        }
        public static string GetDescription(int i)
        {
            return upgrades[i].description;
        }
        /// <summary>
        /// Over every bought entry that targets templateindex or all units, adds the template's
        /// base stat for that entry's category times its effect, then returns the requested
        /// category truncated to int. E.g. attack_damage 20, with global damage at qty 1 (0.02) and
        /// the template's own damage at qty 2 (0.1), gives 0.4 + 2.0 = 2.4, returned as 2. An
        /// unknown category returns 0.
        /// </summary>
        public static int GetValue(int templateindex, int category)
        {
            float damage = 0;
            float health = 0;
            float speed = 0;
            float movespeed = 0;
            // The loop only locates templateindex; a value outside [0, maxtemplates) never matches
            // and leaves every sum at zero.
            for (int i = 0; i < UnitTemplate.maxtemplates; i++)
            {
                if (i == templateindex)
                {
                    for (int j = 0; j < maxupgrades; j++)
                    {
                        if (upgrades[j].qty > 0)
                        {
                            if (templateindex == upgrades[j].unit || upgrades[j].unit == -1)
                            {
                                switch (upgrades[j].category)
                                {
                                    case Upgrades.DAMAGE:
                                        damage += (UnitTemplate.templates[i].attack_damage * upgrades[j].effect);
                                        break;
                                    case Upgrades.HEALTH:
                                        health += (UnitTemplate.templates[i].basehp * upgrades[j].effect);
                                        break;
                                    case Upgrades.SPEED:
                                        speed += (UnitTemplate.templates[i].attack_speed * upgrades[j].effect);
                                        break;
                                    case Upgrades.MOVESPEED:
                                        movespeed += (UnitTemplate.templates[i].move * upgrades[j].effect);
                                        break;
                                }
                            }
                        }
                    }
                    break;
                }
            }
            int returnvalue = 0;
            switch (category)
            {
                case Upgrades.DAMAGE:
                    returnvalue = (int)damage;
                    break;
                case Upgrades.HEALTH:
                    returnvalue = (int)health;
                    break;
                case Upgrades.SPEED:
                    returnvalue = (int)speed;
                    break;
                case Upgrades.MOVESPEED:
                    returnvalue = (int)movespeed;
                    break;
            }
            return returnvalue;
        }
        /// <summary>
        /// Recomputes bonuses from scratch rather than adding to them, so repeated calls do not
        /// stack. It must be called again after ApplyUpgrade for a purchase to reach the units.
        /// </summary>
        public static void ApplyUpgradeToUnits()
        {

                for (int j = 0; j < Unit.maxunits; j++)
                {
                    Unit.unitarray[j].extradamage = 0;
                    Unit.unitarray[j].extrahealth = 0;
                    Unit.unitarray[j].extraspeed = 0;
                    Unit.unitarray[j].extramove = 0;
                    Unit.unitarray[j].extradefense = 0;
                    // Every unit with a hero name, on any team, starts with extra health equal to
                    // its base hp before upgrades are added.
                    if (Unit.unitarray[j].heroname != "")
                    {
                        Unit.unitarray[j].extrahealth += Unit.unitarray[j].template.basehp;
                    }
                }

            for (int i = 0; i < maxupgrades; i++)
            {
                if (upgrades[i].qty > 0)
                {
                    for (int j = 0; j < Unit.maxunits; j++)
                    {

                        // Only living team 1 units receive upgrades, and only where the entry
                        // names their template or has unit -1; other units keep the cleared
                        // values.
                        if (Unit.unitarray[j].team == 1 && Unit.unitarray[j].hp > 0 && (Unit.unitarray[j].templateindex == upgrades[i].unit || upgrades[i].unit == -1))
                        {

                            switch (upgrades[i].category)
                            {
                                case Upgrades.DAMAGE:
                                    Unit.unitarray[j].extradamage += (Unit.unitarray[j].template.attack_damage * upgrades[i].effect);
                                    break;
                                case Upgrades.HEALTH:
                                    Unit.unitarray[j].extrahealth += (Unit.unitarray[j].template.basehp * upgrades[i].effect);

                                    break;
                                case Upgrades.SPEED:
                                    Unit.unitarray[j].extraspeed += (Unit.unitarray[j].template.attack_speed * upgrades[i].effect);
                                    break;
                                case Upgrades.MOVESPEED:
                                    Unit.unitarray[j].extramove += (Unit.unitarray[j].template.move * upgrades[i].effect);
                                    break;
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Raises the entry's level and rebuilds its target, category, effect and description from
        /// qty, so effect is always the total for all levels bought, not an increment.
        /// </summary>
        public static void ApplyUpgrade(int i)
        {
            upgrades[i].qty ++;

            if (i > NCATEGORIES - 1)
            {
                // Per-template entries: e.g. i = 13 gives i2 = 9, category 9 % 4 = 1 (HEALTH) and
                // unit (9 - 1) / 4 = 2.
                int i2 = i - NCATEGORIES;
                upgrades[i].category = i2 % NCATEGORIES;
                upgrades[i].unit = (i2 - (i2 % NCATEGORIES)) / NCATEGORIES;
                // Per level this yields 5% damage (0.25 x 0.2), 25% health, 2.5% attack speed
                // (0.25 x 0.1) and 10% movement (0.25 x 0.4), matching the percentages written
                // into the description.
                upgrades[i].effect = (upgrades[i].qty) * 0.25f;
                switch (upgrades[i].category)
                {
                    case DAMAGE:
                        upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ " + (upgrades[i].qty * 5).ToString() + "% damage.";
                        upgrades[i].effect *= 0.2f;
                        break;
                    case HEALTH:
                        upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ " + (upgrades[i].qty * 25).ToString() + "% health.";
                        break;
                    case SPEED:
                        // The shown attack speed is cast to int, so qty 1 reads 2% while the
                        // effect is 0.025.
                        upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ " + ((int)(upgrades[i].qty * 2.5f)).ToString() + "% attack speed.";
                        upgrades[i].effect *= 0.1f;
                        break;
                    case MOVESPEED:
                        upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ " + (upgrades[i].qty * 10).ToString() + "% movement speed.";
                        upgrades[i].effect *= 0.4f;
                        break;
                }
            }
            else
            {
                upgrades[i].category = (i) % NCATEGORIES;
                // Global entries use 0.1 per level, scaled to 2% damage, 10% health, 1% attack
                // speed and 5% movement.
                upgrades[i].effect = (upgrades[i].qty) * 0.1f;
                upgrades[i].unit = -1;
                switch (upgrades[i].category)
                {
                    case Upgrades.DAMAGE:
                        upgrades[i].description = "All Units:+ " + (upgrades[i].qty * 2).ToString() + "% damage.";
                        upgrades[i].effect *= 0.2f;
                        break;
                    case Upgrades.HEALTH:
                        upgrades[i].description = "All Units:+ " + (upgrades[i].qty * 10).ToString() + "% health.";
                        break;
                    case Upgrades.SPEED:
                        upgrades[i].description = "All Units:+ " + (upgrades[i].qty * 1).ToString() + "% attack speed.";
                        upgrades[i].effect *= 0.1f;
                        break;
                    case Upgrades.MOVESPEED:
                        upgrades[i].description = "All Units:+ " + (upgrades[i].qty * 5).ToString() + "% movement speed.";
                        upgrades[i].effect *= 0.5f;
                        break;
                }
            }
        }
        /// <summary>
        /// Discards all purchases by rebuilding the table.
        /// </summary>
        public static void Reset()
        {
            init();
        }
        public static void init()
        {
            // Every entry starts unbought with effect 0, and its description shows what the first
            // level will add. The per-template entries read UnitTemplate.templates, which must
            // already be loaded.
            maxupgrades = 68;
            upgrades = new Upgrades[maxupgrades];
            for (int i = 0; i < maxupgrades; i++)
            {
                upgrades[i] = new Upgrades();
                upgrades[i].qty = 0;
                if (i > NCATEGORIES - 1)
                {
                    int i2 = i - NCATEGORIES;
                    upgrades[i].category = i2 % NCATEGORIES;
                    upgrades[i].unit = (i2 - (i2 % NCATEGORIES)) / NCATEGORIES;
                    upgrades[i].effect = 0;
                    switch (upgrades[i].category)
                    {
                        case DAMAGE:
                            upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ 5% damage.";
                break;
                        case HEALTH:
                            upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ 25% health.";
                break;
                        case SPEED:
                            upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ 2.5% attack speed.";
                            break;
                        case MOVESPEED:
                            upgrades[i].description = UnitTemplate.templates[upgrades[i].unit].description + ":+ 10 % movement speed.";
                            break;
                    }
                }
                else
                {
                    upgrades[i].category = (i) % NCATEGORIES;
                    upgrades[i].effect = 0;
                    upgrades[i].unit = -1;
                    switch (upgrades[i].category)
                    {
                        case Upgrades.DAMAGE:
                            upgrades[i].description = "All Units:+ 2 %damage.";
                break;
                        case Upgrades.HEALTH:
                            upgrades[i].description = "All Units:+ 10 % health.";
                break;
                        case Upgrades.SPEED:
                            upgrades[i].description = "All Units:+ 1% attack speed.";
                            break;
                        case Upgrades.MOVESPEED:
                            upgrades[i].description = "All Units:+ 5% movement speed.";
                            break;
                    }
                }
            }
        }
    }
}
