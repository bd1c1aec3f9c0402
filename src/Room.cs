/*
 * Builds a fixed box of 64-pixel tiles from the given bounds and answers overlap queries against
 * it. A floor row runs along the bottom edge, and wall columns stand at the left and right edges
 * above the floor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TimeGuy
{
    /// <summary>
    /// The one-screen room: a floor and two walls of solid tiles, drawn with a blank placeholder.
    /// </summary>
    public class Room
    {
        const int TILE_SIZE = 64;

        public List<Rectangle> Tiles = new List<Rectangle>();
        Texture2D texture;

        public Room(Rectangle bounds, Texture2D texture)
        {
            this.texture = texture;
            for (int x = bounds.Left; x < bounds.Right; x += TILE_SIZE)
            {
                Tiles.Add(new Rectangle(x, bounds.Bottom - TILE_SIZE, TILE_SIZE, TILE_SIZE));
            }

            // Stopping above the floor row keeps the corner tiles from being added twice. For
            // 1280x720 bounds this gives 20 floor tiles and 22 wall tiles.
            for (int y = bounds.Top; y < bounds.Bottom - TILE_SIZE; y += TILE_SIZE)
            {
                Tiles.Add(new Rectangle(bounds.Left, y, TILE_SIZE, TILE_SIZE));
                Tiles.Add(new Rectangle(bounds.Right - TILE_SIZE, y, TILE_SIZE, TILE_SIZE));
            }
        }

        public bool IsSolid(Vector2 position, int width, int height)
        {
            foreach (Rectangle tile in Tiles)
            {
                // The comparisons are strict, so edges that only touch do not count and an entity
                // resting on a tile is not inside it.
                if (position.X < tile.Right && position.X + width > tile.Left &&
                    position.Y < tile.Bottom && position.Y + height > tile.Top)
                {
                    return true;
                }
            }

            return false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Rectangle tile in Tiles)
            {
                // Each tile is inset by a pixel on every side, so gaps show between tiles.
                spriteBatch.Draw(texture, new Rectangle(tile.X + 1, tile.Y + 1, TILE_SIZE - 2, TILE_SIZE - 2), Color.DimGray);
            }
        }
    }
}
