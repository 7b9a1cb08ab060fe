/*
 * Base menu screen that keeps a list of items with hit rectangles and moves the highlight with
 * up/down input and mouse hover. It also plays animated background effects. A target sprite slides
 * back and forth along a loaded Curve, and a seagull burst is emitted from beyond the bottom-right
 * corner every second. Every half second a burst follows the cursor: fire when the cursor overlaps
 * the target, oil otherwise. Derived screens add items through AddMenuItem and read
 * CurrentMenuItem and IsOverMenuItem after Update.
 */
using System;
using System.Collections.Generic;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Screen_Manager
{
    class MenuWithItems : Screen
    {
        protected List<MenuItem> MenuItems;
        /// <summary>
        /// Reset to 30 whenever the highlighted item changes.
        /// </summary>
        protected int maxDescriptionSize;
        /// <summary>
        /// Index of the highlighted item, compared with each item's Position when drawing.
        /// </summary>
        protected int CurrentMenuItem = 0;
        protected Vector2 MenuItemPosition = new Vector2(300.0f, 100.0f);
        protected int MenuItemSpacing = 50;
        /// <summary>
        /// Recomputed each Update; true only while the cursor touches an item's bounds.
        /// </summary>
        protected bool IsOverMenuItem = false;
        /// <summary>
        /// Seconds until the next seagull burst.
        /// </summary>
        protected double timer = 1;
        /// <summary>
        /// Seagull emission point, 200 pixels past the display's width and height.
        /// </summary>
        protected Vector2 position;
        protected Particle Seagull;
        protected Particle oil;
        /// <summary>
        /// Target direction: true moves right, false moves left.
        /// </summary>
        protected bool going = false;
        protected Texture2D targetTexture;
        protected Vector2 targetPosition;
        protected Curve curve;
        protected Particle Fire;
        /// <summary>
        /// Seconds until the next cursor burst.
        /// </summary>
        protected double timerOil = .5;
        private string fontName;
        protected MouseState newMouseState;
        protected MouseState previousMouseState;
        protected Vector2 mousePosition;

        public MenuWithItems(GraphicsDevice device, Game g, string name)
            : base(device, g, name)
        {
            game = g;
            // The particles are created before LoadContent, which loads their content.
            Seagull = new Particle(game);
            oil = new Particle(game);
            Fire = new Particle(game);
            position = new Vector2(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width + 200, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height + 200);
            LoadContent();
        }

        public override bool Initialize()
        {
            return base.Initialize();
        }

        public override void LoadContent()
        {
            Seagull.LoadContent();
            oil.LoadContent();
            Fire.LoadContent();
            targetTexture = game.Content.Load<Texture2D>("Textures/6");
            curve = game.Content.Load<Curve>("Curves/Curve");
            base.LoadContent();
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();

            Viewport viewport = new Viewport();
            viewport.Height = Globals.ScreenHeight;
            viewport.Width = Globals.ScreenWidth;

            _device.Viewport = viewport;

            foreach (MenuItem m in MenuItems)
            {
                if (m.Position == CurrentMenuItem)
                    spriteBatch.DrawString(spriteFont, m.Name, new Vector2(m.Me.X, m.Me.Y), Color.Yellow);
                else
                    spriteBatch.DrawString(spriteFont, m.Name, new Vector2(m.Me.X, m.Me.Y), Color.White);
            }

            spriteBatch.Draw(targetTexture, targetPosition, Color.White);
            oil.Draw(spriteBatch);

            Seagull.Draw(spriteBatch);
            spriteBatch.End();

            // Fire gets a separate, later batch with additive blending so it brightens what lies
            // beneath.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            Fire.Draw(spriteBatch);
            spriteBatch.End();

        }
        public override void Update(GameTime gameTime)
        {
            newMouseState = Mouse.GetState();
            // One-pixel rectangle at the cursor, used for hit tests against items and the target.
            Rectangle cursorRectangle = new Rectangle(newMouseState.X, newMouseState.Y, 1, 1);
            IsOverMenuItem = false;

            foreach (MenuItem m in MenuItems)
            {
                if (cursorRectangle.Intersects(m.Me))
                {
                    // The sound and reset happen only when hover moves to a different item; if
                    // bounds overlap, the last matching item wins.
                    if (CurrentMenuItem != m.Position)
                    {
                        Audio.PlaySound("Sounds/Effects/MenuMove");
                        CurrentMenuItem = m.Position;
                        maxDescriptionSize = 30;
                    }

                    IsOverMenuItem = true;
                }
            }
            mousePosition.X = newMouseState.X;
            // Cursor bursts are emitted 65 pixels above the pointer.
            mousePosition.Y = newMouseState.Y - 65;
            Seagull.UpdateParticles(gameTime);
            oil.UpdateParticles(gameTime);
            Fire.UpdateParticles(gameTime);

            timer -= gameTime.ElapsedGameTime.TotalSeconds;
            timerOil -= gameTime.ElapsedGameTime.TotalSeconds;

            // Built from the target's position before this frame's movement.
            Rectangle targetRectangle = new Rectangle((int)targetPosition.X, (int)targetPosition.Y, targetTexture.Width, targetTexture.Height);

            // Direction flips at the display edges. Movement is 1.5 pixels per frame, so speed
            // depends on frame rate.
            if (targetPosition.X >= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                going = false;
            else if (targetPosition.X <= 0)
                going = true;

            if (going == true)
                targetPosition.X += 1.5f;
            else
                targetPosition.X -= 1.5f;

            // Vertical position follows the curve at the current X, shifted 250 pixels down.
            targetPosition.Y = curve.Evaluate(targetPosition.X) + 250;

            // Because of the else, a cursor burst is skipped on a frame when the seagull timer
            // fires; timerOil keeps counting down and fires on a later frame.
            if (timer <= 0)
            {
                timer = 1;
                Seagull.AddExplosion(position, 3, 1500, 4000, gameTime, 5, 6);
            }
            else if (timerOil <= 0)
            {
                timerOil = .5;

                if (cursorRectangle.Intersects(targetRectangle))
                    Fire.AddExplosion(mousePosition, 6, 100, 1000, gameTime, 4, 3);
                else
                    oil.AddExplosion(mousePosition, 3, 100, 500, gameTime, 2, 4);
            }

            if (UserAction.MenuUp(Globals.player1.Index))
            {
                Audio.PlaySound("Sounds/Effects/MenuMove");
                // Wraps from the first item to the last.
                CurrentMenuItem--;
                if (CurrentMenuItem < 0)
                    CurrentMenuItem = MenuItems.Count - 1;
                maxDescriptionSize = 30;
            }
            else if (UserAction.MenuDown(Globals.player1.Index))
            {
                Audio.PlaySound("Sounds/Effects/MenuMove");
                CurrentMenuItem++;
                // Wraps past the last item to the first: with 4 items, index 3 becomes 4, 4 + 1 >
                // 4, so it resets to 0.
                if (CurrentMenuItem + 1 > MenuItems.Count)
                    CurrentMenuItem = 0;
                maxDescriptionSize = 30;
            }

            base.Update(gameTime);
            // Saved after base.Update so the next frame can compare mouse states.
            previousMouseState = newMouseState;
        }

        /// <summary>
        /// Places the item at MenuItemPosition, lowered by MenuItemSpacing per slot and sized to
        /// its measured text. Example: slot 2 gives y = 100 + 50·2 = 200.
        /// </summary>
        protected void AddMenuItem(string item, int position)
        {
            Vector2 size = spriteFont.MeasureString(item);
            Rectangle r = new Rectangle((int)MenuItemPosition.X, (int)MenuItemPosition.Y + (MenuItemSpacing * position), (int)size.X, (int)size.Y);
            MenuItems.Add(new MenuItem(item, r, position));
        }

        /// <summary>
        /// Uses the current count as both slot and Position, so items added in order stack top to
        /// bottom.
        /// </summary>
        protected void AddMenuItem(string item)
        {
            Vector2 size = spriteFont.MeasureString(item);
            Rectangle r = new Rectangle((int)MenuItemPosition.X, (int)MenuItemPosition.Y + (MenuItemSpacing * MenuItems.Count), (int)size.X, (int)size.Y);
            MenuItems.Add(new MenuItem(item, r, MenuItems.Count));
        }
    }
}
