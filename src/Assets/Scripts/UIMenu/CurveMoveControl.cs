/*
 * Moves this object's transform from a start point to an end point over timeToTravel seconds, one
 * step per frame as a coroutine. A sine-shaped offset scaled by bending is added, which bends the
 * path into an arc.
 */
using UnityEngine;
using System.Collections;

public class CurveMoveControl : MonoBehaviour
{
    IEnumerator MoveToPosition(Vector3 startPosition, Vector3 endPosition, Vector3 bending, float timeToTravel) {

        float timeStamp = Time.time;

        while (Time.time < timeStamp + timeToTravel) {
            Vector3 currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
            // sin(t·π) is 0 at both ends and 1 halfway. For example, with bending.y = 2 the
            // midpoint sits 2 units above the straight line.
            currentPos.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
            currentPos.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
            currentPos.z += bending.z * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
            transform.position = currentPos;
            yield return null;
        }
        // The last frame inside the loop has t < 1, so this snaps the object exactly onto
        // endPosition. A timeToTravel of 0 skips the loop and jumps straight there.
        transform.position = endPosition;
    }

}
