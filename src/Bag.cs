/*
 * Loot bag: the first Interact rolls its items once through ItemGenerator, at most nine, with a
 * random equipment item as fallback when none drop, and asks WindowsManager for a window showing
 * them; later calls reopen that window. A 45-second countdown on scaled time then removes the
 * window and destroys the bag.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bag : Interactable {

    /// <summary>
    /// One loot rule: chance is a percent checked on each of the upToQuantity attempts, so
    /// upToQuantity 3 at chance 50 gives zero to three items.
    /// </summary>
    [System.Serializable]
    public class BagPossibleLoot
    {
        public GameObject prefab;
        public ItemType itemType;
        public ItemQuality itemQuality;
        [Range(0f,100f)]
        public float chance;
        [Range(1,9)]
        public int upToQuantity = 1;
    }

    [Header("Задавать либо префаб, либо качества")]
    [Header("Если задан префаб, то RANDOM + любое")]
    [Header("Типы начинаются с random")]
    [Header("Качество либо рандом, либо определенное")]
    [Header("Bag делает upToQuantity попыток создания")]
    [Header("Хотя бы один итем с шансом 100%")]
    public List<BagPossibleLoot> possibleLoot;

    [HideInInspector]
    public WindowScript bagWindow;
    List<UIItem> generatedItems;

    public float timeToDestroy;

    void OnEnable()
    {
        // Set on every enable, so any inspector value is replaced with 45 seconds.
        timeToDestroy = 45f;
    }

      void Update(){

        // Time.deltaTime scales with Time.timeScale, so the countdown stops while the game is
        // paused.
        timeToDestroy -= Time.deltaTime;
        if (timeToDestroy <= 0f)
        {
            if (bagWindow != null)
                DataHolder.Instance.windowsManager.DestroyBagWindow(bagWindow);
            Destroy(this.gameObject);
        }
       
    }

    public override void Interact(float xShift)
    {
        if (bagWindow == null)
        {
            //Generating Items
            if (possibleLoot.Count > 0)
            {

                // Items are rolled only on the first interaction; later calls reuse the window
                // instead of rolling again.
                generatedItems = new List<UIItem>();
                foreach (BagPossibleLoot pl in possibleLoot)
                {
                    for (int i = 0; i < pl.upToQuantity; i++)
                    {
                        //Если указан префаб, то тип и качество значения не имеют, можно вообще RANDOM + RANDOM
                        //но лучше указывать корректно, так как здесь это просто дополнительный параметр для UIItem
                        UIItem returnItem;
                        if (pl.prefab != null)
                        {
                            returnItem = DataHolder.Instance.itemGenerator.GenerateItem(pl.prefab, ItemType.misc, ItemQuality.RANDOM, pl.chance);
                        }
                        else
                        {
                            returnItem = DataHolder.Instance.itemGenerator.GenerateItem(null, pl.itemType, pl.itemQuality, pl.chance);
                        }

                        if (returnItem != null) generatedItems.Add(returnItem);
                        // Caps the bag at nine items: this break ends the current entry and the
                        // next one ends the outer loop, so a first entry at chance 100 with
                        // upToQuantity 9 leaves later entries unrolled.
                        if (generatedItems.Count >= 9) break;
                    }
                    if (generatedItems.Count >= 9) break;
                }
                
            }

            // Covers an empty possibleLoot, where the list was never made; an empty result then
            // gets one random equipment item.
            if (generatedItems == null) generatedItems = new List<UIItem>();
            if (generatedItems.Count == 0) generatedItems.Add(DataHolder.Instance.itemGenerator.GenerateRandomSimpleEquipmentItem());

            //Generating the bag window
            bagWindow = DataHolder.Instance.windowsManager.CreateBagWindow(generatedItems, transform.position, xShift);
        }
        else
        {
            DataHolder.Instance.windowsManager.OpenBagWindow(bagWindow);
        }
    }


}
