/*
 * Fills a scroll list with debug entries for gangsters, abilities or currency shop items and acts
 * on the one picked. Fill builds the list once per type, and later calls only refresh the camera.
 * OnSelect finds the chosen entry again by the second space-separated word of its label, which
 * Fill writes as the UID or item id. A picked gangster is spawned for a test in combat, or else
 * added to the saved profile. A picked ability goes to our side, and a picked shop item triggers a
 * test purchase.
 */
using UnityEngine;
using Zenmetor.Localization;

public class GangstersList : WindowBase {
	public UIListItem itemPrefab;
	public enum Types {GANGSTERS, ABILITIES, IAPS}
	public int side;
	public System.Action closeDelegate;
	public SlicedButtonView closeButton;

	private UIScrollList _list;
	private Types _type;

	void Awake() {
		_list = GetComponent<UIScrollList>();
		
		// The list calls OnSelect on this script by name, so renaming that method breaks
		// selection.
		_list.methodToInvokeOnSelect = "OnSelect";
		_list.scriptWithMethodToInvoke = this;
		
		closeButton.SetAction(OnClose);
	}

	public void Fill(Types type) {
		// A change of type discards the old items. Items are built only when the list is empty, so
		// each type's table is read once while it stays shown.
		if (_type != type) {
			_list.ClearList(true);
			_type = type;
		}

		if (_list.Count != 0) {
			_list.UpdateCamera();
			return;
		}

		Shader shader = Shader.Find("Diffuse");

		if (_type == Types.GANGSTERS) {
			Table table = GameManager.instance.config.FindTable("gangsters.xls", 0);
			Table tableColors = GameManager.instance.config.FindTable("Colors.xls", 0);

			// Row 0 is skipped and each label starts with i + 1, so the first listed row is
			// numbered 2.
			for (int i = 1; i < table.rows.Count; i++) {
				Table row = table.FindRow(i);
				UIListItem item = Instantiate(itemPrefab) as UIListItem;

				item.transform.parent = transform;

				string activeName = row.GetValue("AbilityActive");
				string passiveName = row.GetValue("AbilityPassive");
				string weaponName = row.GetValue("Weapon");

				// A name containing the prefix loses that many leading characters, so
				// AbilityUltimateHeal shows as UltimateHeal, and a name without the prefix shows
				// as a dash. The UID must contain no spaces, because OnSelect reads it back as the
				// second word.
				item.Text = (i + 1).ToString() + " " + row.GetValue("UID") + " " + Strings.GetString(row.GetValue("Name(locale)")) + " (" + (activeName.Contains("Ability") ? activeName.Substring("Ability".Length) : " - ") + ", " + (passiveName.Contains("Ability") ? passiveName.Substring("Ability".Length) : " - ") + ") " + (weaponName.Contains("Weapon") ? weaponName.Substring("Weapon".Length) : " - ");

				item.renderer.material.shader = shader;
				// The colour is the Cloth Color of the colour-table row named in this gangster's
				// Color column.
				item.renderer.material.color = Utils.StringToColor(tableColors.FindRow(row.GetValue("Color")).GetValue("Cloth Color"));

				_list.AddItem(item);
			}
		}
		else if (_type == Types.ABILITIES) {
			Table table = GameManager.instance.config.FindTable("abilities.xls", 0);

			for (int i = 1; i < table.rows.Count; i++) {
				Table row = table.FindRow(i);
				UIListItem item = Instantiate(itemPrefab) as UIListItem;

				item.transform.parent = transform;

				item.Text = (i + 1).ToString() + " " + row.GetValue("UID") + " " + Strings.GetString(row.GetValue("Name(locale)")) + " (" + Strings.GetString(row.GetValue("Description(locale_uid)")) + ")";
				item.renderer.material.shader = shader;
				item.renderer.material.color = row.GetValue("Type") == "passive" ? Color.blue : Color.red;

				_list.AddItem(item);
			}
		}
		else if (_type == Types.IAPS) {
			// A separate counter keeps the numbering continuous, because non-currency items are
			// skipped.
			int itemCount = 0;
			ShopConfig shopConfig = GameManager.instance.GetShopConfig();
				
			foreach (ShopConfigItem cfgItem in shopConfig.items) {
				CurrencyShopItem item = cfgItem as CurrencyShopItem;
				
				if (item != null) {
					UIListItem menuItem = Instantiate(itemPrefab) as UIListItem;
					
					menuItem.transform.parent = transform;
					
					menuItem.Text = (itemCount + 1).ToString() + " " + item.id + " " + item.productId + " " + item.amount + item.currency;
					menuItem.renderer.material.shader = shader;
					menuItem.renderer.material.color = item.playhavenIAP ? Color.yellow : Color.green;
					
					_list.AddItem(menuItem);
					
					itemCount++;
				}
			}
		}

		_list.UpdateCamera();
	}

