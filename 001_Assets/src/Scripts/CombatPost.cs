using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Класс реализующий обмен сообщениями между объектами сцены боя.
/// </summary>
public class CombatPost : MonoBehaviour
{
	/// <summary>
	/// Holds the [side][id] arrays of gangsters, visuals and weapon visuals. Init must run before
	/// any message is sent.
	/// </summary>
	private CombatScene _scene;

	public void Init(CombatScene scene)
	{
		_scene = scene;
	}


	/// <summary>
	/// Receivers are allies on the sender's side whose SupportId equals the sender's SceneId, that
	/// is, those supporting the sender.
	/// </summary>
	public void MessageToSupporters(string message, Gangster sender, object obj)
	{
		for (int i = 0; i < _scene.gangsters[sender.SceneSide].Length; i++)
			if (_scene.gangsters[sender.SceneSide][i]
				&& message != string.Empty
				&& _scene.gangsters[sender.SceneSide][i].SupportId == sender.SceneId)
				_scene.gangsters[sender.SceneSide][i].SendMessage(message, obj);
	}

	/// <summary>
	/// Same rule as MessageToSupporters, but the visuals of those supporters receive it. The loop
	/// relies on gangsters and gangsterVisuals having equal length per side.
	/// </summary>
	public void MessageToSupporterVisuals(string message, int side, int id, object obj)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			if (_scene.gangsterVisuals[side][i]
				&& message != string.Empty
				&& _scene.gangsters[side][i].SupportId == id)
				_scene.gangsterVisuals[side][i].SendMessage(message, obj);
	}

	/// <summary>
	/// Отправляет сообщение врагам оносителям заданного гангстера.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель. Для отправки используется его враг.</param>
	public void MessageToOpponents(string message, Gangster sender)
	{
		// The sender itself is passed as the argument, so receivers know who sent it.
		MessageToGangsters(message, 1 - sender.SceneSide, (object)sender);
	}

	/// <summary>
	/// Отправляет сообщение врагам оносителям заданного гангстера, с некоторым аргументом в виде объекта.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель. Для отправки используется его враг.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToOpponents(string message, Gangster sender, object obj)
	{
		MessageToGangsters(message, 1 - sender.SceneSide, obj);
	}

	/// <summary>
	/// Nothing is sent while the sender has no opponent (OpponentId -1).
	/// </summary>
	public void MessageToOpponent(string message, Gangster sender, object obj)
	{
		if (sender.OpponentId != -1)
			MessageToGangster(message, 1 - sender.SceneSide, sender.OpponentId, obj);
	}

	/// <summary>
	/// Each visual gets its own random delay in [min, max], so reactions are staggered rather than
	/// simultaneous.
	/// </summary>
	public void WaitAndMessageToVisuals(float minWaitTime, float maxWaitTime, string message, int side, object obj)
	{
		for (int i = 0; i < _scene.gangsterVisuals[side].Length; i++)
			StartCoroutine(WaitAndMessageToVisual(Random.Range(minWaitTime, maxWaitTime), message, side, i, obj));
	}

	/// <summary>
	/// Covers both sides with an independent delay per gangster. The coroutines run on this
	/// component, so deactivating or destroying it cancels pending messages.
	/// </summary>
	public void WaitAndMessageToGangsters(float minWaitTime, float maxWaitTime, string message, object obj)
	{
		for (int j = 0; j < 2; j++)
			for (int i = 0; i < _scene.gangsters[j].Length; i++)
				StartCoroutine(WaitAndMessageToGangster(Random.Range(minWaitTime, maxWaitTime), message, j, i, obj));
	}

	public void WaitAndMessageToGangsters(float minWaitTime, float maxWaitTime, string message, int side, object obj)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			StartCoroutine(WaitAndMessageToGangster(Random.Range(minWaitTime, maxWaitTime), message, side, i, obj));
	}

	/// <summary>
	/// The gangster is looked up only after the wait, so one destroyed in the meantime is skipped.
	/// </summary>
	public IEnumerator WaitAndMessageToGangster(float waitTime, string message, int side, int id, object obj)
	{
		yield return new WaitForSeconds(waitTime);
		MessageToGangster(message, side, id, obj);
	}

	public IEnumerator WaitAndMessageToVisual(float waitTime, string message, int side, int id, object obj)
	{
		yield return new WaitForSeconds(waitTime);
		MessageToVisual(message, side, id, obj);
	}

	public IEnumerator WaitAndMessageToWeaponVisual(float waitTime, string message, int side, int id, object obj)
	{
		yield return new WaitForSeconds(waitTime);
		MessageToWeaponVisual(message, side, id, obj);
	}

	/// <summary>
	/// Отправляет сообщение заданному гангстеру.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="side">Для поиска гангстера, - его сторона.</param>
	/// <param name="id">Для поиска гангстера, - его идентификатор.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToGangster(string message, int side, int id, object obj)
	{
		// Unity's bool conversion treats destroyed gangsters as missing, and empty messages are
		// dropped. SendMessage reaches every component on the gangster's object with a method of
		// that name. With the default options it logs an error when none has one.
		if (_scene.gangsters[side][id] && message != string.Empty)
			_scene.gangsters[side][id].SendMessage(message, obj);
	}

	/// <summary>
	/// Отправляет сообщение заданному гангстеру.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель, по стороне и идентификатору которого осуществляется отправка.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToGangster(string message, Gangster sender, object obj)
	{
		if (_scene.gangsters[sender.SceneSide][sender.SceneId] && message != string.Empty)
			_scene.gangsters[sender.SceneSide][sender.SceneId].SendMessage(message, obj);
	}

	/// <summary>
	/// Отправляет сообщение заданному гангстеру.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель, по стороне и идентификатору которого осуществляется отправка.</param>
	public void MessageToGangster(string message, Gangster sender)
	{
		if (_scene.gangsters[sender.SceneSide][sender.SceneId] && message != string.Empty)
			_scene.gangsters[sender.SceneSide][sender.SceneId].SendMessage(message);
	}

	/// <summary>
	/// Отправляет сообщение заданному гангстеру.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="side">Для поиска гангстера, - его сторона.</param>
	/// <param name="id">Для поиска гангстера, - его идентификатор.</param>
	public void MessageToGangster(string message, int side, int id)
	{
		if (_scene.gangsters[side][id] && message != string.Empty)
			_scene.gangsters[side][id].SendMessage(message);
	}

	/// <summary>
	/// Отправляет сообщение всем гангстерам.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	public void MessageToGangsters(string message)
	{
		for (int j = 0; j < 2; j++)
			for (int i = 0; i < _scene.gangsters[j].Length; i++)
				MessageToGangster(message, j, i);
	}

	/// <summary>
	/// Отправляет сообщение всем гангстерам.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToGangsters(string message, object obj)
	{
		for (int j = 0; j < 2; j++)
			for (int i = 0; i < _scene.gangsters[j].Length; i++)
				MessageToGangster(message, j, i, obj);
	}

	/// <summary>
	/// Same as the ignore-list variant below, but walks ids from last to first, so receivers are
	/// messaged in reverse order.
	/// </summary>
	public void MessageToGangstersInverted(string message, int side, List<Gangster> ignoreList, object obj)
	{
		for (int i = _scene.gangsters[side].Length - 1; i >= 0; i--)
			if (_scene.gangsters[side][i])
			{
				if (ignoreList != null)
				{
					if (!ignoreList.Contains(_scene.gangsters[side][i]))
						MessageToGangster(message, side, i, obj);
				}
				else
					MessageToGangster(message, side, i, obj);
			}
	}

	/// <summary>
	/// Отправляет сообщение всем гангстерам заданной стороны.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="side">Сторона гангстеров.</param>
	public void MessageToGangsters(string message, int side)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			MessageToGangster(message, side, i);
	}

	/// <summary>
	/// Отправляет сообщение всем гангстерам заданной стороны.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="side">Сторона гангстеров.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToGangsters(string message, int side, object obj)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			MessageToGangster(message, side, i, obj);
	}

	/// <summary>
	/// A null ignoreList skips nobody, and matching is by object reference.
	/// </summary>
	public void MessageToGangsters(string message, int side, List<Gangster> ignoreList, object obj)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			if (_scene.gangsters[side][i])
			{
				if (ignoreList != null)
				{
					if (!ignoreList.Contains(_scene.gangsters[side][i]))
						MessageToGangster(message, side, i, obj);
				}
				else
					MessageToGangster(message, side, i, obj);
			}
	}

	/// <summary>
	/// Target precedence: a single gangster g2, else a whole side, else both sides when ToAll.
	/// Otherwise nothing is sent.
	/// </summary>
	public void MessageToActionVisuals(string message, ActionTarget p, object obj)
	{
		if (p.g2)
			MessageToVisual(message, p.g2.SceneSide, p.g2.SceneId, obj);
		else if (p.side != -1)
			MessageToVisuals(message, p.side, obj);
		else if (p.ToAll())
			MessageToVisuals(message, obj);
	}

	public void MessageToSetActionVisualParams(string paramName, ActionTarget p, object obj)
	{
		if (p.g2)
			MessageToSetVisualParam(paramName, p.g2.SceneSide, p.g2.SceneId, obj);
		else if (p.side != -1)
			MessageToSetVisualParams(paramName, p.side, obj);
		else if (p.ToAll())
			MessageToSetVisualParams(paramName, obj);
	}

	public void MessageToSetActionGangsterParams(string paramName, ActionTarget p, object obj)
	{
		if (p.g2)
			MessageToSetGangsterParam(paramName, p.g2.SceneSide, p.g2.SceneId, obj);
		else if (p.side != -1)
			MessageToSetGangsterParams(paramName, p.side, obj);
		else if (p.ToAll())
			MessageToSetGangsterParams(paramName, obj);
	}

	/// <summary>
	/// When the side has targets in a row, only the current one gets the message. None is sent
	/// while currentIdInARow is -1.
	/// </summary>
	public void MessageToActionGangsters(string message, ActionTarget p, object obj)
	{
		if (p.g2)
			MessageToGangster(message, p.g2, obj);
		else if (p.side != -1)
		{
			if (p.HasTargetsInARow())
			{
				if (p.currentIdInARow != -1)
					MessageToGangster(message, p.side, p.currentIdInARow, obj);
			}
			else
				MessageToGangsters(message, p.side, obj);
		}
		else if (p.ToAll())
			MessageToGangsters(message, obj);
	}

	/// <summary>
	/// active selects the gangster's active or passive action in ActionsManager. Gangsters without
	/// such an action are skipped.
	/// </summary>
	public void MessageToActionAbilities(string message, ActionTarget p, bool active, ActionsManager am, object obj)
	{
		if (p.g2)
			MessageToAction(message, p.g2.SceneSide, p.g2.SceneId, active, am, obj);
		else if (p.side != -1)
			MessageToActions(message, p.side, active, am, obj);
		else if (p.ToAll())
		{
			MessageToActions(message, CombatSpawner.ourSide, active, am, obj);
			MessageToActions(message, CombatSpawner.enemySide, active, am, obj);
		}
	}

	/// <summary>
	/// Applies values[0] as a percent change, which ChangeActiveActionParamFinish reverts.
	/// </summary>
	public void ChangeActiveActionParam(string paramName, FunctionAction p)
	{
		ChangeActiveActionParam(paramName, p, p.values[0]);
	}

	public void ChangeActiveActionParamFinish(string paramName, FunctionAction p)
	{
		// Inverse of a +v% change is -(v*100)/(100+v). For v = 25 this gives -20, so 100 -> 125 ->
		// 100 and the value is restored.
		ChangeActiveActionParam(paramName, p, -(p.values[0] * 100f) / (100f + p.values[0]));
	}

	/// <summary>
	/// Unlike the ActionTarget dispatchers, the last branch needs no ToAll and always reaches both
	/// sides.
	/// </summary>
	public void ChangeActiveActionParam(string paramName, FunctionAction p, float value)
	{
		if (p.target.g2)
			MessageToChangeActionParam(paramName, p.target.g2.SceneSide, p.target.g2.SceneId, true, p.actionsManager, value);
		else if (p.target.side != -1)
			MessageToChangeActionParams(paramName, p.target.side, true, p.actionsManager, value);
		else
			MessageToChangeActionParams(paramName, true, p.actionsManager, value);
	}

	public void ChangeGangsterParam(string paramName, ActionTarget p, ActionMessageParams ae)
	{
		if (p.g2)
			MessageToChangeGangsterParam(paramName, p.g2.SceneSide, p.g2.SceneId, ae);
		else if (p.side != -1)
			MessageToChangeGangsterParams(paramName, p.side, ae);
		else if (p.ToAll())
			MessageToChangeGangsterParams(paramName, ae);
	}

	/// <summary>
	/// idx picks which entry of values is used as the percent.
	/// </summary>
	public void ChangeGangsterParam(string paramName, FunctionAction p, int idx = 0)
	{
		ChangeGangsterParam(paramName, p.target, p.messageParams.Set(p.values[idx]));
	}

	public void ChangeGangsterParam(string paramName, FunctionAction p, ActionMessageParams.GetAmountDelegate del)
	{
		ChangeGangsterParam(paramName, p.target, p.messageParams.Set(del));
	}

	public void ChangeGangsterParamFinish(string paramName, FunctionAction p, int idx = 0)
	{
		// Same inverse percent as ChangeActiveActionParamFinish, taken from values[idx].
		ChangeGangsterParam(paramName, p.target, p.messageParams.Set(-(p.values[idx] * 100f) / (100f + p.values[idx])));
	}

	/// <summary>
	/// The delegate is passed through unchanged, so any reverting amount must come from the
	/// delegate itself.
	/// </summary>
	public void ChangeGangsterParamFinish(string paramName, FunctionAction p, ActionMessageParams.GetAmountDelegate del)
	{
		ChangeGangsterParam(paramName, p.target, p.messageParams.Set(del));
	}

	public void MessageToActions(string message, int side, bool active, ActionsManager am, object obj)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			MessageToAction(message, side, i, active, am, obj);
	}

	public void MessageToAction(string message, int side, int id, bool active, ActionsManager am, object obj)
	{
		if (message != string.Empty && _scene.gangsters[side][id])
		{
			FunctionAction a = null;
			if (active)
				a = am.FindActiveGangsterAction(_scene.gangsters[side][id]);
			else
				a = am.FindPassiveGangsterAction(_scene.gangsters[side][id]);
			if (a)
				a.SendMessage(message, obj);
		}
	}

	/// <summary>
	/// Both sides are changed, our side first.
	/// </summary>
	public void MessageToChangeActionParams(string name, bool active, ActionsManager am, float percent)
	{
		MessageToChangeActionParams(name, CombatSpawner.ourSide, active, am, percent);
		MessageToChangeActionParams(name, CombatSpawner.enemySide, active, am, percent);
	}

	public void MessageToChangeActionParams(string name, int side, bool active, ActionsManager am, float percent)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			MessageToChangeActionParam(name, side, i, active, am, percent);
	}

	public void MessageToChangeActionParam(string name, int side, int id, bool active, ActionsManager am, float percent)
	{
		if (_scene.gangsters[side][id])
		{
			FunctionAction a = null;
			if (active)
				a = am.FindActiveGangsterAction(_scene.gangsters[side][id]);
			else
				a = am.FindPassiveGangsterAction(_scene.gangsters[side][id]);
			if (a)
				ChangeParam(a, name, percent);
		}
	}

	/// <summary>
	/// Отправляет сообщение всем визуалам гангстеров.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToVisuals(string message, object obj)
	{
		MessageToVisuals(message, CombatSpawner.ourSide, obj);
		MessageToVisuals(message, CombatSpawner.enemySide, obj);
	}

	/// <summary>
	/// Отправляет сообщение всем визуалам гангстеров заданной стороны.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="side">Сторона гангстеров.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToVisuals(string message, int side, object obj)
	{
		for (int i = 0; i < _scene.gangsterVisuals[side].Length; i++)
			MessageToVisual(message, side, i, obj);
	}

	/// <summary>
	/// Color.black works as a wildcard matching every cloth colour. Any other colour reaches only
	/// gangsters wearing exactly that colour.
	/// </summary>
	public void MessageToVisuals(string message, int side, Color clothColor, object obj)
	{
		for (int i = 0; i < _scene.gangsterVisuals[side].Length; i++)
			if (clothColor == Color.black || clothColor == _scene.gangsters[side][i].color.clothColor)
				MessageToVisual(message, side, i, obj);
	}

	public void MessageToVisuals(string message, Color clothColor, object obj)
	{
		MessageToVisuals(message, CombatSpawner.ourSide, clothColor, obj);
		MessageToVisuals(message, CombatSpawner.enemySide, clothColor, obj);
	}

	/// <summary>
	/// Skips only g's own visual. Because side is compared too, every visual on the other side is
	/// messaged.
	/// </summary>
	public void WaitAndMessageToOtherVisuals(float waitTime, string message, int side, Gangster g, object obj)
	{
		for (int i = 0; i < _scene.gangsterVisuals[side].Length; i++)
			if (i != g.SceneId || side != g.SceneSide)
				StartCoroutine(WaitAndMessageToVisual(waitTime, message, side, i, obj));
	}

	public void WaitAndMessageToOtherVisuals(float waitTime, string message, int side, Gangster g, Color clothColor, object obj)
	{
		for (int i = 0; i < _scene.gangsterVisuals[side].Length; i++)
			if (i != g.SceneId || side != g.SceneSide)
				if (clothColor == Color.black || clothColor == _scene.gangsters[side][i].color.clothColor)
					StartCoroutine(WaitAndMessageToVisual(waitTime, message, side, i, obj));
	}

	/// <summary>
	/// Отправляет сообщение заданному визуалу гангстера.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="side">Для поиска визуала гангстера, - его сторона.</param>
	/// <param name="id">Для поиска визуала гангстера, - его идентификатор.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToVisual(string message, int side, int id, object obj)
	{
		if (_scene.gangsterVisuals[side][id] && message != string.Empty)
			_scene.gangsterVisuals[side][id].SendMessage(message, obj);
	}

	public void MessageToWeapon(string message, int side, int id, object obj)
	{
		// The message goes to the gangster's weapon, not to the gangster.
		if (message != string.Empty && _scene.gangsters[side][id])
			_scene.gangsters[side][id].weapon.SendMessage(message, obj);
	}

	public void MessageToWeaponVisual(string message, int side, int id, object obj)
	{
		if (message != string.Empty && _scene.weaponVisuals[side][id])
			_scene.weaponVisuals[side][id].SendMessage(message, obj);
	}

	/// <summary>
	/// Отправляет сообщение заданному визуалу гангстера.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель, по стороне и идентификатору которого осуществляется отправка.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToVisual(string message, Gangster sender, object obj)
	{
		if (_scene.gangsterVisuals[sender.SceneSide][sender.SceneId] && message != string.Empty)
			_scene.gangsterVisuals[sender.SceneSide][sender.SceneId].SendMessage(message, obj);
	}

	/// <summary>
	/// Отправляет сообщение заданному визуалу гангстера.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель, по стороне и идентификатору которого осуществляется отправка.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToOpponentVisual(string message, Gangster sender, object obj)
	{
		if (sender.OpponentId != -1)
			MessageToVisual(message, 1 - sender.SceneSide, sender.OpponentId, obj);
	}

	/// <summary>
	/// Отправляет сообщение заданному визуалу гангстера.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель, по стороне и идентификатору которого осуществляется отправка.</param>
	/// <param name="obj">Аргумент.</param>
	public void MessageToSelfVisual(string message, Gangster sender, object obj)
	{
		if (message != string.Empty)
			MessageToVisual(message, sender.SceneSide, sender.SceneId, obj);
	}

	/// <summary>
	/// Отправляет сообщение заданному визуалу гангстера.
	/// Для отправки используется SendMessage.
	/// </summary>
	/// <param name="message">Сообщение.</param>
	/// <param name="sender">Отправитель, по стороне и идентификатору которого осуществляется отправка.</param>
	public void MessageToSelfVisual(string message, Gangster sender)
	{
		if (message != string.Empty)
			_scene.gangsterVisuals[sender.SceneSide][sender.SceneId].SendMessage(message);
	}

	/// <summary>
	/// Отправляет сообщение, для обновления значений переменной гангстерам заданной стороны.
	/// </summary>
	/// <param name="name">Имя переменной.</param>
	/// <param name="side">Сторона гангстеров.</param>
	/// <param name="newValue">Новое значение переменной.</param>
	public void MessageToSetGangsterParams(string name, int side, object newValue)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			MessageToSetGangsterParam(name, side, i, newValue);
	}

	/// <summary>
	/// Отправляет сообщение, для обновления значений переменной гангстерам обоих сторон.
	/// </summary>
	/// <param name="name">Имя переменной.</param>
	/// <param name="newValue">Новое значение переменной.</param>
	public void MessageToSetGangsterParams(string name, object newValue)
	{
		MessageToSetGangsterParams(name, CombatSpawner.ourSide, newValue);
		MessageToSetGangsterParams(name, CombatSpawner.enemySide, newValue);
	}

	public void MessageToSetVisualParams(string name, int side, object newValue)
	{
		// Iterates over the gangsters length while indexing visuals, so both arrays must match per
		// side.
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			MessageToSetVisualParam(name, side, i, newValue);
	}

	public void MessageToSetVisualParams(string name, object newValue)
	{
		MessageToSetVisualParams(name, CombatSpawner.ourSide, newValue);
		MessageToSetVisualParams(name, CombatSpawner.enemySide, newValue);
	}

	public void MessageToSetWeaponVisualParams(string name, int side, object newValue)
	{
		for (int i = 0; i < _scene.weaponVisuals[side].Length; i++)
			MessageToSetWeaponVisualParam(name, side, i, newValue);
	}

	/// <summary>
	/// Отправляет сообщение, для обновления значений переменной гангстеру.
	/// </summary>
	/// <param name="name">Имя переменной.</param>
	/// <param name="side">Для поиска гангстера, - его сторона.</param>
	/// <param name="id">Для поиска гангстера, - его идентификатор.</param>
	/// <param name="newValue">Новое значение переменной.</param>
	public void MessageToSetGangsterParam(string name, int side, int id, object newValue)
	{
		// Empty names and destroyed gangsters are ignored.
		if (name != string.Empty && _scene.gangsters[side][id])
			SetParam(_scene.gangsters[side][id], name, newValue);
	}

	public void MessageToSetVisualParam(string name, int side, int id, object newValue)
	{
		if (name != string.Empty && _scene.gangsterVisuals[side][id])
			SetParam((GangsterVisual)_scene.gangsterVisuals[side][id], name, newValue);
	}

	public void MessageToSetWeaponParam(string name, int side, int id, object newValue)
	{
		if (name != string.Empty && _scene.gangsters[side][id])
			SetParam(_scene.gangsters[side][id].weapon, name, newValue);
	}

	public void MessageToSetWeaponVisualParam(string name, int side, int id, object newValue)
	{
		if (name != string.Empty && _scene.gangsters[side][id])
			SetParam((WeaponVisual)_scene.weaponVisuals[side][id], name, newValue);
	}

	/// <summary>
	/// Отправляет сообщение, как изменить заданное значения переменной гангстерам.
	/// </summary>
	/// <param name="name">Имя переменной.</param>
	/// <param name="side">Для поиска гангстера, - его сторона.</param>
	/// <param name="ae">Модификатор воздействия над переменной гангтера.</param>
	public void MessageToChangeGangsterParams(string name, int side, ActionMessageParams ae)
	{
		for (int i = 0; i < _scene.gangsters[side].Length; i++)
			MessageToChangeGangsterParam(name, side, i, ae);
	}

	/// <summary>
	/// Отправляет сообщение, как изменить заданное значения переменной гангстерам.
	/// </summary>
	/// <param name="name">Имя переменной.</param>
	/// <param name="ae">Модификатор воздействия над переменной гангстера.</param>
	public void MessageToChangeGangsterParams(string name, ActionMessageParams ae)
	{
		MessageToChangeGangsterParams(name, CombatSpawner.ourSide, ae);
		MessageToChangeGangsterParams(name, CombatSpawner.enemySide, ae);
	}

	/// <summary>
	/// Отправляет сообщение, как изменить заданное значения переменной гангстеру.
	/// </summary>
	/// <param name="name">Имя переменной.</param>
	/// <param name="side">Для поиска гангстера, - его сторона.</param>
	/// <param name="id">Для поиска гангстера, - его идентификатор.</param>
	/// <param name="percent">Процент модификации.</param>
	public void MessageToChangeGangsterParam(string name, int side, int id, float percent)
	{
		if (name != string.Empty && _scene.gangsters[side][id])
			ChangeParam(_scene.gangsters[side][id], name, percent);
	}

	/// <summary>
	/// Отправляет сообщение, как изменить заданное значения переменной гангстеру.
	/// </summary>
	/// <param name="name">Имя переменной.</param>
	/// <param name="side">Для поиска гангстера, - его сторона.</param>
	/// <param name="id">Для поиска гангстера, - его идентификатор.</param>
	/// <param name="ae">Модификатор воздействия над переменной гангтера.</param>
	public void MessageToChangeGangsterParam(string name, int side, int id, ActionMessageParams ae)
	{
		if (name != string.Empty && _scene.gangsters[side][id])
		{
			// The amount is evaluated for each receiver, so one ActionMessageParams can yield a
			// different percentage per gangster.
			float amount = ae.GetAmountForGangster(_scene.gangsters[side][id]);
			ChangeParam(_scene.gangsters[side][id], name, amount);
		}
	}

	/// <summary>
	/// Обновляет заданного значения переменной обьекта.
	/// </summary>
	/// <param name="obj">Объект, с переменной которого выполнятся действия.</param>
	/// <param name="name">Имя переменной.</param>
	/// <param name="newVal">Новое значение переменной.</param>
	private void SetParam(object obj, string name, object newVal)
	{
		// A public field is looked up first, and a public property of the same name is used only
		// when no such field exists.
		FieldInfo fi = obj.GetType().GetField(name);
		if (fi != null)
			fi.SetValue(obj, newVal);
		else
		{
			PropertyInfo pi = obj.GetType().GetProperty(name);
			pi.SetValue(obj, newVal, null);
		}
	}

	/// <summary>
	/// Изменяет заданное значения переменной.
	/// </summary>
	/// <param name="obj">Объект, с переменной которого выполнятся действия.</param>
	/// <param name="name">Имя переменной.</param>
	/// <param name="percent">Процент модификации.</param>
	private void ChangeParam(object obj, string name, float percent)
	{
		// Multiplies the current value by (100 + percent) / 100, so 50f with percent 20 becomes
		// 60. The type comes from the boxed current value. Members that are neither float nor int
		// are left unchanged.
		FieldInfo fi = obj.GetType().GetField(name);
		if (fi != null)
		{
			if (fi.GetValue(obj).GetType() == typeof(float))
			{
				float a = (float)fi.GetValue(obj);
				fi.SetValue(obj, a * (100 + percent) / 100);
			}
			else if (fi.GetValue(obj).GetType() == typeof(int))
			{
				int a = (int)fi.GetValue(obj);
				// The product is computed in float and truncated toward zero: 7 with percent -50
				// gives 3.5, stored as 3.
				fi.SetValue(obj, (int)(a * (100 + percent) / 100));
			}
		}
		else
		{
			PropertyInfo pi = obj.GetType().GetProperty(name);
			if (pi.GetValue(obj, null).GetType() == typeof(float))
			{
				float a = (float)pi.GetValue(obj, null);
				pi.SetValue(obj, a * (100 + percent) / 100, null);
			}
			else if (pi.GetValue(obj, null).GetType() == typeof(int))
			{
				int a = (int)pi.GetValue(obj, null);
				pi.SetValue(obj, (int)(a * (100 + percent) / 100), null);
			}
		}
	}
}
