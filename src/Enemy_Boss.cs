/*
 * A boss enemy that moves sideways in timed bursts, turns around after running into a wall, and
 * winds up a delayed sword attack when the player stands in front of it. customUpdate drives it
 * each frame from the elapsed milliseconds, in this order: the turn-around timer, the move timer,
 * friction, a sight check that arms attackTimer, the attack countdown, and the choice of art
 * frame. attackTimer is read by several steps: positive means winding up, negative means
 * recovering after attack(), and zero means ready. collidedWithTile feeds turnAroundTimer, and
 * Reset restores the spawn point and timers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TimeGuy
{
    public class Enemy_Boss : Enemy
    {
        Texture2D texture;
        int frameX;
        bool facingRight;
        bool initialRight;
        /// <summary>
        /// Milliseconds left before the facing flips; while this is above zero, no movement burst
        /// can start.
        /// </summary>
        int turnAroundTimer;

        Vector2 startPosition = Vector2.Zero; 

        int attackTimer;

        int TURN_AROUND_TIME = 600;

        int moveTimer = 500;
        /// <summary>
        /// Gap in milliseconds between bursts; moveTimer is refilled to this on every update while
        /// the boss is turning or still sliding, so the gap counts only from a full stop.
        /// </summary>
        int MOVE_TIME = 500;
        int MOVE_SPEED = 18;
        /// <summary>
        /// Velocity is multiplied by this once per update, not per millisecond. A burst of 18
        /// becomes 14.4, then 11.52, and after 13 updates it is about 0.79, below 1, so it snaps to
        /// zero.
        /// </summary>
        float DEACCELL_SPEED = 0.8f;

        int ATTACK_PRE_DELAY = 500;
        int ATTACK_POST_DELAY = 500;

        public Enemy_Boss(Vector2 position, bool initialRight)
        {

            width = 48;
            height = 84;

            Weight = 2f;

            Health = 40;
            MAX_HEALTH = 40;

            startPosition = position;

            this.initialRight = initialRight; 
            facingRight = initialRight;

            texture = game.Content.Load<Texture2D>("Sprites/enemySprites");
        }
        public override void Reset()
        {
            attackTimer = 0;

            // The boss is moved back to its spawn point and its own timers are cleared before
            // base.Reset runs.
            Teleport(startPosition); 
            facingRight = initialRight;
            moveTimer = MOVE_TIME;
            turnAroundTimer = 0; 
            base.Reset();
        }

        public override void customUpdate(float elapsedTimeMilliseconds)
        {
            //moving
            if (turnAroundTimer > 0)
            {
                // Holding moveTimer full means a burst can only start one full MOVE_TIME after the
                // turn ends.
                moveTimer = MOVE_TIME;

                turnAroundTimer -= (int)elapsedTimeMilliseconds;
                if (turnAroundTimer <= 0)
                {
                    // The timer is clamped to zero so that the next update takes the else branch
                    // and movement resumes.
                    facingRight = !facingRight;
                    turnAroundTimer = 0;
                }
            }
            else
            {
                if (moveTimer > 0)
                {
                    moveTimer -= (int)elapsedTimeMilliseconds;
                    if (moveTimer <= 0)
                    {
                        if (facingRight)
                        {
                            Velocity.X = MOVE_SPEED;
                        }
                        else
                            Velocity.X = -MOVE_SPEED;

                        moveTimer = MOVE_TIME;
                    }
                }
            }

            //decellerating
            if (Velocity.X != 0)
            {
                moveTimer = MOVE_TIME;


                Velocity.X *= DEACCELL_SPEED; 
                // Snapping small speeds to zero stops the endless shrinking, which lets the idle
                // frame and the move countdown come back.
                if (Math.Abs(Velocity.X) < 1f)
                {
                    Velocity.X = 0f;
                }
            }

            //looking for player
            if ((facingRight && Game1.Player.Center.X > Center.X && Game1.Player.Center.X < Center.X + 400f) ||
                (!facingRight && Game1.Player.Center.X < Center.X && Game1.Player.Center.X > Center.X - 400f))
            {
                // Together with the 400-unit forward reach, the player must also be within 256
                // units above or below the centre.
                if (Game1.Player.Center.Y > Center.Y - 256 && Game1.Player.Center.Y < Center.Y + 256)
                {
                    //charging attack
                    if (attackTimer == 0)
                    {
                        if (MIRIZOAudioEngine.GetInstance().HowManyActive("ready") <= 1)
                        {
                            MIRIZOAudioEngine.GetInstance().PlaySound("ready");
                        }

                        ParticleFactory.getInstance().MakeP_BasicExplosion(Center);

                        // A windup is armed only when attackTimer is exactly zero, so seeing the
                        // player never restarts a windup or cuts a recovery short.
                        attackTimer = ATTACK_PRE_DELAY;
                    }
                }
            }

            //resolving attack
            if (attackTimer > 0)
            {
                attackTimer -= (int)elapsedTimeMilliseconds;
                if (attackTimer <= 0)
                {
                    attack();
                }
            }
            else if (attackTimer < 0)
            {
                // Recovery counts up toward zero; the clamp lets the sight check arm the next
                // attack.
                attackTimer += (int)elapsedTimeMilliseconds;
                if (attackTimer >= 0)
                {
                    attackTimer = 0;
                }
            }

            //setting art
            if (attackTimer < 0)
            {
                // Art column 2 is used while recovering, column 1 while moving faster than 1, and
                // column 0 otherwise.
                frameX = 2;
            }
            else
            {
                if (Math.Abs(Velocity.X) > 1f)
                {
                    frameX = 1;
                }
                else
                {
                    frameX = 0;
                }
            }

            base.customUpdate(elapsedTimeMilliseconds);
        }

        private void attack()
        {
            //play a slice sound
            if (MIRIZOAudioEngine.GetInstance().HowManyActive("sfxKatana") <= 1)
            {
                MIRIZOAudioEngine.GetInstance().PlaySound("sfxKatana");
            }

            if (facingRight)
            {
                // The sword shot starts 100 units ahead of the centre and travels at 5 along the
                // facing direction.
                EntityFactory.getInstance().makeEnemyBullet_Sword(Center + new Vector2(100f, 0f), new Vector2(5f, 0f)); 
            }
            else
                EntityFactory.getInstance().makeEnemyBullet_Sword(Center + new Vector2(-100f, 0f), new Vector2(-5f, 0f)); 

            attackTimer = -ATTACK_POST_DELAY;
        }

        public override void customDraw(SpriteBatch spriteBatch)
        {
            SpriteEffects flip = SpriteEffects.None;
            if (!facingRight)
            {
                flip = SpriteEffects.FlipHorizontally;
            }

            // A 24 by 32 source cell at scale 4 draws 96 by 128; the 24-unit left shift centres
            // that 96 width over the 48-wide body.
            spriteBatch.Draw(texture, Position - new Vector2(12 * 2, 9 * 4) + new Vector2(damageOffset), new Rectangle(frameX * 24, 46, 24, 32), Color.White, 0f, Vector2.Zero, 4, flip, 0f);
        }

        protected override void collidedWithTile(Vector2 adjVector)
        {
            // A sideways hit starts the turn, pushes the boss 20 times the adjustment away from
            // the wall and stops it; vertical hits are left to the base class.
            if (adjVector.X != 0)
            {
                turnAroundTimer = TURN_AROUND_TIME; 
                Move(adjVector*20f, 1f);
                Velocity = Vector2.Zero; 
            }
            else
                base.collidedWithTile(adjVector);
        }

        public override void TakeDamage(int damageAmount, bool causesFlinching)
        {
            if (MIRIZOAudioEngine.GetInstance().HowManyActive("bloodSplat") <= 2)
            {
                MIRIZOAudioEngine.GetInstance().PlaySound("bloodSplat");
            }

            if (MIRIZOAudioEngine.GetInstance().HowManyActive("die_med") <= 2)
            {
                MIRIZOAudioEngine.GetInstance().PlaySound("die_med");
            }

            // The sounds and seven gibs come before base.TakeDamage applies the damage.
            for (int x = 0; x < 7; x++)
            {
                ParticleFactory.getInstance().makeP_BloodGib(Center);
            }

            base.TakeDamage(damageAmount, causesFlinching);
        }
        public override void Die()
        {
            ParticleFactory.getInstance().makeP_BloodSplat(Center);

            for (int x = 0; x < 15; x++)
            {
                ParticleFactory.getInstance().makeP_BloodGib(Center);
            }

            // Body pieces are spread around the centre: the feet 12 units to each side and below,
            // the head 20 units above.
            ParticleFactory.getInstance().makeP_EnemyBody(Center, 2);
            ParticleFactory.getInstance().makeP_EnemyFoot(Center + new Vector2(-12, 12));
            ParticleFactory.getInstance().makeP_EnemyFoot(Center + new Vector2(12, 12));
            ParticleFactory.getInstance().makeP_EnemyHead(Center + new Vector2(0, -20), 2, 0);

            if (MIRIZOAudioEngine.GetInstance().HowManyActive("die_low") <= 2)
            {
                MIRIZOAudioEngine.GetInstance().PlaySound("die_low");
            }

            base.Die();
        }
    }
}
