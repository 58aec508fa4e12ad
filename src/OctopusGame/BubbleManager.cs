/*
 * Holds the bubble grid as rows of Bubble instances and builds it at Start, with the first
 * RowsFilledAtStart rows colored and the rest empty, then links each cell to its staggered
 * neighbours. A landed projectile fills the nearest empty cell. Connectivity from row 0 is then
 * rechecked, detached groups are destroyed, and DestructionManager plays the removals. When
 * destruction completes, a countdown of NewLineFrequency rounds may push every row down one and
 * add a random row on top, and the octopus gets a new projectile. Empty cells are told apart by
 * matching EmptyBubble's Color.
 */
using System;
using System.Linq;
using Common;
using UnityEngine;
using Random = UnityEngine.Random;

namespace OctopusGame
{
	public class BubbleManager : AbstarctEnablingSigleton<BubbleManager>
	{
		public Bubble EmptyBubble;
		public Bubble[] Bubbles;

		public int Width;
		public int Height;
		public int RowsFilledAtStart;
		public int MaxGroupSize;
		public int NewLineFrequency;

		private Bubble[][] _field;
		private int _shotsToNewLine;
		/// <summary>
		/// Row parity: with 1, even rows are unshifted and odd rows sit half a bubble left, as
		/// Start lays them out; AddNewLine flips it between 0 and 1.
		/// </summary>
		private int _currentShift = 1;

		private void Start()
		{
			_shotsToNewLine = NewLineFrequency;
			_field = new Bubble[Height][];
			var spriteRenderer = EmptyBubble.GetComponentInChildren<SpriteRenderer>();
			var spriteSize = spriteRenderer.bounds.size;

			for (int i = 0; i < Height; i++)
			{
				_field[i] = new Bubble[Width];
				
				var xOffset = i % 2 == 0 ? 0 : -spriteSize.x / 2;
				for (int j = 0; j < Width; j++)
				{
					var prefab = i < RowsFilledAtStart ? Bubbles[Random.Range(0, Bubbles.Length)] : EmptyBubble;
					var bubble = Instantiate(prefab, transform);
					bubble.FieldCoords = new Vector2(j, i);
					// Row i sits i sprite heights below the manager in local space.
					bubble.transform.localPosition = new Vector3(xOffset + j * spriteSize.x, -i * spriteSize.y, 0);
					bubble.Connectivity = i < RowsFilledAtStart;
					_field[i][j] = bubble;
				}
			}
			
			SetNeighbours();
		}

		private void SetNeighbours()
		{
			// Links are cleared first so that rebuilding after AddNewLine leaves no stale
			// neighbours.
			ForEachBubble(bubble => { bubble.ClearNeighbours(); });

			for (int i = 0; i < Height; i++)
			{
				for (int j = 0; j < Width; j++)
				{
					var bubble = _field[i][j];
					if (j > 0)
					{
						bubble.AddNeighbour(_field[i][j - 1]);
					}

					if (j < Width - 1)
					{
						bubble.AddNeighbour(_field[i][j + 1]);
					}

					// With _currentShift 1, an even row gets shift 1, so cell j links to columns j
					// and j+1 in the rows above and below, which sit half a bubble either side. An
					// odd row gets shift 0 and links to columns j-1 and j. The bounds checks drop
					// the missing column at each edge.
					var shift = (i + _currentShift) % 2;
					if (i > 0)
					{
						if (j + shift > 0)
						{
							bubble.AddNeighbour(_field[i - 1][j + shift - 1]);
						}

						if (j + shift < Width)
						{
							bubble.AddNeighbour(_field[i - 1][j + shift]);
						}
					}

					if (i < Height - 1)
					{
						if (j + shift > 0)
						{
							bubble.AddNeighbour(_field[i + 1][j + shift - 1]);
						}

						if (j + shift < Width)
						{
							bubble.AddNeighbour(_field[i + 1][j + shift]);
						}
					}
				}
			}
		}

		public void HandleNewBubble(BubbleProjectile projectile)
		{
			if (GameEventManager.IsPaused)
			{
				return;
			}
			var targetBubble = GetNearestEmptyBubble(projectile.transform.position);
			// FieldCoords.y holds the row as a float, so the bottom row Height-1 is matched within
			// a tolerance; filling it triggers game over, and the rest of the move still runs.
			if (Math.Abs(targetBubble.FieldCoords.y - (Height - 1)) < 0.01)
			{
				TriggerGameOver();
			}

			// Finds the palette prefab whose Color matches the projectile; First throws if none in
			// Bubbles has it.
			targetBubble.UpdateColor(Bubbles.First(bubble => bubble.Color == projectile.Color), MaxGroupSize);

			// Connectivity is recomputed after the cell changes, so groups cut off by this shot
			// are handled before StartDestruction runs.
			CheckConnectivity();

			AbstarctEnablingSigleton<DestructionManager>.GetInstance().StartDestruction();
		}

