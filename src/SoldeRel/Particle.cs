using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoldeRel
{
    public class Particle
    {
        //Sprite information
        public Texture2D sprite;
        Game game;

        //Transformation of sprite
        //Velocity can also be written as a Vector2.X = 5, Vector2.Y = 5, allowing both x and y to move for a diagonal effect. adding sprite.position + velocity will get its new position
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 acceleration;
        public float scale;

        //Size of sprite
        public Vector2 size;

        //Time tracking variables
        float timeSinceStart;
        float lifeTime;
        float scaleTimer = 0.0f;

        //Whether particle is alive (updated) or dead and inactive
        bool isActive = false;

        public Particle()
        {
        }

        //Sets up the particle and makes it active
        public void Initialize(Vector2 Position, Vector2 Velocity, Vector2 Acceleration, float Scale, float LifeTime, Texture2D Sprite, Game Game)
        {
            // All timers are reset here, so the same instance can be reused after it goes
            // inactive.
            game = Game;
            lifeTime = LifeTime;
            sprite = Sprite;
            position = Position;
            velocity = Velocity;
            acceleration = Acceleration;
            scale = Scale;
            // Sprite must be non-null; the size starts at the texture's pixel dimensions.
            size.X = sprite.Width;
            size.Y = sprite.Height;
            scaleTimer = 0.0f;
            timeSinceStart = 0;
            isActive = true;
        }

        /// <summary>
        /// The time argument is the elapsed time since the last call, in the same units as
        /// lifeTime. The acceleration is also added to the position once per call regardless of
        /// time, so that part depends on how often Update runs.
        /// </summary>
        public void Update(float time)
        {
            //We need to add to our timer if its less than the lifetime then the particle is alive else it isnt
            timeSinceStart += time;

            //Then we need to move the sprite each update
            //First we need to add our current acceleration to the velocity to increase it, 
            velocity += acceleration * time;

            //Then we add the velocity scaled by the elapsed time to update the x,y coords of position
            position += velocity * time;

            //Then we also add the acceleration to the position
            position += acceleration;

            //Then we can detect if were at an update point to scale our sprite
            scaleTimer += time;
            // Every step longer than 0.1 time units multiplies the size by scale. With a scale of
            // 0.9, three steps leave 0.729 of the original size. Resetting the timer to zero drops
            // any leftover time.
            if (scaleTimer > 0.1)
            {
                size.X *= scale;
                size.Y *= scale;

                scaleTimer = 0.0f;
            }
            // The particle still moves on the update where it expires.
            if (timeSinceStart < lifeTime)
                isActive = true;
            else isActive = false;
        }

        //This checks whether the time has exceeded the lifetime
        public bool IsActive()
        {
            return isActive;
        }

        //This checks whether the time has in the first half or not
        public bool IsInFirstHalfOfLife()
        {
            // Exactly half of lifeTime still counts as the first half.
            if (timeSinceStart <= lifeTime / 2)
                return true;
            else return false;
        }
    }
}
