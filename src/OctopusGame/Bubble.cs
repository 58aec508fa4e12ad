/*
 * A field bubble that tracks up to six neighbours, a same-colour group shared with them, and
 * whether it is connected to row zero. Adding neighbours merges equal-coloured groups; recolouring
 * rebuilds the group, destroys it if too large, then recomputes connectivity. Each frame a
 * TextMesh shows group size plus c or n.
 */
using System;
using System.Linq;
using Common;
using UnityEngine;

namespace OctopusGame {
    public class Bubble : MonoBehaviour {
        public int Color;
        public BubbleGroup Group { get; set; }

        public Vector2 FieldCoords { get; set; }
        public bool Connectivity { get; set; }

        private Boo.Lang.List<Bubble> _neighbours;
        private TextMesh _groupSizeText;
        private BubbleGraphicHolder _graphicHolder;

        private void Awake() {
            // Every bubble starts alone in its own group; merges happen as neighbours are added.
            Group = new BubbleGroup(Color, this);
            _neighbours = new Boo.Lang.List<Bubble>(6);
            _groupSizeText = gameObject.AddComponent<TextMesh>();
            _groupSizeText.characterSize = 0.15f;
            _groupSizeText.alignment = TextAlignment.Center;
            _groupSizeText.anchor = TextAnchor.MiddleCenter;
            _groupSizeText.color = UnityEngine.Color.black;
            _graphicHolder = GetComponentInChildren<BubbleGraphicHolder>();
        }


        public void UpdateGroup(BubbleGroup group) {
            Group = @group;
        }

        public void AddNeighbour(Bubble neighbour) {
            // More than six only logs an error; the neighbour is still added.
            if (_neighbours.Count >= 6) {
                Debug.LogError("Trying to add more than six neighbours! pos = " + FieldCoords);
            }

            _neighbours.Add(neighbour);
            TryMergeGroups(this, neighbour);
        }

        private static void TryMergeGroups(Bubble left, Bubble right) {
            if (left.Color != right.Color || left.Group == right.Group)
                return;

            left.Group.Merge(right.Group); 
        }

        public void ClearNeighbours() {
            // Leaves the old group before starting a fresh one, so former groupmates no longer
            // count it.
            Group.RemoveBubble(this);
            Group = new BubbleGroup(Color, this);
            _neighbours.Clear();
        }

        private void Update() {
            _groupSizeText.text = Group.Size + (Connectivity ? "c" : "n");
        }

        public void UpdateColor(Bubble bubblePrefab, int maxGroupSize) {
            Color = bubblePrefab.Color;
            // The group is rebuilt from scratch: a bubble recoloured blue beside blue groups of 2
            // and 3 ends in a group of 6, destroyed if maxGroupSize is 5.
            Group.RemoveBubble(this);
            Group = new BubbleGroup(bubblePrefab.Color, this);
            foreach (var neighbour in _neighbours) {
                TryMergeGroups(this, neighbour);
            }

            UpdateGraphics(bubblePrefab);

            if (Group.Size > maxGroupSize) {
                // Counts members as destroyed and recolours them empty, passing int.MaxValue so
                // those recolours never destroy again.
                Group.Destroy(false);
            }

            UpdateConnectivity();
        }

        public void UpdateGraphics(Bubble bubblePrefab) {
            Color = bubblePrefab.Color;
            DestroyGraphicHolder();
            _graphicHolder = Instantiate(bubblePrefab.GetComponentInChildren<BubbleGraphicHolder>(), transform);
        }

        private void DestroyGraphicHolder() {
            DestructionManager.GetInstance().AddBubble(this);
        }

        public void UpdateConnectivity() {
            var emptyColor = BubbleManager.GetInstance().EmptyBubble.Color;
            if (Color == emptyColor) {
                Connectivity = false;
                return;
            }

            if (Math.Abs(FieldCoords.y) < 0.01) {
                Connectivity = true;
            }
            else {
                // Outside row zero a bubble is connected only if some neighbour already is.
                Connectivity = _neighbours.Any(bubble => bubble.Connectivity);
            }

            // Once connected it updates unconnected, non-empty neighbours, so connectivity floods
            // outward; becoming unconnected notifies no one.
            if (Connectivity) {
                foreach (var bubble in _neighbours) {
                    if (bubble.Color == emptyColor) {
                        continue;
                    }

                    if (!bubble.Connectivity) {
                        bubble.UpdateConnectivity();
                    }
                }
            }
        }

        private void OnDestroy() {
            Group.RemoveBubble(this);
            // Unlinking both ways keeps neighbours from touching a destroyed bubble.
            foreach (var bubble in _neighbours) {
                bubble._neighbours.Remove(this);
            }
        }

        public override string ToString() {
            return "Bubble " + FieldCoords;
        }
    }
}
