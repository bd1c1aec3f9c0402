using System;

namespace TimeGuy
{
    public class Enemy : Entity
    {
        /// <summary>
        /// The game whose Content enemies load from; Game1 sets it before it builds any enemy.
        /// </summary>
        public static Game1 game;

        public int Health;
        public int MAX_HEALTH;
        /// <summary>
        /// Shake drawn while flinching: it flips side and shrinks every frame until it is gone.
        /// </summary>
        public float damageOffset;

        public override void customUpdate(float elapsedTimeMilliseconds)
        {
            damageOffset *= -0.8f;
            if (Math.Abs(damageOffset) < 0.5f)
            {
                damageOffset = 0f;
            }

            base.customUpdate(elapsedTimeMilliseconds);
        }

        public virtual void TakeDamage(int damageAmount, bool causesFlinching)
        {
            Health -= damageAmount;

            if (causesFlinching)
            {
                damageOffset = 8f;
            }

            if (Health <= 0)
            {
                Die();
            }
        }

        public virtual void Die()
        {
            Alive = false;
        }

        public override void Reset()
        {
            Health = MAX_HEALTH;
            damageOffset = 0f;
            base.Reset();
        }
    }
}
