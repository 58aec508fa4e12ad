/*
 * Waits until the GameCharacter comes near, then spawns PathMovingObject copies on a timer, each
 * one starting from Target.
 */
using System;
using UnityEngine;

namespace Common
{
    public class PathMovingObjectSpawner : MonoBehaviour
    {
        public PathNode Target;
        public PathMovingObject Spawnee;
        public float SpawnDelay;
        public float SpawnFrequency = 3f;
        public float SleepDistanceX;
        public float SleepDistanceY = 5f;

        private bool _enabled;

        void Update()
        {
            if (GameEventManager.IsPaused) return;
            if (_enabled) return;
            // Either axis being close enough is sufficient. With SleepDistanceX at 0 the X test
            // can never pass, so only a vertical distance under SleepDistanceY (5 by default)
            // starts spawning.
            if (Math.Abs(GameCharacter.GetInstance().transform.position.x - transform.position.x) < SleepDistanceX || 
                Math.Abs(GameCharacter.GetInstance().transform.position.y - transform.position.y) < SleepDistanceY)
            {
                // The method is found by its name string, so renaming Spawn stops spawning. The
                // first copy comes after SpawnDelay, then one every SpawnFrequency seconds.
                InvokeRepeating("Spawn", SpawnDelay, SpawnFrequency);
                _enabled = true;
            }
        }

        private void Spawn()
        {
            PathMovingObject instance = Instantiate(Spawnee, transform);
            instance.FirstNode = Target;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            // Marks the lower edge of the activation area: SleepDistanceY below the spawner and
            // SleepDistanceX to each side.
            Gizmos.DrawLine(transform.position + new Vector3(-SleepDistanceX, -SleepDistanceY, 0), transform.position + new Vector3(SleepDistanceX, -SleepDistanceY, 0));
            Gizmos.color = Color.blue;
            // The line to the target is drawn once a Target is set.
            if (Target != null)
            {
                Gizmos.DrawLine(transform.position, Target.transform.position);
            }
        }
    }
}
