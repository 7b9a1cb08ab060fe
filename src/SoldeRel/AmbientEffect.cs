/*
 * Emits particles from a fixed-size pool around a movable origin. The constructor builds the pool,
 * with every particle queued as free, and sets the ranges for spawn offset, velocity and lifetime.
 * Each Update takes at most one free particle from the queue once the spawn interval has passed,
 * starts it, advances every active particle, and puts inactive ones back in the queue. Draw
 * renders only active particles, shifted by an offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoldeRel
{
    public class AmbientEffect
    {

        public Vector2 origin;
       

        private Vector2 maxDeviation;
        private float maxLifeSpan;
        private float minLifeSpan;
        private Vector2 maxVelocity;
        private Vector2 minVelocity;
        private Vector2 acceleration;

        float TIME_BETWEEN_SPAWNS = 0.2f;
        private List<Texture2D> sprites;
        float spawnTimer = 0;
        int spriteNum = 0;
        Game game;


        int maxNumOfParticles;


        private List<Particle> particles = null;
        Queue<Particle> freeParticles;
        /// <summary>
        /// Tracks the number of particles currently in freeParticles.
        /// </summary>
        int freeParticleCount = 0;
        Random randomGen = new Random();



        public AmbientEffect(List<Texture2D> Sprites, int SpriteNum,int MaxParticles, Vector2 Origin, Vector2 Deviation, Game g, float timeBetweenSpawns, float ExtraSpeed, Vector2 Acceleration)
        {
            TIME_BETWEEN_SPAWNS = timeBetweenSpawns;
            sprites = Sprites;
            spriteNum = SpriteNum;
            maxNumOfParticles = MaxParticles;
            freeParticleCount = maxNumOfParticles;
            origin = Origin;
            game = g;
            Initialize();
            
            minLifeSpan = 3.0f;
            maxLifeSpan = 5;

            // The vertical range has equal ends, so Random.Next always returns its lower bound and
            // every particle moves at 100*ExtraSpeed vertically. Horizontal speed runs from
            // -100*ExtraSpeed up to just below 100*ExtraSpeed. A negative ExtraSpeed puts the
            // lower bound above the upper, and Random.Next throws.
            minVelocity = new Vector2(-100, 100);
            maxVelocity = new Vector2(100, 100);
            minVelocity.X *= ExtraSpeed;
            minVelocity.Y *= ExtraSpeed;
            maxVelocity.X *= ExtraSpeed;
            maxVelocity.Y *= ExtraSpeed;

            maxDeviation = Deviation;


            acceleration = Acceleration;

        }

        /// <summary>
        /// Every pooled particle starts in the free queue, and the pool size does not change after
        /// this.
        /// </summary>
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


            // At most one particle spawns per update. The timer resets to zero rather than being
            // reduced, so time past the interval is dropped, and it resets even when the pool is
            // empty.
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

            foreach (Particle p in particles) // Update Particles
            {
                if (p.IsActive())
                    p.Update(elapsedTime);
                else if(!freeParticles.Contains(p))
                {
                    freeParticles.Enqueue(p);
                    freeParticleCount++;
                }
            }
        }
        /// <summary>
        /// Sets a particle to an initial position and velocity before it gets sent out
        /// </summary>
        /// <param name="p"></param>
        public void InitializeParticle(Particle p)
        {
            Vector2 pos = Vector2.Zero;
            // Random.Next excludes its upper bound, so spawn offsets range from -deviation up to
            // deviation minus one; a deviation of zero gives an offset of 0.
            pos.X = origin.X + randomGen.Next((int)-maxDeviation.X, (int)maxDeviation.X); // Add by the deviation
            pos.Y = origin.Y + randomGen.Next((int)-maxDeviation.Y, (int)maxDeviation.Y);

            Vector2 vel = Vector2.Zero;
            vel.X = randomGen.Next((int)minVelocity.X, (int)maxVelocity.X);
            vel.Y = randomGen.Next((int)minVelocity.Y, (int)maxVelocity.Y);


            // Lifetimes are whole seconds only: 3, 4 or 5.
            float lifetime = randomGen.Next((int)minLifeSpan, (int)maxLifeSpan + 1);

            // Only the first spriteNum textures are ever chosen, so spriteNum must not exceed the
            // size of the list.
            Texture2D Sprite = sprites[randomGen.Next(0, spriteNum)];

            // The spawn position is computed here, so moving origin later only affects particles
            // spawned after the change.
            p.Initialize(pos, vel, acceleration, 1f, lifetime, Sprite, game);
        }

        public void Draw(SpriteBatch sp, Vector2 Offset)
        {
            foreach (Particle p in particles)
            {
                // The particle position and the offset are each truncated to int before they are
                // added.
                if (p.IsActive())
                    sp.Draw(p.sprite,
                        new Rectangle((int)p.position.X + (int)Offset.X, (int)p.position.Y + (int)Offset.Y,
                            (int)p.size.X, (int)p.size.Y), Color.White);
            }
        }



    }


}
