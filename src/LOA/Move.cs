/*
 * Records one move as a starting and an ending board point.
 */
using Microsoft.Xna.Framework;

namespace LOA
{
    public class Move
    {
        public Point startingPosition;
        public Point endingPosition;

        public Move() { }

        public Move(Point start, Point end)
        {
            this.startingPosition = start;
            this.endingPosition = end;
        }

        public override string ToString()
        {
            // Formats as, for example, (2,3) -> (2,5).
            return "(" + startingPosition.X + "," + startingPosition.Y +
                ") -> (" + endingPosition.X + "," + endingPosition.Y + ")";
        }
    }
}
