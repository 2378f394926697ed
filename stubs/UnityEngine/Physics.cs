// Stand-in for the Unity engine: plain 2D physics (written for this project, not Unity's code).
// Bodies move, colliders overlap and triggers fire; there is no solid collision response.
using System;
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float angularDrag;
		[NonSerialized] internal Vector2? target;

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public void MovePosition(Vector2 p) { target = p; }

		internal void Step(float dt)
		{
			if (target.HasValue) position = target.Value;
			else if (velocity != Vector2.zero) position = position + velocity * dt;
			target = null;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal Vector2 Center { get { return (Vector2)transform.position + offset; } }

		// The world box that holds the collider.
		internal abstract Rect Bounds();
		internal abstract bool OverlapsCircle(Vector2 c, float r);
		internal abstract bool OverlapsBox(Rect box);

		internal bool Overlaps(Collider2D other)
		{
			if (other is CircleCollider2D circle) return OverlapsCircle(circle.Center, circle.WorldRadius);
			if (other is TilemapCollider2D) return other.Overlaps(this);
			return OverlapsBox(other.Bounds());
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal override Rect Bounds() { float r = WorldRadius; return new Rect(Center.x - r, Center.y - r, 2 * r, 2 * r); }
		internal override bool OverlapsCircle(Vector2 c, float r) { return Vector2.Distance(Center, c) < WorldRadius + r; }
		internal override bool OverlapsBox(Rect box) { return Physics2D.CircleBox(Center, WorldRadius, box); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Rect Bounds()
		{
			Vector3 s = transform.lossyScale;
			float w = size.x * Mathf.Abs(s.x), h = size.y * Mathf.Abs(s.y);
			return new Rect(Center.x - w / 2, Center.y - h / 2, w, h);
		}
		internal override bool OverlapsCircle(Vector2 c, float r) { return Physics2D.CircleBox(c, r, Bounds()); }
		internal override bool OverlapsBox(Rect box) { return Physics2D.BoxBox(Bounds(), box); }
	}

	public class Collision2D { }

	public static class Physics2D
	{
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static bool CircleBox(Vector2 c, float r, Rect b)
		{
			float x = Mathf.Clamp(c.x, b.xMin, b.xMax), y = Mathf.Clamp(c.y, b.yMin, b.yMax);
			return (c.x - x) * (c.x - x) + (c.y - y) * (c.y - y) < r * r;
		}

		internal static bool BoxBox(Rect a, Rect b)
		{
			return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
		}

		static List<Collider2D> Colliders()
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled) list.Add(c);
			return list;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			return Colliders().FindAll(c => c.OverlapsCircle(point, radius)).ToArray();
		}

		internal static void Clear() { touching.Clear(); }

		// Sends OnTriggerEnter2D to both sides of each pair that has begun to overlap where the
		// colliders stand, one of them a trigger and one with a body; then moves the bodies.
		internal static void Step(float dt)
		{
			List<Collider2D> all = Colliders();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null || ra == rb) continue;
					if (a is TilemapCollider2D && b is TilemapCollider2D) continue;
					if (a.Overlaps(b)) now.Add((a, b));
				}
			foreach ((Collider2D a, Collider2D b) in now)
			{
				if (touching.Contains((a, b))) continue;
				if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) Runtime.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
				if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) Runtime.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(dt);
		}
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	// Only as the post-processing example's wheel uses it: torque as angular acceleration.
	public class Rigidbody : Component
	{
		public float maxAngularVelocity = 7f;
		public Vector3 angularVelocity;
		[NonSerialized] Vector3 torque;

		public void AddRelativeTorque(Vector3 t, ForceMode mode) { torque = torque + transform.rotation * t; }

		internal void Step(float dt)
		{
			angularVelocity = angularVelocity + torque * dt;
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			torque = Vector3.zero;
		}
	}
}
