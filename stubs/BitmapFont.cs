// Stand-in for the bitmap font library the game was written against, which can't be had here.
// A font is a grid of fixed-size glyph cells in one texture, described by an XML file:
// <font texture="content name" first="first character" columns="cells per row" width="cell width" height="cell height" />
using System;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FullVirusPanic
{
    public class BitmapFont
    {
        ContentManager content;
        string textureName;
        int first;
        int columns;
        int width;
        int height;
        protected Texture2D texture;
        protected SpriteBatch batch;

        /// <summary>
        /// Reads the description only; Reset loads the glyph texture once a device exists.
        /// </summary>
        public BitmapFont(ContentManager content, string xmlFile)
        {
            this.content = content;
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, xmlFile));
            XmlElement font = doc.DocumentElement;
            textureName = font.GetAttribute("texture");
            first = int.Parse(font.GetAttribute("first"));
            columns = int.Parse(font.GetAttribute("columns"));
            width = int.Parse(font.GetAttribute("width"));
            height = int.Parse(font.GetAttribute("height"));
        }

        public void Reset(GraphicsDevice device)
        {
            texture = content.Load<Texture2D>(textureName);
            batch = new SpriteBatch(device);
        }

        /// <summary>
        /// Draws text with its top left at x,y, tinted by color; the colour's alpha fades it.
        /// </summary>
        public void DrawString(int x, int y, Color color, string text)
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            foreach (char c in text)
            {
                int i = c - first;
                batch.Draw(texture, new Vector2(x, y), new Rectangle(i % columns * width, i / columns * height, width, height), color);
                x += width;
            }
            batch.End();
        }
    }
}
