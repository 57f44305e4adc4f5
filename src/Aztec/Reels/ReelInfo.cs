/*
 * Static reel geometry: unscaled symbol cell size, slots per reel, and a per-line scale.
 */
using System;
using Microsoft.Xna.Framework;

namespace Aztec.Reels
{
    public class ReelInfo
    {
        public static int Width = 222;
        public static int Height = 188;
        public static int SlotsPerReel = 12;
        public static Vector2 ReelOffset = new Vector2(0, 0);

        public static int ScaledWidth(int line)
        {
			return (int)Math.Round(Width * Scale(line));
        }

        public static int ScaledHeight(int line)
        {
			return (int)Math.Round(Height * Scale(line));
        }

        /// <summary>
        /// Lines up to 5 use 0.8, others 0.47; ScaledHeight(3) = round(188 × 0.8) = 150,
        /// ScaledHeight(6) = round(188 × 0.47) = 88.
        /// </summary>
        public static float Scale(int line)
        {
            if (line <= 5) return 0.8f;
            else return 0.47f;
        }
    }
}
