using UnityEngine;

[CreateAssetMenu(fileName = "new sBullet", menuName = "sBullet/Bullet")]
public class sBullet : ScriptableObject {
	public string name;
	public Sprite pic;
	public ParticleColor hitParticlesColor;
	public float speed;
	//время, в течение которого пуля будет на экране
	//если миниган 0.14, обычная 2, дробовик 5, снайперка 5, винтовка 2.5, пистолет 1.5
	public float timeToLive;
	public int damage;
	//будет ли пуля отравлять
	public bool isPoisoning;
	//и с какой силой отравлять
	public int poisonDamage;
	//градусов в секунду
	public float rotationSpeed;
	public void Print ()
    {
		Debug.Log("Sctiptable object " + name + " damage is " + damage);
    }
}
