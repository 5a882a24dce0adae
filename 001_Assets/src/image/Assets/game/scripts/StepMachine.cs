using UnityEngine;

public abstract class StepMachine : MonoBehaviour
{
	private const string COLUMN_UID = "UID";

	protected Table table;
	protected UsedForStep _currentStep;
	public string lastStepName;

	private int _currentRow = -1;

	protected virtual string GetTableName()
	{
		return string.Empty;
	}

	protected virtual int GetPage()
	{
		return 0;
	}

	protected virtual void Awake()
	{
		DontDestroyOnLoad(gameObject);
		table = GameManager.instance.config.FindTable(GetTableName(), GetPage());
		if (_currentStep == null)
		{
			_currentStep = new UsedForStep();
		}
		int last = table != null ? table.GetSignificantRowsNumber() : 0;
		lastStepName = last > 0 ? table.FindRow(last).GetValue(COLUMN_UID) : string.Empty;
	}

	protected bool IsStep(string stepId)
	{
		return table != null && !string.IsNullOrEmpty(stepId) && table.GetRowIndex(stepId) > 0;
	}

	protected virtual void StartStep(string stepId)
	{
		_currentRow = table.GetRowIndex(stepId);
		IFillableFromTable fillable = _currentStep as IFillableFromTable;
		if (fillable != null)
		{
			fillable.FillFromTable(table.FindRow(_currentRow));
		}
		else
		{
			_currentStep.name = stepId;
		}
	}

	protected virtual bool IsLastStep()
	{
		return _currentRow >= table.GetSignificantRowsNumber();
	}

	protected virtual bool IsSpecialStep()
	{
		return false;
	}

	protected void TryFinishStep(string function, string id)
	{
		if (_currentRow < 0 || !_currentStep.CanBeFinished(function, id))
		{
			return;
		}
		if (IsSpecialStep() || IsLastStep())
		{
			return;
		}
		StartStep(table.FindRow(_currentRow + 1).GetValue(COLUMN_UID));
	}

	public bool ScrollToStep(string column, string value)
	{
		return ScrollToStep(column, value, 1);
	}

	public void ScrollBackToStep(string column, string value)
	{
		ScrollToStep(column, value, -1);
	}

	private bool ScrollToStep(string column, string value, int direction)
	{
		if (table == null || _currentRow < 0)
		{
			return false;
		}
		for (int row = _currentRow + direction; row >= 1 && row <= table.GetSignificantRowsNumber(); row += direction)
		{
			if (table.FindRow(row).GetValue(column) == value)
			{
				StartStep(table.GetValue(COLUMN_UID));
				return true;
			}
		}
		return false;
	}
}
