using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace ElementalEntrapment.Components {
    /// <summary>
    /// Provides high level components to the GUI, which still extends functionality from ScreenObject
    /// Some components are able to collide with the mouse curser to give feedback to the user when searching through a menu
    /// Components take an additional burden from ScreenObjects which start to require the Game member
    /// </summary>
    public abstract class Component : ScreenObject {

        private Game game;
        protected Component owner;

        /// <summary>
        /// This runs the subclass's Initialize override before the subclass constructor body.
        /// RadioButton depends on this to have its textures loaded before it sizes itself.
        /// </summary>
        public Component(Game g) {
            Initialize(g);
        }

        /// <summary>
        /// Sealed so subclasses hook in through ComponentUpdate, which always runs before the base
        /// input and movement handling.
        /// </summary>
        public sealed override void Update() {
            ComponentUpdate();
            base.Update();
        }

        public sealed override void Draw(SpriteBatch spriteBatch, bool screenEnabled) {
            // Alpha is copied into color on every draw, so any alpha set through Color is
            // overwritten.
            color.A = alpha;
            ComponentDraw(spriteBatch);
            base.Draw(spriteBatch, screenEnabled);
        }

        protected virtual void Initialize(Game g) {
            game = g;
        }

        public Component Owner {
            get { return owner; }
            set { owner = value; }
        }

        protected abstract void ComponentUpdate();

        protected abstract void ComponentDraw(SpriteBatch spriteBatch);




    }
}
