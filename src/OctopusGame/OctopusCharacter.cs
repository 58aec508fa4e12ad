/*
 * Drives the shooter. It holds one unlaunched projectile at a time, shows an aiming line while the
 * mouse button is held, and launches toward the cursor on release. An aim is accepted only when a
 * raycast along it hits some Border, and otherwise the line turns FalseTrajectoryColor. After
 * launch no projectile is held until BubbleManager calls SpawnPorjectile at the end of a
 * destruction round.
 */
using System.Linq;
using Common;
using UnityEngine;

namespace OctopusGame
{
	public class OctopusCharacter : AbstarctEnablingSigleton<OctopusCharacter>
	{
		public BubbleProjectile Projectile;
		public float TrajectorySpeed = 4;
		public Color TrajectoryColor = Color.white;
		public Color FalseTrajectoryColor = Color.red;

		private BubbleProjectile _currentProjectile;
		private LineRenderer _lineRenderer;
		private Vector2 _lineStartPos;
		
		private void Start()
		{
			GameEventManager.Resume(gameObject);
			_lineRenderer = GetComponentInChildren<LineRenderer>();
			// The line's first point is pinned at the line object's position and kept as the
			// aiming origin.
			_lineRenderer.SetPosition(0, _lineRenderer.transform.position);
			_lineStartPos = _lineRenderer.GetPosition(0);
			SpawnPorjectile();
		}

		private void Update()
		{
			if (GameEventManager.IsPaused)
			{
				return;
			}
			
			// The line is hidden each frame and shown again only while the button is held.
			_lineRenderer.gameObject.SetActive(false);
			
			if (!_currentProjectile)
			{
				return;
			}

			if (Input.GetMouseButtonUp(0))
			{
				// The projectile is snapped back to the octopus before launch.
				_currentProjectile.transform.position = transform.position;
				var direction = (Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position).normalized;
				var hits = Physics2D.RaycastAll(transform.position, direction * 20);
				// valid is true when at least one hit has a Border; an aim that reaches no border
				// leaves the projectile unlaunched.
				var valid = !hits.All(hit => !hit.collider.GetComponent<Border>());
				if (!valid)
				{
					return;
				}
				_currentProjectile.Direction = direction.magnitude > 0 ? direction : Vector3.up;
				// Dropping the reference stops further input from steering this shot; the next one
				// comes from SpawnPorjectile.
				_currentProjectile = null;
			}

			if (Input.GetMouseButton(0))
			{
				_lineRenderer.gameObject.SetActive(true);
				var mousePos = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition);
				var direction = (mousePos - _lineStartPos).normalized;
				_lineRenderer.SetPosition(1, _lineStartPos + direction * 15);
				// Scrolling the texture offset with level time animates the line; TrajectorySpeed
				// sets the rate.
				_lineRenderer.material.SetTextureOffset("_MainTex", -1f * new Vector2(Time.timeSinceLevelLoad * TrajectorySpeed, 0));
				
				var hits = Physics2D.RaycastAll(transform.position, direction * 20);
				var valid = !hits.All(hit => !hit.collider.GetComponent<Border>());
					if (!valid)
				{
					_lineRenderer.startColor = FalseTrajectoryColor;
					_lineRenderer.endColor = FalseTrajectoryColor;
				}
				else
				{
					_lineRenderer.startColor = TrajectoryColor;
					_lineRenderer.endColor = TrajectoryColor;
				}
			}
		}

		public void SpawnPorjectile()
		{
			if (_currentProjectile != null)
			{
				Debug.LogError("Trying to spawn second projectile");
				return;
			}
			_currentProjectile = Instantiate(Projectile);
			_currentProjectile.transform.position = transform.position;
			_currentProjectile.SetColor(AbstarctEnablingSigleton<BubbleManager>.GetInstance().GetNextProjectile());
		}
	}
}
