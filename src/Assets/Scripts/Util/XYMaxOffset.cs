/*
 * Holds minimum and maximum X and Y offsets, with no behavior.
 */
using UnityEngine;

public class XYMaxOffset : MonoBehaviour
{
    public float XMinOffset;
    public float XMaxOffset;

    public float YMinOffset;
    public float YMaxOffset;
}
