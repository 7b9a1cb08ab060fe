/*
 * Wraps XNA keyboard, mouse and gamepad polling in static queries, and maps game actions onto them
 * according to the chosen input type. Initialize stores the input type and player mode, and seeds
 * one previous-state snapshot per gamepad slot. Update then overwrites those snapshots, plus the
 * keyboard and mouse ones, with the live state. Each "IsPressed" query reads live hardware state.
 * Each "JUSTPressed" query is true only when the live state is down and the stored snapshot is up,
 * so Update must run once per frame after that frame's queries. Overloads without a PlayerIndex
 * read SinglePlayerIndex and SingleOldControllerState instead of the per-slot list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LOA
{
    /// <summary>
    /// All state is static, so every caller in the game shares one set of snapshots and one
    /// SinglePlayerIndex; there is no per-instance input tracking.
    /// </summary>
    public static class UserAction
    {
        /// <summary>
        /// Selects which devices the Game Actions methods consult: PC reads the keyboard, Xbox
        /// reads the gamepad, and Both ORs the two. Every method that branches on it treats any
        /// value other than Xbox or PC as Both.
        /// </summary>
        public enum InputType
        {
            PC, Xbox, Both
        }

        /// <summary>
        /// Keyboard state captured by the last Update, and the baseline for every keyboard
        /// JUSTPressed test. It holds the struct default until Update first runs.
        /// </summary>
        static KeyboardState oldKeyboardState;
        /// <summary>
        /// Mouse state captured by the last Update, and the baseline for the mouse JUSTClicked
        /// tests.
        /// </summary>
        static MouseState oldMouseState;
        /// <summary>
        /// One previous gamepad state per slot, indexed by (int)PlayerIndex, so One maps to 0 and
        /// Four to 3. The list starts empty and only gets entries in Initialize. Update and the
        /// per-index queries index it directly, so using them before Initialize throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static List<GamePadState> oldControllerStates = new List<GamePadState>();

        /// <summary>
        /// Set by Initialize; before that it holds the enum default, PC, the first member.
        /// </summary>
        static InputType inputType;

        /// <summary>
        /// Pad read by every parameterless controller query. It is PlayerIndex.One, the enum
        /// default, until SetPlayerIndex changes it.
        /// </summary>
        public static PlayerIndex SinglePlayerIndex;

        /// <summary>
        /// Previous state of the SinglePlayerIndex pad, and the baseline for the parameterless
        /// JUSTPressed queries. Update refreshes it only when IsOnePlayer is set. In a multiplayer
        /// game it keeps whatever value it last held, and those queries compare against that.
        /// </summary>
        public static GamePadState SingleOldControllerState;

        /// <summary>
        /// Decides whether Update also snapshots the SinglePlayerIndex pad.
        /// </summary>
        static bool IsOnePlayer;

        /// <summary>
        /// Must run before Update and before any per-index JUSTPressed query, because both index
        /// into oldControllerStates. Each call appends four more entries. Only indices 0 to 3 are
        /// read or refreshed.
        /// </summary>
        public static void Initialize(InputType type, bool OnePlayerGame)
        {
            inputType = type;
            IsOnePlayer = OnePlayerGame;

            // Seeding with the current pad states means a button already held at startup is not
            // reported as just pressed by the per-index queries on the first frame.
            oldControllerStates.Add(GamePad.GetState(PlayerIndex.One));
            oldControllerStates.Add(GamePad.GetState(PlayerIndex.Two));
            oldControllerStates.Add(GamePad.GetState(PlayerIndex.Three));
            oldControllerStates.Add(GamePad.GetState(PlayerIndex.Four));
        }

        /// <summary>
        /// Switches which pad the parameterless queries read. SingleOldControllerState is not
        /// refreshed here, so until the next Update the parameterless JUSTPressed queries compare
        /// the new pad against the old pad's snapshot.
        /// </summary>
        public static void SetPlayerIndex(PlayerIndex playerIndex)
        {
            SinglePlayerIndex = playerIndex;
        }

        /// <summary>
        /// Records this frame's input as the baseline for the next frame. Called after all queries,
        /// it makes each JUSTPressed query true on exactly one frame per press. Called before them,
        /// the snapshot nearly equals the live state, so edges would rarely register.
        /// </summary>
        public static void Update()
        {
            oldKeyboardState = Keyboard.GetState();
            oldMouseState = Mouse.GetState();
            // Position i must match (int)PlayerIndex, so that the per-index queries compare each
            // pad with its own previous state.
            oldControllerStates[0] = GamePad.GetState(PlayerIndex.One);
            oldControllerStates[1] = GamePad.GetState(PlayerIndex.Two);
            oldControllerStates[2] = GamePad.GetState(PlayerIndex.Three);
            oldControllerStates[3] = GamePad.GetState(PlayerIndex.Four);

            if (IsOnePlayer)
                SingleOldControllerState = GamePad.GetState(SinglePlayerIndex);
        }

        #region Controller Input Queries

        #region A Button

        /// <summary>
        /// Level check against live state only: true on every frame the button is held, and
        /// independent of Update.
        /// </summary>
        public static bool AButtonIsPressed(PlayerIndex playerIndex)
        {
            return GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed;
        }

        public static bool AButtonIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).Buttons.A == ButtonState.Pressed;
        }

        /// <summary>
        /// Edge check: live A is down and the slot's snapshot is up. Example: A is held across
        /// three frames, with Update each frame. The result is true, then false, then false.
        /// </summary>
        public static bool AButtonJUSTPressed(PlayerIndex playerIndex)
        {
            return (GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed &&
                oldControllerStates[(int)playerIndex].Buttons.A != ButtonState.Pressed);
        }

        /// <summary>
        /// The same edge test, but the baseline is SingleOldControllerState, which stays current
        /// only in a one-player game.
        /// </summary>
        public static bool AButtonJUSTPressed()
        {
            return (GamePad.GetState(SinglePlayerIndex).Buttons.A == ButtonState.Pressed &&
                SingleOldControllerState.Buttons.A != ButtonState.Pressed);
        }

        #endregion

        #region B Button

        /// <summary>
        /// Level check for B on a chosen slot; ExitMenu uses the edge form below.
        /// </summary>
        public static bool BButtonIsPressed(PlayerIndex playerIndex)
        {
            return GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed;
        }

        public static bool BButtonIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).Buttons.B == ButtonState.Pressed;
        }

        /// <summary>
        /// Down-edge of B on the given slot, and one of the three inputs ExitMenu accepts.
        /// </summary>
        public static bool BButtonJUSTPressed(PlayerIndex playerIndex)
        {
            return (GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed &&
                oldControllerStates[(int)playerIndex].Buttons.B != ButtonState.Pressed);
        }

        /// <summary>
        /// Single-pad down-edge of B against SingleOldControllerState.
        /// </summary>
        public static bool BButtonJUSTPressed()
        {
            return (GamePad.GetState(SinglePlayerIndex).Buttons.B == ButtonState.Pressed &&
                SingleOldControllerState.Buttons.B != ButtonState.Pressed);
        }
        #endregion

        #region X Button

        /// <summary>
        /// Level check for X; Level2Selected uses it under Xbox and Both.
        /// </summary>
        public static bool XButtonIsPressed(PlayerIndex playerIndex)
        {
            return GamePad.GetState(playerIndex).Buttons.X == ButtonState.Pressed;
        }

        public static bool XButtonIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).Buttons.X == ButtonState.Pressed;
        }

        /// <summary>
        /// Down-edge of X on a slot; AnyKeyWasJUSTPressed and AnyLevelSelected count it as a new
        /// press.
        /// </summary>
        public static bool XButtonJUSTPressed(PlayerIndex playerIndex)
        {
            return (GamePad.GetState(playerIndex).Buttons.X == ButtonState.Pressed &&
                oldControllerStates[(int)playerIndex].Buttons.X != ButtonState.Pressed);
        }

        public static bool XButtonJUSTPressed()
        {
            return (GamePad.GetState(SinglePlayerIndex).Buttons.X == ButtonState.Pressed &&
                SingleOldControllerState.Buttons.X != ButtonState.Pressed);
        }

        #endregion

        #region Y Button

        /// <summary>
        /// Level check for Y on a chosen slot.
        /// </summary>
        public static bool YButtonIsPressed(PlayerIndex playerIndex)
        {
            return GamePad.GetState(playerIndex).Buttons.Y == ButtonState.Pressed;
        }

        public static bool YButtonIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).Buttons.Y == ButtonState.Pressed;
        }

        /// <summary>
        /// Down-edge of Y on a slot; AnyLevelSelected uses it.
        /// </summary>
        public static bool YButtonJUSTPressed(PlayerIndex playerIndex)
        {
            return (GamePad.GetState(playerIndex).Buttons.Y == ButtonState.Pressed &&
                oldControllerStates[(int)playerIndex].Buttons.Y != ButtonState.Pressed);
        }

        /// <summary>
        /// Single-pad down-edge of Y; ShowGrid maps straight onto it.
        /// </summary>
        public static bool YButtonJUSTPressed()
        {
            return (GamePad.GetState(SinglePlayerIndex).Buttons.Y == ButtonState.Pressed &&
                SingleOldControllerState.Buttons.Y != ButtonState.Pressed);
        }

        #endregion

        #region Left Thumbstick

        /// <summary>
        /// Returns the stick deflection, with each axis from -1 to 1 and Y positive upward. The
        /// camera actions below compare it against plus or minus 0.7.
        /// </summary>
        public static Vector2 GetLeftThumbstick(PlayerIndex playerIndex)
        {
            return GamePad.GetState(playerIndex).ThumbSticks.Left;
        }

        public static Vector2 GetLeftThumbstick()
        {
            return GamePad.GetState(SinglePlayerIndex).ThumbSticks.Left;
        }

        #endregion

        #region Right Thumbstick

        /// <summary>
        /// Right stick for a slot; the indexed CameraScroll methods threshold it.
        /// </summary>
        public static Vector2 GetRightThumbstick(PlayerIndex playerIndex)
        {
            return GamePad.GetState(playerIndex).ThumbSticks.Right;
        }

        /// <summary>
        /// Right stick of the SinglePlayerIndex pad; the parameterless CameraScroll methods
        /// threshold it.
        /// </summary>
        public static Vector2 GetRightThumbstick()
        {
            return GamePad.GetState(SinglePlayerIndex).ThumbSticks.Right;
        }

        #endregion

        #region Back Button

        /// <summary>
        /// Back has only a single-pad level check, while its edge test has both single-pad and
        /// per-slot forms.
        /// </summary>
        public static bool BackButtonIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).Buttons.Back == ButtonState.Pressed;
        }

        public static bool BackButtonJUSTPressed()
        {
            return (GamePad.GetState(SinglePlayerIndex).Buttons.Back == ButtonState.Pressed &&
                SingleOldControllerState.Buttons.Back != ButtonState.Pressed);
        }

        /// <summary>
        /// Per-slot down-edge of Back, and one of the inputs ExitMenu accepts.
        /// </summary>
        public static bool BackButtonJUSTPressed(PlayerIndex index)
        {
            return (GamePad.GetState(index).Buttons.Back == ButtonState.Pressed &&
                oldControllerStates[(int)index].Buttons.Back != ButtonState.Pressed);
        }

        #endregion

        #region Right Shoulder

        /// <summary>
        /// The shoulder queries exist only in single-pad form and read SinglePlayerIndex.
        /// </summary>
        public static bool RightShoulderIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).Buttons.RightShoulder == ButtonState.Pressed;
        }

        /// <summary>
        /// Down-edge of the right shoulder; DisplayNodes maps straight onto it.
        /// </summary>
        public static bool RightShoulderJUSTPressed()
        {
            return (GamePad.GetState(SinglePlayerIndex).Buttons.RightShoulder == ButtonState.Pressed &&
                    SingleOldControllerState.Buttons.RightShoulder != ButtonState.Pressed);
        }

        #endregion

        #region Left Shoulder

        public static bool LeftShoulderIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).Buttons.LeftShoulder == ButtonState.Pressed;
        }

        public static bool LeftShoulderJUSTPressed()
        {
            return (GamePad.GetState(SinglePlayerIndex).Buttons.LeftShoulder == ButtonState.Pressed &&
                    SingleOldControllerState.Buttons.LeftShoulder != ButtonState.Pressed);
        }

        #endregion

        #region Left Trigger

        /// <summary>
        /// Reads the trigger through the framework's digital Buttons.LeftTrigger flag, not its
        /// analog value.
        /// </summary>
        public static bool LeftTriggerIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.LeftTrigger);
        }

        /// <summary>
        /// Down-edge of the left trigger flag on the single pad.
        /// </summary>
        public static bool LeftTriggerJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.LeftTrigger) &&
                    !SingleOldControllerState.IsButtonDown(Buttons.LeftTrigger);
        }

        #endregion

        #region Right Trigger

        public static bool RightTriggerIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.RightTrigger);
        }

        /// <summary>
        /// Down-edge of the right trigger flag on the single pad.
        /// </summary>
        public static bool RightTriggerJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.RightTrigger) &&
                !SingleOldControllerState.IsButtonDown(Buttons.RightTrigger);
        }

        #endregion

        #region DPad

        /// <summary>
        /// The D-pad level checks exist only for the single pad; the menu and board actions use the
        /// per-slot edge forms.
        /// </summary>
        public static bool DPadLeftIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadLeft);
        }

        public static bool DPadRightIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadRight);
        }

        public static bool DPadUpIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadUp);
        }

        public static bool DPadDownIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadDown);
        }

        /// <summary>
        /// Single-pad down-edge of D-pad left, compared with SingleOldControllerState.
        /// </summary>
        public static bool DPadLeftJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadLeft) &&
                    !SingleOldControllerState.IsButtonDown(Buttons.DPadLeft);
        }

        /// <summary>
        /// Per-slot down-edge of D-pad left, used by MenuLeft and BoardLeft.
        /// </summary>
        public static bool DPadLeftJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.DPadLeft) &&
                    !oldControllerStates[(int)index].IsButtonDown(Buttons.DPadLeft);
        }

        public static bool DPadRightJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadRight) &&
                !SingleOldControllerState.IsButtonDown(Buttons.DPadRight);
        }

        /// <summary>
        /// Per-slot down-edge of D-pad right, used by MenuRight and BoardRight.
        /// </summary>
        public static bool DPadRightJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.DPadRight) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.DPadRight);
        }

        public static bool DPadUpJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadUp) &&
                !SingleOldControllerState.IsButtonDown(Buttons.DPadUp);
        }

        /// <summary>
        /// Per-slot down-edge of D-pad up; MenuUp, and through it BoardUp, rely on it.
        /// </summary>
        public static bool DPadUpJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.DPadUp) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.DPadUp);
        }

        public static bool DPadDownJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.DPadDown) &&
                !SingleOldControllerState.IsButtonDown(Buttons.DPadDown);
        }

        /// <summary>
        /// Per-slot down-edge of D-pad down; MenuDown and BoardDown rely on it.
        /// </summary>
        public static bool DPadDownJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.DPadDown) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.DPadDown);
        }

        #endregion

        #region Thumbstick Navigation

        /// <summary>
        /// The thumbstick direction flags let a stick act as a digital direction. Through the edge
        /// forms, one push moves a menu or board cursor one step.
        /// </summary>
        public static bool LeftThumbstickDownIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.LeftThumbstickDown);
        }

        public static bool RightThumbstickDownIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.RightThumbstickDown);
        }

        public static bool LeftThumbstickUpIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.LeftThumbstickUp);
        }

        public static bool RightThumbstickUpIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.RightThumbstickUp);
        }

        public static bool LeftThumbstickRightIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.LeftThumbstickRight);
        }

        public static bool RightThumbstickRightIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.RightThumbstickRight);
        }

        public static bool LeftThumbstickLeftIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.LeftThumbstickLeft);
        }

        public static bool RightThumbstickLeftIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.RightThumbstickLeft);
        }

        /// <summary>
        /// LeftThumbstickDown is the only thumbstick direction with a single-pad JUSTPressed form.
        /// Every other direction has only the per-slot edge test.
        /// </summary>
        public static bool LeftThumbstickDownJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.LeftThumbstickDown) &&
                !SingleOldControllerState.IsButtonDown(Buttons.LeftThumbstickDown);
        }

        public static bool LeftThumbstickDownJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickDown) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.LeftThumbstickDown);
        }

        /// <summary>
        /// Down-edge of the right stick's down flag; MenuDown uses this stick, not the left one.
        /// </summary>
        public static bool RightThumbstickDownJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.RightThumbstickDown) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.RightThumbstickDown);
        }

        public static bool LeftThumbstickUpJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickUp) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.LeftThumbstickUp);
        }

        /// <summary>
        /// Down-edge of the right stick's up flag, used by MenuUp.
        /// </summary>
        public static bool RightThumbstickUpJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.RightThumbstickUp) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.RightThumbstickUp);
        }

        /// <summary>
        /// Down-edge of the left stick's right flag; only BoardRight uses the left stick for
        /// horizontal moves.
        /// </summary>
        public static bool LeftThumbstickRightJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickRight) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.LeftThumbstickRight);
        }

        public static bool RightThumbstickRightJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.RightThumbstickRight) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.RightThumbstickRight);
        }

        /// <summary>
        /// Down-edge of the left stick's left flag, used only by BoardLeft.
        /// </summary>
        public static bool LeftThumbstickLeftJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickLeft) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.LeftThumbstickLeft);
        }

        /// <summary>
        /// Down-edge of the right stick's left flag, used by both MenuLeft and BoardLeft.
        /// </summary>
        public static bool RightThumbstickLeftJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.RightThumbstickLeft) &&
                !oldControllerStates[(int)index].IsButtonDown(Buttons.RightThumbstickLeft);
        }

        #endregion

        #region Start Button
        /// <summary>
        /// Level check for Start on the single pad.
        /// </summary>
        public static bool StartButtonIsPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.Start);
        }

        /// <summary>
        /// Single-pad down-edge of Start, used by PauseGame.
        /// </summary>
        public static bool StartButtonJUSTPressed()
        {
            return GamePad.GetState(SinglePlayerIndex).IsButtonDown(Buttons.Start) &&
                         !SingleOldControllerState.IsButtonDown(Buttons.Start);
        }

        /// <summary>
        /// Per-slot down-edge of Start, used by Pause and AnyKeyWasJUSTPressed.
        /// </summary>
        public static bool StartButtonJUSTPressed(PlayerIndex index)
        {
            return GamePad.GetState(index).IsButtonDown(Buttons.Start) &&
                         !oldControllerStates[(int)index].IsButtonDown(Buttons.Start);
        }

        #endregion

        #endregion

        #region Keyboard Input Queries

        #region Enter Key

        /// <summary>
        /// Keyboard queries take no PlayerIndex. There is one keyboard, so every player's actions
        /// see the same keys.
        /// </summary>
        public static bool EnterKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Enter);
        }

        /// <summary>
        /// Down-edge of Enter: down now and up in the snapshot taken by the last Update.
        /// </summary>
        public static bool EnterKeyJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.Enter) &&
                !oldKeyboardState.IsKeyDown(Keys.Enter));
        }

        /// <summary>
        /// Down-edge of P, used by Pause.
        /// </summary>
        public static bool PKeyJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.P) &&
                !oldKeyboardState.IsKeyDown(Keys.P));
        }

        #endregion

        #region Escape Key

        public static bool EscapeKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Escape);
        }

        /// <summary>
        /// Down-edge of Escape, used by PauseGame and ExitMenu.
        /// </summary>
        public static bool EscapeKeyJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.Escape) &&
                !oldKeyboardState.IsKeyDown(Keys.Escape));
        }

        #endregion

        #region Arrow Keys

        /// <summary>
        /// Arrow key level checks drive continuous camera scrolling; the edge forms below drive
        /// one-step menu and board moves.
        /// </summary>
        public static bool RightArrowKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Right);
        }

        public static bool LeftArrowKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Left);
        }

        public static bool UpArrowKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Up);
        }

        public static bool DownArrowKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Down);
        }

        /// <summary>
        /// Down-edge of the Right arrow, for menu and board steps.
        /// </summary>
        public static bool RightArrowKeyJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.Right) &&
                !oldKeyboardState.IsKeyDown(Keys.Right));
        }

        public static bool LeftArrowKeyJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.Left) &&
                !oldKeyboardState.IsKeyDown(Keys.Left));
        }

        public static bool UpArrowKeyJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.Up) &&
                !oldKeyboardState.IsKeyDown(Keys.Up));
        }

        /// <summary>
        /// Down-edge of the Down arrow, for MenuDown.
        /// </summary>
        public static bool DownArrowKeyJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.Down) &&
                !oldKeyboardState.IsKeyDown(Keys.Down));
        }

        #endregion

        #region Space Bar

        public static bool SpaceBarIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Space);
        }

        /// <summary>
        /// Down-edge of the space bar against the keyboard snapshot.
        /// </summary>
        public static bool SpaceBarJUSTPressed()
        {
            return (Keyboard.GetState().IsKeyDown(Keys.Space) &&
                !oldKeyboardState.IsKeyDown(Keys.Space));
        }

        #endregion

        #region Back Space

        public static bool BackIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Back);
        }

        /// <summary>
        /// Down-edge of Backspace (Keys.Back) against the keyboard snapshot.
        /// </summary>
        public static bool BackJUSTPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.Back) &&
                !oldKeyboardState.IsKeyDown(Keys.Back);
        }

        #endregion

        #endregion

        #region Mouse Input Queries

        #region LeftMouse

        /// <summary>
        /// Level check despite the name: true on every frame the left button is held.
        /// </summary>
        public static bool LeftMouseClicked()
        {
            return (Mouse.GetState().LeftButton == ButtonState.Pressed);
        }

        /// <summary>
        /// Down-edge of the left button: pressed now and not pressed in the snapshot taken by the
        /// last Update.
        /// </summary>
        public static bool LeftMouseJUSTClicked()
        {
            return (Mouse.GetState().LeftButton == ButtonState.Pressed &&
                !(oldMouseState.LeftButton == ButtonState.Pressed));
        }

        #endregion

        #region RightMouse

        public static bool RightMouseClicked()
        {
            return (Mouse.GetState().RightButton == ButtonState.Pressed);
        }

        /// <summary>
        /// Down-edge of the right button against the mouse snapshot.
        /// </summary>
        public static bool RightMouseJUSTClicked()
        {
            return (Mouse.GetState().RightButton == ButtonState.Pressed &&
                !(oldMouseState.RightButton == ButtonState.Pressed));
        }

        #endregion

        /// <summary>
        /// Cursor position as reported by Mouse.GetState, which is read twice, once for each axis.
        /// </summary>
        public static Vector2 GetMousePosition()
        {
            return new Vector2(Mouse.GetState().X, Mouse.GetState().Y);
        }

        #endregion

        #region WASD Keys

        /// <summary>
        /// WASD level checks, read live with no snapshot comparison.
        /// </summary>
        public static bool WKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.W);
        }

        public static bool AKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.A);
        }

        public static bool SKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.S);
        }

        public static bool DKeyIsPressed()
        {
            return Keyboard.GetState().IsKeyDown(Keys.D);
        }

        #endregion



        #region Game Actions

        /// <summary>
        /// Held-input action. Under Xbox it is true while right-stick X exceeds 0.7, so 0.8 scrolls
        /// and 0.5 does not. Under PC it is true while the Right arrow is held, and under Both
        /// either input counts.
        /// </summary>
        public static bool CameraScrollRight(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(playerIndex).X > .7);

            else if (inputType == InputType.PC)
                return RightArrowKeyIsPressed();
            else
                return (GetRightThumbstick(playerIndex).X > .7 ||
                        RightArrowKeyIsPressed());
        }

        /// <summary>
        /// Mirror of CameraScrollRight: stick X must be below -0.7, so -0.9 scrolls and -0.6 does
        /// not.
        /// </summary>
        public static bool CameraScrollLeft(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(playerIndex).X < -.7);

            else if (inputType == InputType.PC)
                return LeftArrowKeyIsPressed();
            else
                return (GetRightThumbstick(playerIndex).X < -.7 ||
                        LeftArrowKeyIsPressed());
        }

        /// <summary>
        /// Stick Y above 0.7 means pushed upward, so 0.75 scrolls up and 0.7 exactly does not,
        /// because the test is strict.
        /// </summary>
        public static bool CameraScrollUp(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(playerIndex).Y > .7);

            else if (inputType == InputType.PC)
                return UpArrowKeyIsPressed();
            else
                return (GetRightThumbstick(playerIndex).Y > .7 ||
                        UpArrowKeyIsPressed());
        }

        /// <summary>
        /// Stick Y below -0.7 means pushed downward; the PC alternative is the held Down arrow.
        /// </summary>
        public static bool CameraScrollDown(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(playerIndex).Y < -.7);

            else if (inputType == InputType.PC)
                return DownArrowKeyIsPressed();
            else
                return (GetRightThumbstick(playerIndex).Y < -.7 ||
                        DownArrowKeyIsPressed());
        }

        /// <summary>
        /// Same rules as the indexed overload, but reading the SinglePlayerIndex pad instead of a
        /// given slot.
        /// </summary>
        public static bool CameraScrollRight()
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(SinglePlayerIndex).X > .7);

            else if (inputType == InputType.PC)
                return RightArrowKeyIsPressed();
            else
                return (GetRightThumbstick(SinglePlayerIndex).X > .7 ||
                        RightArrowKeyIsPressed());
        }

        public static bool CameraScrollLeft()
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(SinglePlayerIndex).X < -.7);

            else if (inputType == InputType.PC)
                return LeftArrowKeyIsPressed();
            else
                return (GetRightThumbstick(SinglePlayerIndex).X < -.7 ||
                        LeftArrowKeyIsPressed());
        }

        public static bool CameraScrollUp()
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(SinglePlayerIndex).Y > .7);

            else if (inputType == InputType.PC)
                return UpArrowKeyIsPressed();
            else
                return (GetRightThumbstick(SinglePlayerIndex).Y > .7 ||
                        UpArrowKeyIsPressed());
        }

        public static bool CameraScrollDown()
        {
            if (inputType == InputType.Xbox)
                return (GetRightThumbstick(SinglePlayerIndex).Y < -.7);

            else if (inputType == InputType.PC)
                return DownArrowKeyIsPressed();
            else
                return (GetRightThumbstick(SinglePlayerIndex).Y < -.7 ||
                        DownArrowKeyIsPressed());
        }

        /// <summary>
        /// Edge-triggered, so a held Start or Escape pauses once per press. It uses the single-pad
        /// Start edge, while Pause below takes a slot and uses P instead of Escape.
        /// </summary>
        public static bool PauseGame()
        {
            if (inputType == InputType.Xbox)
                return (StartButtonJUSTPressed());

            else if (inputType == InputType.PC)
                return (EscapeKeyJUSTPressed());
            else
                return (EscapeKeyJUSTPressed() ||
                        StartButtonJUSTPressed());
        }

        /// <summary>
        /// Single-pad right-shoulder edge, with no keyboard alternative and no inputType check.
        /// </summary>
        public static bool DisplayNodes()
        {
            return RightShoulderJUSTPressed();
        }

        /// <summary>
        /// Single-pad Y edge, with no keyboard alternative and no inputType check.
        /// </summary>
        public static bool ShowGrid()
        {
            return YButtonJUSTPressed();
        }

        /// <summary>
        /// True on a new press of A, X or Start on the given pad, or of any keyboard key. The
        /// keyboard part scans the keys down now and succeeds if any was up in the last snapshot.
        /// Example: Shift is held from the previous frame and Q is freshly pressed, so the result
        /// is true because of Q. It ignores inputType.
        /// </summary>
        public static bool AnyKeyWasJUSTPressed(PlayerIndex index)
        {
            return (AButtonJUSTPressed(index) ||
                    XButtonJUSTPressed(index) ||
                    StartButtonJUSTPressed(index) ||
                    System.Array.Exists(Keyboard.GetState().GetPressedKeys(), k => !oldKeyboardState.IsKeyDown(k)));
        }

        /// <summary>
        /// ORs the B edge, the Back edge and the Escape edge under every input type.
        /// </summary>
        public static bool ExitMenu(PlayerIndex playerIndex)
        {
            return (BButtonJUSTPressed(playerIndex) ||
                    BackButtonJUSTPressed(playerIndex) ||
                    EscapeKeyJUSTPressed());
        }

        /// <summary>
        /// Under Xbox, gamepad up comes from the D-pad or the right stick, not the left stick.
        /// </summary>
        public static bool MenuUp(PlayerIndex index)
        {
            if (inputType == InputType.Xbox)
                return (DPadUpJUSTPressed(index) ||
                        RightThumbstickUpJUSTPressed(index));

            else if (inputType == InputType.PC)
                return (UpArrowKeyJUSTPressed());

            // Reached only when inputType is neither Xbox nor PC, that is, Both.
            return (DPadUpJUSTPressed(index) ||
                    UpArrowKeyJUSTPressed() ||
                    RightThumbstickUpJUSTPressed(index));
        }

        /// <summary>
        /// Does not branch on inputType, so it always ORs the D-pad, Down arrow and right-stick
        /// down edges.
        /// </summary>
        public static bool MenuDown(PlayerIndex index)
        {
            return (DPadDownJUSTPressed(index) ||
                    DownArrowKeyJUSTPressed() ||
                    RightThumbstickDownJUSTPressed(index));
        }

        /// <summary>
        /// Under PC, any new key press, or a new A, X or Start press on the pad, advances, because
        /// AnyKeyWasJUSTPressed checks both devices.
        /// </summary>
        public static bool AdvanceFromSplash(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return AButtonJUSTPressed(playerIndex);

            else if (inputType == InputType.PC)
                return (AnyKeyWasJUSTPressed(playerIndex));
            else
                return (AButtonJUSTPressed(playerIndex) ||
                        AnyKeyWasJUSTPressed(playerIndex));

        }

        /// <summary>
        /// Confirms on the A edge or the Enter edge, depending on inputType, so holding the button
        /// confirms only once.
        /// </summary>
        public static bool MenuSelectionMade(PlayerIndex index)
        {
            if (inputType == InputType.Xbox)
                return (AButtonJUSTPressed(index));

            else if (inputType == InputType.PC)
                return (EnterKeyJUSTPressed());
            else
                return (AButtonJUSTPressed(index) ||
                        EnterKeyJUSTPressed());
        }

        /// <summary>
        /// Same mapping as MenuSelectionMade: A edge for Xbox, Enter edge for PC, and either for
        /// Both.
        /// </summary>
        public static bool DidReadyUp(PlayerIndex index)
        {
            if (inputType == InputType.Xbox)
                return (AButtonJUSTPressed(index));

            else if (inputType == InputType.PC)
                return (EnterKeyJUSTPressed());
            else
                return (AButtonJUSTPressed(index) ||
                        EnterKeyJUSTPressed());
        }

        /// <summary>
        /// Level checks, not edges: true on every frame that pad A or the keyboard A key is held.
        /// </summary>
        public static bool Level1Selected(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return AButtonIsPressed(playerIndex);

            else if (inputType == InputType.PC)
                return (Keyboard.GetState().IsKeyDown(Keys.A));
            else
                return (AButtonIsPressed(playerIndex) ||
                        Keyboard.GetState().IsKeyDown(Keys.A));
        }

        /// <summary>
        /// Level checks on pad X or the keyboard X key, true for as long as either is held.
        /// </summary>
        public static bool Level2Selected(PlayerIndex playerIndex)
        {

            if (inputType == InputType.Xbox)
                return XButtonIsPressed(playerIndex);

            else if (inputType == InputType.PC)
                return (Keyboard.GetState().IsKeyDown(Keys.X));
            else
                return (XButtonIsPressed(playerIndex) ||
                        Keyboard.GetState().IsKeyDown(Keys.X));
        }

        /// <summary>
        /// The gamepad side tests new presses of A, X or Y, while the keyboard side tests the A, X
        /// or Y keys being held. Under PC the result stays true for as long as one of those keys is
        /// down.
        /// </summary>
        public static bool AnyLevelSelected(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return (AButtonJUSTPressed(playerIndex) ||
                        XButtonJUSTPressed(playerIndex) ||
                        YButtonJUSTPressed(playerIndex));

            else if (inputType == InputType.PC)
                return (Keyboard.GetState().IsKeyDown(Keys.A) ||
                Keyboard.GetState().IsKeyDown(Keys.X) ||
                Keyboard.GetState().IsKeyDown(Keys.Y));
            else
                return (AButtonJUSTPressed(playerIndex) ||
                XButtonJUSTPressed(playerIndex) ||
                YButtonJUSTPressed(playerIndex) ||
                Keyboard.GetState().IsKeyDown(Keys.A) ||
                Keyboard.GetState().IsKeyDown(Keys.X) ||
                Keyboard.GetState().IsKeyDown(Keys.Y));
        }

        /// <summary>
        /// Gamepad-only A edge on the given slot, independent of inputType.
        /// </summary>
        public static bool KillAnimals(PlayerIndex playerIndex)
        {
            return AButtonJUSTPressed(playerIndex);
        }

        /// <summary>
        /// No inputType branch: the D-pad, the Right arrow and both sticks' right flags are ORed
        /// for every type.
        /// </summary>
        public static bool BoardRight(PlayerIndex playerIndex)
        {
            return (DPadRightJUSTPressed(playerIndex) ||
                    RightArrowKeyJUSTPressed() ||
                    LeftThumbstickRightJUSTPressed(playerIndex) ||
                    RightThumbstickRightJUSTPressed(playerIndex));
        }

        /// <summary>
        /// Branches like the menu methods but, unlike MenuLeft, also accepts the left stick.
        /// </summary>
        public static bool BoardLeft(PlayerIndex playerIndex)
        {
            if (inputType == InputType.Xbox)
                return (DPadLeftJUSTPressed(playerIndex) ||
                        LeftThumbstickLeftJUSTPressed(playerIndex) ||
                        RightThumbstickLeftJUSTPressed(playerIndex));

            else if (inputType == InputType.PC)
                return (LeftArrowKeyJUSTPressed());
            else 
                return (DPadLeftJUSTPressed(playerIndex) ||
                        LeftArrowKeyJUSTPressed() ||
                        LeftThumbstickLeftJUSTPressed(playerIndex) ||
                        RightThumbstickLeftJUSTPressed(playerIndex));
        }

        /// <summary>
        /// Delegates to MenuUp, so board and menu vertical moves share one mapping, and changing
        /// MenuUp changes both.
        /// </summary>
        public static bool BoardUp(PlayerIndex playerIndex)
        {
            return MenuUp(playerIndex);
        }

        /// <summary>
        /// Delegates to MenuDown, which ignores inputType.
        /// </summary>
        public static bool BoardDown(PlayerIndex playerIndex)
        {
            return MenuDown(playerIndex);
        }

        /// <summary>
        /// Under Xbox, only the D-pad and the right stick count. Under PC, only the Left arrow
        /// counts, and Both accepts all three.
        /// </summary>
        public static bool MenuLeft(PlayerIndex index)
        {
            if (inputType == InputType.Xbox)
                return (DPadLeftJUSTPressed(index) ||
                        RightThumbstickLeftJUSTPressed(index));

            else if (inputType == InputType.PC)
                return (LeftArrowKeyJUSTPressed());
            else
                return (DPadLeftJUSTPressed(index) ||
                        LeftArrowKeyJUSTPressed() ||
                        RightThumbstickLeftJUSTPressed(index));
        }

        /// <summary>
        /// Right-hand mirror of MenuLeft, using the D-pad, the right stick and the Right arrow.
        /// </summary>
        public static bool MenuRight(PlayerIndex index)
        {
            if (inputType == InputType.Xbox)
                return (DPadRightJUSTPressed(index) ||
                        RightThumbstickRightJUSTPressed(index));

            else if (inputType == InputType.PC)
                return (RightArrowKeyJUSTPressed());
            else
                return (DPadRightJUSTPressed(index) ||
                        RightArrowKeyJUSTPressed() ||
                        RightThumbstickRightJUSTPressed(index));
        }

        /// <summary>
        /// Level form of the selection input: true on every frame A or Enter is held.
        /// </summary>
        public static bool MenuSelectionButtonDown(PlayerIndex index)
        {
            if (inputType == InputType.Xbox)
                return (AButtonIsPressed(index));

            else if (inputType == InputType.PC)
                return (EnterKeyIsPressed());
            else
                return (AButtonIsPressed(index) ||
                        EnterKeyIsPressed());
        }

        /// <summary>
        /// Up-edge of A on the given slot: pressed in the snapshot and released now. Example: A is
        /// held on frame 1 and let go on frame 2, with Update between them, so it is true on frame
        /// 2 only. It has no keyboard counterpart.
        /// </summary>
        public static bool MenuSelectionReleased(PlayerIndex index)
        {
            return (oldControllerStates[(int)index].Buttons.A == ButtonState.Pressed &&
                    GamePad.GetState(index).Buttons.A == ButtonState.Released);
        }

        /// <summary>
        /// True while A was held at the last snapshot and is still held, so it is false on the
        /// first frame of a press.
        /// </summary>
        public static bool MenuSelectionStillPressed(PlayerIndex index)
        {
            return (oldControllerStates[(int)index].Buttons.A == ButtonState.Pressed &&
                    GamePad.GetState(index).Buttons.A == ButtonState.Pressed);
        }

        /// <summary>
        /// Same A-or-Enter edge mapping as MenuSelectionMade, selected by inputType.
        /// </summary>
        public static bool DidMovePiece(PlayerIndex index)
        {
            if (inputType == InputType.Xbox)
                return (AButtonJUSTPressed(index));

            else if (inputType == InputType.PC)
                return (EnterKeyJUSTPressed());
            else
                return (AButtonJUSTPressed(index) ||
                        EnterKeyJUSTPressed());
        }

        /// <summary>
        /// Ignores inputType: a Start edge on the given slot or a P edge on the keyboard pauses.
        /// </summary>
        public static bool Pause(PlayerIndex index)
        {
            return (StartButtonJUSTPressed(index) || PKeyJUSTPressed());
        }

        #endregion
    }
}
