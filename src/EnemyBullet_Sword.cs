using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TimeGuy
{
    /// <summary>
    /// A sword thrown by the boss: it flies straight, centred on where it was made, and is gone
    /// when it hits a tile.
    /// </summary>
    public class EnemyBullet_Sword : Entity
    {
        public EnemyBullet_Sword(Vector2 position, Vector2 velocity)
        {
            width = 64;
            height = 16;
            Weight = 0f;
            Velocity = velocity;
            Teleport(position - new Vector2(width / 2, height / 2));
        }

        protected override void collidedWithTile(Vector2 adjVector)
        {
            Alive = false;
        }

        public override void customDraw(SpriteBatch spriteBatch)
        {
            SpriteEffects flip = SpriteEffects.None;
            if (Velocity.X < 0)
            {
                flip = SpriteEffects.FlipHorizontally;
            }

            spriteBatch.Draw(ParticleFactory.EnemyTexture, Position, new Rectangle(0, 86, 16, 4), Color.White, 0f, Vector2.Zero, 4, flip, 0f);
        }
    }
}
