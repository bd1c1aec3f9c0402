using Microsoft.Xna.Framework;

namespace TimeGuy
{
    /// <summary>
    /// The part of the world on screen; it stays fixed over the one-screen room.
    /// </summary>
    public class Camera
    {
        public Rectangle ViewArea;

        public Camera(Rectangle viewArea)
        {
            ViewArea = viewArea;
        }
    }
}
