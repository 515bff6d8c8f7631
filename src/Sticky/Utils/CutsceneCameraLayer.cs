/*
 * Marker CameraLayer subtype that cutscene groups look up for camera cross-fades.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public class CutsceneCameraLayer : CameraLayer
    {

    }
}
