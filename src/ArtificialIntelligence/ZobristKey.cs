namespace ArtificialIntelligence
{
    using Microsoft.Xna.Framework;
    using LOA;
    using System;
    /// <summary>
    /// Each colour and square gets a random 64-bit key, plus one key per side to move. Initialize
    /// must run before GenerateKey or MakeMove. Keys are drawn fresh on every run, so a board's key
    /// only matches keys made after the same Initialize call.
    /// </summary>
    public static class ZobristKey
    {
        //Array of Zobrist Keys
        //[color, row, column]
        private static Int64[, ,] PieceValueWithColorAndLocation;

        //Keys for whose turn it is [white, black]
        private static Int64[] WhoseTurn;
        private static int COLORS = 2;

        //enums to refernce the color 
        public enum Colors
        {
            White,
            Black
        }

        // Initialize the Zobrist keys
        public static void Initialize()
        {
            PieceValueWithColorAndLocation = new Int64[COLORS, LOA.Globals.GridSize, LOA.Globals.GridSize];
            WhoseTurn = new Int64[COLORS];

            Random rnd = new Random(DateTime.Now.Millisecond);


            //initialize all the Zobrist Keys for the random integers
            for (int i = 0; i < COLORS; i++)
            {
                WhoseTurn[i] = NextInt64(rnd);
                for (int j = 0; j < LOA.Globals.GridSize; j++)
                {
                    for (int k = 0; k < LOA.Globals.GridSize; k++)
                    {
                        PieceValueWithColorAndLocation[i,j,k] = NextInt64(rnd);
                    }
                }
            }
        }

        //Generate a key for a given board
        public static long GenerateKey(char[,] piecePlacement, char WhoToMove)
        {
            // XOR is order-independent and undoes itself. That is what lets MakeMove update this
            // key one square at a time instead of rescanning the board.
            long h = 0;

            //loop through the array
            for ( int i = 0; i < LOA.Globals.GridSize; i++)
            {
                for (int j = 0; j < LOA.Globals.GridSize; j++)
                {
                    //if there is a white piece exclusive 
                    if (piecePlacement[i,j] == 'W')
                    {
                        h ^= PieceValueWithColorAndLocation[(int)Colors.White, i, j];
                    }

                    //if there is a black piece exclusive
                    else if (piecePlacement[i, j] == 'B')
                    {
                        h ^= PieceValueWithColorAndLocation[(int)Colors.Black, i, j];
                    }
                }
            }

            //if it is whites turn
            if (WhoToMove == 'W')
                h ^= WhoseTurn[(int)Colors.White];

            //if its blacks turn 
            else
                h ^= WhoseTurn[(int)Colors.Black];
            
            
            return h;
        }

        //Makes the given changes to the key
        public static long MakeMove(long key, LOA.Move move,char WhoMoved, Boolean isCapture)
        {
            //if it is whites turn and they are making a move
            if (WhoMoved == 'W')
            {
                //Change the white and black whoseTurn State
                key ^= WhoseTurn[(int)Colors.White];
                // The key always holds exactly one of the two turn keys, so XOR-ing both swaps it
                // to the other side.
                key ^= WhoseTurn[(int)Colors.Black];

                //change the value of that start piece by swapping it with blank space
                key ^= PieceValueWithColorAndLocation[(int)Colors.White,move.startingPosition.Y, move.startingPosition.X];

                //change the value of the place moved to by swapping it with blank space
                key ^= PieceValueWithColorAndLocation[(int)Colors.White, move.endingPosition.Y, move.endingPosition.X];

                //take the captured black piece off the place moved to
                if (isCapture)
                    key ^= PieceValueWithColorAndLocation[(int)Colors.Black, move.endingPosition.Y, move.endingPosition.X];
            }
            //if it is blacks turn and they are making a move
            else
            {
                //Change the white and black whoseTurn State
                key ^= WhoseTurn[(int)Colors.Black];
                key ^= WhoseTurn[(int)Colors.White];

                //change the value of that start piece by swapping it with blank space
                key ^= PieceValueWithColorAndLocation[(int)Colors.Black, move.startingPosition.Y, move.startingPosition.X];

                //change the value of the place moved to by swapping it with blank space
                key ^= PieceValueWithColorAndLocation[(int)Colors.Black, move.endingPosition.Y, move.endingPosition.X];

                //take the captured white piece off the place moved to
                if (isCapture)
                    key ^= PieceValueWithColorAndLocation[(int)Colors.White, move.endingPosition.Y, move.endingPosition.X];
            }

            // Every change is a XOR, so calling MakeMove again with the same arguments restores
            // the previous key.
            return key;
        }

        private static long NextInt64(Random rnd)
        {
            var buffer = new byte[sizeof(Int64)];
            rnd.NextBytes(buffer);
            // All 8 bytes are random, so keys span the full Int64 range, negatives included.
            return BitConverter.ToInt64(buffer, 0);
        }
    }
}
