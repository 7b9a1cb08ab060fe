/*
 * Holds the game's shared, mutable state as public static fields that other classes read and write
 * directly, as the splash screen does with player1 and gameState, with no locking around them.
 * Enums name the states and choices, constants fix the screen size and asset paths, and the
 * sound-name arrays are built by Numbered when the type initializes. Board geometry comes from
 * BoardPixels and GridSize, and TileSize is derived from them only once, at that initialization.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using LOA.Networking;
using Tomahawk.Runtime.Networking;

namespace LOA
{
    /// <summary>
    /// The game's shared state: what is being played, by whom, with which settings,
    /// and the names of the assets the screens load.
    /// </summary>
    public static class Globals
    {
        public enum GameState { CompanyIntro, GameIntro, Splash, Menu, Lobby, Playing, GameOver, Paused }
        /// <summary>
        /// SinglePlayer is an alias with the same value, 0, as SinglePlayerLocal, so the two
        /// compare equal and a switch cannot have a case for each; TwoPlayerLocal follows it as 1
        /// and Networked is 2.
        /// </summary>
        public enum GameType { SinglePlayerLocal, SinglePlayer = SinglePlayerLocal, TwoPlayerLocal, Networked }
        public enum AIDifficulty { Easy, Medium, Hard, Impossible }
        public enum FactionType { Conservation, Nature, Oil, Rogue }
        // The value of each grid type is its number of squares on a side.
        public enum GridType { FourByFour = 4, SixBySix = 6, EightByEight = 8, TenByTen = 10, TwelveByTwelve = 12, FortyByForty = 40 }
        public enum ArrangementType { Standard, QuickPlay, ScrambledEggs, Parachute, FourHanded, Ambidextrous }
        public enum TutorialState { Zero, One, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten }
        public enum NetState { SignIn, actionUser, FindPlayer, JoinNetwork, CreateSession, GamerReady, Start, StartGame }
        /// <summary>
        /// Numbering starts at 1, so the default value 0 of an unassigned MessageType, such as
        /// messageType below before any assignment, matches neither member.
        /// </summary>
        public enum MessageType { faction = 1, move = 2 }

        // Screen and board
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;
        public const int BoardPixels = 600;
        /// <summary>
        /// GridSize is the number of squares on a side; TileSize below splits the board's pixel
        /// width between them by integer division.
        /// </summary>
        public static int GridSize = 8;
        /// <summary>
        /// Computed once when the class initializes: 600 / 8 gives 75. Assigning GridSize later
        /// leaves it unchanged, so both must be set together; every GridType value divides 600
        /// exactly, for example 4 gives 150 and 40 gives 15.
        /// </summary>
        public static int TileSize = BoardPixels / GridSize;

        // Game state
        public static GameState gameState = GameState.CompanyIntro;
        public static GameType gameType = GameType.SinglePlayerLocal;
        public static AIDifficulty AIdifficulty = AIDifficulty.Easy;
        public static GridType gridType = GridType.EightByEight;
        public static ArrangementType BoardArrangement = ArrangementType.Standard;
        public static TutorialState tutorialState = TutorialState.Zero;
        public static bool FirstTime = true;

        /// <summary>
        /// CurrentPlayer refers to whichever of player1 and player2 has the turn, so it is compared
        /// by reference with them rather than copied.
        /// </summary>
        public static Player player1, player2, CurrentPlayer;
        public static Board GameBoard;
        public static Tutorial TutorialBoard;
        public static Board GameBoardFromFile;
        public static Player player1FromFile, player2FromFile;

        public static Point MousePosition;
        public static double lastTimeFunPressed;
        public static int gameTimeSeconds;

        // Settings
        public static bool MusicIsEnabled = true;
        public static bool SoundEffectsEnabled = true;
        public static bool FullScreenEnabled = false;
        public static bool CheatMode = false;

        // Networking
        public static NetworkSession networkSession;
        public static NetworkManager networkManager;
        public static LOANetworkService networkService;
        public static PacketReader packetReader;
        public static PacketWriter packetWriter;
        public static NetState currentNetworkState = NetState.SignIn;
        public static MessageType messageType;
        public static Color myColor, netColor;
        public static bool SearchSessions = true;
        public static bool sessionCreated = true;
        public static bool remoteGamerLeft = false;
        public static double startTimer = 1;
        public static int startCountDown = 3;
        public const int MaxGamers = 2;
        public const int MaxLocalGamers = 1;
        public static string NetworkErrorMessage = "";

        // Textures and sprites
        public static Texture2D gameBackground, menuBackground;
        public static AnimatedTexture pieceConservationSprite, pieceConservationLighthouse, pieceConservationUN, pieceConservationSeal;
        public static AnimatedTexture pieceNatureSprite, pieceNatureBanana, pieceNatureMoon, pieceNatureTree;
        public static AnimatedTexture pieceOilSprite, pieceOilCoin, pieceOilFire1, pieceOilFire2;
        public static AnimatedTexture pieceRogueSprite, pieceRogueBadger, pieceRogueLightning, pieceRogueTrex;
        public static AnimatedTexture pieceSelectedSprite;
        public static List<AnimatedTexture> pieceConservationList, pieceNatureList, pieceOilList, pieceRogueList;
        /// <summary>
        /// Keyed by FactionType, so a faction returned by GetFactionByName picks that faction's
        /// list of piece sprites directly.
        /// </summary>
        public static Dictionary<FactionType, List<AnimatedTexture>> pieceDictionary;

        // Asset names
        public const string ButtonOptionsPrefix = "Textures/Controls/Buttons/buttonOptions";
        public const string ButtonExitPrefix = "Textures/Controls/Buttons/buttonExit";
        public const string ButtonMenuPrefix = "Textures/Controls/Buttons/buttonMenu";
        public const string ButtonResumePrefix = "Textures/Controls/Buttons/buttonResume";
        public const string ButtonBackPrefix = "Textures/Controls/Buttons/buttonBack";
        public const string ButtonPlayPrefix = "Textures/Controls/Buttons/buttonPlay";
        public const string ButtonCreatePrefix = "Textures/Controls/Buttons/buttonCreate";
        public const string ButtonJoinPrefix = "Textures/Controls/Buttons/buttonJoin";
        public const string GoButtonPrefix = "Textures/Controls/Buttons/buttonGo";
        public const string WinButtonPrefix = "Textures/Controls/Buttons/buttonWin";
        public const string NoFriendsButtonPrefix = "Textures/Controls/Buttons/buttonNoFriends";
        public const string LabelArrangement = "Textures/Controls/Labels/labelArrangement";
        public const string LabelBoardSize = "Textures/Controls/Labels/labelBoardSize";
        public const string LabelGameType = "Textures/Controls/Labels/labelGameType";
        public const string LabelYourPieces = "Textures/Controls/Labels/labelYourPieces";
        public const string AIThinkingSprite = "Textures/Game/aiThinking";
        public const string CaptureAnimationPrefix = "Textures/Game/capture";

        /// <summary>
        /// Built at type initialization: Numbered gives Song1 to Song13 after the prefix, so index
        /// i in this array names file number i + 1.
        /// </summary>
        public static readonly string[] Music = Numbered("Sounds/Music/Song", 13);
        public static readonly string[] Fun = Numbered("Sounds/Fun/Fun", 19);
        public static readonly string[] Good = Numbered("Sounds/Effects/Good", 3);
        public static readonly string[] Explosion = Numbered("Sounds/Effects/Explosion", 3);

        // Campaign levels: the ten opponents of each faction, in the order of their pictures.
        public static readonly string[] ConservationCampaignLevels = { "Democrats", "Birds", "PETA", "Oceana", "WWF", "EPA", "Greenpeace", "Steve Irwin", "Whales", "Obama" };
        public static readonly string[] NatureCampaignLevels = { "Dolphins", "Louisiana", "Al Gore", "Seagull", "Seals", "Tree", "Pickles", "Penguin", "Bears", "Mother Nature" };
        public static readonly string[] OilCampaignLevels = { "Republicans", "Deepwater", "Fat Cats", "Offshore", "Bono", "Shell", "Haliburton", "Exxon", "Chevron", "Tony" };
        public static readonly string[] RogueCampaignLevels = { "Meerkat", "Evil Birds", "Florida", "Rings", "Navy Seals", "Godzira", "Egg", "Bad Penguin", "Grylls", "Chuck" };

        /// <summary>
        /// Parsing ignores case, so "oil" gives Oil; a name that matches no member throws
        /// ArgumentException and null throws ArgumentNullException. Numeric strings also parse, so
        /// "2" gives Oil.
        /// </summary>
        public static FactionType GetFactionByName(string name)
        {
            return (FactionType)Enum.Parse(typeof(FactionType), name, true);
        }

        /// <summary>
        /// Returns count names numbered from 1, not 0: Numbered("Sounds/Effects/Good", 3) gives
        /// Good1, Good2 and Good3 after the path. A count of 0 gives an empty array, and a negative
        /// count throws when the array is created.
        /// </summary>
        static string[] Numbered(string prefix, int count)
        {
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
                names[i] = prefix + (i + 1);
            return names;
        }
    }
}
