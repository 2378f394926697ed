/*
 * Pre-creates twenty inactive combat texts under the canvas and hands them out in turn, so the
 * twenty-first call reuses the oldest text even if it is still showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatTextController : MonoBehaviour
{
	public GameObject combatTextPrefab;
	public RectTransform canv;
	List<CombatText> combatText;
	int indexNext;
	const int toCreate = 20;
	void Start()
	{
		DataHolder.Instance.combatTextController = this;
		combatText = new List<CombatText>();
		for (int i = 0; i < toCreate; i++)
		{
			GameObject CombatTextGO = Instantiate(combatTextPrefab, Vector3.zero, Quaternion.identity);
			CombatTextGO.transform.SetParent(canv);
			CombatTextGO.GetComponent<RectTransform>().localScale = Vector3.one;
			CombatTextGO.SetActive(false);
			combatText.Add(CombatTextGO.GetComponent<CombatText>());
		}
		indexNext = 0;
	}


	public void SpawnCombatText(string text, Vector3 pos)
	{
		// Positioned, given text and re-initialized while inactive, then shown; SetAsLastSibling
		// draws it above the other texts.
		combatText[indexNext].gameObject.SetActive(false);
		combatText[indexNext].transform.position = pos;
		combatText[indexNext].SetText(text);
		combatText[indexNext].transform.SetAsLastSibling();
		combatText[indexNext].Init();
		combatText[indexNext].gameObject.SetActive(true);
		indexNext++;
		// Wraps from 19 back to 0.
		if (indexNext >= toCreate)
		{
			indexNext = 0;
		}
	}
}
