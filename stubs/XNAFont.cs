// Stand-in for the XNAFont text renderer the game was written against, which can't be had here.
// It draws through BitmapFont's glyph grid, with the texture handed in by the caller.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FullVirusPanic
{
    public class XNAFont : BitmapFont
    {
        XNAFont(string xmlFile)
            : base(null, xmlFile)
        {
        }

        public static XNAFont LoadFont(GraphicsDevice device, string xmlFile, Texture2D texture)
        {
            XNAFont font = new XNAFont(xmlFile);
            font.texture = texture;
            font.batch = new SpriteBatch(device);
            return font;
        }

        public void OutputText(string text, int x, int y, Color color)
        {
            DrawString(x, y, color, text);
        }
    }
}
