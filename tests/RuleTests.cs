/*
 * Checks small rules on their own: key-line parsing, the preferences store, the casualty list
 * bound, gamepad button release and one-shot release flashes.
 */
using Xunit;

namespace game3d.Tests
{
    public class RuleTests
    {
        [Fact]
        public void Readint_reads_the_value_of_a_key_line_and_zero_for_a_bad_one()
        {
            Assert.Equal(90, Program.readint("play_x=90"));
            // Spaces and a trailing carriage return around the value are accepted; a non-number or
            // an empty value reads as 0.
            Assert.Equal(-200, Program.readint("play_y = -200 \r"));
            Assert.Equal(0, Program.readint("play_w=wide"));
            Assert.Equal(0, Program.readint("play_h="));
        }

        [Fact]
        public void LocalStorage_survives_a_reload_from_its_file()
        {
            string kept = LocalStorage.getitem("difficulty");
            LocalStorage.setitem("difficulty", "3");
            LocalStorage.finalise();
            LocalStorage.setitem("difficulty", "1");
            // load rereads what finalise wrote, replacing the "1" set in memory. A missing key
            // reads as an empty string.
            LocalStorage.load();
            Assert.Equal("3", LocalStorage.getitem("difficulty"));
            Assert.Equal("", LocalStorage.getitem("nosuchkey"));
            LocalStorage.setitem("difficulty", kept);
            LocalStorage.finalise();
        }

        [Fact]
        public void The_casualty_list_stops_at_its_bound()
        {
            Namelist.lastcasualty = -1;
            for (int i = 0; i < Namelist.maxcasualties + 5; i++)
            {
                Namelist.addcasualty("Pvt. " + i, i);
            }
            // Five entries past the bound are added. The list stops with its last slot holding the
            // entry added there, and the rest are dropped.
            Assert.Equal(Namelist.maxcasualties - 1, Namelist.lastcasualty);
            Assert.Equal("Pvt. " + (Namelist.maxcasualties - 1), Namelist.casualtylist[Namelist.lastcasualty]);
        }

        [Fact]
        public void A_released_gamepad_button_no_longer_reads_as_held_at_the_next_poll()
        {
            GamePadInput.xdown = 1;
            GamePadInput2.bdown = 1;
            // With no button held, the next poll clears the held flags that were set by hand.
            GamePadInput.GetInput();
            GamePadInput2.GetInput();
            Assert.Equal(0, GamePadInput.xdown);
            Assert.Equal(0, GamePadInput2.bdown);
        }

        [Fact]
        public void GuiFlashOnRelease_fires_once_per_release_and_again_in_a_new_game()
        {
            Assert.Equal(0, Program.GuiFlashOnRelease(1, 5, 1000));
            // At 1000 ms the flash does not fire; at 3600000 ms it fires once.
            Assert.Equal(1, Program.GuiFlashOnRelease(1, 5, 3600000));
            // A later call returns 0 once it has fired, even though IsReleased still reports 1.
            Assert.Equal(0, Program.GuiFlashOnRelease(1, 5, 3600100));
            Assert.Equal(1, Program.IsReleased(1, 5, 3600100));
            // A time of 0 starts over, so the flash fires again at the next release.
            Assert.Equal(0, Program.GuiFlashOnRelease(1, 5, 0));
            Assert.Equal(1, Program.GuiFlashOnRelease(1, 5, 3600000));
        }
    }
}
