/*
 * Emits smoke-like sprites from a fixed pool of Particle objects. At most one particle spawns per
 * spawn interval, placed near origin with a random velocity and life span. Particles that are no
 * longer active go back to a free queue for reuse. The constructor builds the pool by calling
 * Initialize; Update must run each frame to spawn and advance particles, and Draw renders only the
 * active ones, shifted by an offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace SoldeRel
{
    public class SmokeEffect
    {
        /// <summary>
        /// Mirrors the number of particles in freeParticles; a spawn requires it to be above zero.
        /// </summary>
        private int freeParticleCount = 0;
        private float TIME_BETWEEN_SPAWNS = 0.2f; //in seconds
        private float spawnTimer = 0;

        public Vector2 origin;
        private Vector2 maxDeviation;
        private float maxLifeSpan, minLifeSpan;
        private Vector2 maxVelocity, minVelocity;
        private Vector2 acceleration;
        private float maxScale, minScale;

        private Texture2D sprite;
        private Game game;
        private int maxNumOfParticles;

        private List<Particle> particles;
        private Queue<Particle> freeParticles;

        private Random randomGen = new Random();

        /// <summary>
        /// ExtraSpeed scales both velocity bounds; Acceleration is passed unchanged to each
        /// particle.
        /// </summary>
        public SmokeEffect(Texture2D Sprite, int MaxParticles, Vector2 Origin, Game g, float timeBetweenSpawns,
                            float ExtraSpeed, Vector2 Acceleration)
        {
            TIME_BETWEEN_SPAWNS = timeBetweenSpawns;
            sprite = Sprite;
            maxNumOfParticles = MaxParticles;
            freeParticleCount = maxNumOfParticles;
            origin = Origin;
            game = g;
            // The pool is built before the spawn ranges below are set; Initialize uses only
            // maxNumOfParticles.
            Initialize();

            minLifeSpan = 1.0f;
            maxLifeSpan = 3.0f;

            minScale = 0.5f;
            maxScale = 0.8f;

            // With ExtraSpeed 1, X ranges from 1 to 100 and Y is fixed at -100, because min and
            // max Y are equal.
            minVelocity = new Vector2(1.0f, -100.0f);
            maxVelocity = new Vector2(100.0f, -100.0f);

            minVelocity.X *= ExtraSpeed;
            minVelocity.Y *= ExtraSpeed;
            maxVelocity.X *= ExtraSpeed;
            maxVelocity.Y *= ExtraSpeed;

            maxDeviation = new Vector2(5.0f, 5.0f);

            //Supposed to be crazy particle upwards, just like real smoke effect
            acceleration = Acceleration;
        }

        public void Initialize()
        {
            particles = new List<Particle>();
            freeParticles = new Queue<Particle>();


            for (int i = 0; i < maxNumOfParticles; i++)
                particles.Add(new Particle());

            //set all particles to free particles
            foreach (Particle part in particles)
                freeParticles.Enqueue(part);

        }

        public void Update(GameTime time)
        {

            float elapsedTime = (float)time.ElapsedGameTime.TotalSeconds;
            spawnTimer += elapsedTime;

            // The timer resets to zero even when no particle is free, so the next spawn waits a
            // full interval.
            if (spawnTimer >= TIME_BETWEEN_SPAWNS)
            {
                if (freeParticleCount > 0)
                {
                    Particle p = freeParticles.Dequeue();
                    InitializeParticle(p);
                    freeParticleCount--;
                }
                spawnTimer = 0;
            }

            foreach (Particle part in particles)
            {
                if (part.IsActive())
                    part.Update(elapsedTime);
                else
                {
                    // Contains scans the queue, so a particle already waiting there is not queued
                    // twice.
                    if (!freeParticles.Contains(part))
                    {
                        freeParticles.Enqueue(part);
                        freeParticleCount++;
                    }
                }
            }

        }

        public void InitializeParticle(Particle p)
        {
            Vector2 pos = Vector2.Zero;
            // Random.Next excludes its upper bound, so with a deviation of 5 the offset runs from
            // -5 to 4 on each axis.
            pos.X = origin.X + randomGen.Next(-(int)maxDeviation.X, (int)maxDeviation.X);
            pos.Y = origin.Y + randomGen.Next(-(int)maxDeviation.Y, (int)maxDeviation.Y);

            Vector2 vel = Vector2.Zero;
            // Bounds are truncated to whole numbers; when min and max are equal, Next returns that
            // value.
            vel.X = randomGen.Next((int)minVelocity.X, (int)maxVelocity.X);
            vel.Y = randomGen.Next((int)minVelocity.Y, (int)maxVelocity.Y);

            // Adding 1 makes the maximum inclusive, so bounds of 1 and 3 give a life of 1, 2 or 3.
            float life = randomGen.Next((int)minLifeSpan, (int)maxLifeSpan + 1);

            p.Initialize(pos, vel, acceleration, 1.03f, life, sprite, game);
        }

        public void Draw(SpriteBatch sp, Vector2 Offset)
        {
            foreach (Particle part in particles)
            {
                if (part.IsActive())
                    sp.Draw(sprite, new Rectangle((int)part.position.X + (int)Offset.X,
                                                    (int)part.position.Y + (int)Offset.Y,
                                                    (int)part.size.X,
                                                    (int)part.size.Y), Color.White);
            }
        }

    }
}
