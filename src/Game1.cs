/*
 * Runs the one-room game. LoadContent builds the camera, the room from the camera's area, the
 * player and the boss, then resets the player and the boss. Each Update advances the player, the
 * boss while it is alive, the factory's entities and the live particles. Draw paints the room and
 * then those in the same order, but only the particles in view. Player, Camera and Room are static
 * and entities reach the room through Game1.Room when they move, so LoadContent must have run
 * before any update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TimeGuy
{
    /// <summary>
    /// The game: one room with the player and the boss, the swords it throws and the particles.
    /// </summary>
    public class Game1 : Game
    {
        public static Player Player;
        public static Camera Camera;
        public static Room Room;
        public static Random RandomNumber = new Random();

        public Enemy_Boss Boss;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            // Set here, before LoadContent, so the static is in place when the boss is built
            // there.
            Enemy.game = this;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            ParticleFactory.getInstance(this);

            // A one-pixel white texture, tinted at draw time, serves as the placeholder art for
            // the room and the player.
            Texture2D blank = new Texture2D(GraphicsDevice, 1, 1);
            blank.SetData(new[] { Color.White });

            Camera = new Camera(GraphicsDevice.Viewport.Bounds);
            Room = new Room(Camera.ViewArea, blank);
            // With a 720-pixel-high view the floor's top is at 656, so this 64-high player stands
            // exactly on it.
            Player = new Player(new Vector2(700, 592), blank);
            Boss = new Enemy_Boss(new Vector2(300, 300), true);

            Player.Reset();
            Boss.Reset();
        }

        protected override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            Player.customUpdate(elapsed);
            if (Boss.Alive)
            {
                Boss.customUpdate(elapsed);
            }

            foreach (Entity entity in EntityFactory.getInstance().Entities)
            {
                entity.customUpdate(elapsed);
            }
            // Dead entities are dropped after the loop, because removing from a List while
            // enumerating it makes the enumerator throw.
            EntityFactory.getInstance().Entities.RemoveAll(entity => !entity.Alive);

            foreach (Particle p in ParticleFactory.GetActiveParticles())
            {
                p.customUpdate(elapsed);
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();
            Room.Draw(spriteBatch);
            Player.customDraw(spriteBatch);
            if (Boss.Alive)
            {
                Boss.customDraw(spriteBatch);
            }

            foreach (Entity entity in EntityFactory.getInstance().Entities)
            {
                entity.customDraw(spriteBatch);
            }

            foreach (Particle p in ParticleFactory.GetActiveParticlesInView())
            {
                p.customDraw(spriteBatch);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
