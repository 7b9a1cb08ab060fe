using Microsoft.Xna.Framework;
using System;

namespace LOA
{
    /// <summary>
    /// Move Object to contain both the original location and the destination
    /// </summary>
    public class HistoricalMove
    {
       public Move move;
       public Piece capturedPiece;
     /// <summary>
     /// Leaves both move and capturedPiece null.
     /// </summary>
     public HistoricalMove(){}
       /// <summary>
       /// Stores the references as given. Neither object is copied here.
       /// </summary>
       public HistoricalMove(Move move, Piece capturedPiece)
        {
            this.move = move;
            this.capturedPiece = capturedPiece;
        }
    }
}
