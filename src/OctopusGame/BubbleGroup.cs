/*
 * A set of same-coloured bubbles acting as one group: merging unions two groups' members into one
 * set and points every member at it, and destroying reports the size to the rating manager and
 * turns each member empty.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;

namespace OctopusGame {
    public class BubbleGroup {
        public readonly int Color;
        public readonly HashSet<Bubble> Bubbles;

        public BubbleGroup(int color, Bubble initial) {
            Color = color;
            Bubbles = new HashSet<Bubble>();
            Bubbles.Add(initial);
        }

        public int Size {
            get { return Bubbles.Count; }
        }

        public BubbleGroup Merge(BubbleGroup other) {
            if (other.Equals(this)) {
                return this;
            }

            if (other.Color != Color) {
                Debug.LogError("Trying to merge groups of same size");
            }

            // With this of size 2 and other of size 5, this is kept; equal sizes keep other. Both
            // member sets are unioned into the kept one.
            var result = other.Size > Size ? this : other;
            result.Bubbles.UnionWith(Bubbles);
            result.Bubbles.UnionWith(other.Bubbles);

            foreach (var bubble in result.Bubbles) {
                bubble.UpdateGroup(result);
            }

            return result;
        }

        public void RemoveBubble(Bubble buble) {
            Bubbles.Remove(buble);
        }

        public void Destroy(bool disconnected) {
            Bubble emptyBubble = BubbleManager.GetInstance().EmptyBubble;
            if (disconnected) {
                BubbleRatingManager.GetInstance().AddDisconnectedBubbles(Bubbles.Count);                
            }
            else {
                BubbleRatingManager.GetInstance().AddDestroyedBubbles(Bubbles.Count);
            }

            foreach (var bubble in Bubbles) {
                // A fresh single-member group is assigned first, so UpdateColor removes the bubble
                // from it rather than from the set being iterated.
                bubble.Group = new BubbleGroup(emptyBubble.Color, bubble);
                bubble.UpdateColor(emptyBubble, int.MaxValue);
            }
        }
    }
}
