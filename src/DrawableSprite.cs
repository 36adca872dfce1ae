/*
 * Base for sprites that have a position, rotation and texture, and that collide pixel by pixel.
 * CalcHull scans the texture's alpha once and keeps the outline pixels. UpdateHull turns those
 * around the texture centre into a set of integer offsets and a bounding box, and it runs lazily
 * once Rotation has changed. intersectRotating rejects by bounding sphere, then by box, then looks
 * up exact outline points. A texture must be set and CalcHull called before any collision test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace FullVirusPanic
{
    public abstract class DrawableSprite
    {
        protected SpriteBatch mSpriteBatch;
        protected Texture2D texture;
        protected Vector2 pos;

        public float Rotation
        {
            get { return rotation; }
            // Marks the rotated hull stale, so the next collision test rebuilds it.
            set { rotation = value; updateHull = true; }
        }

        public Vector2 Pos
        {
            get { return pos; }
            // Keeps the sphere centre in step with the position; writing the pos field directly
            // skips this and leaves the sphere behind.
            set { pos = value; 
                boundingSphere.Center = new Vector3(pos,0);    }
        }
        protected List<Point> hull;
        protected Dictionary<Point, bool> hullTransformed;
        protected int minX;
        protected int minY;
        protected int maxX;
        protected int maxY;
        protected Vector2 RotationOrigin;
        protected BoundingSphere boundingSphere;
        public Color color = Color.White;

        /// <summary>
        /// Starts true so the first collision test builds hullTransformed from hull.
        /// </summary>
        protected bool updateHull = true;
        protected int mHorizontalSpeed;
        protected int mHorizontalSpeedCoef = 1; //this is to denote direction
        protected int mVerticalSpeed;
        protected int mVerticalSpeedCoef = 1;
        protected float rotation;
        protected float rotationSpeed;
        protected bool clockWise = true;
        protected Game game;




        public DrawableSprite(Game game)
        {
            this.game = game;
        }
        public virtual void loadGraphics() { }
        public virtual void update() { }
        public virtual void draw() { }
        /// <summary>
        /// Disposes both the texture and the sprite batch, so both must have been assigned.
        /// </summary>
        public void dispose()
        {

            texture.Dispose();
            mSpriteBatch.Dispose();
        }

        public static bool intersectRotating(DrawableSprite a, DrawableSprite b)
        {
            // The sphere test is the cheapest check and runs before any hull work.
            if (!a.boundingSphere.Intersects(b.boundingSphere))
                return false;
            if (a.updateHull)
                a.UpdateHull();
            if (b.updateHull)
                b.UpdateHull();
            // Hull offsets are relative to pos, so pos, truncated to int, is added to get each
            // sprite's box on screen.
            int tAminX = a.minX+(int)a.pos.X;
            int tAmaxX = a.maxX + (int)a.pos.X;
            int tAminY = a.minY + (int)a.pos.Y;
            int tAmaxY = a.maxY + (int)a.pos.Y;

            int tBminX = b.minX + (int)b.pos.X;
            int tBmaxX = b.maxX + (int)b.pos.X;
            int tBminY = b.minY + (int)b.pos.Y;
            int tBmaxY = b.maxY + (int)b.pos.Y;

            // Box overlap is inclusive, so boxes that only share an edge go on to the point test.
            if (!(tAmaxX >= tBminX && tAminX <= tBmaxX && tAmaxY >= tBminY && tAminY <= tBmaxY))
                return false;

            // A hit needs an outline pixel of a to land on exactly the same integer spot as an
            // outline pixel of b; overlapping interiors alone do not count.
            foreach (Point tPoint in a.hullTransformed.Keys)
            {
                int tX = tPoint.X + (int)a.pos.X;
                int tY = tPoint.Y + (int)a.pos.Y;

                if (tX >= tBminX && tX <= tBmaxX && tY >= tBminY && tY <= tBmaxY)
                {
                    //convert back into b's local coordinates
                    if (b.hullTransformed.ContainsKey(new Point(tX - (int)b.pos.X, tY - (int)b.pos.Y)))
                        return true;
                }
            }
            return false;
        }


        public static bool intersects(DrawableSprite a, DrawableSprite b) //not rotation included
        {
            return false;
        }
        public static bool proximity(DrawableSprite a, DrawableSprite b, float d)
        {
            // Strict comparison of the distance between the two positions, so a distance exactly
            // equal to d is not close enough.
            return d > (a.pos - b.pos).Length();
        }



        public void CalcHull() // Not changed for efficiency
        {
            // The top byte of each packed pixel is its alpha, 0 to 255; a pixel counts as solid
            // when alpha is above 20.
            uint[] data = new uint[texture.Width * texture.Height];
            texture.GetData<uint>(data);

            hull = new List<Point>();
            for (int x = 0; x < texture.Width; x++)
            {
                for (int y = 0; y < texture.Height; y++)
                {
                    if (((data[x + y * texture.Width] & 0xFF000000) >> 24) > 20)
                    {
                        // A solid pixel is on the outline when any of its up to eight in-bounds
                        // neighbours has alpha of 20 or less. Neighbours outside the texture are
                        // not checked, so a fully opaque texture yields an empty hull.
                        bool onOutline = false;
                        if (x < texture.Width - 1 && ((data[x + 1 + y * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }
                        if (!onOutline && x > 0 && ((data[x - 1 + y * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }
                        if (!onOutline && y > 0 && ((data[x + (y - 1) * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }
                        if (!onOutline && y < texture.Height - 1 && ((data[x + (y + 1) * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }
                        if (!onOutline && x > 0 && y < texture.Height - 1 && ((data[x - 1 + (y + 1) * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }
                        if (!onOutline && x < texture.Width - 1 && y < texture.Height - 1 && ((data[x + 1 + (y + 1) * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }
                        if (!onOutline && x > 0 && y > 0 && ((data[x - 1 + (y - 1) * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }
                        if (!onOutline && x < texture.Width - 1 && y > 0 && ((data[x + 1 + (y - 1) * texture.Width] & 0xFF000000) >> 24) <= 20)
                        {
                            onOutline = true;
                        }


                        Point anchor = new Point(x, y);
                        if (onOutline && !hull.Contains(anchor))
                        {
                            hull.Add(anchor);
                        }
                    }
                }
            }
        }
        public void UpdateHull()
        {
            // Rebuilt from scratch on each call, sized to the previous count.
            hullTransformed = new Dictionary<Point, bool>(hullTransformed == null ? 0 : hullTransformed.Count);

        
            // These starting values are replaced by the first hull point; the box is only
            // meaningful once hull has points.
            minX = texture.Width;
            minY = texture.Height;
            maxX = -texture.Width;
            maxY = -texture.Height;
            // Points rotate about the integer centre. Example on a 32x32 texture: pixel (20,10)
            // becomes offset (4,-6), and at rotation π/2 (cos 0, sin 1) it maps to (6,4).
            int halfWidth = texture.Width/2;
            int halfHeight = texture.Height/2;

            float cos = (float)Math.Cos(rotation);
            float sin = (float)Math.Sin(rotation);

            

            foreach (Point pointInHull in hull)
            {
                int rotatedX = (int)Math.Round((pointInHull.X - halfWidth) * cos - (pointInHull.Y - halfHeight) * sin);
                int rotatedY = (int)Math.Round((pointInHull.Y - halfHeight) * cos + (pointInHull.X - halfWidth) * sin);

                if (minX > rotatedX)
                    minX = rotatedX;

                if (minY > rotatedY)
                    minY = rotatedY;

                if (maxX < rotatedX)
                    maxX = rotatedX;

                if (maxY < rotatedY)
                    maxY = rotatedY;

                Point tempPoint = new Point(rotatedX, rotatedY);
               
                // Rounding can send two outline pixels to the same point, and Dictionary.Add
                // throws on a duplicate key, so repeats are skipped.
                if(!hullTransformed.ContainsKey(tempPoint))
                    hullTransformed.Add(tempPoint, true);
            }
            // Cleared here; only the Rotation setter sets it again.
            updateHull = false;

        }
    }
}
