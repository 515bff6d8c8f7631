/*
 * Keeps a list of control points and lazily builds from them a local-space chain of Bezier
 * segments, one per neighbouring pair plus a closing one when circle is set. Editing methods mark
 * the cache dirty, and the next read of internalCurve rebuilds it. The ICurve members forward to
 * that chain and map results to the world by adding the transform's position and rotating with
 * TransformDirection, which ignores scale. Scale bakes localScale into the points and resets it to
 * one. With fewer than two points the chain is null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sticky.Utils.Curves
{
    public class CurveObject : MonoBehaviour, ICurve
    {
        /// <summary>
        /// Cached chain; null doubles as the dirty flag.
        /// </summary>
        public CompoundedCurve curveSequence;
        public List<CurveControlPoint> points = new List<CurveControlPoint>();
        public bool circle;
        private Transform _trans;

        /// <summary>
        /// While curveSequence is null every read rebuilds, including every read with fewer than
        /// two points, where GenerateCurve keeps returning null.
        /// </summary>
        public ICurve internalCurve
        {
            get
            {
                if (dirty)
                {
                    curveSequence = GenerateCurve(points);
                }
                return curveSequence;
            }
        }

        public bool dirty
        {
            get { return curveSequence == null; }
            set
            {
                if (value) curveSequence = null;
            }
        }

        private Transform trans
        {
            get
            {
                if (_trans == null) _trans = transform;
                return _trans;
            }
        }


        /// <summary>
        /// The inner control points are p1's outgoing handle and p2's incoming handle.
        /// </summary>
        private static ICurve CreateCurveFromPoints(CurveControlPoint p1, CurveControlPoint p2)
        {
            return new Bezier(p1.position, p1.outPoint, p2.inPoint, p2.position);
        }

        /// <summary>
        /// n points give n-1 segments, plus one back to the first when circle is set: four points
        /// with circle give 0-1, 1-2, 2-3 and 3-0.
        /// </summary>
        private CompoundedCurve GenerateCurve(List<CurveControlPoint> ccpl)
        {
            if (ccpl.Count >= 2)
            {
                CompoundedCurve c = new CompoundedCurve();
                CurveControlPoint lp = ccpl[0];
                for (int i = 1; i < ccpl.Count; ++i)
                {
                    c.Add(CreateCurveFromPoints(lp, ccpl[i]));
                    lp = ccpl[i];
                }
                if (circle)
                {
                    c.Add(CreateCurveFromPoints(lp, ccpl[0]));
                }
                c.ReplaceStraightBeziersByLines(0.001f);
                return c;
            }
            else
            {
                return null;
            }
        }

        void UpdateTangents(int index)
        {

        }

        public void UpdateTangents(CurveControlPoint pt)
        {

        }


        private void UpdateTangents(CurveControlPoint prev, CurveControlPoint mid, CurveControlPoint next)
        {
        }

        /// <summary>
        /// Inverts every point and reverses the order so the path runs backwards.
        /// </summary>
        public void Invert()
        {
            foreach (var p in points)
                p.Invert();
            points.Reverse();
            dirty = true;
        }

        /// <summary>
        /// Moves every point by minus their average position, so points at (0,0,0) and (4,0,2) both
        /// shift by (-2,0,-1).
        /// </summary>
        public void Center()
        {
            Vector3 average = Vector3.zero;
            foreach (var p in points)
            {
                average += p.position;
            }
            average /= points.Count;
            Vector3 adjust = -average;
            foreach (var p in points)
            {
                p.position += adjust;
            }
            dirty = true;
        }

        /// <summary>
        /// Bakes localScale into positions and handle lengths, then resets it to one and marks
        /// dirty. Each handle is scaled along tangentDirection and keeps its sign: direction
        /// (1,0,0), ctrlIn -2 and scale (3,1,1) give -6. tangentDirection itself is not changed.
        /// </summary>
        public void Scale()
        {
            Vector3 scale = trans.localScale;
            foreach (var p in points)
            {
                p.position = Vector3.Scale(p.position, scale);
                Vector3 local;
                local = p.tangentDirection * p.ctrlIn;
                float s = Mathf.Sign(p.ctrlIn);
                local = Vector3.Scale(local, scale);
                p.ctrlIn = s * local.magnitude;
                local = p.tangentDirection * p.ctrlOut;
                s = Mathf.Sign(p.ctrlOut);
                local = Vector3.Scale(local, scale);
                p.ctrlOut = s * local.magnitude;
            }
            trans.localScale = Vector3.one;
            dirty = true;
        }
        /// <summary>
        /// With no from it continues from the last point, and with an empty list it starts at the
        /// transform's world position facing its forward. Otherwise the point sits 10 units along
        /// world +Z from from, facing +Z, so (0,0,5) gives (0,0,15).
        /// </summary>
        CurveControlPoint GetNewPoint(CurveControlPoint from)
        {
            Vector3 dir, pos;
            if (from == null && points.Count > 0) from = points[points.Count - 1];
            if (from == null)
            {
                pos = Vector3.zero;
                dir = Vector3.forward;
            }
            else
            {
                pos = from.position + Vector3.forward * 10;
                dir = (pos - from.position).normalized;
            }
            return new CurveControlPoint(pos, dir);
        }

        /// <summary>
        /// A cp not in the list, or null, appends: IndexOf gives -1, which becomes Count-1 and then
        /// Count.
        /// </summary>
        public void AddAfter(CurveControlPoint cp)
        {
            dirty = true;
            int idx = points.IndexOf(cp);
            if (idx < 0) idx = points.Count - 1;
            idx++;
            points.Insert(idx, GetNewPoint(cp));
            UpdateTangents(idx);
        }

        public void Delete(CurveControlPoint cp)
        {
            int idx = points.IndexOf(cp);
            if (idx < 0) { Debug.LogError("Unable to remove controlpoint that's not part of the curve."); return; }
            dirty = true;
            points.RemoveAt(idx);
            UpdateTangents(idx);
        }

        protected void OnDrawGizmosSelected()
        {
            DrawGizmos(100);
        }

        #region external

        /// <summary>
        /// Start of the chain in world space: rotated local origin plus transform position;
        /// curveDestination and Evaluate map the same way.
        /// </summary>
        public Vector3 curveOrigin
        {
            get
            {
                return trans.position + trans.TransformDirection(internalCurve.curveOrigin);
            }
        }

        public Vector3 curveDestination
        {
            get
            {
                return trans.position + trans.TransformDirection(internalCurve.curveDestination);
            }
        }


        public float length
        {
            get
            {
                return internalCurve.length;
            }
        }

        public Vector3 Evaluate(float time)
        {
            var p = internalCurve.Evaluate(time);
            return trans.position + trans.TransformDirection(p);
        }


        public Vector3 Derivative(float time)
        {
            return trans.TransformDirection(internalCurve.Derivative(time));
        }


        public float Reparameterize(float time, int iterations)
        {
            return internalCurve.Reparameterize(time, iterations);
        }


        /// <summary>
        /// The query enters local space through InverseTransformPoint and the result returns
        /// through position plus TransformDirection; time is in the chain's own parameter.
        /// </summary>
        public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
        {
            Vector3 local = trans.InverseTransformPoint(v);
            var p = internalCurve.ClosestPointOnCurve(local, iterations, out time);
            return trans.position + trans.TransformDirection(p);
        }

        public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
        {
            Vector3 local = trans.InverseTransformPoint(v);
            var p = internalCurve.ClosestPointOnCurveBinary(local, iterations, out time);
            return trans.position + trans.TransformDirection(p);
        }

        /// <summary>
        /// A new CurveObject at the same place whose inverted points run the other way; with circle
        /// it still starts at the first point.
        /// </summary>
        public ICurve Flipped()
        {
            CurveObject flipped = new GameObject(name).AddComponent<CurveObject>();
            flipped.transform.position = trans.position;
            flipped.transform.rotation = trans.rotation;
            flipped.circle = circle;
            foreach (var p in points)
            {
                var copy = new CurveControlPoint(p.position, p.tangentDirection);
                copy.ctrlIn = p.ctrlIn;
                copy.ctrlOut = p.ctrlOut;
                copy.Invert();
                flipped.points.Insert(circle && flipped.points.Count > 0 ? 1 : 0, copy);
            }
            return flipped;
        }


        /// <summary>
        /// Encapsulates the world ends plus iterations evenly spaced samples, e.g. 3 samples at
        /// 0.25, 0.5 and 0.75, so bulges between samples can fall outside.
        /// </summary>
        public Bounds Boundingbox(int iterations)
        {
            Bounds b = Math.GetEmptyBox();
            b.Encapsulate(curveOrigin);
            b.Encapsulate(curveDestination);
            for (int i = 1; i < iterations + 1; i++)
            {
                b.Encapsulate(Evaluate(i / (iterations + 1f)));
            }
            return b;
        }

        /// <summary>
        /// The local copy builds the chain once; the is test fails for a null chain, so nothing is
        /// drawn with fewer than two points, and the old gizmo matrix is restored afterwards.
        /// </summary>
        public void DrawGizmos(int density)
        {
            var internalCurve = this.internalCurve;
            if (internalCurve is CompoundedCurve)
            {
                Matrix4x4 old = Gizmos.matrix;
                Gizmos.matrix = trans.localToWorldMatrix * old;
                ((CompoundedCurve)internalCurve).DrawGizmos(density);
                Gizmos.matrix = old;
            }
        }

        #endregion
    }
}
