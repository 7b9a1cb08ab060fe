/*
 * Runs a scripted, step-by-step tutorial game on top of Board. Initialize builds the checkerboard
 * of tiles, the piece arrangement, the AI and the statistics, and it must run before LoadContent,
 * which loads textures into those same objects. Each frame, Update moves the shared
 * Globals.tutorialState forward from turn counts, piece counts and victory checks, and plays each
 * narration clip once. It then hands off to the update routine for the current game type and can
 * snap the cursor between tiles on directional input. In early stages UpdateSinglePlayerGame and
 * MoveOnUserClick only accept one scripted piece and one scripted destination, and they force the
 * AI's replies. DrawTutorial reads the same state, plus the oneFlag, threeFlag and fourFlag set
 * during selection, to place a highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using LOA.ArtificialIntelligence;

namespace LOA
{
    /// <summary>
    /// Tutorial game mode: reuses Board's tiles, pieces, AI and statistics, but narrows which
    /// clicks count as moves depending on Globals.tutorialState.
    /// </summary>
    public class Tutorial : Board
    {
        ContentManager content;
        /// <summary>
        /// Marker texture that DrawTutorial places over the square the player should click next.
        /// </summary>
        protected Texture2D highlighted;
        /// <summary>
        /// One-shot guards for the narration clips: slots 1 to 9 belong to clips 1 to 9, and slot 0
        /// belongs to clip 10.
        /// </summary>
        bool[] played;
        /// <summary>
        /// True once the scripted piece has been selected in stage One or Two; DrawTutorial then
        /// moves the highlight from the piece to its destination.
        /// </summary>
        bool oneFlag;
        /// <summary>
        /// Same role as oneFlag, for the selection in stage Three.
        /// </summary>
        bool threeFlag;
        /// <summary>
        /// Same role as oneFlag, for the selection in stage Four.
        /// </summary>
        bool fourFlag;

        /// <summary>
        /// Leaves game, content and played unset, so Update cannot be used on an instance built
        /// this way.
        /// </summary>
        public Tutorial() /* Default constructor */
        {
        }
        /// <summary>
        /// Stores the game and resets the tutorial flags; Initialize and then LoadContent must
        /// still be called before Update or DrawTutorial.
        /// </summary>
        public Tutorial(Game game) /* Sets game appropriately */
        {
            this.game = game;
            content = game.Content;
            // Ten slots so that clips 1 to 9 use their own index and clip 10 can use index 0.
            played = new bool[10];
            oneFlag = false;
            threeFlag = false;
            fourFlag = false;
        }
        
        /* LOADCONTENT
         * Loads content appropriate to the Tutorial.
         */
        public override void LoadContent()
        {
            font = game.Content.Load<SpriteFont>("Fonts/soulmission20");

            // GameBoard and GamePieces come from Initialize, so calling this first would iterate
            // null collections.
            foreach (Tile tile in GameBoard)
            {
                tile.LoadContent();
            }

            foreach (Piece piece in GamePieces)
            {
                piece.LoadContent();
            }

            oil = game.Content.Load<Texture2D>("Textures/Game/boardOil");
            grid = game.Content.Load<Texture2D>("Textures/Game/grid");
            highlighted = game.Content.Load<Texture2D>("Textures/Tutorial/highlighted");

            // aiThinkingSprite is created in Initialize; this only loads its frames.
            aiThinkingSprite.Load(game.Content, Globals.AIThinkingSprite, 3, 12);

            random = new Random();

            // Four capture animations are built, and only the one picked by captureIndex is used.
            captureAnimations = new AnimatedTexture[4];

            for (int i = 0; i < 4; i++)
            {
                captureAnimations[i] =
                    new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            }

            captureAnimations[0].Load(game.Content, Globals.CaptureAnimationPrefix + "1", 16, 80);
            captureAnimations[1].Load(game.Content, Globals.CaptureAnimationPrefix + "2", 4, 80);
            captureAnimations[2].Load(game.Content, Globals.CaptureAnimationPrefix + "3", 20, 80);
            captureAnimations[3].Load(game.Content, Globals.CaptureAnimationPrefix + "4", 6, 80);

            // Next(0, 4) returns 0 to 3, which is always a valid index into the four-element
            // array.
            captureIndex = random.Next(0, 4);

            // statistics is constructed in Initialize; group counts are seeded from a char
            // snapshot of the starting board.
            statistics.LoadContent(game);
            statistics.UpdateGroupCounts(
                GetGameBoardAsCharArray());
        }

        /* INITIALIZE METHOD
         * Initialized some items specific to the game mode, such
         * as the AI.  It starts the gameboard off with an arrangement.
         */
        public override void Initialize()
        {
            // Sizes must be set first because each Tile position below is computed from
            // Globals.TileSize.
            SetGridAndTileSizes();

            GameBoard = new Tile[Globals.GridSize, Globals.GridSize];
            aiThinkingSprite = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);

            // Alternates colours to make a checkerboard. Tile [i, j] sits at x = i * TileSize and
            // y = j * TileSize, so i is the column. The flag flips after every tile and once more
            // at the end of each column. On an 8x8 grid, column 0 starts SaddleBrown, the eight
            // flips bring the flag back to false, and the extra flip makes column 1 start Tan.
            bool isBrown = false;
            for (int i = 0; i < Globals.GridSize; i++)
            {
                for (int j = 0; j < Globals.GridSize; j++)
                {
                    if (isBrown)
                        GameBoard[i, j] = new Tile(new Vector2(i * Globals.TileSize,
                            j * Globals.TileSize), Color.Tan, game);
                    else
                        GameBoard[i, j] = new Tile(new Vector2(i * Globals.TileSize,
                            j * Globals.TileSize), Color.SaddleBrown, game);
                    isBrown = !isBrown;
                }
                isBrown = !isBrown;
            }


            // Places the pieces for the chosen arrangement; an unlisted arrangement leaves
            // GamePieces unassigned here.
            switch (Globals.BoardArrangement)
            {
                case Globals.ArrangementType.Standard:
                    GamePieces = BoardConfiguration.Standard(GameBoard, game);
                    break;
                case Globals.ArrangementType.QuickPlay:
                    GamePieces = BoardConfiguration.QuickPlay(GameBoard, game);
                    break;
                case Globals.ArrangementType.ScrambledEggs:
                    GamePieces = BoardConfiguration.ScrambledEggs(GameBoard, game);
                    break;
                case Globals.ArrangementType.Parachute:
                    GamePieces = BoardConfiguration.Parachute(GameBoard, game);
                    break;
                default:
                    break;
            }

            // The AI only exists in single-player mode, where it plays the opponent and also
            // supplies hints.
            if (Globals.gameType == Globals.GameType.SinglePlayerLocal)
            {
                AI = new ArtificialIntelligence.AIManager(this);
            }

            // Starts with an empty move history; -1 marks the position before the first entry.
            AllMovesThisGame = new List<HistoricalMove>();
            CurrentMoveListLoc = -1;

            // Built here because LoadContent and Update both read statistics.
            statistics = new Statistics(this);
            UpdateStatistics(Color.White);

            playerTalked = false;
            TalkPlayerTimer = 10;
            alternateTalkPlayerMessage = true;

            // Puts the cursor at a fixed starting point for the tutorial.
            Mouse.SetPosition(200, 200);
        }

        /* UPDATE
         * Updates the tutorial, handling what to do on the basis of user inputs.
         */
        public override void Update(GameTime gameTime)
        {
            // Subtracts a fixed screen offset so Globals.MousePosition is in board coordinates
            // rather than window coordinates.
            MouseState newMouseState = Mouse.GetState();
            Globals.MousePosition = new Point(newMouseState.X - 128,
                newMouseState.Y - 72);

            foreach (Tile tile in GameBoard)
            {
                tile.Update();
            }

            /* Depending on the state of the tutorial, the tutorial will play the
             * corresponding audio and enable or disable unique features.
             */
            if (!played[1])
            {
                // The opening narration plays on the first Update; the played flag keeps it from
                // restarting every frame.
                Audio.PlayMusic("Sounds/Tutorial/Sound1");
                played[1] = true;
            }

            // Stage Two is entered when the player selects the scripted piece in
            // UpdateSinglePlayerGame; this only starts its clip.
            if (Globals.tutorialState == Globals.TutorialState.Two)
            {
                if (!played[2])
                {
                    Audio.PlayMusic("Sounds/Tutorial/Sound2");
                    played[2] = true;
                }
            }

            // Stages Three to Five follow the number of Black turns (2, 3 and 4). These checks run
            // in order each frame, so a later matching check overrides the state set by an earlier
            // one.
            if (statistics.NumberBlackTurns == 2)
            {
                Globals.tutorialState = Globals.TutorialState.Three;
                if (!played[3])
                {
                    Audio.PlayMusic("Sounds/Tutorial/Sound3");
                    played[3] = true;
                }
            }

            if (statistics.NumberBlackTurns == 3)
            {
                Globals.tutorialState = Globals.TutorialState.Four;
                if (!played[4])
                {
                    Audio.PlayMusic("Sounds/Tutorial/Sound4");
                    played[4] = true;
                }
            }

            if (statistics.NumberBlackTurns == 4)
            {
                Globals.tutorialState = Globals.TutorialState.Five;
                if (!played[5])
                {
                    Audio.PlayMusic("Sounds/Tutorial/Sound5");
                    played[5] = true;
                }
            }

            // Stage Six starts once White is down to 6 pieces.
            if (statistics.WhitePieceCount == 6)
            {
                Globals.tutorialState = Globals.TutorialState.Six;
                if (!played[6])
                {
                    Audio.PlayMusic("Sounds/Tutorial/Sound6");
                    played[6] = true;
                }
            }

            // Victory checks come after the turn-based checks, so a win overrides any stage set
            // above in the same frame. A Black win moves to stage Seven, plays its clip and
            // records the achievements, all guarded once by played[7].
            if (Globals.GameBoard.CheckForVictory() == Color.Black)
            {
                Globals.tutorialState = Globals.TutorialState.Seven;
                if (!played[7])
                {
                    Achievements.IncrementAchievement("Tutorial Completed!");
                    Achievements.IncrementAchievement("Tutorial Completed!");
                    Audio.PlayMusic("Sounds/Tutorial/Sound7");
                    played[7] = true;
                    Achievements.IncrementAchievement("Successful Tutorial!");
                    Achievements.IncrementAchievement("Successful Tutorial!");
                }
            }

            // A White win moves to stage Eight; the completion achievement is recorded, but not
            // the success one.
            if (Globals.GameBoard.CheckForVictory() == Color.White)
            {
                Globals.tutorialState = Globals.TutorialState.Eight;
                if (!played[8])
                {
                    Achievements.IncrementAchievement("Tutorial Completed!");
                    Achievements.IncrementAchievement("Tutorial Completed!");
                    Audio.PlayMusic("Sounds/Tutorial/Sound8");
                    played[8] = true;
                }
            }

            // Stage Nine applies while nobody has won, White does not have exactly 6 pieces, and
            // Black has taken 9 to 11 turns. For example, 10 turns gives Nine, while 12 turns
            // falls through to Ten below.
            if (Globals.GameBoard.CheckForVictory() != Color.White &&
                Globals.GameBoard.CheckForVictory() != Color.Black &&
                statistics.WhitePieceCount != 6 &&
                statistics.NumberBlackTurns > 8 &&
                statistics.NumberBlackTurns < 12)
            {
                Globals.tutorialState = Globals.TutorialState.Nine;
                if (!played[9])
                {
                    Audio.PlayMusic("Sounds/Tutorial/Sound9");
                    played[9] = true;
                }
            }

            if (Globals.GameBoard.CheckForVictory() != Color.White &&
                Globals.GameBoard.CheckForVictory() != Color.Black &&
                statistics.WhitePieceCount != 6 &&
                statistics.NumberBlackTurns >= 12)
            {
                // Stage Ten covers the same no-winner case from 12 Black turns on; its clip is
                // guarded by slot 0.
                Globals.tutorialState = Globals.TutorialState.Ten;
                if (!played[0])
                {
                    Audio.PlayMusic("Sounds/Tutorial/Sound10");
                    played[0] = true;
                }
            }

            // Only one of these three branches can match, because gameType holds a single value.
            if (Globals.gameState == Globals.GameState.Playing)
            {
                if (Globals.gameType == Globals.GameType.SinglePlayerLocal)
                {
                    UpdateSinglePlayerGame(newMouseState, gameTime);
                }

                if (Globals.gameType == Globals.GameType.TwoPlayerLocal)
                {
                    UpdateTwoPlayerLocalGame(newMouseState, gameTime);
                }

                if (Globals.gameType == Globals.GameType.Networked)
                {
                    UpdateNetworkedGame(newMouseState, gameTime);
                }
            }
            else /* if the game is done, display the win/lose screen animations */
            {
                // Once play has ended, only the end-of-game animations are updated.
                UpdateFinishedGame(gameTime);
            }

            // Saved for click edge detection next frame; MoveOnUserClick also overwrites it when
            // it runs.
            oldMouseState = newMouseState;

            // Offset between window coordinates and tile rectangles, used both to compare the
            // cursor against tiles and to warp it back to a tile centre.
            int X = 131;
            int Y = 75;

            // Moves to the right: finds the first tile whose left edge lies 0 to TileSize to the
            // right of the cursor and whose row band contains the cursor, then moves the cursor to
            // that tile's centre. For example, with the cursor at board x 100, a tile whose left
            // edge is at 150 gives 50 and is chosen if TileSize is at least 50.
            if (UserAction.BoardRight(Globals.player1.Index))
            {
                foreach (Tile ti in GameBoard)
                {
                    if (ti.Me.X - newMouseState.X + X <= Globals.TileSize &&
                        ti.Me.X - newMouseState.X + X >= 0 &&
                        newMouseState.Y - Y >= ti.Me.Top &&
                        newMouseState.Y - Y <= ti.Me.Bottom)
                    {
                        Mouse.SetPosition(ti.Me.Center.X + X, ti.Me.Center.Y + Y);
                        break;
                    }
                }
            }
            else if (UserAction.BoardLeft(Globals.player1.Index))
            {
                // Moves to the left: the tile's right edge must lie 0 to TileSize to the left of
                // the cursor, within the same row band.
                foreach (Tile ti in GameBoard)
                {
                    if (newMouseState.X - X - ti.Me.Right <= Globals.TileSize &&
                        newMouseState.X - X - ti.Me.Right >= 0 &&
                        newMouseState.Y - Y >= ti.Me.Top &&
                        newMouseState.Y - Y <= ti.Me.Bottom)
                    {
                        Mouse.SetPosition(ti.Me.Center.X + X, ti.Me.Center.Y + Y);
                        break;
                    }
                }
            }
            else if (UserAction.BoardDown(Globals.player1.Index))
            {
                // Moves down: the tile's top edge must lie 0 to TileSize below the cursor, within
                // the same column band.
                foreach (Tile ti in GameBoard)
                {
                    if (ti.Me.Top - newMouseState.Y + Y <= Globals.TileSize &&
                        ti.Me.Top - newMouseState.Y + Y >= 0 &&
                        newMouseState.X - X >= ti.Me.Left &&
                        newMouseState.X - X <= ti.Me.Right)
                    {
                        Mouse.SetPosition(ti.Me.Center.X + X, ti.Me.Center.Y + Y);
                        break;
                    }
                }
            }
            else if (UserAction.BoardUp(Globals.player1.Index))
            {
                // Moves up: the tile's bottom edge must lie 0 to TileSize above the cursor, within
                // the same column band.
                foreach (Tile ti in GameBoard)
                {
                    if (newMouseState.Y - Y - ti.Me.Bottom <= Globals.TileSize &&
                        newMouseState.Y - Y - ti.Me.Bottom >= 0 &&
                        newMouseState.X - X >= ti.Me.Left &&
                        newMouseState.X - X <= ti.Me.Right)
                    {
                        Mouse.SetPosition(ti.Me.Center.X + X, ti.Me.Center.Y + Y);
                        break;
                    }
                }
            }
        }

        /* UPDATESINGLEPLAYERGAME
         * Handles the updating of the single player game, determining
         * whether the AI should be queued to think or whether the AI is ready
         * to make a move.  Handles the logic on what to do if the user
         * selects a piece, etc.
         */
        protected override void UpdateSinglePlayerGame(MouseState newMouseState, GameTime gameTime)
        {
            // On the AI's turn, the AI works on its own thread; this frame either applies a
            // finished move or starts thinking.
            if (Globals.CurrentPlayer.IsAI)
            {
                if (AI != null)
                {
                    // In stages Two and Three, the computed move is replaced by a fixed start and
                    // end cell, so the opponent's reply matches the script.
                    if (AI.MoveIsReady)
                    {
                        if (Globals.tutorialState == Globals.TutorialState.Two)
                            AI.SetBestMove(new Vector2(2, 0), new Vector2(5, 3));
                        if (Globals.tutorialState == Globals.TutorialState.Three)
                            AI.SetBestMove(new Vector2(2, 7), new Vector2(0, 5));
                        // The move is applied with capture checks before the thread is stopped, so
                        // GetMove reads the finished result.
                        MovePieceCheckCapture(AI.GetMove());
                        StopAIThread();
                    }
                    else
                    {
                        // Only starts a new search when none is running; otherwise every frame
                        // would restart it.
                        if (!AI.Thinking)
                        {
                            AI.UpdateAIGameBoard(this);
                            StartAIThread();
                        }
                    }
                }
            }
            else
            {
                // On the human's turn with nothing selected, a click may select a piece; once a
                // piece is selected, clicks go to MoveOnUserClick instead.
                if (SelectedPiece == null)
                {
                    // Hints reuse the AI to search for the human's best move. When the move is
                    // ready, possibleMoves is reduced to the single target tile (matched by column
                    // = Me.X / TileSize and row = Me.Y / TileSize). The starting piece is marked
                    // selected so that the loop below adopts it as SelectedPiece.
                    if (GiveHint)
                    {
                        if (AI.MoveIsReady)
                        {
                            HintedMove = AI.GetMove();

                            if (possibleMoves == null)
                                possibleMoves = new List<Tile>();
                            else
                                possibleMoves.Clear();
                            foreach (Tile tile in GameBoard)
                            {
                                if (tile.Me.X / Globals.TileSize == HintedMove.endingPosition.X &&
                                    (tile.Me.Y / Globals.TileSize) == HintedMove.endingPosition.Y)
                                {
                                    possibleMoves.Add(tile);
                                    break;
                                }
                            }
                            StopAIThread();

                            foreach (Piece piece1 in GamePieces)
                            {
                                if (piece1.Me.X / Globals.TileSize == HintedMove.startingPosition.X &&
                                    (piece1.Me.Y / Globals.TileSize) == HintedMove.startingPosition.Y)
                                {
                                    piece1.IsSelected = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Keeps the hint search going until it has a move; until then the loop
                            // below can still select normally.
                            if (!AI.Thinking)
                            {
                                AI.UpdateAIGameBoard(this);
                                StartAIThread();
                            }
                        }
                    }
                    // Only the current player's pieces can be selected, and the tutorial stage
                    // decides which of them respond to a click.
                    foreach (Piece piece1 in GamePieces)
                    {
                        if (piece1.Color == Globals.CurrentPlayer.Color)
                        {
                            // In stages One and Two, a click (a fresh mouse press or the A button)
                            // selects a piece only if it is under the one-pixel cursor rectangle
                            // and also overlaps the fixed rectangle at (535, 225). Any other piece
                            // ignores the click.
                            if (((Globals.tutorialState == Globals.TutorialState.One) ||
                                (Globals.tutorialState == Globals.TutorialState.Two)))
                            {
                                if (((newMouseState.LeftButton == ButtonState.Pressed &&
                                    oldMouseState.LeftButton == ButtonState.Released) ||
                                    UserAction.AButtonJUSTPressed(Globals.player1.Index)))
                                {
                                    if ((piece1.Me).Intersects(new Rectangle(535, 225, 75, 75)) &&
                                        piece1.Me.Intersects(new Rectangle(newMouseState.X - 125,
                                        newMouseState.Y - 75, 1, 1)))
                                        piece1.IsSelected = true;
                                }
                                // Also reached when the hint code set IsSelected, in which case
                                // possibleMoves already holds the hint tile and is not recomputed.
                                // GetPossibleMoves takes the row (Y / TileSize) before the column.
                                // The break keeps SelectedPiece to a single piece.
                                if (piece1.IsSelected)
                                {
                                    SelectedPiece = piece1;
                                    if (!GiveHint)
                                        possibleMoves = GetPossibleMoves(
                                            piece1.Me.Y / Globals.TileSize, piece1.Me.X / Globals.TileSize,
                                            GetGameBoardAsCharArray());
                                    // Setting stage Two here is what triggers Sound2 on the next
                                    // Update.
                                    oneFlag = true;
                                    Globals.tutorialState = Globals.TutorialState.Two;
                                    DisplayPossibleMoves(possibleMoves);
                                    break;
                                }
                                else
                                    oneFlag = false;
                            }
                            else if (Globals.tutorialState == Globals.TutorialState.Three)
                            {
                                // Stage Three accepts only the piece overlapping the fixed
                                // rectangle at (535, 375).
                                if (((newMouseState.LeftButton == ButtonState.Pressed &&
                                    oldMouseState.LeftButton == ButtonState.Released) ||
                                    UserAction.AButtonJUSTPressed(Globals.player1.Index)))
                                {
                                    if (piece1.Me.Intersects(new Rectangle(newMouseState.X - 125,
                                        newMouseState.Y - 75, 1, 1)) &&
                                        (piece1.Me).Intersects(new Rectangle(535, 375, 75, 75)))
                                        piece1.IsSelected = true;
                                }
                                // Same adoption as in stage One; threeFlag moves the highlight to
                                // the destination square.
                                if (piece1.IsSelected)
                                {
                                    SelectedPiece = piece1;
                                    if (!GiveHint)
                                        possibleMoves = GetPossibleMoves(
                                            piece1.Me.Y / Globals.TileSize, piece1.Me.X / Globals.TileSize,
                                            GetGameBoardAsCharArray());
                                    threeFlag = true;
                                    DisplayPossibleMoves(possibleMoves);
                                    break;
                                }
                                else
                                    threeFlag = false;
                            }
                            else if (Globals.tutorialState == Globals.TutorialState.Four)
                            {
                                // Stage Four accepts only the piece overlapping the fixed
                                // rectangle at (535, 75).
                                if (((newMouseState.LeftButton == ButtonState.Pressed &&
                                    oldMouseState.LeftButton == ButtonState.Released) ||
                                    UserAction.AButtonJUSTPressed(Globals.player1.Index)))
                                {
                                    if (piece1.Me.Intersects(new Rectangle(newMouseState.X - 125,
                                        newMouseState.Y - 75, 1, 1)) &&
                                        (piece1.Me).Intersects(new Rectangle(535, 75, 75, 75)))
                                        piece1.IsSelected = true;
                                }
                                // Same adoption as in stage One; fourFlag moves the highlight to
                                // the destination square.
                                if (piece1.IsSelected)
                                {
                                    SelectedPiece = piece1;
                                    if (!GiveHint)
                                        possibleMoves = GetPossibleMoves(
                                            piece1.Me.Y / Globals.TileSize, piece1.Me.X / Globals.TileSize,
                                            GetGameBoardAsCharArray());
                                    fourFlag = true;
                                    DisplayPossibleMoves(possibleMoves);
                                    break;
                                }
                                else
                                    fourFlag = false;
                            }
                            else
                            {
                                // From stage Five on, any of the player's pieces under the cursor
                                // can be selected.
                                if (((newMouseState.LeftButton == ButtonState.Pressed &&
                                    oldMouseState.LeftButton == ButtonState.Released) ||
                                    UserAction.AButtonJUSTPressed(Globals.player1.Index)))
                                {
                                    if (piece1.Me.Intersects(new Rectangle(newMouseState.X - 125,
                                        newMouseState.Y - 75, 1, 1)))
                                        piece1.IsSelected = true;
                                }
                                if (piece1.IsSelected)
                                {
                                    SelectedPiece = piece1;
                                    if (!GiveHint)
                                        possibleMoves = GetPossibleMoves(
                                            piece1.Me.Y / Globals.TileSize, piece1.Me.X / Globals.TileSize,
                                            GetGameBoardAsCharArray());
                                    DisplayPossibleMoves(possibleMoves);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // possibleMoves is the list built when the piece was selected, or the single
                    // hint tile.
                    MoveOnUserClick(SelectedPiece, possibleMoves);
                }
            }

            // Every piece animates each frame, whoever's turn it is, each fed a fresh random
            // value.
            foreach (Piece piece in GamePieces)
            {
                piece.Update(gameTime, generator.NextDouble());
            }
        }

        /* MOVEONUSERCLICK METHOD
         * Determines whether a user has selected a valid position to move
         * to after selecting a piece already, then processes the appropriate
         * audio relevant to the capture that has occurred, if any.
         */
        protected override void MoveOnUserClick(Piece piece, List<Tile> possibleMoves)
        {
            // Reads the mouse again here. Because && binds tighter than ||, the test is a fresh
            // left-button press, or else the controller move action.
            MouseState state = Mouse.GetState();
            if (state.LeftButton == ButtonState.Pressed &&
                oldMouseState.LeftButton == ButtonState.Released ||
                UserAction.DidMovePiece(Globals.player1.Index))
            {
                // Each candidate tile must be under the cursor. Stages Two to Four also require it
                // to overlap a fixed scripted square: (375, 225) for Two and Three, and (300, 300)
                // for Four. Only the first tile that qualifies is used.
                foreach (Tile possibility in possibleMoves)
                {
                    if (Globals.tutorialState == Globals.TutorialState.Two)
                    {
                        if (possibility.Me.Intersects(new Rectangle(
                            state.X - 125, state.Y - 75, 1, 1)) &&
                            possibility.Me.Intersects(new Rectangle(
                            375, 225, 75, 75)))
                        {
                            // If an enemy piece holds the destination, it is captured. It is
                            // recorded as JustRemovedThisPiece and removed, and a sound is chosen
                            // by the mover's colour from three variants via index % 3. The break
                            // right after Remove means the foreach never advances over the changed
                            // list.
                            foreach (Piece trial in GamePieces)
                            {
                                if (trial.HoldingTile == possibility)
                                {
                                    JustRemovedThisPiece = trial;
                                    GamePieces.Remove(trial);
                                    
                                    if (piece.Color == Color.Black)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Good[index % 3]);
                                    }
                                    else if (piece.Color == Color.White)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Explosion[index % 3]);
                                    }
                                    
                                    break;
                                }
                            }
                            // The move itself skips the capture checks that the AI path uses.
                            MovePieceNoChecks(SelectedPiece, possibility);
                            break;
                        }
                    }
                    else if (Globals.tutorialState == Globals.TutorialState.Three)
                    {
                        if (possibility.Me.Intersects(new Rectangle(
                            state.X - 125, state.Y - 75, 1, 1)) &&
                            possibility.Me.Intersects(new Rectangle(
                                375, 225, 75, 75)))
                        {
                            // Capture handling identical to stage Two.
                            foreach (Piece trial in GamePieces)
                            {
                                if (trial.HoldingTile == possibility)
                                {
                                    JustRemovedThisPiece = trial;
                                    GamePieces.Remove(trial);

                                    if (piece.Color == Color.Black)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Good[index % 3]);
                                    }
                                    else if (piece.Color == Color.White)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Explosion[index % 3]);
                                    }

                                    break;
                                }
                            }
                            MovePieceNoChecks(SelectedPiece, possibility);
                            break;
                        }
                    }
                    else if (Globals.tutorialState == Globals.TutorialState.Four)
                    {
                        if (possibility.Me.Intersects(new Rectangle(
                            state.X - 125, state.Y - 75, 1, 1)) &&
                            possibility.Me.Intersects(new Rectangle(
                                300, 300, 75, 75)))
                        {
                            // Capture handling identical to stage Two, for the stage Four
                            // destination.
                            foreach (Piece trial in GamePieces)
                            {
                                if (trial.HoldingTile == possibility)
                                {
                                    JustRemovedThisPiece = trial;
                                    GamePieces.Remove(trial);

                                    if (piece.Color == Color.Black)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Good[index % 3]);
                                    }
                                    else if (piece.Color == Color.White)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Explosion[index % 3]);
                                    }

                                    break;
                                }
                            }
                            MovePieceNoChecks(SelectedPiece, possibility);
                            break;
                        }
                    }
                    else
                    {
                        // Outside the scripted stages, any candidate tile under the cursor is
                        // accepted.
                        if (possibility.Me.Intersects(new Rectangle(
                            state.X - 125, state.Y - 75, 1, 1)) &&
                            Globals.tutorialState != Globals.TutorialState.Two)
                        {
                            // Capture handling identical to stage Two.
                            foreach (Piece trial in GamePieces)
                            {
                                if (trial.HoldingTile == possibility)
                                {
                                    JustRemovedThisPiece = trial;
                                    GamePieces.Remove(trial);

                                    if (piece.Color == Color.Black)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Good[index % 3]);
                                    }
                                    else if (piece.Color == Color.White)
                                    {
                                        Random ran = new Random();
                                        int index = ran.Next();
                                        Audio.PlaySound(Globals.Explosion[index % 3]);
                                    }

                                    break;
                                }
                            }
                            MovePieceNoChecks(SelectedPiece, possibility);
                            break;
                        }
                    }
                }

                // Runs after any qualifying click, even one that hit no valid tile, so a wrong
                // click drops the selection, clears the highlighted moves and cancels the hint.
                SelectedPiece.IsSelected = false;
                SelectedPiece = null;
                UndisplayPossibleMoves(possibleMoves);
                possibleMoves = new List<Tile>();
                GiveHint = false;
            }
            // Stored so the next frame sees the button as already held and does not count it as a
            // new click.
            oldMouseState = state;
        }

        /* DraW
         * Draws the appropriate content on the basis of what the current
         * tutorial phase is.
         */
        public void DrawTutorial(SpriteBatch spriteBatch)
        {
            // Title placed at x = 640 - (width - 70) and drawn at 1.5x scale. For example, a
            // measured width of 300 gives x = 410.
            spriteBatch.DrawString(font, "Fun In The Gulf Tutorial!",
                new Vector2(640 - (font.MeasureString(
                "Fun In The Gulf Tutorial!").X - 70), 50), Color.White,
                0f, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0f);
            // In stages One to Four, the highlight marks the piece to pick until the matching flag
            // is set, then moves to the square to move it to. Later stages draw only the title.
            switch (Globals.tutorialState)
            {
                case Globals.TutorialState.One:
                    spriteBatch.Draw(highlighted, new Vector2(655, 300),
                        Color.White);
                    break;
                case Globals.TutorialState.Two:
                    if (!oneFlag)
                        spriteBatch.Draw(highlighted, new Vector2(655, 300),
                            Color.White);
                    if (oneFlag)
                        spriteBatch.Draw(highlighted, new Vector2(505, 300),
                            Color.White);
                    break;
                case Globals.TutorialState.Three:
                    if (!threeFlag)
                        spriteBatch.Draw(highlighted, new Vector2(655, 450),
                            Color.White);
                    if (threeFlag)
                        spriteBatch.Draw(highlighted, new Vector2(505, 300),
                            Color.White);
                    break;
                case Globals.TutorialState.Four:
                    if (!fourFlag)
                        spriteBatch.Draw(highlighted, new Vector2(655, 150),
                            Color.White);
                    if (fourFlag)
                        spriteBatch.Draw(highlighted, new Vector2(430, 375),
                            Color.White);
                    break;
                case Globals.TutorialState.Five:// Do nothing
                    break;
                case Globals.TutorialState.Six:// Do nothing
                    break;
                case Globals.TutorialState.Seven:// Do nothing
                    break;
                case Globals.TutorialState.Eight:// Do nothing
                    break;
                case Globals.TutorialState.Nine:// Do nothing
                    break;
                case Globals.TutorialState.Ten:// Do nothing
                    break;
            }
        }
    }
}
