/*
 * A pinch point that counts exits from a given shop without a purchase and triggers once that
 * count reaches ExitTrigger. A purchase, flagged through DidBuy, resets the count at the next
 * exit.
 */
namespace tactical.menu.pinch
{
    public class PinchTypeShopExit : PinchBaseType
    {
        public enum Kind
        {
            BlackMarket
        }

        public Kind ShopKind;

        public int ExitTrigger = 1;

        [UnityEngine.HideInInspector]
        public bool DidBuy;

        [UnityEngine.HideInInspector]
        public int ShopExits;

        public override string PlayerPrefsBaseName
        {
            get { return "PinchShopExit" + ShopKind; }
        }

        protected override void Start()
        {
            DidBuy = false;
            ShopExits = 0;
        }

        public void IncrementShopExit()
        {
            MenuManager menuManager = MenuManager.Instance;
            // An exit is counted only while the matching shop is still the current menu, so this
            // must be called before the menu switches away.
            if (menuManager == null || menuManager.CurrentMenu == null || menuManager.CurrentMenu != ShopMenu(menuManager))
            {
                return;
            }

            // A buy since the last exit clears the streak instead of adding to it; with
            // ExitTrigger 1, the first exit without a buy triggers.
            if (DidBuy)
            {
                DidBuy = false;
                ShopExits = 0;
            }
            else
            {
                ShopExits++;
            }
        }

        Menu ShopMenu(MenuManager menuManager)
        {
            switch (ShopKind)
            {
                case Kind.BlackMarket:
                    return menuManager.BlackMarketStore;
            }
            // Any kind without a case gives null, which never equals the non-null current menu, so
            // nothing is counted.
            return null;
        }

        public override bool Check()
        {
            return ShopExits >= ExitTrigger;
        }

        public override void PreventFromHappening()
        {
            DidBuy = false;
            ShopExits = 0;
        }

        public override int GetKind()
        {
            return (int)ShopKind;
        }
    }
}
