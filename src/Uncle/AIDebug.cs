/*
 * Draws per-AI debug overlays: suspicion and alertness bars, a label naming the brain's active
 * node, and a viewing-cone triangle from the eye. Awake finds sibling components under the parent
 * Entity, subscribes to AIDebugEvent and then deactivates the object. OnToggleDebug copies the
 * three flags and reactivates the object when any flag is set. Update refreshes the bars and label
 * and computes the cone's corner points, which OnRenderObject then draws with immediate-mode GL.
 */
using Sticky.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle {
    public class AIDebug : MonoBehaviour {
        [SerializeField] private SpriteRenderer suspicionFiller;
        [SerializeField] private SpriteRenderer alertnessFiller;
        [SerializeField] private Material mat;
        [SerializeField] private Text stateLabel;
        [SerializeField] private bool showViewingCone;
        [SerializeField] private bool showSuspicion;
        [SerializeField] private bool showState;

        private Entity entity;
        private SuspicionController suspicionController;
        private Visuals visuals;
        private AI.Characteristics characteristics;
        private AI.Brain brain;

        /// <summary>
        /// Parent of the suspicion filler; Update shows or hides this whole subtree according to
        /// showSuspicion.
        /// </summary>
        private Transform suspicionTransform;

        /// <summary>
        /// Far corners of the viewing cone in world space, written by DrawViewingCone and read by
        /// OnRenderObject.
        /// </summary>
        private Vector3 point1;
        private Vector3 point2;

        private Transform viewTransform;

        protected void Awake() {
            entity = GetComponentInParent<Entity>();
            suspicionController = entity.GetComponentInChildren<SuspicionController>();
            visuals = entity.GetComponentInChildren<Visuals>();
            characteristics = entity.GetComponentInChildren<AI.Characteristics>();
            suspicionTransform = suspicionFiller.transform.parent;
            brain = entity.GetComponentInChildren<AI.Brain>();

            GlobalEvents.Subscribe<AIDebugEvent>(OnToggleDebug);
            // The subscription above outlives this deactivation because only OnDestroy removes it,
            // so a later AIDebugEvent can turn the overlay back on.
            gameObject.SetActive(false);
        }

        protected void OnDestroy() {
            GlobalEvents.Unsubscribe<AIDebugEvent>(OnToggleDebug);
        }

        protected void Update() {
            suspicionTransform.gameObject.SetActive(showSuspicion);
            stateLabel.gameObject.SetActive(showState);

            if(showSuspicion) {
                DrawSuspicion();
            }

            if(showViewingCone) {
                DrawViewingCone();
            }

            if(showState) {
                DrawState();
            }
        }

        private void OnToggleDebug(AIDebugEvent evt) {
            showViewingCone = evt.ShowViewingCone;
            showSuspicion = evt.ShowSuspicion;
            showState = evt.ShowState;

            gameObject.SetActive(showViewingCone || showSuspicion || showState);
        }

        private void DrawSuspicion() {
            float suspicion = suspicionController.Suspicion;
            float alertness = suspicionController.Alertness;

            // The bars are scaled on y directly by the raw values, e.g. a suspicion of 0.5 sets
            // the filler's y scale to 0.5.
            var suspicionScale = suspicionFiller.transform.localScale;
            suspicionScale.y = suspicion;

            var alertnessScale = alertnessFiller.transform.localScale;
            alertnessScale.y = alertness;

            suspicionFiller.transform.localScale = suspicionScale;
            alertnessFiller.transform.localScale = alertnessScale;
        }

        private void DrawState() {
            Color color = suspicionController.Aggressive ? Color.red : Color.green;

            string label = string.Empty;
            // Each pass overwrites label, so the last active node's name is shown; with no active
            // nodes the label stays empty.
            foreach(var node in brain.ActiveNodes) {
                label = node.DisplayName();
            }

            // Strips every occurrence of "State", e.g. "PatrolState" becomes "Patrol".
            label = label.Replace("State", string.Empty);
            stateLabel.text = label;
            stateLabel.color = color;
        }

        private void DrawViewingCone() {
            viewTransform = visuals.EyePosition;

            float viewingAngle = characteristics.GetFloat("viewingAngle");
            float viewingRange = characteristics.GetFloat("viewingRange");

            point1 = viewTransform.up;
            // Rotates the eye's up direction by half the viewing angle about the negated right
            // axis and scales it by range; with 90 degrees and range 10, the two corners lie 10
            // units out at 45 degrees to either side.
            point1 = Quaternion.AngleAxis(viewingAngle / 2f, -viewTransform.right) * point1 * viewingRange;

            point2 = viewTransform.up;
            point2 = Quaternion.AngleAxis(-viewingAngle / 2f, -viewTransform.right) * point2 * viewingRange;

            point1 = viewTransform.position + point1;
            point2 = viewTransform.position + point2;
        }

        private void OnRenderObject() {
            if(!showViewingCone) {
                return;
            }

            // viewTransform stays null until DrawViewingCone has run in an Update, so nothing is
            // drawn before that.
            if(viewTransform != null) {

                if(mat != null) {
                    mat.SetPass(0);
                }

                GL.PushMatrix();

                GL.Begin(GL.TRIANGLES);
                GL.Color(new Color(1f, 1f, 1f, 1f));
                GL.Vertex3(viewTransform.position.x, viewTransform.position.y, viewTransform.position.z);

                // The edge vertices get zero alpha while the eye vertex is fully opaque, so the
                // colour alpha falls from the eye toward the cone's far edge.
                GL.Color(new Color(1f, 1f, 1f, 0f));
                GL.Vertex3(point2.x, point2.y, point2.z);

                GL.Color(new Color(1f, 1f, 1f, 0f));
                GL.Vertex3(point1.x, point1.y, point1.z);

                GL.End();

                GL.PopMatrix();
            }
        }

    }
}
