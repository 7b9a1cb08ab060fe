/*
 * Runs a burst-particle system: AddExplosion spawns a batch of particles at one point,
 * UpdateParticles moves, fades and grows them by age, and Draw renders those still alive.
 * LoadContent must run before Draw, since each particle picks its image by index into the loaded
 * texture array. Each particle flies outward and eases to a stop at the end of its life, fading
 * from opaque white to transparent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Screen_Manager
{
    /// <summary>   
    /// Creates, updates and draws explosion particles.
    /// </summary>
    public class Particle
    {
        /// <summary>
        /// Size of the texture table; an explosion's texture argument must be 0 to NUM_IMAGES - 1,
        /// or Draw indexes past the array.
        /// </summary>
        const int NUM_IMAGES = 9;
        Game game;
        /// <summary>
        /// Texture index and rotation of the latest AddExplosion call, copied into each particle it
        /// spawns.
        /// </summary>
        int Texture;
        int Rotation;

        Texture2D[] ParticleTexture = new Texture2D[NUM_IMAGES];
        Random randomizer = new Random();
        List<ParticleData> particleList = new List<ParticleData>();

        public Particle(Game game)
        {
            this.game = game;
        }

        public void LoadContent()
        {
             // Read textures
            ParticleTexture[0] = game.Content.Load<Texture2D>(@"Textures/1");
            ParticleTexture[1] = game.Content.Load<Texture2D>(@"Textures/2");
            ParticleTexture[2] = game.Content.Load<Texture2D>(@"Textures/7");
            ParticleTexture[3] = game.Content.Load<Texture2D>(@"Textures/4");
            ParticleTexture[4] = game.Content.Load<Texture2D>(@"Textures/3");
            ParticleTexture[5] = game.Content.Load<Texture2D>(@"Textures/5");
            ParticleTexture[6] = game.Content.Load<Texture2D>(@"Textures/explosion1");
            ParticleTexture[7] = game.Content.Load<Texture2D>(@"Textures/explosion4");
            ParticleTexture[8] = game.Content.Load<Texture2D>(@"Textures/explosion4");
       }

        /// <summary>
        /// Called when graphics resources need to be unloaded.
        /// </summary>
        public void UnloadContent()
        {
        }

        // Create particle explosion
        public void AddExplosion(Vector2 explosionPos, int numberOfParticles, float size, 
            float maxAge, GameTime gameTime, int texture, int rotation)
        {
            // These are stored before the loop because AddExplosionParticle reads them from the
            // fields rather than taking them as arguments.
            Texture = texture;
            Rotation = rotation;
            for (int i = 0; i < numberOfParticles; i++)
                AddExplosionParticle(explosionPos, size, maxAge, gameTime);
        }

        // Create particles
        public void AddExplosionParticle(Vector2 explosionPos, float explosionSize, 
            float maxAge, GameTime gameTime)
        {
            ParticleData particle = new ParticleData();

            particle.OrginalPosition = explosionPos;
            particle.Position = particle.OrginalPosition;

            // Ages are measured in milliseconds of game time, so maxAge is in milliseconds too.
            particle.BirthTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
            particle.MaxAge = maxAge;

            particle.Scaling = 0.25f;

            particle.ModColor = Color.White;

            // Picks a random distance up to explosionSize and a whole-degree angle from 0 to 359,
            // then rotates the vector to that angle.
            float particleDistance = (float)randomizer.NextDouble() * explosionSize;
            Vector2 displacement = new Vector2(particleDistance, 0);
            float angle = MathHelper.ToRadians(randomizer.Next(360));
            displacement = Vector2.Transform(displacement, Matrix.CreateRotationZ(angle));

            // Setting the acceleration to minus the starting velocity brings each particle to rest
            // exactly at the end of its life.
            particle.Direction = displacement * 2.0f;
            particle.Accelaration = -particle.Direction;
            particle.Texture = Texture;
            particle.Rotation = Rotation;
            particleList.Add(particle);
        }

        //Update particle positions
        public void UpdateParticles(GameTime gameTime)
        {
            float now = (float)gameTime.TotalGameTime.TotalMilliseconds;

            // Walking backwards lets RemoveAt drop dead particles without skipping the next one.
            for (int i = particleList.Count - 1; i >= 0; i--)
            {
                ParticleData particle = particleList[i];

                float particleAge = now - particle.BirthTime;

                if (particleAge > particle.MaxAge)
                {
                    particleList.RemoveAt(i);
                }
                else
                {
                    float relAge = particleAge / particle.MaxAge;
                    // With t as age over maxAge and a = -v, the offset is v·t - v·t²/2, which
                    // reaches v/2, the original displacement, at t = 1. For a 50-unit
                    // displacement, v is 100, and at t = 0.5 the offset is 37.5, giving scale (50
                    // + 37.5) / 200 = 0.4375 and color at half strength.
                    particle.Position = 0.5f * particle.Accelaration * relAge * relAge + particle.Direction * relAge + particle.OrginalPosition;
                    float invAge = 1.0f - relAge;
                    particle.ModColor = new Color(new Vector4(invAge, invAge, invAge, invAge));
                    Vector2 positionFromOrigin = particle.Position - particle.OrginalPosition;
                    float distance = positionFromOrigin.Length();
                    particle.Scaling = (50.0f + distance) / 200.0f;
                    // Writes the updated copy back into the list.
                    particleList[i] = particle;
                }
            }
        }

        // Draw particles
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < particleList.Count; i++)
            {
                ParticleData particle = particleList[i];
                spriteBatch.Draw(ParticleTexture[particle.Texture], particle.Position, null, particle.ModColor, particle.Rotation, new Vector2(256, 256), particle.Scaling, SpriteEffects.None, 1);
            }
        }
     }
}
