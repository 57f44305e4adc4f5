/*
 * Event data whose CanClick and Lines fields a handler can fill in and the sender reads back.
 */
using Aztec.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace Aztec.Reels
{
    public class WinLinePointsCanClickArgs : System.EventArgs
    {
        public bool CanClick;
        public int Lines;
    }
}
