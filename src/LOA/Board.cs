/*
 * Holds a Lines of Action game: the grid of tiles, the list of pieces, whose turn it is and what
 * has been played. Update runs each frame and hands the turn, according to Globals.gameType, to
 * mouse or pad clicks, to the AIManager on a background thread, or to the network session. Every
 * move goes through Capture and then MovePieceNoChecks, which records it in the undo history,
 * updates Statistics and starts the piece moving. Tiles are indexed GameBoard[x, y] and Move
 * points are (column, row), while the char arrays handed to the rules and engines are [row,
 * column].
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using ArtificialIntelligence;

namespace LOA
{
    /// <summary>
    /// The Lines of Action board: its tiles and pieces, the rules, the turns of
    /// the players (mouse, pad, computer or network) and the history of the game.
    /// </summary>
    public class Board
    {
        #region Fields
        protected Game game;
        protected SpriteFont font;
        protected Texture2D oil;
        protected Texture2D grid;
        protected AnimatedTexture aiThinkingSprite;
        protected AnimatedTexture[] captureAnimations;
        protected int captureIndex;
        /// <summary>
        /// Used for speech bubbles, capture animations, capture sounds and Shuffle; generator only
        /// feeds the pieces' per-frame Update.
        /// </summary>
        protected Random random = new Random();
        protected Random generator = new Random();
        protected Statistics statistics;

        /// <summary>
        /// Indexed [column, row]: tile [i, j] is drawn at (i, j) times TileSize.
        /// </summary>
        protected Tile[,] GameBoard;
        protected List<Piece> GamePieces;
        protected ArtificialIntelligence.AIManager AI;
        /// <summary>
        /// Moves played so far. CurrentMoveListLoc is the index of the last move in effect, or -1
        /// when there is none; entries after it are moves undone but still redoable.
        /// </summary>
        protected List<HistoricalMove> AllMovesThisGame;
        protected int CurrentMoveListLoc;

        protected bool playerTalked;
        /// <summary>
        /// Seconds left before a piece speaks; each move resets it to 10. playerTalked limits it to
        /// one bubble per wait.
        /// </summary>
        protected double TalkPlayerTimer;
        /// <summary>
        /// Flips after each bubble, so the speaker alternates between the current player's pieces
        /// and the other side's.
        /// </summary>
        protected bool alternateTalkPlayerMessage;

        protected MouseState oldMouseState;
        protected Piece SelectedPiece;
        /// <summary>
        /// Set by Capture and read by the MovePieceNoChecks call right after it, which stores it in
        /// the history and clears it.
        /// </summary>
        protected Piece JustRemovedThisPiece;
        protected List<Tile> possibleMoves;
        protected Move HintedMove;
        public bool GiveHint;

        Vector2 captureAt;
        /// <summary>
        /// Draw shows the capture animation at captureAt for one second after this time.
        /// </summary>
        DateTime captureStarted;
        #endregion

        public Board()
        {
        }

        public Board(Game game)
        {
            this.game = game;
        }

        #region Properties
        /// <summary>
        /// Set true by MovePieceNoChecks; the networked update sends the last move while it is
        /// true.
        /// </summary>
        public bool PlayerMadeMove { get; set; }

        public int WhiteCount
        {
            get { return CountPieces(Color.White); }
        }

        public int BlackCount
        {
            get { return CountPieces(Color.Black); }
        }

        public int TotalTurnCount
        {
            get { return statistics.NumberWhiteTurns + statistics.NumberBlackTurns; }
        }

        public bool CanUndo
        {
            // Undo takes back two moves, so at least two must be in effect, which means index 1 or
            // more.
            get { return CurrentMoveListLoc >= 1; }
        }

        public bool CanRedo
        {
            // Redo replays two moves, so two must follow the current one. Example: 4 recorded
            // moves at index 1 gives 3 < 4, so true.
            get { return CurrentMoveListLoc + 2 < AllMovesThisGame.Count; }
        }
        #endregion

        #region Setup
        public virtual void Initialize()
        {
            // Must run first: the tile array and every tile position depend on GridSize and
            // TileSize.
            SetGridAndTileSizes();

            GameBoard = new Tile[Globals.GridSize, Globals.GridSize];
            aiThinkingSprite = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);

            for (int i = 0; i < Globals.GridSize; i++)
                for (int j = 0; j < Globals.GridSize; j++)
                    GameBoard[i, j] = new Tile(new Vector2(i * Globals.TileSize, j * Globals.TileSize),
                        (i + j) % 2 == 0 ? Color.SaddleBrown : Color.Tan, game);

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
            }

            // A networked game has no computer player; IsAiThinking and StopAIThread allow for AI
            // being null.
            if (Globals.gameType != Globals.GameType.Networked)
                AI = new ArtificialIntelligence.AIManager(this);

            AllMovesThisGame = new List<HistoricalMove>();
            // With an empty history, both CanUndo and CanRedo are false.
            CurrentMoveListLoc = -1;

            // Statistics must exist before UpdateStatistics feeds it.
            statistics = new Statistics(this);
            UpdateStatistics(Color.White);

            playerTalked = false;
            TalkPlayerTimer = 10;
            alternateTalkPlayerMessage = true;
        }

        public virtual void LoadContent()
        {
            foreach (Tile tile in GameBoard)
                tile.LoadContent();
            foreach (Piece piece in GamePieces)
                piece.LoadContent();

            aiThinkingSprite.Load(game.Content, Globals.AIThinkingSprite, 3, 12);

            captureAnimations = new AnimatedTexture[4];
            // Frame counts of the four capture animations, loaded as CaptureAnimationPrefix
            // followed by 1 to 4; Draw picks one by captureIndex.
            int[] frames = { 16, 4, 20, 6 };
            for (int i = 0; i < 4; i++)
            {
                captureAnimations[i] = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
                captureAnimations[i].Load(game.Content, Globals.CaptureAnimationPrefix + (i + 1), frames[i], 80);
            }

            statistics.LoadContent(game);
        }

        protected void SetGridAndTileSizes()
        {
            Globals.GridSize = (int)Globals.gridType;
            // Integer division: any remainder of BoardPixels is left outside the grid.
            Globals.TileSize = Globals.BoardPixels / Globals.GridSize;
        }
        #endregion

        #region Update
        public virtual void Update(GameTime gameTime)
        {
            MouseState newMouseState = Mouse.GetState();
            // Converts screen to board coordinates; MoveCursorWithPad adds the same 131 and 75
            // back.
            Globals.MousePosition = new Point(newMouseState.X - 131, newMouseState.Y - 75);

            if (Globals.gameState == Globals.GameState.Playing)
            {
                switch (Globals.gameType)
                {
                    case Globals.GameType.SinglePlayerLocal:
                        UpdateSinglePlayerGame(newMouseState, gameTime);
                        break;
                    case Globals.GameType.TwoPlayerLocal:
                        UpdateTwoPlayerLocalGame(newMouseState, gameTime);
                        break;
                    case Globals.GameType.Networked:
                        UpdateNetworkedGame(newMouseState, gameTime);
                        break;
                }

                TalkPlayerTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                // After 10 seconds without a move, one random piece gets a speech bubble, and only
                // one until the next move.
                if (TalkPlayerTimer <= 0 && !playerTalked)
                {
                    List<Piece> talkers = new List<Piece>();
                    foreach (Piece piece in GamePieces)
                        if ((piece.Color == Globals.CurrentPlayer.Color) == alternateTalkPlayerMessage)
                            talkers.Add(piece);
                    Piece talker = talkers[random.Next(talkers.Count)];
                    talker.bubble = new SpeechBubble(game, talker.HoldingTile.Position);
                    alternateTalkPlayerMessage = !alternateTalkPlayerMessage;
                    playerTalked = true;
                }
            }
            else
            {
                UpdateFinishedGame(gameTime);
            }

            // Saved after the turn logic, so a click counts only on the frame the button goes from
            // released to pressed.
            oldMouseState = newMouseState;
            MoveCursorWithPad();

            foreach (Piece piece in GamePieces)
                piece.Update(gameTime, generator.NextDouble());
        }

        protected virtual void UpdateSinglePlayerGame(MouseState newMouseState, GameTime gameTime)
        {
            if (Globals.CurrentPlayer.IsAI)
            {
                // Polled each frame: play the finished move and stop the search, or start a search
                // if none is running.
                if (AI.MoveIsReady)
                {
                    MovePieceCheckCapture(AI.GetMove());
                    StopAIThread();
                }
                else if (!AI.Thinking)
                {
                    AI.UpdateAIGameBoard(this);
                    StartAIThread();
                }
            }
            else
            {
                UpdateTwoPlayerLocalGame(newMouseState, gameTime);
            }
        }

        /* A person's turn: a click selects one of the current player's pieces and
         * shows where it may go, the next click moves it there or drops it. */
        protected virtual void UpdateTwoPlayerLocalGame(MouseState newMouseState, GameTime gameTime)
        {
            if (SelectedPiece != null)
            {
                MoveOnUserClick(SelectedPiece, possibleMoves);
            }
            else if (GiveHint)
            {
                // The hint reuses the selection path: the hinted piece is selected with only its
                // target shown, so the next click goes through MoveOnUserClick like a normal move.
                if (AI.MoveIsReady)
                {
                    HintedMove = AI.GetMove();
                    StopAIThread();
                    SelectedPiece = PieceAt(HintedMove.startingPosition);
                    SelectedPiece.IsSelected = true;
                    possibleMoves = new List<Tile> { TileAt(HintedMove.endingPosition) };
                    DisplayPossibleMoves(possibleMoves);
                }
                else if (!AI.Thinking)
                {
                    AI.UpdateAIGameBoard(this);
                    StartAIThread();
                }
            }
            else if (newMouseState.LeftButton == ButtonState.Pressed &&
                oldMouseState.LeftButton == ButtonState.Released ||
                UserAction.AButtonJUSTPressed(Globals.player1.Index))
            {
                // Only a piece of the player to move that is under the cursor can be selected; the
                // first match ends the search.
                foreach (Piece piece in GamePieces)
                {
                    if (piece.Color == Globals.CurrentPlayer.Color && piece.Me.Contains(Globals.MousePosition))
                    {
                        SelectedPiece = piece;
                        piece.IsSelected = true;
                        // Converts the pixel rectangle to [row, column]: Me.Y gives the row and
                        // Me.X the column.
                        possibleMoves = GetPossibleMoves(piece.Me.Y / Globals.TileSize,
                            piece.Me.X / Globals.TileSize, GetGameBoardAsCharArray());
                        DisplayPossibleMoves(possibleMoves);
                        break;
                    }
                }
            }
        }

        /* On this side's turn the move made here is sent to the other side;
         * on the other side's turn its move is read and played here. */
        protected virtual void UpdateNetworkedGame(MouseState newMouseState, GameTime gameTime)
        {
            if (Globals.networkSession == null)
                return;

            LocalNetworkGamer gamer = Globals.networkSession.LocalGamers[0];
            if (Globals.CurrentPlayer.Color == Globals.myColor)
            {
                UpdateTwoPlayerLocalGame(newMouseState, gameTime);
                // The last move in effect is the one just made here.
                if (PlayerMadeMove)
                {
                    Move move = AllMovesThisGame[CurrentMoveListLoc].move;
                    // Sends the message type, then four ints; the receiving branch reads them back
                    // in the same order.
                    Globals.packetWriter.Write((int)Globals.MessageType.move);
                    Globals.packetWriter.Write(move.startingPosition.X);
                    Globals.packetWriter.Write(move.startingPosition.Y);
                    Globals.packetWriter.Write(move.endingPosition.X);
                    Globals.packetWriter.Write(move.endingPosition.Y);
                    gamer.SendData(Globals.packetWriter, SendDataOptions.ReliableInOrder);
                }
            }
            else
            {
                // Reads packets until one move is played, since MovePieceCheckCapture sets
                // PlayerMadeMove. Packets from a local gamer are skipped without reading their
                // type; other message types are read but ignored.
                while (gamer.IsDataAvailable && !PlayerMadeMove)
                {
                    NetworkGamer sender;
                    gamer.ReceiveData(Globals.packetReader, out sender);
                    if (!sender.IsLocal &&
                        (Globals.MessageType)Globals.packetReader.ReadInt32() == Globals.MessageType.move)
                    {
                        Point start = new Point(Globals.packetReader.ReadInt32(), Globals.packetReader.ReadInt32());
                        Point end = new Point(Globals.packetReader.ReadInt32(), Globals.packetReader.ReadInt32());
                        MovePieceCheckCapture(new Move(start, end));
                    }
                }
            }
        }

        /* The winner's pieces cheer once the game is over. */
        protected virtual void UpdateFinishedGame(GameTime gameTime)
        {
            // Here playerTalked acts as a once-only flag, so the bubbles are made on the first
            // finished frame only.
            if (playerTalked)
                return;

            Color? winner = CheckForVictory();
            foreach (Piece piece in GamePieces)
                if (piece.Color == winner)
                    piece.bubble = new SpeechBubble(game, piece.HoldingTile.Position);
            playerTalked = true;
        }

        protected virtual void MoveOnUserClick(Piece piece, List<Tile> possibleMoves)
        {
            MouseState state = Mouse.GetState();
            // Any fresh click or pad press ends the selection. The piece moves only if the cursor
            // is on one of the possible tiles; otherwise it is just dropped.
            if (state.LeftButton == ButtonState.Pressed &&
                oldMouseState.LeftButton == ButtonState.Released ||
                UserAction.DidMovePiece(Globals.player1.Index))
            {
                foreach (Tile target in possibleMoves)
                {
                    if (target.Me.Contains(Globals.MousePosition))
                    {
                        // Capture runs first so that JustRemovedThisPiece is set when
                        // MovePieceNoChecks records the move.
                        Capture(piece, target);
                        MovePieceNoChecks(piece, target);
                        break;
                    }
                }

                piece.IsSelected = false;
                SelectedPiece = null;
                UndisplayPossibleMoves(possibleMoves);
                // A hint ends with the first click, whether or not it was followed.
                GiveHint = false;
            }
            oldMouseState = state;
        }

        /* The pad's stick and d-pad move the cursor one tile at a time. */
        private void MoveCursorWithPad()
        {
            Point step = Point.Zero;
            // Takes one direction per frame, in the order right, left, down, up.
            if (UserAction.BoardRight(Globals.player1.Index))
                step.X = 1;
            else if (UserAction.BoardLeft(Globals.player1.Index))
                step.X = -1;
            else if (UserAction.BoardDown(Globals.player1.Index))
                step.Y = 1;
            else if (UserAction.BoardUp(Globals.player1.Index))
                step.Y = -1;
            else
                return;

            // GameBoard is [x, y] like MousePosition; Clamp keeps the cursor on the board at the
            // edges.
            Tile tile = GameBoard[
                MathHelper.Clamp(Globals.MousePosition.X / Globals.TileSize + step.X, 0, Globals.GridSize - 1),
                MathHelper.Clamp(Globals.MousePosition.Y / Globals.TileSize + step.Y, 0, Globals.GridSize - 1)];
            Mouse.SetPosition(tile.Me.Center.X + 131, tile.Me.Center.Y + 75);
        }
        #endregion

        #region Rules
        /* [row, column] of 'W', 'B' or ' ' */
        public char[,] GetGameBoardAsCharArray()
        {
            char[,] piecePlacement = new char[Globals.GridSize, Globals.GridSize];
            for (int i = 0; i < Globals.GridSize; i++)
                for (int j = 0; j < Globals.GridSize; j++)
                    piecePlacement[i, j] = ' ';

            foreach (Piece piece in GamePieces)
                piecePlacement[piece.Me.Y / Globals.TileSize, piece.Me.X / Globals.TileSize] =
                    piece.Color == Color.White ? 'W' : 'B';
            return piecePlacement;
        }

        /* A piece moves along a line exactly as many squares as there are pieces on
         * that line, over its own pieces but not the opponent's, onto an empty square
         * or an opponent's piece. */
        public List<Tile> GetPossibleMoves(int row, int col, char[,] piecePlacement)
        {
            List<Tile> moves = new List<Tile>();
            // The generator's tiles are mapped back to this board's own Tile objects by position,
            // so callers can mark them as move locations.
            foreach (Tile square in MoveGeneration.GetPossibleMoves(row, col, piecePlacement, new LookupTable(piecePlacement)))
                moves.Add(GameBoard[(int)square.Position.X / Globals.TileSize, (int)square.Position.Y / Globals.TileSize]);
            return moves;
        }

        public bool MoveIsCapture(Move move, char[,] piecePlacement)
        {
            // Move points are (column, row), hence [Y, X]. A capture is a target square holding
            // the other letter: 'W' onto 'B' is one, while 'W' onto ' ' or 'W' is not.
            char target = piecePlacement[move.endingPosition.Y, move.endingPosition.X];
            return target != ' ' && target != piecePlacement[move.startingPosition.Y, move.startingPosition.X];
        }

        public Color? CheckForVictory()
        {
            return CheckForVictory(GetGameBoardAsCharArray());
        }

        /* A side wins when all its pieces form one group; if a move joins both,
         * the side that moved wins. */
        public Color? CheckForVictory(char[,] piecePlacement)
        {
            // A separate Statistics, used here only for its group counts.
            Statistics groups = new Statistics(this);
            groups.UpdateGroupCounts(piecePlacement);
            bool black = groups.BlackPieceGroupCount == 1;
            bool white = groups.WhitePieceGroupCount == 1;

            if (black && white)
                return Globals.CurrentPlayer.Color;
            if (black)
                return Color.Black;
            if (white)
                return Color.White;
            return null;
        }

        public int NumberTurnsTaken(Color color)
        {
            // Any colour other than White reads Black's count.
            return color == Color.White ? statistics.NumberWhiteTurns : statistics.NumberBlackTurns;
        }
        #endregion

        #region Moves
        public void MovePieceCheckCapture(Move move)
        {
            // Used for computer and network moves; the move is played as given, without checking
            // it against GetPossibleMoves.
            Piece piece = PieceAt(move.startingPosition);
            Tile tile = TileAt(move.endingPosition);
            Capture(piece, tile);
            MovePieceNoChecks(piece, tile);
        }

        /* Moves the piece; a piece it took is in JustRemovedThisPiece. */
        protected void MovePieceNoChecks(Piece piece, Tile tile)
        {
            // Built as (column, row) points from the piece's tile before BeginMove moves it.
            Move move = new Move(new Point(piece.Me.X / Globals.TileSize, piece.Me.Y / Globals.TileSize),
                new Point(tile.Me.X / Globals.TileSize, tile.Me.Y / Globals.TileSize));

            // A new move drops any undone moves after the current one. Example: with 6 recorded at
            // index 3, entries 4 and 5 go and the new move becomes index 4.
            AllMovesThisGame.RemoveRange(CurrentMoveListLoc + 1, AllMovesThisGame.Count - CurrentMoveListLoc - 1);
            AllMovesThisGame.Add(new HistoricalMove(move, JustRemovedThisPiece));
            CurrentMoveListLoc++;

            if (JustRemovedThisPiece != null)
            {
                // Picks one of the four capture animations, shown at the target square.
                captureIndex = random.Next(0, 4);
                captureAt = tile.Position;
                captureStarted = DateTime.Now;
            }
            // Cleared so the next move does not record this capture again.
            JustRemovedThisPiece = null;

            piece.BeginMove(tile);
            // Ends the turn of the colour that just moved, then restarts the talk timer and flags
            // the move for networked play.
            UpdateStatistics(piece.Color);
            TalkPlayerTimer = 10;
            playerTalked = false;
            PlayerMadeMove = true;
        }

        private void Capture(Piece mover, Tile tile)
        {
            Piece captured = PieceOn(tile);
            if (captured == null)
                return;

            JustRemovedThisPiece = captured;
            GamePieces.Remove(captured);
            // The sound depends on whether player1 is the one capturing; each case picks one of
            // three clips.
            if (mover.Color == Globals.player1.Color)
                Audio.PlaySound(Globals.Good[random.Next(3)]);
            else
                Audio.PlaySound(Globals.Explosion[random.Next(3)]);
        }

        /* Takes back the last move of each side. */
        public void Undo()
        {
            // Needs CurrentMoveListLoc >= 1 (CanUndo). Moves are taken back newest first: the
            // piece on each move's end tile is sent back to its start.
            for (int i = 0; i < 2; i++)
            {
                HistoricalMove last = AllMovesThisGame[CurrentMoveListLoc--];
                Tile end = TileAt(last.move.endingPosition);
                PieceAt(last.move.endingPosition).BeginMove(TileAt(last.move.startingPosition));
                // The captured piece is put back on the end tile only after PieceAt has found the
                // mover there.
                if (last.capturedPiece != null)
                {
                    last.capturedPiece.HoldingTile = end;
                    GamePieces.Add(last.capturedPiece);
                }
            }
            statistics.DecrementTurnCounts();
            statistics.UpdateNoTurnIncrements();
        }

        public void Redo()
        {
            for (int i = 0; i < 2; i++)
            {
                // Needs CanRedo. For a move without a capture, null is passed to Remove, which
                // removes nothing.
                HistoricalMove next = AllMovesThisGame[++CurrentMoveListLoc];
                Piece piece = PieceAt(next.move.startingPosition);
                GamePieces.Remove(next.capturedPiece);
                piece.BeginMove(TileAt(next.move.endingPosition));
            }
            statistics.IncrementTurnCounts();
            statistics.UpdateNoTurnIncrements();
        }

        /* Cheat: every piece jumps to a random square. */
        public void Shuffle()
        {
            List<Tile> free = new List<Tile>();
            foreach (Tile tile in GameBoard)
                free.Add(tile);
            foreach (Piece piece in GamePieces)
            {
                // Each chosen tile leaves the free list, so no two pieces share a square.
                Tile tile = free[random.Next(free.Count)];
                free.Remove(tile);
                piece.HoldingTile = tile;
                piece.IsMoving = false;
            }
            // The recorded moves no longer match the board, so undo and redo start over.
            ForgetHistory();
        }

        /* Cheat: the two sides swap their pieces. */
        public void SwitchPieces()
        {
            foreach (Piece piece in GamePieces)
            {
                // Every piece takes the other player's colour and faction.
                Player other = piece.Color == Globals.player1.Color ? Globals.player2 : Globals.player1;
                piece.Color = other.Color;
                piece.Faction = other.Faction;
            }
            ForgetHistory();
        }

        private void ForgetHistory()
        {
            AllMovesThisGame.Clear();
            CurrentMoveListLoc = -1;
            statistics.UpdateNoTurnIncrements();
        }

        private Tile TileAt(Point square)
        {
            // Point X is the column and Y the row, matching GameBoard's [x, y].
            return GameBoard[square.X, square.Y];
        }

        private Piece PieceAt(Point square)
        {
            return PieceOn(TileAt(square));
        }

        private Piece PieceOn(Tile tile)
        {
            // Linear search; returns null when the tile is empty.
            foreach (Piece piece in GamePieces)
                if (piece.HoldingTile == tile)
                    return piece;
            return null;
        }

        private int CountPieces(Color color)
        {
            int count = 0;
            foreach (Piece piece in GamePieces)
                if (piece.Color == color)
                    count++;
            return count;
        }

        protected void DisplayPossibleMoves(List<Tile> moves)
        {
            foreach (Tile tile in moves)
                tile.IsMoveLocation = true;
        }

        protected void UndisplayPossibleMoves(List<Tile> moves)
        {
            foreach (Tile tile in moves)
                tile.IsMoveLocation = false;
        }

        /* The colour that has just moved ends its turn. */
        protected void UpdateStatistics(Color color)
        {
            statistics.Update(color == Color.White ? 'W' : 'B');
        }
        #endregion

        #region Computer player
        public bool IsAiThinking()
        {
            return AI != null && AI.Thinking;
        }

        protected void StartAIThread()
        {
            AI.Thinking = true;
            // Thinking is set before the thread starts, so the next frame's poll does not start a
            // second search. A background thread does not keep the process alive on exit.
            new Thread(Think) { IsBackground = true }.Start();
        }

        // A search left running by a game no longer played reads the next game's sizes: let it fail quietly
        private void Think()
        {
            try { AI.Think(); }
            catch (Exception) when (Globals.GameBoard != this) { }
        }

        public void StopAIThread()
        {
            if (AI != null)
                AI.Stop();
        }
        #endregion

        #region Draw
        public void Draw(SpriteBatch spriteBatch)
        {
            // Tiles are drawn first, then the pieces over them, then the overlays.
            foreach (Tile tile in GameBoard)
                tile.Draw(spriteBatch);
            foreach (Piece piece in GamePieces)
                piece.Draw(spriteBatch);

            // Seconds since the last capture. Before any capture, captureStarted is DateTime's
            // default, so this is far above 1 and nothing is drawn.
            double captureShown = (DateTime.Now - captureStarted).TotalSeconds;
            if (captureShown < 1)
                captureAnimations[captureIndex].DrawFrame(spriteBatch,
                    (int)(captureShown * captureAnimations[captureIndex].Framecount), captureAt);

            if (IsAiThinking())
                aiThinkingSprite.DrawFrame(spriteBatch, DateTime.Now.Millisecond * aiThinkingSprite.Framecount / 1000,
                    new Vector2((Globals.BoardPixels - Globals.TileSize) / 2));

            statistics.Draw(spriteBatch);
        }
        #endregion
    }
}
