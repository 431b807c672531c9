using UnityEngine;

public class SphereMirror : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        Vector2[] uvs = transform.GetComponent<MeshFilter>().mesh.uv;
        for (int i = 0; i < uvs.Length; i++)
        {
            // Flipping U as 1 - u mirrors the texture left to right, so 0.25 becomes 0.75.
            uvs[i] = new Vector2(1 - uvs[i].x, uvs[i].y);
        }
        // Mesh.uv returns a copy, so the edited array must be assigned back to take effect.
        transform.GetComponent<MeshFilter>().mesh.uv = uvs;
	}
	
	// Update is called once per frame
	void Update ()
    {

	}
}
