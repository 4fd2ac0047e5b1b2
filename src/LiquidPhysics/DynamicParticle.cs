using UnityEngine;

/// <summary>
/// One drop of liquid, made by ParticleGenerator, which is gone when its lifetime runs out.
/// </summary>
public class DynamicParticle : MonoBehaviour {

	public enum STATES { WATER, GAS, LAVA }

	public STATES currentState = STATES.WATER;

	public void SetLifeTime(float time)
	{
		Destroy (gameObject, time);
	}

	public void SetState(STATES newState)
	{
		currentState = newState;
	}

	public void SetStartScale(float scale)
	{
		transform.localScale = new Vector3 (scale, scale, scale);
	}
}
