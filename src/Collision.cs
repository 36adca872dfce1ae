using Microsoft.Xna.Framework;

namespace FullVirusPanic
{
    public class Collision
    {
        // Our Programming Collision detection rectange intersect rectangle
        public static bool Intersects(Rectangle a, Rectangle b)
        {
            // Strict test: rectangles that only share an edge do not intersect.
            return ((a.Right > b.Left) && (a.Left < b.Right) && (a.Bottom > b.Top) && (a.Top < b.Bottom)) ; 
        }

        // Our Programming Collision detection rectange intersect rectangle - returning true if equal or touches.
        public static bool Touches(Rectangle a, Rectangle b)
        {
            // Shared edges and corners count as contact. The last term is equivalent to a.Top <=
            // b.Bottom.
            return (a.Right >= b.Left) && (a.Left <= b.Right) && (a.Bottom >= b.Top) && !(a.Top > b.Bottom);


        }
    }
}
