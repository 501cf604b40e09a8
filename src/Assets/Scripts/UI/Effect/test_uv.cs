using UnityEngine;

public class test_uv : MonoBehaviour
{
    public float x1speed;
    public float y1speed;
    private Vector2 v1;

    void Start()
    {
        v1 = Vector2.zero;
    }

    void Update()
    {
        v1.x += Time.deltaTime * x1speed;
        v1.y += Time.deltaTime * y1speed;
        GetComponent<Renderer>().materials[0].mainTextureOffset = v1;
    }
}
