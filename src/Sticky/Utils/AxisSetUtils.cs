/*
 * Extension that rotates all three axes of an AxisSet by a quaternion.
 */
using UnityEngine;

namespace Sticky.Utils {
  public static class AxisSetUtils {
    public static AxisSet Multiply(this AxisSet axisSet, Quaternion rotation) {
      return new AxisSet(rotation * axisSet.Right, rotation * axisSet.Up, rotation * axisSet.Forward);
    }
  }
}
