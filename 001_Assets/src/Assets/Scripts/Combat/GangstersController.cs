/*
 * On start, prepares every GangsterMover in the scene. It reads the defaultGangster of the mover's
 * "Model" child, fills an Equipment from that row of gangsters.xls, and initializes the model with
 * one shared material store. Finally it initializes the mover with that model.
 */
using System.Xml.Serialization;

using UnityEngine;

[XmlRoot("gangsters_controller")]
public class GangstersController : MonoBehaviour {
	MaterialsStore _materialStore = new MaterialsStore();
	
	void Start () {
		GangsterMover[] gangsters = FindObjectsOfType(typeof(GangsterMover)) as GangsterMover[];
		int i = 0;
		foreach (GangsterMover mover in gangsters) {
			CharacterModelController model = mover.transform.FindChild("Model").GetComponent<CharacterModelController>();
			Equipment equipment = new Equipment();
			GameManager.instance.config.FillObject(equipment, "gangsters.xls", 0, model.defaultGangster);
			model.Init(equipment, _materialStore);
			mover.Init(model, mover.transform, null);
			++i;
		}
	}
	
}
