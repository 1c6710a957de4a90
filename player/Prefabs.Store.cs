// The stores' prefabs: one item per product for each store menu, the in-mission soft-boost item, the pinch-point offer item,
// and the rifle list (SniperRifleSelection) with its WeaponScriptableObject data (Resources/Weapons).
using System;
using System.Linq;
using tactical.menu.store;
using tactical.objects.weapons;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		/// <summary>
		/// The order here is the order of the rifle list's weaponSelection array, so Hunter comes
		/// first. Each name must match a WeaponScriptableObject under Resources/Weapons.
		/// </summary>
		public static readonly string[] Weapons = { "Hunter", "Kielbasa", "Protoge", "Prototype" };

		static partial void RegisterStore()
		{
			// Every store object gets a RectTransform first, followed by the given types. A null
			// parent leaves the object at the root, because parent?.transform passes null.
			GameObject Ui(string name, GameObject parent, params Type[] types) =>
				Build.Object(name, parent?.transform, new[] { typeof(RectTransform) }.Concat(types).ToArray());
			Text Txt(GameObject parent, string name) => Ui(name, parent, typeof(Text)).GetComponent<Text>();
			Image Img(GameObject parent, string name) => Ui(name, parent, typeof(Image)).GetComponent<Image>();
			// Makes a button with a child Text named "Text" and hands that Text back through
			// LABEL, so a caller can wire it as the item's buttonText.
			Button Btn(GameObject parent, string name, out Text label)
			{
				var go = Ui(name, parent, typeof(Image), typeof(Button));
				label = Txt(go, "Text");
				return go.GetComponent<Button>();
			}
			// Store sprites are looked up under Textures/Store/ by name.
			Sprite Art(string name) => Resources.Load<Sprite>("Textures/Store/" + name);

			EngineHost.RegisterPrefab("Store/GoldStoreItem", () =>
			{
				var go = Ui("GoldStoreItem", null);
				// price is declared by the out argument in the buyButton entry. Arguments are
				// evaluated left to right, so price is already set when the ("buttonText", price)
				// entry after it is built.
				Build.Add<GoldStoreItem>(go, ("productNameText", Txt(go, "Name")), ("amountText", Txt(go, "Amount")), ("availabilityText", Txt(go, "Availability")),
					("image", Img(go, "Image")), ("maskEffectImage", Img(go, "MaskEffect")), ("buyButton", Btn(go, "BuyButton", out var price)), ("buttonText", price));
				return go;
			});

			EngineHost.RegisterPrefab("Store/PackStoreItem", () =>
			{
				// The content template is built as its own root object, not as a child of the
				// item, and is passed in as packContentObject.
				var content = Ui("PackStoreContent", null, typeof(Image));
				Build.Add<PackStoreContent>(content, ("image", content.GetComponent<Image>()), ("text", Txt(content, "Text")));
				var go = Ui("PackStoreItem", null);
				Build.Add<PackStoreItem>(go, ("productNameText", Txt(go, "Name")), ("amountText", Txt(go, "Amount")), ("availabilityText", Txt(go, "Availability")),
					("image", Img(go, "Image")), ("contentRoot", Ui("Contents", go)), ("buyButton", Btn(go, "BuyButton", out var price)), ("buttonText", price),
					("packContentObject", content), ("cashImage", Art("Cash")), ("diamondImage", Art("Diamond")), ("techImage", Art("TechPoint")),
					("softBoostImages", new[] { "PiercingBullets", "AirStrike", "AutoScanner", "DamageBoost", "WolfPack", "FollowTarget" }.Select(Art).ToArray()));
				return go;
			});

			// Both store items share one builder and differ only in name; each factory uses the
			// name from its own iteration.
			foreach (var name in new[] { "SoftBoostStoreItem", "SoftBoostStoreInGameItem" })
				EngineHost.RegisterPrefab("Store/" + name, () =>
				{
					var go = Ui(name, null);
					// The free button is created before the other children and starts hidden. Its
					// label is discarded, because only the Button is wired.
					var free = Btn(go, "FreeButton", out _);
					free.gameObject.SetActive(false);
					Build.Add<SoftBoostStoreItem>(go, ("productNameText", Txt(go, "Name")), ("descriptionText", Txt(go, "Description")), ("amountText", Txt(go, "Amount")),
						("availabilityText", Txt(go, "Availability")), ("image", Img(go, "Image")), ("buyButton", Btn(go, "BuyButton", out var price)),
						("buttonText", price), ("freeButton", free));
					return go;
				});

			EngineHost.RegisterPrefab("Store/PinchPointStoreItem", () =>
			{
				var go = Ui("PinchPointStoreItem", null);
				Build.Add<PinchPointStoreItem>(go, ("productNameText", Txt(go, "Name")), ("amountText", Txt(go, "Amount")), ("availabilityText", Txt(go, "Availability")),
					("image", Img(go, "Image")), ("buyButton", Btn(go, "BuyButton", out var price)), ("buttonText", price));
				return go;
			});

			// CashStoreMenu fills the item's first Text with the amount and the second with the price, and wires its Button
			EngineHost.RegisterPrefab("Store/CashStoreItem", () =>
			{
				var go = Ui("CashStoreItem", null);
				// Amount is created before the button, so it is the first Text in the item and the
				// button's label is the second.
				Txt(go, "Amount");
				Btn(go, "BuyButton", out _);
				return go;
			});

			EngineHost.RegisterPrefab("SniperRifleSelection", () =>
			{
				var go = new GameObject("SniperRifleSelection");
				// Loads one WeaponScriptableObject per name in Weapons, keeping the same order.
				Build.Add<SniperRifleSelection>(go, ("weaponSelection", Weapons.Select(w => Resources.Load<WeaponScriptableObject>("Weapons/" + w)).ToArray()));
				return go;
			});
		}
	}
}
