/*
 * GamePadInput polls raylib gamepad slot 0 and GamePadInput2 polls slot 1, each into its own set
 * of static fields that other code reads after a poll. GetInput first zeroes the per-poll flags
 * and stick values, then fills them from the pad if one is present, so the values hold until the
 * next call. Face buttons give both a release flag and a held flag. The d-pad gives a direction
 * code plus two float accumulators that carry over between calls, and both sticks pass through a
 * 0.5 dead zone. ClearInput zeroes the same flags and stick values but leaves AnyPressed, id and
 * the accumulators as they are.
 */
using System;
using Raylib_cs;

namespace game3d
{
    class GamePadInput
    {
        /// <summary>
        /// Set to -1 at the start of every GetInput and to 0 only when slot 0 is available, so it
        /// reflects the most recent poll.
        /// </summary>
        public static int id = -1;
        /// <summary>
        /// Each flag is 1 only on the poll where raylib reports that button as released, not while
        /// it is held.
        /// </summary>
        public static int xpressed = 0, bpressed = 0, apressed = 0, ypressed = 0;
        /// <summary>
        /// Each stays 0 unless its stick axis moved past the dead zone, in which case it holds the
        /// raw axis value.
        /// </summary>
        public static float horizontal=0, vertical=0, turn=0, rise=0;
        /// <summary>
        /// Direction codes stored in dpad, where 0 means no d-pad button was down.
        /// </summary>
        public const int LEFT = 1, RIGHT = 2, UP = 3, DOWN = 4;
        public static int dpad=0;
        /// <summary>
        /// These are not reset by GetInput or ClearInput, so they build up while a d-pad button is
        /// held and drift back toward zero afterwards.
        /// </summary>
        public static float dpadright=0,dpaddown=0;
        public static int xdown = 0, adown = 0, ydown = 0, bdown = 0;
        /// <summary>
        /// Set by a release of any face button; the held flags do not affect it.
        /// </summary>
        public static int AnyPressed = 0;
        public static void ClearInput()
        {
            ypressed = 0; xpressed = 0; apressed = 0; bpressed = 0; dpad = 0; horizontal = 0; vertical = 0; turn = 0; rise = 0;
            adown = 0; xdown = 0; ydown = 0; bdown = 0;
        }
        /// <summary>
        /// The result depends only on id from the last GetInput call.
        /// </summary>
        public static bool On(int i)
        {
            if (id != -1)
            {
                return true;
            }
            return false;
        }
        public static void GetInput()
        {
            // Zeroing first means a pad that disappears leaves every flag at 0 rather than at its
            // last value.
            ypressed = 0; xpressed = 0; apressed = 0; bpressed = 0; dpad = 0; horizontal = 0; vertical = 0; turn = 0; rise = 0;
            adown = 0; xdown = 0; ydown = 0; bdown = 0;
            AnyPressed = 0;
            id = -1;
            if (Raylib.IsGamepadAvailable(0))
            {
                id = 0;
                
                // Release is checked rather than press, so a tap counts once, on the poll where
                // the button comes up.
                if (Raylib.IsGamepadButtonReleased(0, GamepadButton.RightFaceUp))
                {
                    ypressed = 1;
                    AnyPressed = 1;
                }
                if (Raylib.IsGamepadButtonReleased(0, GamepadButton.RightFaceDown))
                {
                    apressed = 1;
                    AnyPressed = 1;
                }
                if (Raylib.IsGamepadButtonReleased(0, GamepadButton.RightFaceLeft))
                {
                    xpressed = 1;
                    AnyPressed = 1;
                }
                if (Raylib.IsGamepadButtonReleased(0, GamepadButton.RightFaceRight))
                {
                    bpressed = 1;
                    AnyPressed = 1;
                }

                // Held flags stay 1 on every poll while the button is down, independent of the
                // release flags above.
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.RightFaceUp))
                {
                    ydown = 1;
                }
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.RightFaceDown))
                {
                    adown = 1;
                }
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.RightFaceLeft))
                {
                    xdown = 1;
                }
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.RightFaceRight))
                {
                    bdown = 1;
                }

                // Each poll moves the accumulators 0.01 toward zero before any new d-pad input is
                // added. Holding down for three polls gives 5.5, then 5.49+5.5=10.99, then
                // 10.98+5.5=16.48.
                if(dpaddown> 0)
                {
                    dpaddown -= 0.01f;
                }
                if (dpaddown < 0)
                {
                    dpaddown += 0.01f;
                }
                if (dpadright > 0)
                {
                    dpadright -= 0.01f;
                }
                if (dpadright < 0)
                {
                    dpadright += 0.01f;
                }
                // Later checks overwrite dpad, so with several buttons down the priority is right,
                // then left, then down, then up. Opposite buttons held together cancel in the
                // accumulator.
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.LeftFaceUp))
                {
                    dpad = UP; dpaddown -= 5.5f;
                }
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.LeftFaceDown))
                {
                    dpad = DOWN; dpaddown += 5.5f;
                }
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.LeftFaceLeft))
                {
                    dpad = LEFT; dpadright -= 5.5f;
                }
                if (Raylib.IsGamepadButtonDown(0, GamepadButton.LeftFaceRight))
                {
                    dpad = RIGHT; dpadright += 5.5f;
                }


                // The left stick drives horizontal and vertical, and the right stick drives turn
                // and rise.
                float horz = Raylib.GetGamepadAxisMovement(0, GamepadAxis.LeftX);
                float vert = Raylib.GetGamepadAxisMovement(0, GamepadAxis.LeftY);
                float hort = Raylib.GetGamepadAxisMovement(0, GamepadAxis.RightX);
                float verti = Raylib.GetGamepadAxisMovement(0, GamepadAxis.RightY);

                
                // Magnitudes of 0.5 or less leave the field at 0. For example, a LeftX of 0.3
                // keeps horizontal at 0, while -0.8 stores -0.8.
                if (Math.Abs(horz) > 0.5)
                {
                    horizontal = horz;
                }
                if (Math.Abs(vert) > 0.5)
                {
                    vertical = vert;
                }
                if (Math.Abs(hort) > 0.5)
                {
                    turn = hort;
                }
                if (Math.Abs(verti) > 0.5)
                {
                    rise = verti;
                }

            }
        }
    }
    /// <summary>
    /// Mirrors GamePadInput field for field but queries gamepad slot 1. Its statics are separate,
    /// so polling one pad never changes the other's values.
    /// </summary>
    class GamePadInput2
    {
        public static int id = -1;
        public static int xpressed = 0, bpressed = 0, apressed = 0, ypressed = 0;
        public static float horizontal = 0, vertical = 0, turn = 0, rise = 0;
        public const int LEFT = 1, RIGHT = 2, UP = 3, DOWN = 4;
        public static int dpad = 0;
        public static float dpadright = 0, dpaddown = 0;
        public static int xdown = 0, adown = 0, ydown = 0, bdown = 0;
        public static int AnyPressed = 0;
        /// <summary>
        /// Clears the same flags and stick values as the slot 0 version, leaving AnyPressed, id and
        /// the accumulators untouched.
        /// </summary>
        public static void ClearInput()
        {
            ypressed = 0; xpressed = 0; apressed = 0; bpressed = 0; dpad = 0; horizontal = 0; vertical = 0; turn = 0; rise = 0;xdown = 0; ydown = 0; bdown = 0;adown = 0;
        }
        public static bool On(int i)
        {
            if (id != -1)
            {
                return true;
            }
            return false;
        }
        public static void GetInput()
        {
            ypressed = 0; xpressed = 0; apressed = 0; bpressed = 0; dpad = 0; horizontal = 0; vertical = 0; turn = 0; rise = 0;
            adown = 0; xdown = 0; ydown = 0; bdown = 0;
            AnyPressed = 0;
            id = -1;
            // When slot 1 is present id becomes 0, so On still only tells present from absent.
            if (Raylib.IsGamepadAvailable(1))
            {
                id = 0;

                // Release flags for slot 1, with the same once-per-release behaviour as slot 0.
                if (Raylib.IsGamepadButtonReleased(1, GamepadButton.RightFaceUp))
                {
                    ypressed = 1;
                    AnyPressed = 1;
                }
                if (Raylib.IsGamepadButtonReleased(1, GamepadButton.RightFaceDown))
                {
                    apressed = 1;
                    AnyPressed = 1;
                }
                if (Raylib.IsGamepadButtonReleased(1, GamepadButton.RightFaceLeft))
                {
                    xpressed = 1;
                    AnyPressed = 1;
                }
                if (Raylib.IsGamepadButtonReleased(1, GamepadButton.RightFaceRight))
                {
                    bpressed = 1;
                    AnyPressed = 1;
                }

                if (Raylib.IsGamepadButtonDown(1, GamepadButton.RightFaceUp))
                {
                    ydown = 1;
                }
                if (Raylib.IsGamepadButtonDown(1, GamepadButton.RightFaceDown))
                {
                    adown = 1;
                }
                if (Raylib.IsGamepadButtonDown(1, GamepadButton.RightFaceLeft))
                {
                    xdown = 1;
                }
                if (Raylib.IsGamepadButtonDown(1, GamepadButton.RightFaceRight))
                {
                    bdown = 1;
                }
                // This uses the same 0.01-per-poll decay toward zero as the slot 0 accumulators.
                if (dpaddown > 0)
                {
                    dpaddown -= 0.01f;
                }
                if (dpaddown < 0)
                {
                    dpaddown += 0.01f;
                }
                if (dpadright > 0)
                {
                    dpadright -= 0.01f;
                }
                if (dpadright < 0)
                {
                    dpadright += 0.01f;
                }
                // Same overwrite order as slot 0: right wins over left, down and up.
                if (Raylib.IsGamepadButtonDown(1, GamepadButton.LeftFaceUp))
                {
                    dpad = UP; dpaddown -= 5.5f;
                }
                if (Raylib.IsGamepadButtonDown(1, GamepadButton.LeftFaceDown))
                {
                    dpad = DOWN; dpaddown += 5.5f;
                }
                if (Raylib.IsGamepadButtonDown(1, GamepadButton.LeftFaceLeft))
                {
                    dpad = LEFT; dpadright -= 5.5f;
                }
                if (Raylib.IsGamepadButtonDown(1, GamepadButton.LeftFaceRight))
                {
                    dpad = RIGHT; dpadright += 5.5f;
                }


                float horz = Raylib.GetGamepadAxisMovement(1, GamepadAxis.LeftX);
                float vert = Raylib.GetGamepadAxisMovement(1, GamepadAxis.LeftY);
                float hort = Raylib.GetGamepadAxisMovement(1, GamepadAxis.RightX);
                float verti = Raylib.GetGamepadAxisMovement(1, GamepadAxis.RightY);


                // Same 0.5 dead zone; values at or below it leave the fields at the 0 set at the
                // top of the method.
                if (Math.Abs(horz) > 0.5)
                {
                    horizontal = horz;
                }
                if (Math.Abs(vert) > 0.5)
                {
                    vertical = vert;
                }
                if (Math.Abs(hort) > 0.5)
                {
                    turn = hort;
                }
                if (Math.Abs(verti) > 0.5)
                {
                    rise = verti;
                }

            }
        }
    }
}
