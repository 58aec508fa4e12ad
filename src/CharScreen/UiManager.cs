/*
 * Controls the character screen. Character calls UpdateStats to drive the energy and experience
 * bars, the hero pop-up and the animator flags. The button handlers lead to feeding, the shop or
 * the mini-games. Play is gated: zero energy shows the hungry message, experience below the
 * maximum starts training, and maximum experience opens the level panel.
 */
using Common;
using MainScreen;
using UnityEngine;
using UnityEngine.UI;

namespace CharScreen {
    public class UiManager : AbstarctEnablingSigleton<UiManager> {

        public ItemDragableView ItemViewPrefab;
        public UiBar EnergyBar;
        public UiBar ExpBar;
        public FoodPanel FeedPanel;
        public Transform NoFoodPanel;
        public GameObject HungryPanel;
        public GameObject LevelPanel;
		public Animator FavoriteFoodMsg;
		public Animator FullEnergyMsg;
		public Animator HungryyMsg;
		

		

        public void UpdateStats(Character character, bool isFed, bool immideatly) {
            var stats = character.GetStats();
            
            if (!immideatly) {
                // Bars take fractions: energy 3 of 6 gives 0.5. The 1.0f forces float division.
                EnergyBar.UpdateBar((1.0f * stats.Energy) / stats.MaxEnergy);
                ExpBar.UpdateBar((1.0f * stats.Expirience) / stats.MaxExpirience);
            }
            else {
                EnergyBar.UpdateBarImmideatly((1.0f * stats.Energy) / stats.MaxEnergy);
                ExpBar.UpdateBarImmideatly((1.0f * stats.Expirience) / stats.MaxExpirience);
            }

            var isMaxExp = stats.IsMaxExp();


            // The hero pop-up is activated only if PopUpManager reports it as not yet shown.
            if (isMaxExp && !PopUpManager.GetInstance().IsShown(character.SuperHeroPopUp)) {
                character.SuperHeroPopUp.gameObject.SetActive(true);
            }

            var animator = character.GetComponentInChildren<Animator>();
            if (animator) {
                if (isFed) {
                    animator.SetTrigger("onFeed"); 
                }
                
                var isHungry = stats.Energy == 0;
                // The particle effect is found even when inactive and is shown only while energy
                // is 0.
                var gameObjectWithComponent = character.GetComponentInChildren<ParticleSystem>(true);
                gameObjectWithComponent.gameObject.SetActive(isHungry);
                animator.SetBool("isHungry", isHungry);

                animator.SetBool("isHero", stats.Expirience == stats.MaxExpirience);

            }
            else {
                Debug.LogError("No animator found on characther");
            }
        }

        public void OnCharTap(Character character) {
            var animator = character.GetComponentInChildren<Animator>();
            animator.SetTrigger("onTap");
        }

        public void UpdateItemQuantity(Item item) {
            item.GetComponentInChildren<Text>().text = item.GetQuantity().ToString();
            // This only turns the no-food panel on; nothing in this class hides it again.
            if (Inventory.GetInstance().GetItemInstaces().Count == 0) {
                NoFoodPanel.gameObject.SetActive(true);
            }
        }

		public void OnFullEnergyFed(){
			FullEnergyMsg.SetTrigger ("onShow");
		}
		public void OnFavoriteFed(){
			FavoriteFoodMsg.SetTrigger ("onShow");
		}
		public void OnHungryPlay(){
			HungryyMsg.SetTrigger ("onShow");
		}
		public void OnFeedButtonClick(){
            if (Inventory.GetInstance().GetItemInstaces().Count == 0) {
                NoFoodPanel.gameObject.SetActive(true);
            }
            FeedPanel.gameObject.SetActive(true);
		}

		public void OnShopButtonClick(){
			LayerManager.GetInstance().EnableShop();
		}

		public void OnSuperGameButtonClick(){
            // The flag is true for the super game and false for training, with the same game type.
            MiniGameLoader.GetInstance().LoadGame(Character.GetInstance().RatingGameType, true);
        }

		public void OnTrainingButtonClick(){
			MiniGameLoader.GetInstance().LoadGame(Character.GetInstance().RatingGameType, false);
		}

		public void OnPlayButtonClick(){
            var stats = Character.GetInstance().GetStats();
            // Energy is checked first, so a hungry character at maximum experience still gets the
            // hungry message.
            if (stats.Energy <= 0) {
                if (HungryPanel != null) {
                    HungryPanel.SetActive(true);
                }
                OnHungryPlay();
                return;
            }

            if (!stats.IsMaxExp()) {
                OnTrainingButtonClick();
                return;
            }
            LevelPanel.SetActive(true);
		}
    }
}
