/*
 * Drives the main menu through Game.clickmenu, clicking 10 units inside each button's layout
 * corner. It covers the options screen and its stored preferences, the scenario list, language
 * flags and translation, the credits, and the sound and music toggles. Tests that change shared
 * settings or the preferences file put them back at the end.
 */
using System.IO;
using Xunit;

namespace game3d.Tests
{
    public class MenuTests
    {
        [Fact]
        public void An_option_chosen_on_the_options_screen_is_stored_and_restored_by_preferences()
        {
            // The preferences file's text is kept, or null is recorded if the file is absent, so
            // it can be restored at the end.
            string stored = File.Exists(LocalStorage.file) ? File.ReadAllText(LocalStorage.file) : null;
            int difficulty = Program.difficulty, showfps = GameUI.showfps;
            float damage = GameUI.damagemultiplier;
            Game.clickmenu(GameUI.options_x + 10, GameUI.options_y + 10);
            Assert.Equal(2, Program.menuscreen);
            Game.clickmenu(GameUI.difficulty3_x + 10, GameUI.difficulty3_y + 10);
            Game.clickmenu(GameUI.damage_vlow_x + 10, GameUI.damage_vlow_y + 10);
            Game.clickmenu(GameUI.showfps_x + 10, GameUI.showfps_y + 10);
            Assert.Equal(3, Program.difficulty);
            Assert.Equal(0.2f, GameUI.damagemultiplier);
            // One click flips showfps between 0 and 1.
            Assert.Equal(1 - showfps, GameUI.showfps);
            Program.difficulty = 2;
            GameUI.damagemultiplier = 1.0f;
            GameUI.showfps = showfps;
            // The values are first reset by hand and then reloaded and applied. They can only come
            // back if the clicks stored them.
            LocalStorage.load();
            GameUI.preferences();
            Assert.Equal(3, Program.difficulty);
            Assert.Equal(0.2f, GameUI.damagemultiplier);
            Assert.Equal(1 - showfps, GameUI.showfps);
            Game.clickmenu(GameUI.menu_x + 10, GameUI.menu_y + 10);
            Assert.Equal(0, Program.menuscreen);
            // If there was no file before the test, the one written since is deleted.
            if (stored == null) File.Delete(LocalStorage.file); else File.WriteAllText(LocalStorage.file, stored);
            LocalStorage.load();
            Program.difficulty = difficulty;
            GameUI.damagemultiplier = damage;
            GameUI.showfps = showfps;
        }

        [Fact]
        public void A_scenario_picked_from_the_list_is_the_one_Play_starts()
        {
            Game.clickmenu(GameUI.scenario_x + 10, GameUI.scenario_y + 10);
            Assert.Equal(1, Program.menuscreen);
            // Clicks the row offset by four times mission_h below the first entry. The test
            // expects this to set substate 1 and scenario_in_play 2 and to return to the main
            // screen.
            Game.clickmenu(GameUI.mission_x + 10, GameUI.mission_y + 2 * GameUI.mission_h * 2 + 10);
            Assert.Equal(0, Program.menuscreen);
            Assert.Equal(1, Program.substate);
            Assert.Equal(2, Scenario.scenario_in_play);
            Game.play();
            // Play starts the picked scenario, whose deployment flags the three asserts check.
            Assert.Equal(Program.GROUNDBATTLE, Program.gamestate);
            Assert.Equal(0, Scenario.ms.einfantry_can_deploy);
            Assert.Equal(0, Scenario.ms.edefender_can_deploy);
            Assert.Equal(1, Scenario.ms.etank_can_deploy);
            Program.gamestate = Program.MENU;
            Game.clickmenu(GameUI.scenario_x + 10, GameUI.scenario_y + 10);
            // The first entry sets substate back to 0, and defaults() then restores the scenario
            // rules.
            Game.clickmenu(GameUI.mission_x + 10, GameUI.mission_y + 10);
            Assert.Equal(0, Program.substate);
            Assert.Equal(0, Program.menuscreen);
            Scenario.ms.defaults();
        }

        [Fact]
        public void A_language_flag_makes_DrawText_translate_the_words_of_that_language()
        {
            int smallfont = GameUI.smallfont, normalfont = GameUI.normalfont, largefont = GameUI.largefont;
            Game.clickmenu(GameUI.language_x[1] + 10, GameUI.language_y[1] + 10);
            Assert.Equal("zh", GameUI.language);
            Assert.Equal(1, Translation.ready);
            // Each line of the file is key=value, and the key must translate to the text after the
            // first '='.
            foreach (string line in File.ReadAllLines("media/txt/zh.txt"))
            {
                Assert.Equal(line.Substring(line.IndexOf('=') + 1), Translation.translate(line.Substring(0, line.IndexOf('='))));
            }
            // A string with no translation passes through unchanged.
            Assert.Equal("Conflict 3049", Translation.translate("Conflict 3049"));
            Game.clickmenu(GameUI.language_x[0] + 10, GameUI.language_y[0] + 10);
            Assert.Equal("en", GameUI.language);
            Assert.Equal(1, Translation.ready);
            Assert.Equal("Play", Translation.translate("Play"));
            // The fonts are put back so later tests keep the ones they started with.
            GameUI.smallfont = smallfont;
            GameUI.normalfont = normalfont;
            GameUI.largefont = largefont;
        }

        [Fact]
        public void Credits_show_until_a_click()
        {
            Program.gamestate = Program.MENU;
            Game.clickmenu(GameUI.credits_x + 10, GameUI.credits_y + 10);
            Assert.Equal(3, Program.menuscreen);
            // The click lands where Play is, but it only leaves the credits and must not start a
            // battle.
            Game.clickmenu(GameUI.play_x + 10, GameUI.play_y + 10);
            Assert.Equal(0, Program.menuscreen);
            Assert.Equal(Program.MENU, Program.gamestate);
        }

        [Fact]
        public void The_sound_and_music_buttons_toggle_sound_and_music()
        {
            Game.clickmenu(GameUI.audio_x + 10, GameUI.audio_y + 10);
            Game.clickmenu(GameUI.music_x + 10, GameUI.music_y + 10);
            // Sound and music are expected to start on. So one click each turns them off, and a
            // second click turns them back on.
            Assert.Equal(0, GameUI.audioon);
            Assert.Equal(0, GameUI.musicon);
            Game.clickmenu(GameUI.audio_x + 10, GameUI.audio_y + 10);
            Game.clickmenu(GameUI.music_x + 10, GameUI.music_y + 10);
            Assert.Equal(1, GameUI.audioon);
            Assert.Equal(1, GameUI.musicon);
        }
    }
}
