using Microsoft.Xna.Framework;

namespace LOA
{
    /// <summary>
    /// A line of text in a menu: its name, the area it covers and its place in the list.
    /// </summary>
    public class MenuItem
    {
        private string name;
        private Rectangle me;
        private int position;

        public MenuItem(string name, Rectangle me, int position)
        {
            this.name = name;
            this.me = me;
            this.position = position;
        }

        public string Name
        {
            get { return name; }
        }

        public Rectangle Me
        {
            get { return me; }
        }

        public int Position
        {
            get { return position; }
        }
    }
}
