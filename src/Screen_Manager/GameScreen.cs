/*
 * Each Update reads the control box and acts on the board held in Globals: undo, redo, hint, grid
 * toggle and sound, plus shuffle and switch in cheat mode. It then resets the click flags it used
 * and lets the base screen update. Draw puts the grid down first, then the control box, then the
 * base screen's drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Screen_Manager
{
    /// <summary>
    /// Drawn over the board while a game is played or over: the buttons of every
    /// screen, the grid and the control box acting on the board.
    /// </summary>
    class GameScreen : Screen
    {
        LOA.ControlBox controlBox;
        LOA.Grid grid;

        public GameScreen(GraphicsDevice device, Game g)
            : base(device, g, "GameScreen")
        {
            // Content is loaded here, so grid and controlBox exist before the first Update.
            LoadContent();
        }

        public override void LoadContent()
        {
            controlBox = new LOA.ControlBox(game);
            grid = new LOA.Grid(game, LOA.Globals.BoardPixels, LOA.Globals.BoardPixels);
            grid.LoadContent();

            base.LoadContent();
        }

        public override void Shutdown()
        {
            // The AI thread is stopped before the base shutdown, and only when a board exists.
            if (LOA.Globals.GameBoard != null)
                LOA.Globals.GameBoard.StopAIThread();
            base.Shutdown();
        }

        public override void Update(GameTime gameTime)
        {
            controlBox.Update(gameTime);
            // Any of undo, redo, hint, shuffle or switch needs GameBoard to be set.
            LOA.Board board = LOA.Globals.GameBoard;

            if (controlBox.UndoClicked)
                board.Undo();
            if (controlBox.RedoClicked)
                board.Redo();
            if (controlBox.HintClicked)
                board.GiveHint = true;
            if (controlBox.GridClicked)
                grid.Enabled = !grid.Enabled;
            if (controlBox.FunClicked)
                LOA.Audio.PlayFun();

            // Shuffle and switch are only shown in cheat mode
            if (controlBox.ShuffleClicked && LOA.Globals.CheatMode)
                board.Shuffle();
            if (controlBox.SwitchClicked && LOA.Globals.CheatMode)
                board.SwitchPieces();

            // Reset after use so that one click acts once. Shuffle and switch are reset even when
            // cheat mode was off, so such a click is dropped rather than kept.
            controlBox.HintClicked = false;
            controlBox.GridClicked = false;
            controlBox.FunClicked = false;
            controlBox.ShuffleClicked = false;
            controlBox.SwitchClicked = false;

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            grid.Draw(spriteBatch);
            controlBox.Draw(spriteBatch, gameTime);
            base.Draw(spriteBatch, gameTime);
        }
    }
}