	void OnSelect() {
		if (_type == Types.GANGSTERS) {
			Table table = GameManager.instance.config.FindTable("gangsters.xls", 0);
			
			for (int i = 1; i < table.rows.Count; i++) {
				if (table.FindRow(i).GetValue("UID") == _list.SelectedItem.Text.Split(' ')[1]) {
					CombatSpawner spawner = (CombatSpawner)FindObjectOfType(typeof(CombatSpawner));

					// Without a spawner in the scene, the gangster is saved to the profile instead
					// and the window stays open.
					if (spawner) {
						spawner.StartCoroutine(spawner.SpawnAnimationTest(table.FindRow(i).GetValue("UID"), side));
						OnClose();
					}
					else {
						GameManager.instance.profile.AddGangster((DataGangster)GameManager.instance.database[table.FindRow(i).GetValue("UID")]);
						GameManager.instance.SaveProgress();
					}

					break;
				}
			}
		}
		else if (_type == Types.ABILITIES) {
			Table table = GameManager.instance.config.FindTable("abilities.xls", 0);
			
			for (int i = 1; i < table.rows.Count; i++) {
				if (table.FindRow(i).GetValue("UID") == _list.SelectedItem.Text.Split(' ')[1]) {
					CombatRules rules = (CombatRules)FindObjectOfType(typeof(CombatRules));
					
					rules.actionsManager.DestroyAllAbilitiesAndEffects();
					
					bool normal = table.FindRow(i).GetValue("Type") != "passive";
					
					// An active ability goes to every gangster slot of our side. A passive one
					// goes only to slot 0 and is applied at once.
					for (int j = 0; j < (normal ? CombatSpawner.gangstersNumber : 1); j++) {
						Gangster gangster = rules.finder.GetGangster(CombatSpawner.ourSide, j);
						if (gangster) {
							gangster.activeAbilityName = normal ? table.FindRow(i).GetValue("UID") : string.Empty;
							gangster.passiveAbilityName = normal ? string.Empty : table.FindRow(i).GetValue("UID");
							
							rules.actionsManager.CreateActionsForGangster(null, null, gangster);
							
							if (!normal) {
								rules.actionsManager.FindPassiveGangsterAction(gangster).Apply();
							}
						}
					}
					
					// Refreshes the counters, the uncharged visuals and our side's readiness so
					// the new abilities show up.
					CombatGUI cGUI = (CombatGUI)FindObjectOfType(typeof(CombatGUI));
					cGUI.UpdateAbilityCointers(rules.actionsManager.GetCounters());
					rules.post.MessageToVisuals("OnCheckAbilityUncharged", null);
					rules.post.MessageToActions("OnCheckAbilityReady", CombatSpawner.ourSide, true, rules.actionsManager, null);
					
					OnClose();
					break;
				}
			}

		}
		else if (_type == Types.IAPS) {
			ShopConfig shopConfig = GameManager.instance.GetShopConfig();
			
			foreach (ShopConfigItem cfgItem in shopConfig.items) {
				CurrencyShopItem item = cfgItem as CurrencyShopItem;
				if (item != null && item.id == _list.SelectedItem.Text.Split(' ')[1]) {
					GameManager.instance.TestPlayHavenPurchaseInitiatedHandler(item.productId);
					OnClose();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Closes first, then notifies the owner through closeDelegate if one is set.
	/// </summary>
	void OnClose() {
		Close();
		if (closeDelegate != null) closeDelegate();
	}
}
