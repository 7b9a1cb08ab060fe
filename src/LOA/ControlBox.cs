/*
 * Draws and tracks seven game control buttons: undo, redo, hint, grid, fun, shuffle and switch.
 * The constructor loads four textures per button and fixes the hit rectangles. Update runs each
 * frame and has two steps. It first works out which buttons are disabled from the Globals game
 * state, game type, difficulty, AI and cheat settings. It then hit-tests the mouse to pick each
 * button's visual state and set its Clicked flag, and Draw renders the texture for each state.
 * Callers read the Clicked properties after Update and may set any flag through the setters,
 * though the next Update can overwrite it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LOA
{
    public class ControlBox
    {
        #region Enums
        /// <summary>
        /// The integer values 0 to 3 index every four-slot texture array, and the member names are
        /// appended to asset names, so renaming or reordering a member changes which texture is
        /// loaded and drawn.
        /// </summary>
        private enum ControlState
        {
            Unpressed,
            Highlighted,
            Depressed,
            Disabled,
        }
        #endregion
        #region Fields
        /// <summary>
        /// Each array holds one texture per ControlState, stored at the state's integer value.
        /// </summary>
        Texture2D[] controlUndo;
        Texture2D[] controlRedo;
        Texture2D[] controlHint;
        Texture2D[] controlGrid;
        Texture2D[] controlFun;
        Texture2D[] controlShuffle;
        Texture2D[] controlSwitch;
        /// <summary>
        /// These rectangles are in a shifted space: Update tests the point (mouse X - 122, mouse Y
        /// + 22) against them. For example, rectangleUndo spans X 628 to 742 and Y 516 to 550,
        /// which matches screen X 750 to 864 and Y 494 to 528.
        /// </summary>
        Rectangle rectangleUndo;
        Rectangle rectangleRedo;
        Rectangle rectangleHint;
        Rectangle rectangleGrid;
        Rectangle rectangleFun;
        Rectangle rectangleShuffle;
        Rectangle rectangleSwitch;
        /// <summary>
        /// Mouse state saved at the end of the previous Update and used to detect a
        /// press-then-release edge. Before the first Update it is the default state with the button
        /// released, so no click can fire on the first frame.
        /// </summary>
        MouseState oldMouseState;
        /// <summary>
        /// Visual state of each button, recomputed in every Update and used by Draw as the texture
        /// index.
        /// </summary>
        ControlState UndoState;
        ControlState RedoState;
        ControlState HintState;
        ControlState GridState;
        ControlState FunState;
        ControlState ShuffleState;
        ControlState SwitchState;
        /// <summary>
        /// When a flag is true, Update shows that button as Disabled and skips its click check.
        /// </summary>
        bool undoDisabled;
        bool redoDisabled;
        bool hintDisabled;
        bool gridDisabled;
        bool funDisabled;
        bool shuffleDisabled;
        bool switchDisabled;
        /// <summary>
        /// Undo and Redo clicks are cleared at the start of each mouse pass. The other five are
        /// only assigned while the cursor is over their enabled button, so otherwise they keep
        /// their last value until a caller clears them.
        /// </summary>
        bool undoClicked;
        bool redoClicked;
        bool hintClicked;
        bool gridClicked;
        bool funClicked;
        bool shuffleClicked;
        bool switchClicked;
        #endregion
        #region Properties
        public bool UndoDisabled
        {
            get { return undoDisabled; }
            set { undoDisabled = value; }
        }
        public bool RedoDisabled
        {
            get { return redoDisabled; }
            set { redoDisabled = value; }
        }
        public bool HintDisabled
        {
            get { return hintDisabled; }
            set { hintDisabled = value; }
        }
        public bool GridDisabled
        {
            get { return gridDisabled; }
            set { gridDisabled = value; }
        }
        public bool FunDisabled
        {
            get { return funDisabled; }
            set { funDisabled = value; }
        }
        public bool ShuffleDisabled
        {
            get { return shuffleDisabled; }
            set { shuffleDisabled = value; }
        }
        public bool SwitchDisabled
        {
            get { return switchDisabled; }
            set { switchDisabled = value; }
        }
        public bool UndoClicked
        {
            get { return undoClicked; }
            set { undoClicked = value; }
        }
        public bool RedoClicked
        {
            get { return redoClicked; }
            set { redoClicked = value; }
        }
        public bool HintClicked
        {
            get { return hintClicked; }
            set { hintClicked = value; }
        }
        public bool GridClicked
        {
            get { return gridClicked; }
            set { gridClicked = value; }
        }
        public bool FunClicked
        {
            get { return funClicked; }
            set { funClicked = value; }
        }
        public bool ShuffleClicked
        {
            get { return shuffleClicked; }
            set { shuffleClicked = value; }
        }
        public bool SwitchClicked
        {
            get { return switchClicked; }
            set { switchClicked = value; }
        }
        #endregion
        /// <summary>
        /// Loads 28 textures (seven buttons times four states) through the game's content manager.
        /// Each asset name is a prefix plus the state name, so controlUndo with Highlighted gives
        /// Textures/Controls/controlUndoHighlighted.
        /// </summary>
        public ControlBox(Game g)
        {
            // Load my pieces
            controlUndo = new Texture2D[4];
            controlRedo = new Texture2D[4];
            controlHint = new Texture2D[4];
            controlGrid = new Texture2D[4];
            controlFun = new Texture2D[4];
            controlShuffle = new Texture2D[4];
            controlSwitch = new Texture2D[4];
            // The order of this list does not matter, because each texture is stored at the slot
            // given by its state's integer value, not by loop position.
            List<ControlState> states = new List<ControlState>();
            states.Add(ControlState.Depressed);
            states.Add(ControlState.Disabled);
            states.Add(ControlState.Highlighted);
            states.Add(ControlState.Unpressed);
            foreach (ControlState state in states) // Iterate through states
            {
                controlUndo[(int)state] =
                    g.Content.Load<Texture2D>("Textures/Controls/controlUndo" + state);
                controlRedo[(int)state] =
                    g.Content.Load<Texture2D>("Textures/Controls/controlRedo" + state);
                controlHint[(int)state] =
                    g.Content.Load<Texture2D>("Textures/Controls/controlHint" + state);
                controlGrid[(int)state] =
                    g.Content.Load<Texture2D>("Textures/Controls/controlGrid" + state);
                controlFun[(int)state] =
                    g.Content.Load<Texture2D>("Textures/Controls/controlFun" + state);
                controlShuffle[(int)state] =
                    g.Content.Load<Texture2D>("Textures/Controls/Buttons/buttonShuffleBoard" + state);
                controlSwitch[(int)state] =
                    g.Content.Load<Texture2D>("Textures/Controls/Buttons/buttonSwitchPieces" + state);
            }
            // The five upper buttons are 114 by 34 in two rows. Shuffle and switch are 177 by 30
            // below them.
            rectangleUndo = new Rectangle(628, 516, 114, 34);
            rectangleRedo = new Rectangle(762, 516, 114, 34);
            rectangleHint = new Rectangle(896, 516, 114, 34);
            rectangleGrid = new Rectangle(693, 555, 114, 34);
            rectangleFun = new Rectangle(832, 555, 114, 34);

            rectangleShuffle = new Rectangle(625, 608, 177, 30);
            rectangleSwitch = new Rectangle(840, 608, 177, 30);
        }
        /// <summary>
        /// The disable flags are set by a chain of blocks in which later blocks override earlier
        /// ones. Every button's state and click flag are then computed from the mouse and the
        /// UserAction input helpers.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Update control states
            MouseState newMouseState = Mouse.GetState();
            // Check all states for changes and enable/disable
            if (Globals.gameState == Globals.GameState.GameOver)
            {
                // Disable all but fun and grid
                SwitchDisabled = true;
                ShuffleDisabled = true;
                UndoDisabled = true;
                RedoDisabled = true;
                HintDisabled = true;
            }
            else if (Globals.gameType == Globals.GameType.Networked)
            {
                UndoDisabled = true;
                RedoDisabled = true;
                ShuffleDisabled = true;
                SwitchDisabled = true;
                HintDisabled = true;
                FunDisabled = false;
                GridDisabled = false;
            }
            else if (Globals.gameType == Globals.GameType.TwoPlayerLocal)
            {
                UndoDisabled = true;
                RedoDisabled = true;
                ShuffleDisabled = false;
                SwitchDisabled = false;
                HintDisabled = true;
                FunDisabled = false;
                GridDisabled = false;
            }
            else if (Globals.gameType == Globals.GameType.SinglePlayer && (Globals.tutorialState == Globals.TutorialState.Zero))
            {
                // On Easy and Medium, undo and redo follow the board's history; for example, with
                // nothing to undo CanUndo is false, so UndoDisabled becomes true.
                if (Globals.AIdifficulty == Globals.AIDifficulty.Easy || Globals.AIdifficulty == Globals.AIDifficulty.Medium)
                {
                    UndoDisabled = !Globals.GameBoard.CanUndo;
                    RedoDisabled = !Globals.GameBoard.CanRedo;
                    ShuffleDisabled = false;
                    SwitchDisabled = false;
                    HintDisabled = false;
                    FunDisabled = false;
                    GridDisabled = false;
                }
                else if (Globals.AIdifficulty == Globals.AIDifficulty.Hard || Globals.AIdifficulty == Globals.AIDifficulty.Impossible)
                {
                    UndoDisabled = true;
                    RedoDisabled = true;
                    ShuffleDisabled = false;
                    SwitchDisabled = false;
                    HintDisabled = true;
                    FunDisabled = false;
                    GridDisabled = false;
                }
            }
            else if (Globals.tutorialState != Globals.TutorialState.Zero)
            {
                // This is a tutorial situation disable all non-grid stuff
                UndoDisabled = true;
                RedoDisabled = true;
                ShuffleDisabled = true;
                SwitchDisabled = true;
                HintDisabled = true;
                FunDisabled = false;
                GridDisabled = false;
            }
            // This check comes after the mode branches, so while the AI is thinking the five
            // game-changing buttons are disabled in every mode, and Fun and Grid keep their values
            // from above.
            if (Globals.GameBoard.IsAiThinking() == true)
            {
                SwitchDisabled = true;
                ShuffleDisabled = true;
                UndoDisabled = true;
                RedoDisabled = true;
                HintDisabled = true;
            }
            // Cheat mode is checked after the AI test, so outside networked games it re-enables
            // undo, redo and hint even while the AI is thinking.
            if (Globals.CheatMode && Globals.gameType != Globals.GameType.Networked)
            {
                UndoDisabled = !Globals.GameBoard.CanUndo;
                RedoDisabled = !Globals.GameBoard.CanRedo;
                HintDisabled = false;
            }
            // This is the last override: when both players are AI, these five buttons stay
            // disabled even in cheat mode.
            if (Globals.player1.IsAI && Globals.player2.IsAI)
            {
                UndoDisabled = true;
                HintDisabled = true;
                RedoDisabled = true;
                ShuffleDisabled = true;
                SwitchDisabled = true;
            }
            // Update Mouse
            UndoClicked = false;
            RedoClicked = false;

            // The point is shifted by (-122, +22) into the rectangles' space; for example, a
            // cursor at (760, 500) becomes (638, 522), which is inside rectangleUndo. A hovered
            // enabled button is Highlighted, and Depressed while UserAction reports a left click
            // or an A press. It counts as clicked when the left button was pressed last frame and
            // is released now, or when AButtonJUSTPressed is true.
            if (rectangleUndo.Contains(new Point(newMouseState.X - 122,
                newMouseState.Y + 22)) && !UndoDisabled)
            {
                UndoState = ControlState.Highlighted;
                if (LOA.UserAction.LeftMouseClicked() || LOA.UserAction.AButtonIsPressed()) UndoState = ControlState.Depressed;
                UndoClicked = ((((oldMouseState.LeftButton == ButtonState.Pressed) &&
                    (newMouseState.LeftButton == ButtonState.Released)))
                     || LOA.UserAction.AButtonJUSTPressed());
            }
            else if (UndoDisabled == false)
            {
                UndoState = ControlState.Unpressed;
            }
            else
            {
                UndoState = ControlState.Disabled;
            }
            // Redo and the buttons after it use the same hover, press and release logic as undo.
            if (rectangleRedo.Contains(new Point(newMouseState.X - 122,
                newMouseState.Y + 22)) && !RedoDisabled)
            {
                RedoState = ControlState.Highlighted;
                if (LOA.UserAction.LeftMouseClicked() || LOA.UserAction.AButtonIsPressed()) RedoState = ControlState.Depressed;
                RedoClicked = (((oldMouseState.LeftButton == ButtonState.Pressed) &&
                    (newMouseState.LeftButton == ButtonState.Released))
                     || LOA.UserAction.AButtonJUSTPressed());
            }
            else if (RedoDisabled == false)
            {
                RedoState = ControlState.Unpressed;
            }
            else
            {
                RedoState = ControlState.Disabled;
            }
            if (rectangleHint.Contains(new Point(newMouseState.X - 122,
                newMouseState.Y + 22)) && !HintDisabled)
            {
                HintState = ControlState.Highlighted;
                if (LOA.UserAction.LeftMouseClicked() || LOA.UserAction.AButtonIsPressed()) HintState = ControlState.Depressed;
                HintClicked = (((oldMouseState.LeftButton == ButtonState.Pressed) &&
                    (newMouseState.LeftButton == ButtonState.Released))
                     || LOA.UserAction.AButtonJUSTPressed());
            }
            else if (HintDisabled == false)
            {
                HintState = ControlState.Unpressed;
            }
            else
            {
                HintState = ControlState.Disabled;
            }
            if (rectangleGrid.Contains(new Point(newMouseState.X - 122,
                newMouseState.Y + 22)) && !GridDisabled)
            {
                GridState = ControlState.Highlighted;
                if (LOA.UserAction.LeftMouseClicked() || LOA.UserAction.AButtonIsPressed()) GridState = ControlState.Depressed;
                GridClicked = (((oldMouseState.LeftButton == ButtonState.Pressed) &&
                    (newMouseState.LeftButton == ButtonState.Released))
                     || LOA.UserAction.AButtonJUSTPressed());
            }
            else if (GridDisabled == false)
            {
                GridState = ControlState.Unpressed;
            }
            else
            {
                GridState = ControlState.Disabled;
            }
            if (rectangleFun.Contains(new Point(newMouseState.X - 122,
                newMouseState.Y + 22)) && !FunDisabled)
            {
                FunState = ControlState.Highlighted;
                if (LOA.UserAction.LeftMouseClicked() || LOA.UserAction.AButtonIsPressed())
                {
                    FunState = ControlState.Depressed;
                }
                FunClicked = (((oldMouseState.LeftButton == ButtonState.Pressed) &&
                    (newMouseState.LeftButton == ButtonState.Released))
                     || LOA.UserAction.AButtonJUSTPressed());
            }
            else if (FunDisabled == false)
            {
                FunState = ControlState.Unpressed;
            }
            else
            {
                FunState = ControlState.Disabled;
            }
            if (rectangleShuffle.Contains(new Point(newMouseState.X - 122,
                newMouseState.Y + 22)) && !ShuffleDisabled)
            {
                ShuffleState = ControlState.Highlighted;
                if (LOA.UserAction.LeftMouseClicked() || LOA.UserAction.AButtonIsPressed())
                {
                    ShuffleState = ControlState.Depressed;
                }
                ShuffleClicked = (((oldMouseState.LeftButton == ButtonState.Pressed) &&
                    (newMouseState.LeftButton == ButtonState.Released))
                     || LOA.UserAction.AButtonJUSTPressed());
            }
            else if (ShuffleDisabled == false)
            {
                ShuffleState = ControlState.Unpressed;
            }
            else
            {
                ShuffleState = ControlState.Disabled;
            }if (rectangleSwitch.Contains(new Point(newMouseState.X - 122,
                newMouseState.Y + 22)) && !SwitchDisabled)
            {
                SwitchState = ControlState.Highlighted;
                if (LOA.UserAction.LeftMouseClicked() || LOA.UserAction.AButtonIsPressed())
                {
                    SwitchState = ControlState.Depressed;
                }
                SwitchClicked = (((oldMouseState.LeftButton == ButtonState.Pressed) &&
                    (newMouseState.LeftButton == ButtonState.Released))
                     || LOA.UserAction.AButtonJUSTPressed());
            }
            else if (ShuffleDisabled == false)
            {
                SwitchState = ControlState.Unpressed;
            }
            else
            {
                SwitchState = ControlState.Disabled;
            }
            // Saved only after every button is tested, so the next frame's release check compares
            // against this frame's state.
            oldMouseState = newMouseState;
        }
        /// <summary>
        /// Opens and closes its own SpriteBatch batch, so the caller must not have a batch already
        /// open. The five upper textures share the origin (750, 483).
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(controlUndo[(int)UndoState], new Vector2(750, 483), Color.White);
            spriteBatch.Draw(controlRedo[(int)RedoState], new Vector2(750, 483), Color.White);
            spriteBatch.Draw(controlHint[(int)HintState], new Vector2(750, 483), Color.White);
            spriteBatch.Draw(controlGrid[(int)GridState], new Vector2(750, 483), Color.White);
            spriteBatch.Draw(controlFun[(int)FunState], new Vector2(750, 483), Color.White);
            // Shuffle and switch are drawn only in cheat mode. Update still tracks their state
            // while they are hidden.
            if (Globals.CheatMode)
            {
                spriteBatch.Draw(controlShuffle[(int)ShuffleState], new Vector2(750, 583), Color.White);
                spriteBatch.Draw(controlSwitch[(int)SwitchState], new Vector2(965, 583), Color.White);
            }
            spriteBatch.End();
        }
    }
}
