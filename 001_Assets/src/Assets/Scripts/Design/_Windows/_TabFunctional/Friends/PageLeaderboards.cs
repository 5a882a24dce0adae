/*
 * Shows one event's leaderboard in a scrolling list, with the player's own score and a status
 * text. SetData stores the event and empties the list, and RefreshScrollList loads the board and
 * sizes the list. Update polls each frame: it clears everything while a refresh runs, and reloads
 * once the board is ready and _scores is null. Rows are filled and released through the scroll
 * list callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;

public class PageLeaderboards : ExpandedListController
{
    public SpriteText textStandBy;
    public SpriteText textYourScore;

	/// <summary>
	/// Null means the board is not loaded yet or was dropped by a refresh, and Update reloads when
	/// it sees null.
	/// </summary>
	List<ScoreRecord> _scores;
	DataEvent _type;

	void Awake()
	{
		scrollList.EventFillData = EventFillData;
		scrollList.EventFreeData = EventFreeData;
		
		CreateDescriptionWindow();
	}
	
	void Start()
	{
		// -1 matches no row index, so no row starts expanded.
		_expandedItemId = -1;
	}
	
    public void SetData(DataEvent ev)
	{
		_type = ev;
		scrollList.FreeItems();
		scrollList.Init(0);
		scrollList.ScrollToItemIndexInstantly(0);

		textStandBy.Text = Strings.GetString("IDS_TEXTS_CONNECTING_IN_PROGRESS");

		SetOwnScore();

		RefreshScrollList();
	}

	void Update()
	{
		if (GameManager.instance.pveEvent.GetCurrentEvent() == null)
		{
			textStandBy.Text = "No event";
		}

		// With the next block this forms a cycle: a refresh sets _scores to null, and once the
		// board is ready again the list is rebuilt.
		if (_scores == null && GameSpyObject.Instance != null && GameSpyObject.Instance.LeaderboardManager.LBoardReady(_type))
		{
			RefreshScrollList();
		}

		if (GameSpyObject.Instance != null && GameSpyObject.Instance.LeaderboardManager.IsRefreshing(_type))
		{
			_scores = null;
			scrollList.FreeItems();
			scrollList.Init(0);
			textStandBy.gameObject.SetActiveRecursively(true);
			textStandBy.Text = Strings.GetString("IDS_TEXTS_LB_DOWNLOADING");
		}
	}
	
	void SetOwnScore()
	{
		// The placeholder stays unless scores are loaded, an event is running and server time is
		// ready. With no stored score, it shows 0 only when no refresh is in progress.
		string text = " ...";

		if (_scores != null && GameManager.instance.pveEvent.GetCurrentEvent() != null && GameSpyObject.Instance.GSTime.IsTimeReady())
		{
			Score score = GameSpyObject.Instance.LBProfile.GetCurrentEventScore();

			if (score != null)
			{
				text = Utils.ToStringLPShort((int)score.ScoreValue);
			}
			else if (!GameSpyObject.Instance.LeaderboardManager.IsRefreshing(_type))
			{
				text = Utils.ToStringLPShort(0);
			}
		}

		textYourScore.Text = Strings.GetStringFormat("IDS_TEXTS_LB_YOUR_SCORE", text);
	}
	
	protected override void RefreshScrollList()
	{
		_scores = GameSpyObject.Instance.LeaderboardManager.GetLBoard(_type);

		if (GameSpyObject.Instance.LeaderboardManager.LBoardReady(_type) && _scores != null)
		{
			// When the board is not ready or is null, the list keeps its previous count, which is
			// 0 after SetData or a refresh.
			scrollList.Init(_scores.Count);
		}

		SetOwnScore();
	
		base.RefreshScrollList();

		if (!GameSpyObject.Instance.LeaderboardManager.LBoardReady(_type))
		{
			textStandBy.gameObject.SetActiveRecursively(true);
			textStandBy.Text = Strings.GetString("IDS_TEXTS_LB_DOWNLOADING");
		}
		else if (_scores == null || _scores.Count == 0)
		{
			textStandBy.gameObject.SetActiveRecursively(true);
			textStandBy.Text = Strings.GetString("IDS_TEXTS_LB_EMPTY");
		}
		else
		{
			textStandBy.gameObject.SetActiveRecursively(false);
		}
	}

	void EventFillData(IUIObject container, int index)
	{
		if (_scores != null && _scores[index] != null && GameManager.instance.pveEvent.GetCurrentEvent() != null)
		{
			ILLBRecord record = container.gameObject.GetComponent<ILLBRecord>();
			// The score is read from the column named for the current event and cast to int. The
			// expanded flag is true only for the row equal to _expandedItemId.
			record.SetData(_scores[index].user.uniqueNick, (int)_scores[index].scores[PVEEvent.GetEventScoreColumnName(GameManager.instance.pveEvent.GetCurrentEvent())], index, index == _expandedItemId);
			
			record.actionExpand = ExpandItem;
		}
	}

	void EventFreeData(IUIObject container, int index)
	{
		ILLBRecord record = container.gameObject.GetComponent<ILLBRecord>();
		record.ReleaseData();
	}

	protected override float ShowWindowDescription(int index)
	{
		Helpers.LogToConsoleAndFileAsDev("expanded");
		ScoreRecord score = _scores[index];
		
		_descriptionWindow.SetActiveRecursively(true);
		
		WindowScoreDescription wd = WindowManager.instance.ShowWindow<WindowScoreDescription>(windowDescriptionPrefab);
        int val = (int)score.scores[PVEEvent.GetEventScoreColumnName(GameManager.instance.pveEvent.GetCurrentEvent())];
		wd.SetData(score, index + 1, val); 
		wd.actionClose = ShrinkItem;
		
		// The rank shown is index + 1, so row 0 is rank 1. The window's backHeight is returned to
		// the caller.
		return wd.backHeight;
	}
}
