/*
 * Sets the particle renderer's sorting order to 0 on Start, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleSortLayerScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 0;
	}
}
