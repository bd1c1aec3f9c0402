/*
 * A pooled effect sprite that moves, scales, spins and fades once per update and steps through a
 * row of animation frames by elapsed time. setParameters sets every field anew, so a reused
 * particle keeps nothing from its last use. The particle dies when its alpha runs out or, if it is
 * one-shot, after its last frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TimeGuy
{
    /// <summary>
    /// One pooled effect sprite, set up by ParticleFactory through setParameters and dead once it
    /// fades out or, when one-shot, plays its last frame.
    /// </summary>
    public class Particle : Entity
    {
        Texture2D texture;
        Rectangle sourceRectangle;
        float scale;
        float scaleFactor;
        /// <summary>
        /// An int rather than a byte, so subtracting fadeSpeed can go below zero instead of
        /// wrapping round.
        /// </summary>
        int alpha;
        byte fadeSpeed;
        float rotation;
        float rotationSpeed;
        Vector2 origin;
        int FPS;
        int maxFrame;
        bool oneShot;
        Color color;

        int frame;
        float frameTimer;

        public Particle(Game1 game)
        {
        }

        public int Width
        {
            get { return (int)(sourceRectangle.Width * scale); }
        }

        public int Height
        {
            get { return (int)(sourceRectangle.Height * scale); }
        }

        /// <summary>
        /// Without a texture the particle draws from ParticleFactory.ParticleTexture; a null
        /// origin is the centre of the frame; FPS 0 never changes frame; fadeSpeed 0 never fades.
        /// </summary>
        public void setParameters(Rectangle sourceRectangle, float initScale, float scaleFactor, byte initAlpha,
            byte fadeSpeed, float initRot, float rotationSpeed, Vector2? origin, int FPS, int maxFrame, bool oneShot,
            float weight, Vector2 velocity, Color color, Texture2D texture = null)
        {
            this.texture = texture ?? ParticleFactory.ParticleTexture;
            this.sourceRectangle = sourceRectangle;
            scale = initScale;
            this.scaleFactor = scaleFactor;
            alpha = initAlpha;
            this.fadeSpeed = fadeSpeed;
            rotation = initRot;
            this.rotationSpeed = rotationSpeed;
            this.origin = origin ?? new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f);
            this.FPS = FPS;
            this.maxFrame = maxFrame;
            this.oneShot = oneShot;
            Weight = weight;
            Velocity = velocity;
            this.color = color;

            frame = 0;
            frameTimer = 0f;
            Alive = true;
        }

        public override void customUpdate(float elapsedTimeMilliseconds)
        {
            // Gravity and velocity are applied once per call, not per millisecond, and with no
            // tile collision. For example, velocity (2, -3) with weight 2 becomes (2, -2.5), which
            // moves the particle from (32, 32) to (34, 29.5).
            Velocity.Y += Weight * GRAVITY;
            Position += Velocity;
            scale *= scaleFactor;
            rotation += rotationSpeed;

            // With alpha 255 and fadeSpeed 5, alpha reaches 0 on the 51st update.
            alpha -= fadeSpeed;
            if (alpha <= 0)
            {
                Alive = false;
            }

            if (FPS > 0)
            {
                frameTimer += elapsedTimeMilliseconds;
                // Each 1000/FPS ms advances one frame. At 50 FPS with maxFrame 3 and 20 ms
                // updates, the fourth update wraps to frame 0 and a one-shot particle dies. The
                // Alive test stops a faded particle from stepping further.
                while (Alive && frameTimer >= 1000f / FPS)
                {
                    frameTimer -= 1000f / FPS;
                    frame++;
                    if (frame > maxFrame)
                    {
                        frame = 0;
                        Alive = !oneShot;
                    }
                }
            }
        }

        public override void customDraw(SpriteBatch spriteBatch)
        {
            // Frames sit side by side, so frame n is read n source widths to the right. The colour
            // is scaled by alpha/255 to fade it.
            spriteBatch.Draw(texture, Position, new Rectangle(sourceRectangle.X + frame * sourceRectangle.Width,
                sourceRectangle.Y, sourceRectangle.Width, sourceRectangle.Height), color * (alpha / 255f),
                rotation, origin, scale, SpriteEffects.None, 0f);
        }
    }
}
