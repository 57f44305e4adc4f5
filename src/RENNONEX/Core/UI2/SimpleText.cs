/*
 * Draws static text from Lines at Position with the font named by FontName, which is loaded in
 * DoLoadContent. DoDraw draws either the first line or all lines through SpriteFontText.DrawText,
 * moving down by the font's line spacing times Scale after each line.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace RENNONEX.Core.UI2
{
    /// <summary>
    /// Static text at Position: the first of Lines, or all of them one under the other when Multiline.
    /// </summary>
    public class SimpleText : Widget2
    {
        public string FontName;
        public string[] Lines = new string[0];
        public bool Multiline;
        public TextAlignment Alignment;
        public Color TextColor = Color.White;
        public float Spacing;

        private SpriteFont font;

        public SimpleText(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        protected override void DoLoadContent(ContentManager content)
        {
            // FontName has to be set before LoadContent runs.
            font = content.Load<SpriteFont>(FontName);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (font == null)
                return;
            Vector2 position = Position;
            // Example: with Multiline off, three lines give a count of 1; an empty array gives 0
            // and nothing is drawn.
            int count = Multiline ? Lines.Length : Math.Min(1, Lines.Length);
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                for (int i = 0; i < count; i++)
                {
                    // The widget colour's alpha scales TextColor, so an alpha of 128 draws the
                    // text at about half opacity.
                    SpriteFontText.DrawText(spriteBatch, font, Lines[i], position, Alignment, Scale, Spacing, TextColor * (color.A / 255f));
                    position.Y += font.LineSpacing * Scale;
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
