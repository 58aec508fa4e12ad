/*
 * Lets other code subscribe to 2D collisions on this object, keyed by a component type the other
 * object must carry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common {
    /// <summary>
    /// Wrapper над Unity Collider для вызова коллбэков, с разделением по типам других обьектов
    /// </summary>
    public class CollisionListeningObject : MonoBehaviour {
        public delegate void OnCollision2DAction(Collision2D other);

        private readonly Dictionary<Type, OnCollision2DAction> _delegates = new Dictionary<Type, OnCollision2DAction>();


        public void RegisterCallback(Type type, OnCollision2DAction callback) {
            var updatedDelegate = callback;
            if (_delegates.ContainsKey(type)) {
                // The new callback is combined ahead of earlier ones, so it runs first, and
                // registering the same callback twice runs it twice.
                updatedDelegate += _delegates[type];
            }

            _delegates[type] = updatedDelegate;
        }

        private void OnCollisionEnter2D(Collision2D other) {
            foreach (var keyValuePair in _delegates) {
                // Each registered type is checked separately, so an object carrying several
                // registered types triggers each matching callback once per collision.
                var someComponent = other.gameObject.GetComponent(keyValuePair.Key);
                if (someComponent != null) {
                    keyValuePair.Value.Invoke(other);
                }
            }
        }
    }
}
