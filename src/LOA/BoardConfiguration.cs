/*
 * Builds the starting lists of pieces for the game board by placing pieces on the edge tiles. Each
 * method walks the index i from 1 to GridSize - 2, so the four corner tiles always stay empty. The
 * methods differ in which edges they fill and which player owns each tile. Player colors and
 * factions come from Globals at call time, so both players must be set up before any of these
 * methods is called.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LOA
{
    public static class BoardConfiguration
    {
        public static List<Piece> Standard(Tile[,] GameBoard, Game game)
        {
            // The fixed layout is used when the game is networked or the tutorial state is
            // anything but Zero; only a non-networked game with tutorial state Zero gets
            // QuickPlay's random layout.
            if (!(Globals.gameType != Globals.GameType.Networked && Globals.tutorialState == Globals.TutorialState.Zero))
            {
                // A capacity of 24 matches four edges of six tiles, which is what the loop adds
                // when GridSize is 8; other sizes just let the list grow.
                List<Piece> arrangement = new List<Piece>(24);
                // Player 1 gets tiles [0, i] and [GridSize - 1, i], and player 2 gets [i, 0] and
                // [i, GridSize - 1]. For GridSize 8, i runs from 1 to 6 and adds 24 pieces.
                for (int i = 1; i < Globals.GridSize - 1; i++)
                {
                    arrangement.Add(new Piece(GameBoard[0, i], Globals.player1.Color, Globals.player1.Faction, game));
                    arrangement.Add(new Piece(GameBoard[i, 0], Globals.player2.Color, Globals.player2.Faction, game));
                    arrangement.Add(new Piece(GameBoard[i, Globals.GridSize - 1], Globals.player2.Color, Globals.player2.Faction, game));
                    arrangement.Add(new Piece(GameBoard[Globals.GridSize - 1, i], Globals.player1.Color, Globals.player1.Faction, game));
                }

                return arrangement;
            }
            else return QuickPlay(GameBoard, game);
        }
        public static List<Piece> QuickPlay(Tile[,] GameBoard, Game game)
        {
            List<Piece> arrangement = new List<Piece>(24);
            Random r = new Random();
            // Next(0, 2) returns 0 or 1 with equal odds. Case 0 matches Standard, and case 1 uses
            // the same tiles with the two players exchanged.
            switch (r.Next(0, 2))
            {
                case 0:
                    for (int i = 1; i < Globals.GridSize - 1; i++)
                    {
                        arrangement.Add(new Piece(GameBoard[0, i], Globals.player1.Color, Globals.player1.Faction, game));
                        arrangement.Add(new Piece(GameBoard[i, 0], Globals.player2.Color, Globals.player2.Faction, game));
                        arrangement.Add(new Piece(GameBoard[i, Globals.GridSize - 1], Globals.player2.Color, Globals.player2.Faction, game));
                        arrangement.Add(new Piece(GameBoard[Globals.GridSize - 1, i], Globals.player1.Color, Globals.player1.Faction, game));
                    }
                    break;
                case 1:
                    for (int i = 1; i < Globals.GridSize - 1; i++)
                    {
                        arrangement.Add(new Piece(GameBoard[0, i], Globals.player2.Color, Globals.player2.Faction, game));
                        arrangement.Add(new Piece(GameBoard[i, 0], Globals.player1.Color, Globals.player1.Faction, game));
                        arrangement.Add(new Piece(GameBoard[i, Globals.GridSize - 1], Globals.player1.Color, Globals.player1.Faction, game));
                        arrangement.Add(new Piece(GameBoard[Globals.GridSize - 1, i], Globals.player2.Color, Globals.player2.Faction, game));
                    }
                    break;
            }
            return arrangement;
        }
        /// <summary>
        /// All four edges are filled, but ownership alternates along each edge instead of each edge
        /// belonging to one player.
        /// </summary>
        public static List<Piece> ScrambledEggs(Tile[,] GameBoard, Game game)
        {
            List<Piece> arrangement = new List<Piece>(24);
            Color player1Color = Globals.player1.Color;
            Color player2Color = Globals.player2.Color;
            Globals.FactionType player1Faction = Globals.player1.Faction;
            Globals.FactionType player2Faction = Globals.player2.Faction;
            for (int i = 1; i < Globals.GridSize - 1; i++)
            {
                arrangement.Add(new Piece(GameBoard[0, i], player1Color, player1Faction, game));
                arrangement.Add(new Piece(GameBoard[i, 0], player2Color, player2Faction, game));
                arrangement.Add(new Piece(GameBoard[i, Globals.GridSize - 1], player1Color, player1Faction, game));
                arrangement.Add(new Piece(GameBoard[Globals.GridSize - 1, i], player2Color, player2Faction, game));

                // Swapping after every index alternates the owners. At i = 1, [0,1] and
                // [1,GridSize-1] go to player 1. At i = 2, [0,2] and [2,GridSize-1] go to player
                // 2, and [2,0] and [GridSize-1,2] go to player 1.
                Color temp = player1Color;
                Globals.FactionType tempFaction = player1Faction;
                player1Color = player2Color;
                player1Faction = player2Faction;
                player2Color = temp;
                player2Faction = tempFaction;
            }
            return arrangement;
        }
        /// <summary>
        /// Only the two edges [0, i] and [GridSize - 1, i] are filled, which gives 12 pieces when
        /// GridSize is 8.
        /// </summary>
        public static List<Piece> Parachute(Tile[,] GameBoard, Game game)
        {
            List<Piece> arrangement = new List<Piece>(24);
            Color player1Color = Globals.player1.Color;
            Color player2Color = Globals.player2.Color;
            Globals.FactionType player1Faction = Globals.player1.Faction;
            Globals.FactionType player2Faction = Globals.player2.Faction;
            for (int i = 1; i < Globals.GridSize - 1; i++)
            {
                arrangement.Add(new Piece(GameBoard[0, i], player1Color, player1Faction, game));
                arrangement.Add(new Piece(GameBoard[Globals.GridSize - 1, i], player2Color, player2Faction, game));

                // With the same swap as ScrambledEggs, tiles [0, i] and [GridSize - 1, i] always
                // have opposite owners, and each edge changes owner at every step.
                Color temp = player1Color;
                Globals.FactionType tempFaction = player1Faction;
                player1Color = player2Color;
                player1Faction = player2Faction;
                player2Color = temp;
                player2Faction = tempFaction;
            }
            return arrangement;
        }
    }
}
