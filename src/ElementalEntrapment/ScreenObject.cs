/*
 * Gives every on-screen element shared per-frame input handling. Each Update, while enabled, polls
 * the mouse and keyboard and hit-tests the pointer against the bounding box, optionally per pixel.
 * It then raises the subscribed callbacks on press, drag, release, click, scroll and key edges by
 * comparing against the previous frame's states. Player one's menu selection input from
 * LOA.UserAction is treated like the left mouse button, and keyboard callbacks with held-key
 * repeat fire only while the object is Selected. Position eases toward destinationLocation on each
 * update, so SetLocation jumps while DisplaceObject lets the object slide back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace ElementalEntrapment {
    /// <summary>
    /// A base class for various components to extend upon.
    /// Tidbits like key timers, events and collision detection
    /// are all taken care of to allow subclasses to easily 
    /// take advantage of these redundencies and so that 
    /// a transition between different lists of components
    /// is easy.
    /// </summary>
    public abstract class ScreenObject {


        /// <summary>
        /// Very similar to the KeyTimer in XNA, used to prevent userError when scrolling through users and options
        /// </summary>
        protected struct KeyInfo {
            public long time;
            public long delay;
            public KeyInfo(long time, long delay) {
                // The delay is clamped to at least 50 ms, so the zero passed after the first
                // repeat becomes a 50 ms repeat interval.
                this.time = time; this.delay = Math.Max(delay, 50);
            }
        }

        public enum ScreenObjectState {
            Normal = 0,
            Hovered = 1,
            Selected = 2,
        }


        // A ScreenObject might need multiple events for a single type of event, for example,
        // if the mouse is clicked, there may still be a certain key which can be pressed to trigger the button.
        public delegate void ScreenObjectEventHandler(ScreenObject sender);
        public delegate void ScreenObjectMouseEventHandler(ScreenObject sender, Vector2 location);
        public delegate void ScreenObjectMouseScrollEventHandler(ScreenObject sender, int amount);
        public delegate void ScreenObjectKeyEventHandler(ScreenObject sender, Keys key, bool bShift);

        /// <summary>
        /// Callbacks are plain public delegate fields; null means no subscriber, and Update checks
        /// each one before invoking it. Several handlers can be combined with +=.
        /// </summary>
        public ScreenObjectEventHandler OnClick = null;
        public ScreenObjectEventHandler OnMouseOver = null;
        public ScreenObjectEventHandler OnMouseOut = null;
        public ScreenObjectMouseEventHandler OnMouseDown = null;
        public ScreenObjectMouseEventHandler OnMouseUp = null;
        public ScreenObjectMouseEventHandler OnMouseDragged = null;
        public ScreenObjectMouseScrollEventHandler OnMouseScrolled = null;
        public ScreenObjectKeyEventHandler OnKeyDown = null;
        public ScreenObjectKeyEventHandler OnKeyUp = null;

        #region "protected accessible member fields"

        protected Vector2 location = new Vector2(0, 0);
        protected Vector2 destinationLocation = default(Vector2);
        protected string name = "";
        protected Color color = Color.White;
        protected Color colorOver = Color.White;
        protected Color colorSelect = Color.White;
        /// <summary>
        /// Component.Draw copies this into color.A every frame, so setting Alpha fades the drawn
        /// sprite.
        /// </summary>
        protected byte alpha = 255;
        protected ScreenObjectState state = ScreenObjectState.Normal;
        /// <summary>
        /// Kept separate from state because state stays Selected while the pointer is over a
        /// selected object, so this flag is the only record that the pointer is inside.
        /// </summary>
        protected bool hovered = false;
        protected bool suggested = false;
        protected bool enabled = true;
        protected bool visible = true;
        protected bool isButton = false;

        /// <summary>
        /// Per-key timestamps for held-key repeat; an entry exists only for keys pressed while the
        /// object was Selected with a key callback set.
        /// </summary>
        protected Dictionary<Keys, KeyInfo> keyTimers;

        /// <summary>
        /// Runs while the pointer is inside the object, stops when it leaves, and is restarted
        /// after a click or Select.
        /// </summary>
        protected Stopwatch mouseOverTimer = new Stopwatch();

        /// <summary>
        /// Mouse and keyboard states are sampled at construction, so a button already held then
        /// produces no press edge on the first Update.
        /// </summary>
        protected MouseState currentMouseState = Mouse.GetState();
        protected MouseState previousMouseState = Mouse.GetState();
        protected bool mouseDownOnObject = false;

        protected KeyboardState currentKeyboardState = Keyboard.GetState();
        protected KeyboardState previousKeyboardState = Keyboard.GetState();

        protected Rectangle boundingBox = new Rectangle(0, 0, 0, 0);
        protected bool useComplexeCollisionDetection = false;
        /// <summary>
        /// Per-pixel colours read by IntersectPixels when complex collision is on, laid out row by
        /// row over the bounding box shrunk by 5 pixels on each side.
        /// </summary>
        protected Color[] textureData;

       #endregion

        #region "The Public Acessors"

        #region "General Properties"

        public Vector2 Location {
            get { return location; }
        }
        public Vector2 DestinationLocation {
            get { return destinationLocation; }
            set { destinationLocation = value; }
        }
        public string Name {
            get { return name; }
            set { name = value; }
        }
        public Color Color {
            get { return color; }
            set { color = value; }
        }
        public Color ColorOver {
            get { return colorOver; }
            set { colorOver = value; }
        }
        public Color ColorSelect {
            get { return colorSelect; }
            set { colorSelect = value; }
        }
        public byte Alpha {
            get { return alpha; }
            set { alpha = value; }
        }
        #endregion

        #region "Accessors to state"

        public bool Idle {
            get { return state == ScreenObjectState.Normal; }
        }
        public bool Hovered {
            get { return hovered; }
        }
        public bool Selected {
            get { return state == ScreenObjectState.Selected; }
            // Clearing the selection sets Normal even if the pointer is hovering; the next Update
            // restores Hovered.
            set { state = value ? ScreenObjectState.Selected : ScreenObjectState.Normal; }
        }
        public bool Suggested {
            get { return suggested; }
            set { suggested = value; }
        }
        public bool Enabled {
            get { return enabled; }
            set { enabled = value; }
        }
        public bool Visible {
            get { return visible; }
            set { visible = value; }
        }
        public bool IsButton {
            get { return isButton; }
            set { isButton = value; }
        }
        #endregion

        #region "Accessors to collision detection"
        public Rectangle BoundingBox {
            get { return boundingBox; }
            set { boundingBox = value; }
        }
        public bool UseComplexCollisionDetection {
            get { return useComplexeCollisionDetection; }
            set { useComplexeCollisionDetection = value; }
        }
        #endregion
        #endregion

        public ScreenObject() {
            keyTimers = new Dictionary<Keys, KeyInfo>();
        }

        /// <summary>
        /// Nothing runs while disabled, including the previous-state bookkeeping at the end, so
        /// after re-enabling, edges are measured against the last enabled frame's input.
        /// </summary>
        public virtual void Update() {
            if (Enabled) {

                currentMouseState = Mouse.GetState();
                currentKeyboardState = Keyboard.GetState();

                Vector2 mouseLocation = new Vector2((float)currentMouseState.X, (float)currentMouseState.Y);

                if (Contains(new Point((int)mouseLocation.X, (int)mouseLocation.Y))) {

                    if (OnMouseOver != null) {
                        Vector2 previousMouseLocation = new Vector2((float)previousMouseState.X, (float)previousMouseState.Y);

                        // OnMouseOver fires only on the frame the pointer crosses in, not on every
                        // frame it stays inside.
                        if (!Contains(new Point((int)previousMouseLocation.X, (int)previousMouseLocation.Y))) {
                            OnMouseOver(this);
                        }
                    }

                    hovered = true;
                    // A selected object keeps Selected while hovered; otherwise the hover shows in
                    // state as well as in the flag.
                    if (state != ScreenObjectState.Selected)
                        state = ScreenObjectState.Hovered;

                    if (!mouseOverTimer.IsRunning)
                        mouseOverTimer.Start();


                    // Because && binds tighter than ||, either a fresh left-button press or player
                    // one's menu selection counts as the press, and mouseDownOnObject records that
                    // it began here.
                    if (currentMouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released ||
                        LOA.UserAction.MenuSelectionMade(LOA.Globals.player1.Index)) {

                        mouseDownOnObject = true;
                        if (OnMouseDown != null) {
                            OnMouseDown(this, mouseLocation);
                        }
                    }

                    // Fires on each update where the left button was held on both this and the
                    // previous sample, or while the menu selection is reported as still pressed.
                    if (currentMouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Pressed ||
                        LOA.UserAction.MenuSelectionStillPressed(LOA.Globals.player1.Index)) {

                        if (OnMouseDragged != null) {
                            OnMouseDragged(this, mouseLocation);
                        }
                    }

                    if (currentMouseState.LeftButton == ButtonState.Released && previousMouseState.LeftButton == ButtonState.Pressed ||
                        LOA.UserAction.MenuSelectionReleased(LOA.Globals.player1.Index)) {

                        // A release counts as a click only if the press also started on this
                        // object; pressing elsewhere clears this flag in the outside branch.
                        if (mouseDownOnObject) {
                            // Objects flagged as buttons do not latch Selected, so they stay
                            // Hovered after a click instead of remaining highlighted.
                            if (!isButton) state = ScreenObjectState.Selected;

                            if (OnMouseUp != null) {
                                OnMouseUp(this, mouseLocation);
                            }

                            if (OnClick != null) {
                                OnClick(this);
                            }

                            mouseOverTimer.Reset();
                            mouseOverTimer.Start();
                        }
                    }

                    if (currentMouseState.ScrollWheelValue != previousMouseState.ScrollWheelValue)
                        if (OnMouseScrolled != null) {
                            // Passes the wheel change since the last update, which is positive
                            // when the wheel value increased.
                            OnMouseScrolled(this, (currentMouseState.ScrollWheelValue - previousMouseState.ScrollWheelValue));
                        }

                } else {

                    hovered = false;

                    if (currentMouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released ||
                        LOA.UserAction.MenuSelectionMade(LOA.Globals.player1.Index))
                        mouseDownOnObject = false;

                    // Hovered always falls back to Normal outside. Selected is cleared only when a
                    // release, from the mouse or the menu input, happens while the pointer is
                    // outside.
                    if (currentMouseState.LeftButton == ButtonState.Released && previousMouseState.LeftButton == ButtonState.Pressed ||
                        LOA.UserAction.MenuSelectionReleased(LOA.Globals.player1.Index) ||
                        state != ScreenObjectState.Selected)
                        state = ScreenObjectState.Normal;

                    if (mouseOverTimer.IsRunning) {
                        mouseOverTimer.Stop();
                    }
                }

                bool bShift = ((currentKeyboardState.IsKeyDown(Keys.LeftShift)) ||
                    (currentKeyboardState.IsKeyDown(Keys.RightShift)));

                long curTime = Environment.TickCount;
                if (Selected) {

                    if (OnKeyDown != null || OnKeyUp != null) {
                        Keys[] cks = currentKeyboardState.GetPressedKeys();
                        for (int i = 0; i < cks.Length; i++) {
                            Keys k = cks[i];
                            // A newly pressed key fires once immediately and arms a 500 ms initial
                            // delay.
                            if (!previousKeyboardState.IsKeyDown(k)) {
                                keyTimers[k] = new KeyInfo(curTime, 500);

                                if (OnKeyDown != null)
                                    OnKeyDown(this, k, bShift);
                            } else {
                                // Keys that were already held when the object became Selected have
                                // no timer and never repeat.
                                if (!keyTimers.ContainsKey(k))
                                    continue;
                                KeyInfo info = keyTimers[k];

                                // Repeat timing advances from the previous scheduled time, not
                                // from curTime. A key pressed at 1000 fires at 1000, then at the
                                // first update at or after 1500, then every 50 ms after that.
                                // After a slow frame, it fires once per update until the schedule
                                // catches up.
                                if (curTime - info.time >= info.delay) {
                                    keyTimers.Remove(k);
                                    keyTimers[k] = new KeyInfo(info.time + info.delay, 0);
                                    if (OnKeyDown != null)
                                        OnKeyDown(this, k, bShift);
                                }
                            }
                        }
                    }

                    // Only keys with timers get OnKeyUp, so only keys pressed while Selected are
                    // reported; removing the timer also ends their repeat.
                    if (OnKeyUp != null) {
                        Keys[] cks = previousKeyboardState.GetPressedKeys();
                        for (int i = 0; i < cks.Length; i++) {
                            Keys k = cks[i];
                            if (!keyTimers.ContainsKey(k))
                                continue;

                            if (!currentKeyboardState.IsKeyDown(k)) {
                                keyTimers.Remove(k);

                                if (OnKeyUp != null) {
                                    OnKeyUp(this, k, bShift);
                                }
                            }
                        }
                    }
                }

                // Moves one thirtieth of the remaining distance per update: from 0 toward 300 the
                // object steps to 10, then to about 19.67, slowing as it nears. Movement stops
                // only when the vectors are exactly equal.
                if (!location.Equals(destinationLocation))
                    location += new Vector2((destinationLocation.X - location.X) / 30f, (destinationLocation.Y - location.Y) / 30f);

                // Saved last so that the next Update can detect press, release and key edges.
                previousMouseState = currentMouseState;
                previousKeyboardState = currentKeyboardState;
            }
        }

        /// <summary>
        /// Draws nothing here; Component.Draw runs the subclass drawing first and then calls this.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, bool screenEnabled) {
        }

        /// <summary>
        /// Returns the object to idle and forgets any press in progress, but leaves the key timers
        /// and the mouse-over timer as they are.
        /// </summary>
        public void ResetState() {
            state = ScreenObjectState.Normal;
            hovered = false;
            suggested = false;
            mouseDownOnObject = false;
        }

        /// <summary>
        /// Simple select method so that controllers can help select this ScreenObject.
        /// </summary>
        public void Select() {
            // Mirrors a click on the object: it sets Selected even for buttons and raises OnClick,
            // but not OnMouseUp.
            state = ScreenObjectState.Selected;
            if (OnClick != null) OnClick(this);
            mouseOverTimer.Reset();
            mouseOverTimer.Start();
        }

        /// <summary>
        /// Thus far the only way to teleport an object to a point.
        /// Should be used instead of manually setting Location
        /// For the sake of consistency.
        /// </summary>
        /// <param name="destination">Point to teleport this ScreenObject to</param>
        public void SetLocation(Vector2 destination) {
            // Setting both fields makes the move instant, while setting only location, as
            // DisplaceObject does, leaves Update to ease the object back.
            destinationLocation = location = destination;
        }

        /// <summary>
        /// Moves the object to a point without changing its destination,
        /// so that it slides back towards the destination on later updates.
        /// </summary>
        /// <param name="destination">Point to move this ScreenObject to</param>
        public void DisplaceObject(Vector2 destination) {
            location = destination;
        }

        #region "Collision detection (Move into a Controller?)"

        /// <summary>
        /// Tells you if this object is interacting non-transparently with the passed in point
        /// Must call after ComponentUpdate
        /// </summary>
        /// <param name="p">Point to search for</param>
        protected virtual bool Contains(Point p) {
            // Without complex detection, any point inside the rectangle counts as a hit. With it,
            // any exception from the pixel test, such as from a missing textureData, is logged and
            // treated as a miss.
            if (boundingBox.Contains(p))
                if (useComplexeCollisionDetection)
                    try {
                        return IntersectPixels(boundingBox, textureData, p);
                    } catch {
                        Console.WriteLine("Huh oh...");
                        return false;
                    }
                else return true;
            return false;
        }

        private static bool IntersectPixels(Rectangle rectangle, Color[] data, Point p) {

            // The test area is the bounding box shrunk by 5 pixels on each side, so points in that
            // margin never hit. For a 40x30 box at (100,100), the inner area is 30x20 at
            // (105,105).
            Rectangle newBoundingBox = new Rectangle(rectangle.Left + 5,
                                        rectangle.Top + 5,
                                        rectangle.Width - 10,
                                        rectangle.Height - 10);


            for (int y = newBoundingBox.Top; y < newBoundingBox.Bottom; y++) {
                for (int x = newBoundingBox.Left; x < newBoundingBox.Right; x++) {
                    // The scan visits every inner pixel, but only the pixel equal to p decides the
                    // result. In that example, point (110,107) reads index 5 + 2*30 = 65.
                    Color c = data[(x - newBoundingBox.Left) +
                              (y - newBoundingBox.Top) * newBoundingBox.Width];
                    if (c.A != 0 && p.Equals(new Point(x, y))) {

                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
