/*
 * Each LateUpdate moves this object to the main camera's x and z, keeping its own height.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public class Skydome : MonoBehaviour
    {
        Vector3 pos;
        Vector3 newPos;

        protected void LateUpdate()
        {
            pos = Camera.main.transform.position;
            newPos = new Vector3(pos.x, transform.position.y, pos.z);
            transform.position = newPos;
        }
    }
}
