/*
 * Marker component identifying the item views that ShopFoodPanel creates and destroys.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Shop
{
    public class ShopItemView : MonoBehaviour
    {
    }
}
