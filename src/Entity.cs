using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TimeGuy
{
    /// <summary>
    /// Base of everything that moves in the room. Velocities are in pixels per frame.
    /// </summary>
    public class Entity
    {
        public const float GRAVITY = 0.25f;

        public Vector2 Position;
        public Vector2 Velocity;
        public int width;
        public int height;
        public float Weight = 1f;
        public bool Alive = true;

        public Vector2 Center
        {
            get { return Position + new Vector2(width / 2f, height / 2f); }
        }

        public void Teleport(Vector2 position)
        {
            Position = position;
        }

        /// <summary>
        /// Moves by amount x factor, one axis at a time in steps of at most a pixel; a step that
        /// ends inside a solid tile of the room is taken back and reported to collidedWithTile.
        /// </summary>
        public void Move(Vector2 amount, float factor)
        {
            moveAxis(new Vector2(amount.X * factor, 0f));
            moveAxis(new Vector2(0f, amount.Y * factor));
        }

        private void moveAxis(Vector2 amount)
        {
            int steps = (int)Math.Ceiling(amount.Length());
            Vector2 step = amount / steps;
            for (int i = 0; i < steps; i++)
            {
                Position += step;
                if (Game1.Room.IsSolid(Position, width, height))
                {
                    Position -= step;
                    collidedWithTile(-step);
                    return;
                }
            }
        }

        protected virtual void collidedWithTile(Vector2 adjustment)
        {
            if (adjustment.X != 0)
            {
                Velocity.X = 0f;
            }

            if (adjustment.Y != 0)
            {
                Velocity.Y = 0f;
            }
        }

        public virtual void customUpdate(float elapsedTimeMilliseconds)
        {
            Velocity.Y += GRAVITY * Weight;
            Move(Velocity, 1f);
        }

        public virtual void customDraw(SpriteBatch spriteBatch)
        {
        }

        public virtual void Reset()
        {
            Velocity = Vector2.Zero;
            Alive = true;
        }

        /// <summary>
        /// Angle of a direction for sprites that point up at rotation 0: (0, -1) gives 0, and the
        /// angle grows clockwise on screen.
        /// </summary>
        public static float Vector2ToRadians(Vector2 vector)
        {
            return (float)Math.Atan2(vector.X, -vector.Y);
        }
    }
}
