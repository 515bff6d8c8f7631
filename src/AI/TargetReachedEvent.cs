/*
 * Declares a public class with no fields, methods or constructors.
 */
namespace AI {
    public class TargetReachedEvent {
    }
}