		public void TriggerGameOver()
		{
			var octopus = AbstarctEnablingSigleton<OctopusCharacter>.GetInstance();
			AbstarctEnablingSigleton<GameUiManager>.GetInstance().OnGameOver(AbstarctEnablingSigleton<BubbleRatingManager>.GetInstance().TotalRating, octopus.gameObject);
		}

		public void OnDestructionComplete()
		{
			// Counts destruction rounds; with NewLineFrequency 3, a new row arrives after every
			// third round and the counter resets.
			_shotsToNewLine--;
			if (_shotsToNewLine == 0)
			{
				AddNewLine();
				_shotsToNewLine = NewLineFrequency;
			}

			// The next projectile is spawned here, after each destruction round finishes.
			AbstarctEnablingSigleton<OctopusCharacter>.GetInstance().SpawnPorjectile();
		}

		private Bubble GetNearestEmptyBubble(Vector2 position)
		{
			Bubble nearest = null;
			var bestDistance = float.PositiveInfinity;

			for (int i = 0; i < Height; i++)
			{
				for (int j = 0; j < Width; j++)
				{
					var bubble = _field[i][j];
					// Only cells matching EmptyBubble's color are candidates, and distance is
					// measured in world space.
					if (bubble.Color != EmptyBubble.Color)
					{
						continue;
					}

					var distance = Vector2.Distance(position, bubble.transform.position);
					if (distance < bestDistance)
					{
						nearest = bubble;
						bestDistance = distance;
					}
				}
			}

			return nearest;
		}

		public Bubble GetNextProjectile()
		{
			return Bubbles[Random.Range(0, Bubbles.Length)];
		}

		public void CheckConnectivity()
		{
			// Connectivity is reset everywhere, then spread from each non-empty top-row cell by
			// UpdateConnectivity. Any colored cell still unflagged has no path to the top, and its
			// group is destroyed.
			ForEachBubble(bubble => { bubble.Connectivity = false; });
			
			for (int j = 0; j < Width; j++)
			{
				var bubble = _field[0][j];
				if (bubble.Color == EmptyBubble.Color)
				{
					bubble.Connectivity = false;
				}
				else
				{
					bubble.UpdateConnectivity();
				}
			}
			
			ForEachBubble(bubble =>
			{
				if (bubble.Color != EmptyBubble.Color && !bubble.Connectivity)
				{
					bubble.Group.Destroy(true);
				}
			});
		}

		public void ForEachBubble(Action<Bubble> action)
		{
			for (int i = 0; i < Height; i++)
			{
				for (int j = 0; j < Width; j++)
				{
					var bubble = _field[i][j];
					action(bubble);
				}
			}
		}

		private void AddNewLine()
		{
			// The bottom row's objects are destroyed because its array is overwritten by the row
			// above.
			foreach (var bubble in _field[Height - 1])
			{
				Destroy(bubble.gameObject);
			}
			
			var spriteRenderer = EmptyBubble.GetComponentInChildren<SpriteRenderer>();
			var spriteSize = spriteRenderer.bounds.size;
			// Every bubble moves down one sprite height in world space, matching the one-row shift
			// of FieldCoords below.
			ForEachBubble(bubble => { bubble.transform.position -= new Vector3(0, spriteSize.y, 0); });

			// Rows are copied from the bottom up, so each array moves before it is overwritten;
			// rows 0 and 1 share an array until row 0 is replaced.
			for (int i = _field.Length - 1; i >= 1; i--)
			{
				_field[i] = _field[i - 1];
				foreach (var bubble in _field[i])
				{
					bubble.FieldCoords += Vector2.up;
				}
			}

			// From 1 it becomes 0, so the new top row gets an offset of minus half a sprite width,
			// opposite to the old top row that is now row 1.
			_currentShift = Math.Abs(1 - _currentShift);
			var xOffset = (1 - _currentShift) * -spriteSize.x / 2;
			_field[0] = new Bubble[Width];
			for (int j = 0; j < Width; j++)
			{
				var prefab = Bubbles[Random.Range(0, Bubbles.Length)];
				var bubble = Instantiate(prefab, transform);
				bubble.FieldCoords = new Vector2(j, 0);
				bubble.transform.localPosition = new Vector3(xOffset + j * spriteSize.x, 0 * spriteSize.y, 0);
				bubble.Connectivity = true;
				_field[0][j] = bubble;
			}
			
			// Neighbours are rebuilt for the new parity before connectivity is rechecked from the
			// new top row.
			SetNeighbours();
			CheckConnectivity();
		}
	}
}
