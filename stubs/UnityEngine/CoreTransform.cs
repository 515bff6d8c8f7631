// Stand-in for the Unity engine: Transform (parent/child local and world space) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal readonly List<Transform> EngineChildren = new List<Transform>();
		[NonSerialized] private Transform parentTransform;
		[NonSerialized] private Vector3 localPos;
		[NonSerialized] private Quaternion localRot = Quaternion.identity;
		[NonSerialized] private Vector3 localScl = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return this.localPos; }
			set { this.localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return this.localRot; }
			set { this.localRot = value; }
		}

		public Vector3 localScale
		{
			get { return this.localScl; }
			set { this.localScl = value; }
		}

		public Vector3 position
		{
			get { return this.parentTransform == null ? this.localPos : this.parentTransform.TransformPoint(this.localPos); }
			set { this.localPos = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return this.parentTransform == null ? this.localRot : this.parentTransform.rotation * this.localRot; }
			set { this.localRot = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return this.rotation.eulerAngles; }
			set { this.rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale => this.parentTransform == null ? this.localScl : Vector3.Scale(this.parentTransform.lossyScale, this.localScl);

		public Vector3 forward
		{
			get { return this.rotation * Vector3.forward; }
			set { this.rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right => this.rotation * Vector3.right;

		public Vector3 up => this.rotation * Vector3.up;

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(this.localPos, this.localRot, this.localScl);
				return this.parentTransform == null ? local : this.parentTransform.localToWorldMatrix * local;
			}
		}

		public Transform parent
		{
			get { return this.parentTransform; }
			set { this.SetParent(value); }
		}

		public int childCount => this.EngineChildren.Count;

		public Transform GetChild(int index) => this.EngineChildren[index];

		/// <summary>
		/// A root transform gives 0 here, while Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() => this.parentTransform == null ? 0 : this.parentTransform.EngineChildren.IndexOf(this);

		/// <summary>
		/// This walks a copy of the child list taken at the call. Unity's enumerator reads the live
		/// children by index, so adding or removing children while looping acts differently.
		/// </summary>
		public IEnumerator GetEnumerator() => this.EngineChildren.ToArray().GetEnumerator();

		public void SetParent(Transform parent)
		{
			if (parent == this.parentTransform)
			{
				return;
			}
			Vector3 pos = this.position;
			Quaternion rot = this.rotation;
			Vector3 scale = this.lossyScale;
			this.parentTransform?.EngineChildren.Remove(this);
			this.parentTransform = parent;
			parent?.EngineChildren.Add(this);
			this.position = pos;
			this.rotation = rot;
			Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
			this.localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			EngineHost.RefreshHierarchy(this.gameObject);
		}

		internal void EngineSetParentRaw(Transform parent)
		{
			this.parentTransform = parent;
			parent?.EngineChildren.Add(this);
		}

		private static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.EngineChildren)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = this.localPos + this.localRot * Vector3.Scale(this.localScl, position);
			return this.parentTransform == null ? p : this.parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = this.parentTransform == null ? position : this.parentTransform.InverseTransformPoint(position);
			Vector3 q = Quaternion.Inverse(this.localRot) * (p - this.localPos);
			return new Vector3(Div(q.x, this.localScl.x), Div(q.y, this.localScl.y), Div(q.z, this.localScl.z));
		}

		public Vector3 TransformDirection(Vector3 direction) => this.rotation * direction;

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self)
			{
				this.localRot = this.localRot * q;
			}
			else
			{
				this.rotation = q * this.rotation;
			}
		}

		public void LookAt(Transform target)
		{
			Vector3 dir = target.position - this.position;
			if (dir != Vector3.zero)
			{
				this.rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_AnchoredPosition;
		[SerializeField] private Vector2 m_SizeDelta;

		public Vector2 sizeDelta
		{
			get { return this.m_SizeDelta; }
			set { this.m_SizeDelta = value; }
		}

		public Rect rect
		{
			get
			{
				Vector2 parentSize = this.parent is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : Vector2.zero;
				float w = parentSize.x * (this.m_AnchorMax.x - this.m_AnchorMin.x) + this.m_SizeDelta.x;
				float h = parentSize.y * (this.m_AnchorMax.y - this.m_AnchorMin.y) + this.m_SizeDelta.y;
				return new Rect(-this.m_Pivot.x * w, -this.m_Pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { return new Vector2(this.m_AnchoredPosition.x - this.m_SizeDelta.x * this.m_Pivot.x, this.m_AnchoredPosition.y - this.m_SizeDelta.y * this.m_Pivot.y); }
			set
			{
				Vector2 offset = value - this.offsetMin;
				this.m_SizeDelta -= offset;
				this.m_AnchoredPosition += new Vector2(offset.x * (1f - this.m_Pivot.x), offset.y * (1f - this.m_Pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { return new Vector2(this.m_AnchoredPosition.x + this.m_SizeDelta.x * (1f - this.m_Pivot.x), this.m_AnchoredPosition.y + this.m_SizeDelta.y * (1f - this.m_Pivot.y)); }
			set
			{
				Vector2 offset = value - this.offsetMax;
				this.m_SizeDelta += offset;
				this.m_AnchoredPosition += new Vector2(offset.x * this.m_Pivot.x, offset.y * this.m_Pivot.y);
			}
		}
	}
}
