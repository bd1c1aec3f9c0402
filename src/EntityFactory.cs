using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TimeGuy
{
    /// <summary>
    /// Singleton that makes the entities spawned during play; Game1 updates and draws them and
    /// drops the dead ones.
    /// </summary>
    public class EntityFactory
    {
        private static EntityFactory instance;

        public List<Entity> Entities = new List<Entity>();

        public static EntityFactory getInstance()
        {
            if (instance == null)
            {
                instance = new EntityFactory();
            }
            return instance;
        }

        private EntityFactory()
        {
        }

        public void makeEnemyBullet_Sword(Vector2 position, Vector2 velocity)
        {
            Entities.Add(new EnemyBullet_Sword(position, velocity));
        }
    }
}
