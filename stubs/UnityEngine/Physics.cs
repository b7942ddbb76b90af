/*
 * UnityEngine stand-in (see Engine.cs): box colliders and the few overlap rules the game needs.
 * Not a physics engine: boxes are tested by the bounds of their world corners (the game turns
 * them by quarter turns only), and a Rigidbody2D only moves and bounces off other boxes.
 */
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		internal virtual bool Bounds(out Vector2 min, out Vector2 max) { min = max = Vector2.zero; return false; }

		internal bool Live => this && enabled && gameObject.activeInHierarchy;

		public bool OverlapPoint(Vector2 p) =>
			Bounds(out Vector2 min, out Vector2 max) && p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;

		internal bool MeetsCircle(Vector2 c, float r)
		{
			if (!Bounds(out Vector2 min, out Vector2 max)) return false;
			float dx = Math.Max(Math.Max(min.x - c.x, 0), c.x - max.x);
			float dy = Math.Max(Math.Max(min.y - c.y, 0), c.y - max.y);
			return dx * dx + dy * dy < r * r;
		}

		internal bool MeetsBox(Collider2D other)
		{
			if (!Bounds(out Vector2 a0, out Vector2 a1) || !other.Bounds(out Vector2 b0, out Vector2 b1)) return false;
			return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;

		internal override bool Bounds(out Vector2 min, out Vector2 max)
		{
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			for (int i = 0; i < 4; i++)
			{
				Vector2 corner = offset + new Vector2(size.x * ((i & 1) == 0 ? -0.5f : 0.5f), size.y * ((i & 2) == 0 ? -0.5f : 0.5f));
				Vector2 w = transform.LocalToWorld(corner);
				min = new Vector2(Math.Min(min.x, w.x), Math.Min(min.y, w.y));
				max = new Vector2(Math.Max(max.x, w.x), Math.Max(max.y, w.y));
			}
			return true;
		}
	}

	public class Collision2D
	{
		public Collider2D collider;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;

		/// <summary>Moves by velocity x 0.02 an axis at a time; a move into another box is undone and
		/// that velocity component reversed.</summary>
		internal void Step()
		{
			Collider2D own = GetComponent<Collider2D>();
			Collider2D hit = null;
			for (int axis = 0; axis < 2; axis++)
			{
				Vector3 move = axis == 0 ? new Vector3(velocity.x * 0.02f, 0, 0) : new Vector3(0, velocity.y * 0.02f, 0);
				transform.position += move;
				Collider2D other = own == null ? null : Physics2D.Meeting(own);
				if (other == null) continue;
				transform.position -= move;
				if (axis == 0) velocity.x = -velocity.x; else velocity.y = -velocity.y;
				hit = other;
			}
			if (hit == null) return;
			foreach (Component c in gameObject.components.ToArray())
				if (c is MonoBehaviour m) m.Call("OnCollisionEnter2D", new Collision2D { collider = hit });
		}
	}

	public static class Physics2D
	{
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
		{
			foreach (Collider2D c in Host.colliders)
				if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && c.MeetsCircle(point, radius)) return c;
			return null;
		}

		internal static Collider2D Meeting(Collider2D own)
		{
			foreach (Collider2D c in Host.colliders)
				if (c != own && c.Live && c.gameObject != own.gameObject && c.MeetsBox(own)) return c;
			return null;
		}
	}
}
