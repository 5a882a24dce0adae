/*
 * Button view that, on tap, runs the base action and then a second callback with the side and id
 * given to SetAction.
 */
using UnityEngine;
using System;
//--------------------------------------------------------------
public class GangsterButtonView : ButtonViewBase
{
	Action< int, int > _actionGangster;

	int _sceneId = -1;
	int _sceneSide = -1;

	void Awake()
	{
		Init();
		UpdateState();
	}
			
	/// <summary>
	/// This overload leaves the base action untouched; until it is called, side and id stay -1.
	/// </summary>
	public void SetAction( Action< int, int > action, int side, int id )
	{
		_actionGangster = action;
		_sceneId = id;
		_sceneSide = side;	
	}
	
	protected override void OnAction()
	{
		base.OnAction();
			
		if( _actionGangster != null ) _actionGangster( _sceneSide, _sceneId );
	}
}
