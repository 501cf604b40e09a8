/*
 * Scrolls the first material's main texture offset every frame by x1speed and y1speed units per
 * second, starting from zero.
 */
using UnityEngine;

public class test_uv : MonoBehaviour
{
    public float x1speed;
    public float y1speed;
    private Vector2 offset;

    void Start()
    {
        offset = Vector2.zero;
    }

    void Update()
    {
        offset.x += Time.deltaTime * x1speed;
        offset.y += Time.deltaTime * y1speed;
        GetComponent<Renderer>().materials[0].mainTextureOffset = offset;
    }
}
