/*
 * Draws a framed vertical list of up to five text items and tracks which one is selected. AddItem
 * places each new item below the last, starting 15 pixels inside the frame. Update passes the
 * current mouse state to every item and moves the tracked selection when another item reports
 * Selected. Draw wraps the frame and items in its own Begin/End pair, so it cannot be called while
 * another sprite batch is open on the same SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LOA
{
    public class BoxList //list box that holds list objects
    {
        private Game game;

        private Texture2D frame;
        /// <summary>
        /// Fixed capacity of five; AddItem ignores items beyond it.
        /// </summary>
        private BoxListItem[] listItems = new BoxListItem[5];
        private int listItemSeparation = 90;
        private Vector2 position;
        private Vector2 listItemPosition;
        private int itemCount; //contains number of boxes
 
        private int selectedIndex;

        public BoxList(Game g, Vector2 p)
        {
            game = g;
            position = p;
            //Since this is not a screen per say, it can't load its own position;
            listItemPosition = new Vector2(position.X + 15, position.Y + 15);
            // -1 means nothing is tracked yet, either at creation or after ClearBox.
            selectedIndex = -1;
            Initialize();
        }

        public void Initialize()
        {
            LoadContent();
        }

        public void LoadContent() 
        {
            frame = game.Content.Load<Texture2D>(@"Textures/Components/BoxList/frame");
        }

        public void Update()
        {
            //loop through list items and update them
            
            MouseState mouse = Mouse.GetState();

            // Slots are filled from index 0 by AddItem, but the loop still skips null entries so a
            // partly filled list works.
            for (int i = 0; i < listItems.GetLength(0); i++)
            {
                if (listItems[i] != null)
                {
                    listItems[i].Update(mouse);

                    //update selected index
                    if (selectedIndex >= 0 && this.listItems[selectedIndex] != this.listItems[i] 
                        && listItems[i].state == BoxListItem.ItemState.Selected)
                    {
                        listItems[selectedIndex].state = BoxListItem.ItemState.Unselected;
                        selectedIndex = i;
                    }
                    // The first non-null item visited becomes the tracked index even if it is not
                    // selected, which gives the check above something to compare against.
                    if (selectedIndex == -1) selectedIndex = i;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            //draw frame
            spriteBatch.Draw(frame, position, Color.White);

            //loop through and draw list items
            foreach (BoxListItem item in this.listItems)
            {
                if (item != null) item.Draw(spriteBatch);
            }

            spriteBatch.End();
        }

        public void AddItem(string s)
        {
            if (this.ItemCount < listItems.Length)
            {
                // Each item sits listItemSeparation below the previous one; for example, the third
                // item (ItemCount 2) is placed at listItemPosition.Y + 180.
                this.listItems[this.ItemCount] = new BoxListItem(game, s, new Vector2(this.listItemPosition.X, this.listItemPosition.Y + this.ItemCount * listItemSeparation));

                this.listItems[this.ItemCount].Initialize();
                this.ItemCount++;
            }
        }

        public void ClearBox()
        {
            for (int i = 0; i < listItems.Length; i++)
            {
                if(listItems[i] != null)
                    listItems[i] = null;
            }
            // Resetting the count lets AddItem fill again from slot 0.
            ItemCount = 0;
            selectedIndex = -1;
        }
        
        

        #region Accessors and Mutators

        /// <summary>
        /// Reads item states directly and returns the first Selected slot or -1, independent of
        /// selectedIndex.
        /// </summary>
        public int selectedItem
        {
            get
            {
                for (int i = 0; i < listItems.Length; i++)
                {
                    if (listItems[i] != null)
                    {
                        if (listItems[i].state == BoxListItem.ItemState.Selected)
                        {
                            return i;
                        }
                    }
                }

                return -1;
            }
        }
        /// <summary>
        /// Returns null for an empty slot; an index outside 0 to 4 throws.
        /// </summary>
        public string Name(int index)
        {
            if (listItems[index] != null)
                return listItems[index].Information;

            return null;
        }

        public int ItemCount
        {
            get { return this.itemCount; }
            set { this.itemCount = value; }
        }

        #endregion
    }
}
