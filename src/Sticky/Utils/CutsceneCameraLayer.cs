/*
 * Marker CameraLayer subtype that cutscene groups look up for camera cross-fades.
 */

namespace Sticky.Utils
{
    public class CutsceneCameraLayer : CameraLayer
    {

    }
}
