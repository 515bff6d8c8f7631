/*
 * Event payloads passed through GlobalEvents for AI movement: a move between two positions, a move
 * toward a cover point, and arrival at a cover point or at a position. Each stores its data in
 * readonly fields set once by the constructor.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle {
    public class MoveEvent : IGlobalEvent {
        public readonly Vector3 From;
        public readonly Vector3 To;

        public MoveEvent(Vector3 from, Vector3 to) {
            From = from;
            To = to;
        }
    }

    public class MoveToCoverPointEvent : IGlobalEvent {
        public readonly CoverPoint CoverPoint;

        public MoveToCoverPointEvent(CoverPoint coverPoint) {
            CoverPoint = coverPoint;
        }
    }

    public class ArrivedAtCoverPointEvent : IGlobalEvent {
        public readonly CoverPoint CoverPoint;

        public ArrivedAtCoverPointEvent(CoverPoint coverPoint) {
            CoverPoint = coverPoint;
        }
    }

    public class ArrivedAtPositionEvent : IGlobalEvent {
        public readonly Vector3 Position;

        public ArrivedAtPositionEvent(Vector3 position) {
            Position = position;
        }
    }
}
