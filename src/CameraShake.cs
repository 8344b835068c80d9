using UnityEngine;

public class CameraShake : MonoBehaviour
{
	public float shakeAmount = 0.45f;
	public float decreaseFactor = 1.0f;
	public Transform camTransform;

	float shake;
	public float Duration;
	Vector3 originalPos;

	void Awake()
	{
		if (camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
	}

	public void OnEnable()
	{
	}

	public void Shake()
	{
		// The rest position is captured at each call, so calling again mid-shake keeps the
		// displaced position as the new rest.
		originalPos = camTransform.localPosition;
		shake = Duration;
	}

	void Update()
	{
		if (shake > 0)
		{
			camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

			// With decreaseFactor 1 and Duration 0.5 the shake lasts about half a second; then the
			// camera goes back to its rest position.
			shake -= Time.deltaTime * decreaseFactor;
			if (shake <= 0)
				camTransform.localPosition = originalPos;
		}
		else
		{
			shake = 0f;
		}
	}
}
