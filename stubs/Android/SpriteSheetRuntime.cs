// Stands in for the SpriteSheetRuntime library: a texture with numbered frames, and its XNB reader.
// XNB payload (reader "SpriteSheetRuntime.SpriteSheetReader, Stubs"): the texture as a nested
// object (reader index + Texture2D payload), int32 frame count, then per frame int32 X, Y, Width, Height.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        readonly Rectangle[] frames;

        public SpriteSheet(Texture2D texture, Rectangle[] frames)
        {
            Texture = texture;
            this.frames = frames;
        }

        public Texture2D Texture { get; private set; }

        public Rectangle SourceRectangle(int index) { return frames[index]; }
    }

    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            var frames = new Rectangle[input.ReadInt32()];
            for (int i = 0; i < frames.Length; i++)
                frames[i] = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32());
            return new SpriteSheet(texture, frames);
        }
    }

    // Named only by using aliases of the game.
    public class Frame { }
    public class Sheet { }
    public class ShaderEffect { }

    public partial class Resource
    {
        public partial class String
        {
            public static int library_name;
        }
    }
}
