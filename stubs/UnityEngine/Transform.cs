// Stand-in for the engine (UnityEngine): the transform hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void SetParentRaw(Transform p)
		{
			if (parentRaw != null) parentRaw.children.Remove(this);
			parentRaw = p;
			if (p != null) p.children.Add(this);
		}

		/// <summary>Reparenting keeps the world position, rotation and scale, as in the engine.</summary>
		public Transform parent
		{
			get { return parentRaw; }
			set
			{
				if (value == parentRaw) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				bool was = gameObject.activeInHierarchy;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				Vector3 ps = parentRaw != null ? parentRaw.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				bool now = gameObject.activeInHierarchy;
				if (was && !now) Engine.DeactivateTree(this);
				else if (!was && now) Engine.ActivateTree(this);
			}
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Transform root { get { return parentRaw == null ? this : parentRaw.root; } }

		public Vector3 lossyScale
		{
			get { return parentRaw == null ? localScale : Vector3.Scale(parentRaw.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentRaw == null ? localPosition : parentRaw.TransformPoint(localPosition); }
			set { localPosition = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentRaw == null ? localRotation : parentRaw.rotation * localRotation; }
			set { localRotation = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>
		/// The whole lossy scale is applied first and the world rotation after it. This matches the
		/// engine only when no parent is both rotated and non-uniformly scaled; in that case the
		/// engine gives a different point.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt(Transform target) { LookAt(target.position); }

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range raises the list's ArgumentOutOfRangeException rather than the
		/// engine's own exception.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in current.children)
					if (c.name == part) { found = c; break; }
				if (found == null) return null;
				current = found;
			}
			return current;
		}

		public Transform FindChild(string path) { return Find(path); }

		public void DetachChildren()
		{
			foreach (Transform c in new List<Transform>(children)) c.parent = null;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}
}
