/*
 * Tags a scene object with a reel symbol kind and a weight, which defaults to 100, for other code
 * to read.
 */
using UnityEngine;

public class ItemDefinition : MonoBehaviour
{
    public enum ItemType
    {
        SCATTER,
        CHEST,
        WILD,
        BAR1,
        BAR2,
        BAR3,
        CHERRY,
        LEMON,
        PLUM,
        PINEAPPLE,
        MELON,
        UNDEFINED,
        ANY_BAR_TYPE,
    }

    public ItemType type;
    public float probability = 100f;

    public ItemDefinition()
    {
    }
}
