using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;

using Aztec.Logic;
using Aztec.Screens;

namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// SlotAnimationsOverlay
    ///////////////////////////////////////////////////////////

    /// <summary>
    /// This is the SlotAnimationsOverlay class.
    /// it implements the functionality the proxy draw method for animation overlay display
    /// </summary>
    public class SlotAnimationsOverlay : Widget
    {
        /// <summary>
        /// animation holder
        /// </summary>
        private SlotAnimations animations;

        /// <summary>
        /// SlotAnimationsOverlay Constructor
        /// </summary>
        /// <param name="manager">a reference to the underlying WidgetManager</param>
        /// <param name="parent">a reference to the parent widget</param>
        public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent, SlotAnimations animations) : base(manager, parent)
        {
            // Draw reads this without a null check, so it must be non-null.
            this.animations = animations;
        }

        /// <summary>
        /// Draw Implementation
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch object to be used</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // This widget owns no content and only forwards drawing to the given SlotAnimations.
            // While that instance is disabled, nothing is drawn at all.
            if (!animations.Enabled)
                return;

            animations.DrawOverlay(spriteBatch);
        }
    }
}
