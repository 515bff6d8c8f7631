/*
 * Act runs SetupAct, then the overridable DoAct hook; the start and stop overrides do nothing.
 */
namespace AI {
    public abstract class Action : ActionBase {

        override protected void StartActing() {
        }

        override protected void StopActing() {
        }

        public void Act() {
            SetupAct();
            DoAct();
        }

        virtual protected void DoAct() {
        }
    }
}
