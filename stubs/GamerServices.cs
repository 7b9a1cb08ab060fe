// Plain stand-in for XNA's gamer services (the console's guide and sign-in), which MonoGame does not have.
// One local profile signs in (its gamertag is FITG_GAMERTAG, else the user name); message boxes are SDL2's.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error,
        Warning,
        Alert
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        protected Gamer()
        {
        }

        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return this.FirstOrDefault(gamer => gamer.PlayerIndex == index); }
        }

        internal void Add(SignedInGamer gamer)
        {
            Items.Add(gamer);
        }
    }

    /// <summary>
    /// Unlike XNA's component, which starts the gamer services, this one only pumps Guide each
    /// frame so a shown message box can finish.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
            base.Update(gameTime);
        }
    }

    public static class Guide
    {
        static Task<int?> shownMessageBox;
        static AsyncCallback shownMessageBoxCallback;

        // XNA's switch for trying the trial on a PC; here it starts on, and only a test turns it off (a bought game).
        public static bool SimulateTrialMode { get; set; } = true;

        // Set by a test to answer message boxes itself (title, text, buttons -> button picked) instead of showing them.
        public static Func<string, string, IList<string>, int?> AnswerMessageBox;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible { get; private set; }

        /// <summary>
        /// paneCount and onlineOnly are ignored and no sign-in pane appears, unlike XNA. The first
        /// call signs one gamer in at PlayerIndex.One at once, and later calls do nothing.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers.Count > 0)
                return;
            string gamertag = Environment.GetEnvironmentVariable("FITG_GAMERTAG");
            if (string.IsNullOrEmpty(gamertag))
                gamertag = Environment.UserName;
            Gamer.SignedInGamers.Add(new SignedInGamer(gamertag, PlayerIndex.One));
        }

        /// <summary>
        /// player is not used here, whereas XNA gives that player control of the box.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (IsVisible)
                throw new InvalidOperationException("The guide is already visible.");
            string[] names = buttons.ToArray();

            if (AnswerMessageBox != null)
            {
                TaskCompletionSource<int?> answered = new TaskCompletionSource<int?>(state);
                answered.SetResult(AnswerMessageBox(title, text, names));
                if (callback != null)
                    callback(answered.Task);
                return answered.Task;
            }

            IsVisible = true;
            shownMessageBoxCallback = callback;
            shownMessageBox = Task.Factory.StartNew(s => ShowMessageBox(title, text, names, focusButton, icon), state,
                CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            return shownMessageBox;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        // The box is shown on its own thread; its callback runs on the game's thread.
        internal static void Update()
        {
            if (shownMessageBox == null || !shownMessageBox.IsCompleted)
                return;
            Task<int?> shown = shownMessageBox;
            shownMessageBox = null;
            IsVisible = false;
            if (shownMessageBoxCallback != null)
                shownMessageBoxCallback(shown);
        }

        #region SDL2 message box

        [StructLayout(LayoutKind.Sequential)]
        struct SDL_MessageBoxButtonData
        {
            public uint flags;
            public int buttonid;
            public IntPtr text;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct SDL_MessageBoxData
        {
            public uint flags;
            public IntPtr window;
            [MarshalAs(UnmanagedType.LPUTF8Str)] public string title;
            [MarshalAs(UnmanagedType.LPUTF8Str)] public string message;
            public int numbuttons;
            public IntPtr buttons;
            public IntPtr colorScheme;
        }

        const uint SDL_MESSAGEBOX_ERROR = 0x10, SDL_MESSAGEBOX_WARNING = 0x20, SDL_MESSAGEBOX_INFORMATION = 0x40;
        const uint SDL_MESSAGEBOX_BUTTONS_LEFT_TO_RIGHT = 0x80, SDL_MESSAGEBOX_BUTTON_RETURNKEY_DEFAULT = 1;

        // The name MonoGame DesktopGL loads SDL2 by on Linux.
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_ShowMessageBox(ref SDL_MessageBoxData data, ref int buttonid);

        static int? ShowMessageBox(string title, string text, string[] buttons, int focusButton, MessageBoxIcon icon)
        {
            int size = Marshal.SizeOf<SDL_MessageBoxButtonData>();
            IntPtr buttonData = Marshal.AllocHGlobal(size * buttons.Length);
            IntPtr[] buttonTexts = new IntPtr[buttons.Length];
            try
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttonTexts[i] = Marshal.StringToCoTaskMemUTF8(buttons[i]);
                    SDL_MessageBoxButtonData button = new SDL_MessageBoxButtonData();
                    button.flags = i == focusButton ? SDL_MESSAGEBOX_BUTTON_RETURNKEY_DEFAULT : 0;
                    button.buttonid = i;
                    button.text = buttonTexts[i];
                    Marshal.StructureToPtr(button, buttonData + i * size, false);
                }

                SDL_MessageBoxData data = new SDL_MessageBoxData();
                data.flags = SDL_MESSAGEBOX_BUTTONS_LEFT_TO_RIGHT | (icon == MessageBoxIcon.Error ? SDL_MESSAGEBOX_ERROR :
                    icon == MessageBoxIcon.Warning ? SDL_MESSAGEBOX_WARNING : SDL_MESSAGEBOX_INFORMATION);
                data.title = title;
                data.message = text;
                data.numbuttons = buttons.Length;
                data.buttons = buttonData;

                int picked = -1;
                SDL_ShowMessageBox(ref data, ref picked);
                return picked < 0 ? (int?)null : picked;
            }
            finally
            {
                foreach (IntPtr buttonText in buttonTexts)
                    Marshal.FreeCoTaskMem(buttonText);
                Marshal.FreeHGlobal(buttonData);
            }
        }

        #endregion
    }
}
