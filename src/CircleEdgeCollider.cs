/*
 * Shapes the EdgeCollider2D into a circle of Radius, and rebuilds it in both edit and play mode
 * whenever Radius or NumPoints changes.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(EdgeCollider2D))]
public class CircleEdgeCollider : MonoBehaviour
{
	public float Radius=1;
	public int NumPoints=32;
	EdgeCollider2D EdgeCollider;
	float CurrentRadius;

	void Start()
	{
		CreateCircle();
	}

	// Update is called once per frame
	void Update () 
	{
		if(NumPoints+1!=EdgeCollider.pointCount || CurrentRadius!=Radius)
		{
			CreateCircle();
		}	
	}

	void CreateCircle()
	{
		
		// One extra point repeats the first one at 2π to close the loop; 32 segments give 11.25°
		// steps, starting at the top, (0, Radius).
		Vector2[] Points = new Vector2[NumPoints+1];
		EdgeCollider = GetComponent<EdgeCollider2D>();

		for(int i=0; i<=NumPoints; i++)
		{
			float angle = (2*Mathf.PI/NumPoints)*i;
			Points[i] = new Vector2(Mathf.Sin(angle),Mathf.Cos(angle))*Radius;
		}
		EdgeCollider.points=Points;
		CurrentRadius = Radius;
	}
}
