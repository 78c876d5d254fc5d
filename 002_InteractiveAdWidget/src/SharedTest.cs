/*
 * On Start, builds a quad mesh of two triangles spanning 2×width by 2×height around the origin,
 * with UVs running up to width and height, so a repeating texture tiles across it.
 */
using UnityEngine;

public class SharedTest : MonoBehaviour {
	
	public float width = 10;
	public float height = 1;
	
	void Start () {
		Mesh big = new Mesh();
		
		this.GetComponent<MeshFilter>().mesh = big;
		
		Vector3[] big_vertices = new Vector3[]
		{
			new Vector3(-width, -height, 0),
			new Vector3(width, -height, 0),
			new Vector3(-width, height, 0),
			new Vector3(width, height, 0),
		};
		
		int[] big_triangles = new int[]
		{
			0, 1 ,2, 2, 1, 3
		};
		
		Vector2[] big_uv = new Vector2[]
		{
			new Vector2(0, 0),
			new Vector2(width, 0),
			new Vector2(0, height),
			new Vector2(width, height),
		};
		
		
		
		big.vertices = big_vertices;
		big.uv = big_uv;
		// Triangles are set after the vertices because Unity checks their indices against the
		// vertex count.
		big.triangles = big_triangles;
	
	}
	
	void Update () {
	}
}
