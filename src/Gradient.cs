/*
 * Tints the attached mesh's vertices once at start, red at local height 0 through green at height
 * 1.
 */
using UnityEngine;

public class Gradient : MonoBehaviour {

	
// Use this for initialization
	void Start () {
		Mesh mesh = this.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		Color[] colors = new Color[vertices.Length];
		for( int i = 0; i < vertices.Length; i++ ){
			// Lerp clamps t, so y below 0 stays red.
			colors[i] = Color.Lerp(Color.red, Color.green,vertices[i].y);
		}
		mesh.colors = colors;
	}

}
