/*
 * Floating text that eases toward a point two units above where Init placed it and hides itself
 * after 1.8 seconds; SetText caches the Text component on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatText : MonoBehaviour
{
	float lifeTime;
	Vector3 destination;
	Text text;


	public void Init()
	{
		lifeTime = 1.8f;
		destination = transform.position + Vector3.up * 2;
	}


	void Update()
	{
		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0)
		{
			transform.position = Vector3.zero;
			gameObject.SetActive(false);
		}

		transform.position = Vector3.Lerp(transform.position, destination, 2.0f * Time.deltaTime);
	}

	public void SetText(string txt)
	{
		if (text == null)
		{
			text = GetComponent<Text>();
		}
		text.text = txt;
	}
}
