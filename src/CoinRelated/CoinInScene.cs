/*
 * Clickable coin object that stores how many coins it is worth. On click it logs its name and
 * raises onCoinObjClickedHandler with itself as sender, so a subscriber can read AmountOfCoins.
 */
using TouchRelated;
using UnityEngine;

namespace CoinRelated
{
    public class CoinInScene : MonoBehaviour, ClickableInterface, InteractableObjBase
    {
        public int AmountOfCoins { get; private set; }
        public System.EventHandler onCoinObjClickedHandler;

        public void SetCoinAmount(int amount_of_coins)
        {
            AmountOfCoins = amount_of_coins;
        }

        private void Update()
        {
            
        }

        public void OnClick()
        {
            Debug.Log(name + ": I am clicked.");
            onCoinObjClickedHandler?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
