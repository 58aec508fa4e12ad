/*
 * When shown, moves each inventory item instance under this panel, sets it active from this
 * component's enabled flag, and refreshes its quantity label.
 */
using Common;

namespace CharScreen {
    public class FoodPanel : AbstarctEnablingSigleton<FoodPanel> {

        private void OnEnable() {
            foreach (var item in AbstarctEnablingSigleton<Inventory>.GetInstance().GetItemInstaces()) {
                item.transform.SetParent(transform);
                item.gameObject.SetActive(enabled);
                AbstarctEnablingSigleton<UiManager>.GetInstance().UpdateItemQuantity(item);
            }
        }
        
    }
}
