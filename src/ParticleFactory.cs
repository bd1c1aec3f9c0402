/*
 * Spawns and recycles sprite particles from one shared static pool for weapon effects, explosions,
 * enemy and player gibs and the player trail. getInstance(Game1) must run first: it stores the
 * game reference and loads the two textures, and until then the parameterless getInstance returns
 * null. Every spawn helper asks getParticle for the first particle that is not Alive, creates a
 * new Particle and appends it when none is free, then calls setParameters and Teleport on it. The
 * public MakeP_ methods combine one or more private make helpers. GetActiveParticles and
 * GetActiveParticlesInView read the same pool to give callers filtered snapshots.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TimeGuy
{
    /// <summary>
    /// Holds no per-instance state: the pool, textures and game reference are static, so the single
    /// instance only hosts the non-static spawn methods.
    /// </summary>
    public class ParticleFactory
    {
        #region Singleton
        /// <summary>
        /// Stays null until the first getInstance(Game1) call.
        /// </summary>
        private static ParticleFactory instance;
        /// <summary>
        /// Grows by one whenever a spawn finds no dead particle to reuse; entries are only removed
        /// by ClearParticles, so its size is the highest number of particles needed at once since
        /// the last clear.
        /// </summary>
        private static List<Particle> particles = new List<Particle>();
        #endregion

        #region Texture & contentmanager reference
        /// <summary>
        /// Loaded once in getInstance(Game1); null before that.
        /// </summary>
        public static Texture2D ParticleTexture;
        /// <summary>
        /// Holds the gib, head, body and shuriken cells cut out by the enemy and player spawn
        /// methods below; null before getInstance(Game1) runs.
        /// </summary>
        public static Texture2D EnemyTexture;
        /// <summary>
        /// Passed to the constructor of every new Particle the pool creates.
        /// </summary>
        private static Game1 game; // We need this in order to use the Singleton
        #endregion

        #region Singleton Factory Logic
        /// <summary>
        /// Only the first call, made while instance is null, stores z_game and loads the textures;
        /// later calls ignore z_game and return the existing instance.
        /// </summary>
        public static ParticleFactory getInstance(Game1 z_game)
        {
            // If a Content.Load throws, instance stays null, so the next call with a game retries
            // the whole setup.
            if (instance == null)
            {
                game = z_game;
                ParticleTexture = game.Content.Load<Texture2D>("Particles/weaponParticles");
                EnemyTexture = game.Content.Load<Texture2D>("Sprites/enemySprites");
                instance = new ParticleFactory();

            } return instance;
        }

        // For usage inside gameobjectclasses, just returns this code instance
        public static ParticleFactory getInstance()
        {
            // Returns null if getInstance(Game1) has not run yet, so a caller using the result
            // before setup gets a null reference.
            return instance;
        }

        /// <summary>
        /// Private so that getInstance is the only way to create the instance.
        /// </summary>
        private ParticleFactory()
        {
            
        }
        #endregion

        #region Methods

        /// <summary>
        /// Drops every pooled particle, alive or not; later spawns allocate fresh Particle objects.
        /// </summary>
        public static void ClearParticles()
        {
            particles.Clear();
        }      

        /// <summary>
        /// Returns the pool list itself, not a copy, so changes a caller makes to it change the
        /// pool.
        /// </summary>
        public static List<Particle> Particles
        {
            get { return particles; }
        }

        /// <summary>
        /// Builds a new list on each call, in pool order; an empty pool or no live particles gives
        /// an empty list, never null.
        /// </summary>
        public static List<Particle> GetActiveParticles()
        {
            List<Particle> ActiveParticles = new List<Particle>();

            foreach (Particle p in particles)
            {
                if (p.Alive)
                {
                    ActiveParticles.Add(p);
                }
            }

            return ActiveParticles;
        }

        // Hopefully this will decrease the amount of particles thrown at drawing at once.
        public static List<Particle> GetActiveParticlesInView()
        {
            List<Particle> ActiveParticles = new List<Particle>();

            foreach (Particle p in particles)
            {
                if (p.Alive)
                {
                    // The test treats Position as the top-left corner, truncated to int, of a
                    // Width by Height box, so a particle that only partly overlaps the camera's
                    // ViewArea is still included.
                    if (Game1.Camera.ViewArea.Intersects(new Rectangle((int)p.Position.X, (int)p.Position.Y,
                        p.Width, p.Height)))
                    {
                        ActiveParticles.Add(p);
                    }
                }
            }

            return ActiveParticles;
        }

        /// <summary>
        /// Linear scan that returns the first particle whose Alive is false; with every entry
        /// alive, or an empty pool, it returns null and the caller grows the pool.
        /// </summary>
        private Particle getParticle()
        {
            foreach (Particle p in particles)
            {
                if (!p.Alive)
                {
                    return p;

                }
            }

            return null; // Returns null when no particles are available.
        }

        #region Parameterless Base Particle Generator
        /// <summary>
        /// Takes every visual setting from the caller, including the texture, and returns nothing,
        /// so the caller cannot reach the spawned particle.
        /// </summary>
        public void MakeGenericParticle(Vector2 position, Vector2 velocity, Texture2D texture, Rectangle sourceRectangle,
            float initScale, float scaleFactor, byte initAlpha, byte fadeSpeed, float initRot, float rotationSpeed,
            Vector2 origin, int FPS, int maxFrame, bool oneShot, float weight, Color color)
        {

            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // The argument order here shows the meaning of each setParameters slot; the private
            // helpers below pass the same slots in the same order, without the texture.
            p.setParameters(sourceRectangle, initScale, scaleFactor, initAlpha, fadeSpeed, initRot, rotationSpeed,
                origin, FPS, maxFrame, oneShot, weight, velocity, color, texture);

            // Position is applied last, through Teleport, after setParameters has set everything
            // else.
            p.Teleport(position);
        }
        #endregion

        #region Enemy Gibs

        /// <summary>
        /// Throws one blood gib in a random direction from position and starts it ahead along that
        /// direction.
        /// </summary>
        public void makeP_BloodGib(Vector2 position)
        {
            // Next's upper bound is exclusive, so this picks a whole degree from 0 to 359.
            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            // Next(-12, -5) gives -12 to -6, so the gib starts with speed 6 to 12 along negative
            // Y.
            Vector2 velocity = new Vector2(0f, Game1.RandomNumber.Next(-12, -5));
            // Tilts the launch direction by -100 to 99 degrees.
            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(MathHelper.ToRadians(Game1.RandomNumber.Next(-100, 100))));

            // Moves the start point four frames' worth of velocity ahead; for example velocity (0,
            // -8) unrotated starts the gib 32 pixels along negative Y from position.
            position = position + velocity * 4;

            // Picks one of four 8 by 8 cells on row 34: x is 144, 152, 160 or 168.
            int frame = Game1.RandomNumber.Next(0, 4);

            this.MakeGenericParticle(position, velocity,
                EnemyTexture, new Rectangle(144 + frame * 8, 34, 8, 8),
                4f, 0.985f, 255, 5, rotation,
                1f, new Vector2(4.0f, 4.0f), 1, 0, false, 2f, Color.White);
        }

        /// <summary>
        /// A static splat: zero velocity and 0 in both the rotation speed and weight slots, with
        /// origin (17, 17) at the centre of the 34 by 34 cell.
        /// </summary>
        public void makeP_BloodSplat(Vector2 position)
        {
            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            this.MakeGenericParticle(position, Vector2.Zero,
                EnemyTexture, new Rectangle(144 , 0, 34, 34),
                5f, 1.015f, 255, 12, rotation,
                0f, new Vector2(17f, 17f), 1, 0, false, 0f, Color.White);
        }

        #region Sketchy, See EnemyBlob/PlayerBlob class
        public void makeP_EnemyHead(Vector2 position, int frameX, int frameY)
        {
            // The clamps keep frameX in 0 to 2 and frameY in 0 to 1, so the source rectangle stays
            // inside a 3 by 2 grid of 19 pixel cells starting at (72, 46); for example frameX 5
            // and frameY -1 give the cell at (110, 46).
            if (frameX < 0)
            {
                frameX = 0;
            }

            if (frameX > 2)
            {
                frameX = 2;
            }

            if (frameY < 0)
            {
                frameY = 0;
            }

            if (frameY > 1)
            {
                frameY = 1;
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            Vector2 velocity = new Vector2(0f, -10);
            // Launches at speed 10 along negative Y, tilted by -30 to 29 degrees.
            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(MathHelper.ToRadians(Game1.RandomNumber.Next(-30, 30))));

            this.MakeGenericParticle(position, velocity,
                EnemyTexture, new Rectangle(72 + 19 * frameX, 46 + 19 * frameY, 19, 19),
                4f, 1f, 255, 8, rotation,
                2f, new Vector2(10.0f, 10.0f), 1, 0, false, 2.5f, Color.White);
        }

        /// <summary>
        /// Unlike the enemy parts, the starting rotation stays within -20 to 19 degrees, and the 16
        /// by 16 cell at (160, 42) is fixed.
        /// </summary>
        public void makeP_PlayerHead(Vector2 position)
        {
            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(-20, 20));

            Vector2 velocity = new Vector2(0f, -10);
            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(MathHelper.ToRadians(Game1.RandomNumber.Next(-30, 30))));

            this.MakeGenericParticle(position, velocity,
                EnemyTexture, new Rectangle(160, 42, 16, 16),
                4f, 1f, 255, 8, rotation,
                2f, new Vector2(8f, 8f), 1, 0, false, 2.5f, Color.White);
        }

        public void makeP_EnemyBody(Vector2 position, int frameY)
        {
            // Clamped to 0 to 2, giving one of three 14 pixel cells at y 28, 42 or 56.
            if (frameY < 0)
            {
                frameY = 0;
            }

            if (frameY > 2)
            {
                frameY = 2;
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            // Slower launch than the head (7.5 instead of 10), and the rotation speed slot below
            // is negative, -1.75, against the head's 2.
            Vector2 velocity = new Vector2(0f, -7.5f);
            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(MathHelper.ToRadians(Game1.RandomNumber.Next(-30, 30))));

            this.MakeGenericParticle(position, velocity,
                EnemyTexture, new Rectangle(130, 28 + 14 * frameY, 14, 14),
                4f, 1f, 255, 8, rotation,
                -1.75f, new Vector2(7f, 7f), 1, 0, false, 2.5f, Color.White);
        }

        /// <summary>
        /// Launch direction is any whole degree from 0 to 359 at speed 4; the origin (4, 8) is off
        /// the centre of the 12 by 12 cell, and the weight slot is 0.
        /// </summary>
        public void makeP_EnemyWing(Vector2 position)
        {
            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            Vector2 velocity = new Vector2(0f, -4f);
            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360))));

            this.MakeGenericParticle(position, velocity,
                EnemyTexture, new Rectangle(120, 74, 12, 12),
                4f, 1f, 255, 8, rotation,
                1.5f, new Vector2(4.0f, 8.0f), 1, 0, false, 0f, Color.White);
        }

        /// <summary>
        /// Same random launch as the wing, but with a centred origin on an 8 by 8 cell and weight
        /// 2.
        /// </summary>
        public void makeP_EnemyFoot(Vector2 position)
        {
            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            Vector2 velocity = new Vector2(0f, -4f);
            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360))));

            this.MakeGenericParticle(position, velocity,
                EnemyTexture, new Rectangle(111, 76, 8, 8),
                4f, 1f, 255, 8, rotation,
                1.5f, new Vector2(4.0f, 4.0f), 1, 0, false, 2f, Color.White);
        }

        /// <summary>
        /// Only the sign of velocity.X is used: the particle always launches with (-4, -7), or (4,
        /// -7) when velocity.X is negative, so it moves against the incoming horizontal direction;
        /// velocity.X of 0 counts as non-negative.
        /// </summary>
        public void makeP_Shuriken(Vector2 position, Vector2 velocity)
        {
            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            Vector2 offset = new Vector2(-4f, -7f);

            if (velocity.X < 0)
            {
                offset.X = offset.X * -1;
            }

            this.MakeGenericParticle(position, offset,
                EnemyTexture, new Rectangle(32, 78, 20, 8),
                4f, 1f, 255, 6, rotation,
                8.5f, new Vector2(10.0f, 4.0f), 1, 0, false, 3f, Color.White);
        }

        #endregion

        #endregion

        /// <summary>
        /// Spawns six particles: two smoke clouds, one basic explosion and three flares.
        /// </summary>
        public void MakeP_Explosion(Vector2 position)
        {
            Vector2 direction = new Vector2(0, 1);
            int firstrot = Game1.RandomNumber.Next(0, 360);

            // The two clouds start 24 pixels out on opposite sides of position, firstrot and
            // firstrot + 180 degrees, and drift outward at speed 1.5.
            direction = Vector2.Transform(direction, Matrix.CreateRotationZ(MathHelper.ToRadians(firstrot)));
            this.makeSmokeCloud(position + direction * 24, direction * 1.5f);

            direction = new Vector2(0, 1);
            direction = Vector2.Transform(direction,
                Matrix.CreateRotationZ(MathHelper.ToRadians(firstrot + 180)));
            this.makeSmokeCloud(position + direction * 24, direction * 1.5f);

            this.makeBasicExplosion(position);

            // The three flares are spaced 120 degrees apart with -30 to 30 degrees of jitter each
            // here, and makeExplosionFlare adds the same again; for example rotation 100 aims them
            // near 100, 220 and 340 degrees, each up to 60 degrees off.
            int rotation = Game1.RandomNumber.Next(0, 360);
            this.makeExplosionFlare(position, rotation + Game1.RandomNumber.Next(-30, 31));
            this.makeExplosionFlare(position, rotation + 120 + Game1.RandomNumber.Next(-30, 31));
            this.makeExplosionFlare(position, rotation + 240 + Game1.RandomNumber.Next(-30, 31));
        }

        public void MakeP_BasicExplosion(Vector2 position)
        {
            this.makeBasicExplosion(position);
        }

        /// <summary>
        /// The smoke inherits 15% of the rocket's velocity plus -3 to 3 on each axis; for example
        /// velocity (20, 0) gives (3, 0) before jitter. The flame gets the full velocity.
        /// </summary>
        public void MakeP_RocketTrail(Vector2 position, Vector2 velocity)
        {
            this.makeSmokeCloud_Rocket(position, velocity * 0.15f + new Vector2(
                Game1.RandomNumber.Next(-3, 4), Game1.RandomNumber.Next(-3, 4)));

            this.makeRocketFlame(position, velocity);
        }

        /// <summary>
        /// Spawns three particles: the impact end and two sparks, each spark with its own random
        /// direction.
        /// </summary>
        public void MakeP_LaserImpact(Vector2 position)
        {
            this.makeLaserImpactEnd(position);
            this.makeLaserImpactSpark(position);
            this.makeLaserImpactSpark(position);
        }

        /// <summary>
        /// The rotation is passed through unchanged; makeLaserFlare subtracts 45 degrees from it.
        /// </summary>
        public void MakeP_LaserBeginning(Vector2 position, float rotation)
        {
            this.makeLaserFlare(position, rotation);
        }

        public void MakeP_MinigunHit(Vector2 position)
        {
            this.makeSmokeCloud_Soft(position);
            this.makeMinigunSpark(position);
        }

        public void MakeP_MinigunFlare(Vector2 position, Vector2 velocity)
        {
            this.makeMinigunFlare(position, velocity);
        }

        /// <summary>
        /// May spawn nothing: makeMinigunStreak returns early on a zero velocity or a non-positive
        /// length.
        /// </summary>
        public void MakeP_MinigunStreak(Vector2 position, Vector2 velocity, float length)
        {
            this.makeMinigunStreak(position, velocity, length);
        }

        /// <summary>
        /// Only whether bounces is above zero matters; every positive count picks the same sprite.
        /// </summary>
        public void MakeP_RevolverBounce(Vector2 position, Vector2 velocity, int bounces)
        {
            this.makeRevolverBounce(position, velocity, bounces);
        }

        /// <summary>
        /// Spawns two shotgun-style smoke clouds, each with its own random spread and speed, then
        /// the revolver flare.
        /// </summary>
        public void MakeP_RevolverFlare(Vector2 position, Vector2 velocity)
        {
            this.makeSmokeCloud_Shotgun(position, velocity);
            this.makeSmokeCloud_Shotgun(position, velocity);
            this.makeRevolverFlare(position, velocity);
        }

        public void MakeP_RevolverTrail(Vector2 position, Vector2 velocity)
        {
            this.makeRevolverTrail(position, velocity);
        }

        public void MakeP_ChainsawSmoke(Vector2 position)
        {
            this.makeSmokeCloud_Soft(position);
        }

        /// <summary>
        /// Spawns four particles: three smoke clouds around the shotgun flare.
        /// </summary>
        public void MakeP_ShotgunFlare(Vector2 position, Vector2 velocity)
        {
            this.makeSmokeCloud_Shotgun(position, velocity);
            this.makeSmokeCloud_Shotgun(position, velocity);
            this.makeShotgunFlare(position, velocity);
            this.makeSmokeCloud_Shotgun(position, velocity);
        }

        /// <summary>
        /// Reuses the minigun spark; no smoke is added.
        /// </summary>
        public void MakeP_ShotgunHit(Vector2 position)
        {
            this.makeMinigunSpark(position);
        }

        public void MakeP_FlameSmoke(Vector2 position, Vector2 velocity)
        {
            this.makeSmokeCloud_Flamethrower(position, velocity);
        }

        /// <summary>
        /// With a velocity, spawns smoke and a flame that both use it; with null, skips the smoke
        /// and makeFlame picks a random velocity.
        /// </summary>
        public void MakeP_FlameImpact(Vector2 position, Nullable<Vector2> velocity)
        {
            if (velocity != null)
            {
                this.makeSmokeCloud_Flamethrower(position, (Vector2)velocity);
            }
            this.makeFlame(position, velocity);
        }

        public void MakeP_GrappleImpact(Vector2 position, Vector2 velocity)
        {
            this.makeColourlessFlash(position, velocity);
        }

        public void MakeP_JumpEffect(Vector2 position)
        {
            
        }

        #region Weapon effects

        /// <summary>
        /// Moves with velocity, unlike most flares here, and aims using the same 45 degree
        /// correction used by the revolver trail, shotgun flare and laser flare.
        /// </summary>
        private Particle makeColourlessFlash(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = Entity.Vector2ToRadians(velocity) - MathHelper.ToRadians(45);

            // Starts at alpha 192 with scale factor 1.05 in its slot, and origin (28, 100) inside
            // the 128 by 128 cell.
            p.setParameters(new Rectangle(640, 0 + 1728, 128, 128), 1.2f, 1.05f, 192, 32,
                rotation, 0f, new Vector2(28f, 100f), 1, 0, false, 0f, velocity, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeFlame(Vector2 position, Nullable<Vector2> velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // With no velocity given, each axis is a whole number from -8 to 8; both can be 0,
            // leaving a zero velocity.
            if (velocity == null)
            {
                velocity = new Vector2(Game1.RandomNumber.Next(-8, 9), Game1.RandomNumber.Next(-8, 9));
            }

            float rotation = Entity.Vector2ToRadians((Vector2)velocity);

            p.setParameters(new Rectangle(0, 0 + 1600, 64, 128), 1f, 1f, 255, 16,
                rotation, 0f, new Vector2(32, 64), 18, 1, true, 0f, (Vector2)velocity, Color.White);

            // Starts five frames' worth of velocity ahead of position; for example velocity (4, 0)
            // starts the flame 20 pixels along positive X.
            p.Teleport(position + (Vector2)velocity * 5);

            return p;
        }

        /// <summary>
        /// The same smoke cell as makeSmokeCloud, but with a random starting alpha, 0 in the fade
        /// slot and -1 in the weight slot.
        /// </summary>
        private Particle makeSmokeCloud_Flamethrower(Vector2 position, Vector2 velocity)
        {

            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));
            // Next's exclusive bound makes the alpha 125 to 224.
            byte alpha = (byte)Game1.RandomNumber.Next(125, 225);

            p.setParameters(new Rectangle(256, 0 + 320, 128, 128), 1.5f, 1.01f, alpha, 0,
                rotation, 0.1f, null, 1, 0, false, -1f, velocity, new Color(200, 200, 200));

            p.Teleport(position);

            return p;
        }

        /// <summary>
        /// The velocity only sets the rotation; the trail itself is passed Vector2.Zero and stays
        /// where it is placed.
        /// </summary>
        private Particle makeRevolverTrail(Vector2 position, Vector2 velocity)
        {

            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = Entity.Vector2ToRadians(velocity) - MathHelper.ToRadians(45);

            p.setParameters(new Rectangle(0, 0 + 576, 128, 128), 1.2f, 1f, 255, 96,
                rotation, 0f, new Vector2(108, 20), 1, 0, false, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeRevolverFlare(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // Picks one of three 128 by 128 cells at x 256, 512 or 768 on row 448;
            // makeMinigunFlare uses the same cells and differs only by starting at scale 0.9
            // instead of 1.2.
            int offset = Game1.RandomNumber.Next(0, 3);

            float rotation = Entity.Vector2ToRadians(velocity);

            p.setParameters(new Rectangle(256 + offset * 256, 0 + 448, 128, 128), 1.2f, 1.01f, 255, 16,
                rotation, 0f, new Vector2(64, 128), 24, 1, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeRevolverBounce(Vector2 position, Vector2 velocity, int bounces)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // Chooses the cell at x 128 for no bounces and x 512 for any bounce.
            int offset = 0;
            if (bounces > 0)
            {
                offset = 1;
            }

            float rotation = Entity.Vector2ToRadians(velocity);

            p.setParameters(new Rectangle(128 + offset * 384, 0 + 576, 128, 128), 1f, 1.015f, 255, 1,
                rotation, 0f, new Vector2(64f, 110f), 20, 1, true, 0f, Vector2.Zero, Color.White);

            // Starts 8 pixels along positive X and positive Y from position.
            p.Teleport(position + new Vector2(8));

            return p;
        }

        private Particle makeLaserImpactEnd(Vector2 position)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // Fixed rotation 0 with the null origin; all direction comes from the sprite itself.
            p.setParameters(new Rectangle(768, 0 + 64, 128, 128), 1.0f, 1.025f, 255, 5,
                0f, 0f, null, 3, 0, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeLaserFlare(Vector2 position, float rotation)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            p.setParameters(new Rectangle(896, 0 + 64, 128, 128), 1.0f, 1.025f, 255, 5,
                rotation - MathHelper.ToRadians(45), 0f, null, 4, 0, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        /// <summary>
        /// A small 8 by 8 spark with 0.95 in the scale factor slot and weight 1, so it shrinks as
        /// it moves.
        /// </summary>
        private Particle makeLaserImpactSpark(Vector2 position)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // Each axis is -7 to 7; if both come out 0 there is no direction to normalize, and the
            // spark keeps a zero velocity and falls from position.
            Vector2 velocity = new Vector2(Game1.RandomNumber.Next(-7, 8), Game1.RandomNumber.Next(-7, 8));
            if (velocity != Vector2.Zero)
            {
                velocity.Normalize();
            }
            // After normalizing, the spark moves at speed 5 in its random direction.
            velocity = velocity * 5;

            p.setParameters(new Rectangle(820, 0 + 112, 8, 8), 2f, 0.95f, 255, 4,
                0f, 0f, null, 0, 0, false, 1f, velocity, Color.White);

            p.Teleport(position);

            return p;
        }

        /// <summary>
        /// Uses a larger 192 by 192 cell with origin (32, 160), low in the cell, for the rotation
        /// pivot.
        /// </summary>
        private Particle makeShotgunFlare(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = Entity.Vector2ToRadians(velocity) - MathHelper.ToRadians(45);

            p.setParameters(new Rectangle(576, 0 + 704, 192, 192), 1f, 1.01f, 255, 16,
                rotation, 0f, new Vector2(32, 160), 24, 1, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        /// <summary>
        /// Same three random cells as makeRevolverFlare at a smaller starting scale.
        /// </summary>
        private Particle makeMinigunFlare(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            int offset = Game1.RandomNumber.Next(0, 3);

            float rotation = Entity.Vector2ToRadians(velocity);

            p.setParameters(new Rectangle(256 + offset * 256, 0 + 448, 128, 128), 0.9f, 1.01f, 255, 16,
                rotation, 0f, new Vector2(64, 128), 24, 1, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        /// <summary>
        /// Static spark with a random rotation of 0 to 359 degrees; also used for shotgun hits.
        /// </summary>
        private Particle makeMinigunSpark(Vector2 position)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            p.setParameters(new Rectangle(0, 0 + 448, 128, 128), 0.9f, 1.01f, 255, 1,
                rotation, 0f, null, 20, 1, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeMinigunStreak(Vector2 position, Vector2 velocity, float length)
        {
            // Rejects a zero direction, which has no angle or unit vector, and a non-positive
            // length, which would give a zero or negative divisor below; the caller then gets null
            // and no particle is spawned.
            if (velocity == Vector2.Zero || length <= 0)
            {
                return null;
            }

            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // Rotation is taken before Normalize, and depends only on the direction.
            float rotation = Entity.Vector2ToRadians(velocity);

            velocity.Normalize();

            // Speed becomes a whole number from 250 to 274, whatever the incoming magnitude.
            velocity = velocity * Game1.RandomNumber.Next(250, 275);

            // Works out to 60 times speed divided by length: length 1000 at speed 250 gives 15;
            // length 100 at speed 260 gives 156, clamped to 100; length 2000 at speed 250 gives
            // 7.5, clamped to 10. The int cast then drops the fraction.
            float lifetime = 60f / (length / velocity.Length());
            lifetime = MathHelper.Clamp(lifetime, 10, 100);

            // The clamped value goes in the slot MakeGenericParticle names FPS, and the streak
            // starts faint at alpha 64.
            p.setParameters(new Rectangle(288, 0 + 16, 4, 128), 2f, 1f, 64, 1,
                rotation, 0f, null, (int)lifetime, 0, true, 0f, velocity, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeBasicExplosion(Vector2 position)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            
            // A static 192 by 192 cell with the null origin, 3 in the maxFrame slot and oneShot
            // set.
            p.setParameters(new Rectangle(0, 0, 192, 192), 1.25f, 1f, 255, 0,
                0, 0f, null, 16, 3, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeExplosionFlare(Vector2 position, float rotationInDegrees)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            // Adds a second -30 to 30 degree jitter on top of whatever the caller already applied.
            rotationInDegrees += Game1.RandomNumber.Next(-30, 31);


            // Origin (0, 128) is the bottom-left corner of the 96 by 128 cell, so the flare turns
            // about that corner.
            p.setParameters(new Rectangle(0, 192, 96, 128), 1.25f, 1.01f, 255, 0,
                MathHelper.ToRadians(rotationInDegrees), 0f, new Vector2(0, 128), 16, 1, true, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeSmokeCloud(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            // Animated smoke: 5 in the maxFrame slot with oneShot set, grey tint 200, and 0 in the
            // fade slot.
            p.setParameters(new Rectangle(256, 0 + 320, 128, 128), 0.65f, 1.02f, 224, 0,
                rotation, 0f, null, 21, 5, true, 0f, velocity, new Color(200, 200, 200));

            p.Teleport(position);

            return p;
        }

        private Particle makeSmokeCloud_Soft(Vector2 position)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            // Faint static smoke: alpha 100, slow spin 0.5, weight -0.5 and a light grey tint 224.
            p.setParameters(new Rectangle(384, 0 + 320, 128, 128), 0.7f, 1.02f, 100, 4,
                rotation, 0.5f, null, 1, 0, false, -0.5f, Vector2.Zero, new Color(224, 224, 224));

            p.Teleport(position);

            return p;
        }

        private Particle makeSmokeCloud_Shotgun(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            // Each axis is nudged by one of -2/15, -1/15, 0, 1/15 or 2/15 before normalizing; a
            // zero incoming velocity whose nudges are both 0 has no direction, and stays zero.
            velocity.X += (float)Game1.RandomNumber.Next(-2, 3) / 15;
            velocity.Y += (float)Game1.RandomNumber.Next(-2, 3) / 15;
            if (velocity != Vector2.Zero)
            {
                velocity.Normalize();
            }
            // Speed becomes 3 to 11; for example an input (1, 0) nudged by (1/15, -2/15)
            // normalizes to about (0.99, -0.12) before this scaling.
            velocity = velocity * Game1.RandomNumber.Next(3, 12);

            p.setParameters(new Rectangle(384, 0 + 320, 128, 128), 0.7f, 1.025f, 150, 8,
                rotation, 0.5f, null, 1, 0, false, -0.5f, velocity, new Color(224, 224, 224));

            p.Teleport(position);

            return p;
        }

        private Particle makeSmokeCloud_Rocket(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = MathHelper.ToRadians(Game1.RandomNumber.Next(0, 360));

            // Rotation speed 1 and weight -1, with 5 in the maxFrame slot and oneShot set, from
            // the cell at (384, 192).
            p.setParameters(new Rectangle(384, 0 + 192, 128, 128), 0.7f, 1.02f, 224, 10,
                rotation, 1f, null, 20, 5, true, -1f, velocity, Color.White);

            p.Teleport(position);

            return p;
        }

        private Particle makeRocketFlame(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = Entity.Vector2ToRadians(velocity);

            // Moves with the rocket's full velocity and is aimed along it.
            p.setParameters(new Rectangle(0, 0 + 320, 128, 128), 0.75f, 1f, 255, 1,
                rotation, 0f, null, 24, 1, true, 0f, velocity, Color.White);

            p.Teleport(position);

            return p;
        }
        #endregion

        #region Player
        /// <summary>
        /// Public entry point that discards the particle makePlayerTrail returns.
        /// </summary>
        public void MakeP_PlayerTrail(Vector2 position, Vector2 velocity)
        {
            this.makePlayerTrail(position, velocity);
        }

        private Particle makePlayerTrail(Vector2 position, Vector2 velocity)
        {
            Particle p = getParticle();

            if (p == null)
            {
                p = new Particle(game);
                particles.Add(p);
            }

            float rotation = Entity.Vector2ToRadians(velocity);

            // A static afterimage aimed along velocity: starts at alpha 192 with 25 in the fade
            // slot and 0.975 in the scale factor slot.
            p.setParameters(new Rectangle(768, 0 + 1728, 128, 128), 1f, 0.975f, 192, 25,
                rotation, 0f, null, 1, 0, false, 0f, Vector2.Zero, Color.White);

            p.Teleport(position);

            return p;
        }
        #endregion
        #endregion
    }
}
