/*
 * Keeps a pool of 200 floating text labels in world space that rise and fade, and draws them
 * projected onto the screen. CreateBubble reuses the first faded slot, UpdateBubbles decays and
 * lifts every slot, and DrawBubbles renders the visible ones; init or Reset must fill the pool
 * before use.
 */
using Raylib_cs;
using System.Numerics;

namespace game3d
{
    internal class TextBubble
    {
       public static int maxtext=200;
        public float x, y, z;
        public Color c;
        public string txt;
        /// <summary>
        /// alpha below 0.01 marks a slot free. Values above 1 are clamped when drawn, so they keep
        /// the text fully opaque.
        /// </summary>
        public float alpha;

        public static TextBubble[] bubbles = new TextBubble[maxtext];

        public TextBubble()
        {
            txt = "";
            alpha = 0.0f;


        }

        /// <summary>
        /// Replaces every entry in the current array, while init allocates a new array first.
        /// </summary>
        public static void Reset()
        {
            for (int i = 0; i < maxtext; i++)
            {
                bubbles[i] = new TextBubble();
            }


        }

        public static void init()
        {
            bubbles = new TextBubble[maxtext];
            for (int i = 0; i < maxtext; i++)
            {
                bubbles[i] = new TextBubble();
            }
        }

        public static void UpdateBubbles()
        {
            for (int i = 0; i < maxtext; i++)
            {
                // Starting at 10, alpha stays near or above 1 for about 460 updates (10 ×
                // 0.995^460 ≈ 1). It falls below 0.01 after about 1380 updates, when the slot
                // becomes reusable.
                bubbles[i].alpha *= 0.995f;
                bubbles[i].y += 0.065f;
            }
        }

        public static void DrawBubbles(Camera3D camera, Vector3 cameraforwards)
        {
            for (int i = 0; i < maxtext; i++)
            {

                if (bubbles[i].alpha >= 0.01f)
                {
                    Vector3 p = new Vector3(bubbles[i].x, bubbles[i].y, bubbles[i].z);
                    
                    // Only bubbles in front of the camera, with a positive dot product against the
                    // forward vector, are projected and drawn.
                    if (Raymath.Vector3DotProduct(cameraforwards, Raymath.Vector3Normalize(Raymath.Vector3Subtract(p, camera.Position))) > 0)
                    {
                        Vector2 v1 = Raylib.GetWorldToScreen(p, camera);

                        float a = bubbles[i].alpha;
                        if (a > 1) a = 1;
                        GameUI.DrawText(bubbles[i].txt, (int)v1.X, (int)v1.Y, GameUI.largefont, new Color(bubbles[i].c.R, bubbles[i].c.G, bubbles[i].c.B, (int)(255.0f * a)));
                    }
                }
            }
        }
        
        public static void CreateBubble(string txt, float x, float y, float z, Color c)
        {
            // If all 200 slots are still visible, the text is dropped.
            for (int i = 0; i < maxtext; i++)
            {
                if (bubbles[i].alpha < 0.01f)
                {
                    bubbles[i].alpha = 10.0f;
                    bubbles[i].x = x; bubbles[i].y = y; bubbles[i].z = z;
                    bubbles[i].c = c;
                    bubbles[i].txt = txt;
                    break;
                }
            }
        }
    }
}
