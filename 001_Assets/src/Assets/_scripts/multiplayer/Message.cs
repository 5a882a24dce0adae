using System;
using System.Collections;
using System.Collections.Generic;

public class Message {
	private UserIdentity _correspondent;
	private Dictionary<string, object> _messageParts;
	private int _recordId;
	private bool _isBroadcastMessage;

	public Message(UserIdentity correspondent, IDictionary messageParts) : this(correspondent, new Dictionary<string, object>(), -1, false) {
		foreach (DictionaryEntry part in messageParts) {
			_messageParts[Convert.ToString(part.Key)] = part.Value;
		}
	}

	public Message(UserIdentity correspondent, Dictionary<string, object> messageParts, int recordId, bool isBroadcastMessage) {
		_correspondent = correspondent;
		_messageParts = messageParts;
		_recordId = recordId;
		_isBroadcastMessage = isBroadcastMessage;
		creationTime = DateTime.MinValue;
	}

	public UserIdentity correspondent {
		get { return _correspondent; }
	}

	public Dictionary<string, object> messageParts {
		get { return _messageParts; }
	}

	public int recordId {
		get { return _recordId; }
	}

	public bool IsBroadcastMessage {
		get { return _isBroadcastMessage; }
	}

	public bool isRead { get; set; }

	public bool delivered { get; set; }

	public DateTime creationTime { get; set; }
}
