/*
 * Shows a potion count and its key label, and hides the icon when the count is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class PotionsDisplay : MonoBehaviour
{
    Text count;
    Text buttonName;
    GameObject img;
    void Start()
    {
        Init();
    }

    void Init()
    {
        count = transform.Find("CountText").GetComponent<Text>();
        buttonName = transform.Find("ButtonText").GetComponent<Text>();
        img = transform.Find("Image").gameObject;
    }

    public void SetPotionDisplay(int potionCount, string button)
    {
        // SetPotionDisplay may run before Start, so the child lookups happen here on demand.
        if (count == null || buttonName == null || img == null)
        {
            Init();
        }
        count.text = potionCount.ToString();
        buttonName.text =  button;
        img.SetActive(potionCount > 0);
    }
}
