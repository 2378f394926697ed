/*
 * Destroys its own object on Awake whenever more than one CanvasDDL exists in the scene.
 */
using UnityEngine;

public class CanvasDDL : MonoBehaviour
{
	void Awake()
	{
		CanvasDDL[] canvases = FindObjectsOfType<CanvasDDL>();
		if (canvases.Length > 1)
		{
			Destroy(gameObject);
			return;
		}
	}
}
