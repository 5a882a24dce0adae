// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine (nested enumerators run inside it); another coroutine can wait for it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		object _waitFor;
		int _yieldFrame;
		bool _yieldedAtEnd;
		double _resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			_stack.Push(routine);
		}

		internal bool Ready(bool endPhase)
		{
			Coroutine other = _waitFor as Coroutine;
			if (other != null)
				return other.done;
			if (_waitFor is WaitForEndOfFrame)
				return endPhase && (EngineHost.frame > _yieldFrame || !_yieldedAtEnd);
			if (endPhase || EngineHost.frame <= _yieldFrame)
				return false;
			return !(_waitFor is WaitForSeconds) || Time.now >= _resumeAt;
		}

		internal void Resume()
		{
			while (_stack.Count > 0 && !done)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					EngineHost.Report(e);
					break;
				}
				if (!more)
				{
					_stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null)
				{
					_stack.Push(nested);
					continue;
				}
				_waitFor = top.Current;
				_yieldFrame = EngineHost.YieldFrame;
				_yieldedAtEnd = EngineHost.endPhase;
				WaitForSeconds wait = _waitFor as WaitForSeconds;
				if (wait != null)
					_resumeAt = Time.now + wait.seconds;
				return;
			}
			done = true;
		}
	}
}
