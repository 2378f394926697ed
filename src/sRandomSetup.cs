/*
 * Asset holding the starting chances for the five item qualities in the order the header lists.
 * The defaults total 40, and the last four total exactly 30.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "RandomSetup", menuName = "Random Setup")]
public class sRandomSetup : ScriptableObject {
	[Header("Стартовые шансы на качество предметов")]
	[Header("magic..unique не больше 30% в сумме")]
	[Header("max magicFind = 200, x3 chances!")]
	[Header("crap, magic, rare, epic, unique")]
	public float[] qualityChance = { 10.0f, 15.0f, 9.0f, 5.0f, 1.0f };

}
