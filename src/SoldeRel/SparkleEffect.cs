/*
 * Emits sparkles from a fixed-size pool of particles around an origin point. The constructor fills
 * the pool and queues every particle as free. Update takes one free particle per spawn interval,
 * gives it a random position within the deviation box and a random sprite, steps the active ones,
 * and returns finished particles to the free queue. Draw renders only active particles, shifted by
 * an offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LOA;
using Microsoft.Xna.Framework.Input;

namespace SoldeRel
{
    public class SparkleEffect
    {
        #region Fields

        public Vector2 origin;
        Vector2 maxDeviation;
        float maxLifeSpan;
        float minLifeSpan;
        Vector2 maxVelocity;
        Vector2 minVelocity;
        Vector2 acceleration;
        float TIME_BETWEEN_SPAWNS = 0.2f;
        float spawnTimer = 0.0f;
        /// <summary>
        /// Tracks the free queue's size: it is decremented on each spawn and incremented on each
        /// return.
        /// </summary>
        int freeParticleCount = 0;
        List<Texture2D> sprites;
        Game game;

        int maxNumOfParticles;
        List<Particle> particles;
        Queue<Particle> freeParticles;
        int spriteNum = 0; 

        #endregion


        #region Methods
        public SparkleEffect(List<Texture2D> Sprites, int SpriteNum, int MaxParticles, Vector2 Origin,
            Vector2 Deviation, Game g, float timeBetweenSpawns, float ExtraSpeed, Vector2 Acceleration)
        {
            TIME_BETWEEN_SPAWNS = timeBetweenSpawns;
            sprites = Sprites;
            spriteNum = SpriteNum;
            maxNumOfParticles = MaxParticles;
            freeParticleCount = maxNumOfParticles;
            origin = Origin;
            game = g;
            // Initialize only builds the pool, so it can run before the lifespan and velocity
            // bounds below are set; InitializeParticle reads those bounds later.
            Initialize();

            minLifeSpan = 1f; maxLifeSpan = 1f;
            // Both velocity bounds are zero, so the Next(0, 0) draws in InitializeParticle return
            // 0 on each axis; likewise both lifespan bounds are 1, so every lifespan comes out as
            // 1.
            minVelocity = new Vector2(0, 0); maxVelocity = new Vector2(0, 0);
            minVelocity.X *= ExtraSpeed; minVelocity.Y *= ExtraSpeed;
            maxVelocity.X *= ExtraSpeed; maxVelocity.Y *= ExtraSpeed;
            maxDeviation = Deviation;
            acceleration = Acceleration;
        }

        public void Initialize()
        {
            particles = new List<Particle>();
            freeParticles = new Queue<Particle>();

            for (int i = 0; i < maxNumOfParticles; i++)
            {
                particles.Add(new Particle());
            }

            foreach (Particle p in particles)
            {
                freeParticles.Enqueue(p);
            }
        }

        public void Update(GameTime time)
        {
            float elapsedTime = (float)time.ElapsedGameTime.TotalSeconds;
            spawnTimer += elapsedTime;

            // At most one particle spawns per Update, and the timer resets to zero rather than
            // carrying over surplus time.
            if (spawnTimer >= TIME_BETWEEN_SPAWNS)
            {
                if (freeParticleCount > 0)
                {
                    Particle p = freeParticles.Dequeue();
                    InitializeParticle(p);
                    freeParticleCount--;
                }
                spawnTimer = 0.0f;
            }


            foreach (Particle p in particles)
            {
                if (p.IsActive())
                {
                    if (!p.IsInFirstHalfOfLife())
                        if (p.scale > 0)
                            p.scale = 0.96f;
                    p.Update(elapsedTime);
                }
                else
                {
                    // The Contains check keeps a particle from being queued twice, since an
                    // inactive particle is seen again on each later Update while it stays
                    // inactive.
                    if (!freeParticles.Contains(p))
                    {
                        freeParticles.Enqueue(p);
                        freeParticleCount++;
                    }
                }
            }
        }
        System.Random randomGen = new System.Random();
        public void InitializeParticle(Particle p)
        {
            Vector2 pos = Vector2.Zero;
            // Next excludes its upper bound, so a deviation of 10 gives offsets from -10 to 9.
            pos.X = this.origin.X + randomGen.Next(-(int)maxDeviation.X, (int)maxDeviation.X);
            pos.Y = this.origin.Y + randomGen.Next(-(int)maxDeviation.Y, (int)maxDeviation.Y);

            Vector2 vel = Vector2.Zero;
            vel.X = randomGen.Next((int)minVelocity.X, (int)maxVelocity.X);
            vel.Y = randomGen.Next((int)minVelocity.Y, (int)maxVelocity.Y);

            float ls = randomGen.Next((int)minLifeSpan, (int)maxLifeSpan);

            // Picks from the first spriteNum sprites, index 0 to spriteNum - 1.
            Texture2D s = this.sprites.ElementAt(randomGen.Next(0, spriteNum));

            p.Initialize(pos, vel, acceleration, 1.04f, ls, s, game);
        }

        public void Draw(SpriteBatch sp, Vector2 Offset)
        {
            foreach (Particle p in particles)
            {
                if (p.IsActive())
                {
                    // The offset shifts the whole effect without changing origin, and each sprite
                    // is stretched to its particle's size.
                    sp.Draw(p.sprite,
                        new Rectangle((int)p.position.X+(int)Offset.X, (int)p.position.Y+(int)Offset.Y, (int)p.size.X, (int)p.size.Y), Color.White);
                }
            }
        }

        #endregion
    }
}
