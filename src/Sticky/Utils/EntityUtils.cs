/*
 * Null-safe tag checks for the player and enemy tags, plus a lookup of the local player among the
 * enabled entities.
 */
using System.Linq;
using UnityEngine;

namespace Sticky.Utils
{
    public static class EntityUtils
    {
        public const string PLAYER_TAG = "Player";
        public const string ENEMY_TAG = "Enemy";

        public static Entity GetLocalPlayer()
        {
            // Takes the earliest-enabled entity that is still enabled and tagged Player, or null
            // if there is none.
            return Entity.AllEntities.FirstOrDefault(IsPlayer);
        }

        public static bool IsPlayer(this Entity entity)
        {
            return entity != null && entity.HasTag(PLAYER_TAG);
        }

        public static bool IsPlayer(Collider collider)
        {
            Entity entity;
            return IsPlayer(collider, out entity);
        }

        public static bool IsPlayer(Collider collider, out Entity entity)
        {
            // Searches the collider's own object and then its parents; the collider itself must
            // not be null.
            entity = collider.GetComponentInParent<Entity>();
            return IsPlayer(entity);
        }

        public static bool IsEnemy(Entity entity)
        {
            return entity != null && entity.HasTag(ENEMY_TAG);
        }
    }
}
