/*
 * Asset describing a monster's movement, health, XP reward, ranged attack settings, death puddle
 * and drops. The nested Drop and DropBag types pair a prefab with a percent chance from 0 to 100,
 * and Drop adds a count range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "new sMonster", menuName = "sMonster/Monster")]
public class sMonster : ScriptableObject
{
	public string name;
	public Sprite pic;
	public ParticleColor hitParticlesColor;
	public float maxSpeed;
	public int maxHealth;
	public ulong xpGives;
	/// <summary>
	/// Holds the name of a pooled bullet as text.
	/// </summary>
	public string poolBulletName;
	public float shotInterval;
	public float distanceWhenShot;
	public int additionalDamage;
	public PuddleSystem puddleAfterDeath;

	[Space]
	[Header("Лечилки и деньги и пока всё")]
	public List<Drop> possibleDrop;
	[Serializable]
	public class Drop
	{
		public GameObject prefab;
		[Range(0f, 100f)]
		public float Chance0to100;
		public int minCount;
		public int maxCount;
	}
	[Space]
	[Header("Шансы в сумме не больше 100f")]
	[Header("потому что рандом кидается 1 раз")]
	[Header("Дропается только 1 мешок из этих")]
	[Header("или ни одного, если не срослось")]
	[Header("Могут быть в любом порядке.")]
	public List<DropBag> possibleBags;
	[Serializable]
	public class DropBag
	{
		public GameObject prefab;
		[Range(0f, 100f)]
		public float Chance0to100;
	}
	/// <summary>
	/// Assets that never set it get 2.4.
	/// </summary>
	public float puddleSize = 2.4f;

	public void Print()
	{
		Debug.Log("Sctiptable object " + name + " maxspeed is " + maxSpeed);
	}
}
