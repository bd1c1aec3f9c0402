using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TimeGuy
{
    /// <summary>
    /// The player, standing in the room; its art is a blank placeholder.
    /// </summary>
    public class Player : Entity
    {
        Texture2D texture;

        public Player(Vector2 position, Texture2D texture)
        {
            width = 32;
            height = 64;
            this.texture = texture;
            Teleport(position);
        }

        public override void customDraw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, width, height), Color.White);
        }
    }
}
