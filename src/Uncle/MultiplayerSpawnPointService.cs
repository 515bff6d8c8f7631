using System;
using System.Collections.Generic;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    /// <summary>
    /// The places where the players of a multiplayer round start: one for each player, in order, each a
    /// different place while there are enough of them.
    /// </summary>
    public class MultiplayerSpawnPointService : ScriptableObject, IService
    {
        [Serializable]
        public class SpawnPoint
        {
            public Vector3 Position;
            public Vector3 Forward = Vector3.forward;
        }

        [SerializeField]
        private SpawnPoint[] spawnPoints;

        public IEnumerable<SpawnPoint> GetSpawnPoints(int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return this.spawnPoints[i % this.spawnPoints.Length];
            }
        }
    }
}
