/*
 * Checks server status through a queued GameSpy request and reports whether the server is
 * available and which message to show when it is not. Update, called repeatedly, drives
 * everything: when nothing is pending it calls RequestServerStatus. That method queues a request
 * on the first call and then only after the configured interval since the last successful answer.
 * A failed request raises a critical network error and ends polling, because the pending flag
 * stays set.
 */
using System;
using System.Collections.Generic;
using Zenmetor.GameSpy;
using Zenmetor.Localization;
using UnityEngine;

public class ServerStatusManager
{
	public ServerStatusManager()
	{
		// -1 means no answer has arrived yet, so the first Update sends a request at once.
		_statusCheckTimer = -1f;
		_serverAvailable = true;
		_errorOccured = false;
	}

	private void RequestServerStatus()
	{
		float elapsed = Time.realtimeSinceStartup - _statusCheckTimer;
		if (!_gettingServerStatus)
		{
			if (_statusCheckTimer == -1f || elapsed > GameManager.instance.multiplayerConsts.SERVER_STATUS_CHECK_INTERVAL)
			{
				GetServerStatus request = new GetServerStatus(GameSpyObject.GameSpy, "server_status_and", null);
				_getServerStatusQR = GameSpyObject.Instance.queueRequest(request, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
				_gettingServerStatus = true;
			}
		}
	}

	public bool ServerAvailable
	{
		get
		{
			return _serverAvailable;
		}
	}

	public string ServerMessage
	{
		get
		{
			return _message;
		}
	}

	public bool ErrorOccured
	{
		get
		{
			return _errorOccured;
		}
	}

	public void Update()
	{
		if (_gettingServerStatus && !_errorOccured)
		{
			if (_getServerStatusQR != null && _getServerStatusQR.finished)
			{
				GetServerStatus statusRequest = (GetServerStatus)_getServerStatusQR.request;
				if (statusRequest.status == Zenmetor.GameSpy.Request.RequestStatus.Failure)
				{
					// The error flag sends later Updates to RequestServerStatus, which queues
					// nothing while the pending flag is still set.
					_errorOccured = true;
					Helpers.LogToConsoleAndFileAsDev("GST: failed to get server status: error = " + statusRequest.failureCode + ", details = " + statusRequest.failureDetails);
					string message = "ServerTimeRequst failure: error=" + statusRequest.failureCode + ", details: " + statusRequest.failureDetails;
					GameManager.instance.OnCriticalNetworkError(ErrorCodes.Code.SERVER_STATUS_REQUEST_FAILURE, statusRequest.failureCode, message, true, Strings.GetString("IDS_TEXTS_NETWORK_ERROR_LOADING_SCREEN"));
					_serverAvailable = false;
				}
				else if (statusRequest.status == Zenmetor.GameSpy.Request.RequestStatus.Success)
				{
					if (statusRequest.data != null)
					{
						Dictionary<string, object> data = statusRequest.data;
						// is_available must be present and must be a bool, otherwise this cast
						// throws.
						bool isAvailable = (bool)data["is_available"];
						bool versionExcluded = false;
						if (!isAvailable)
						{
							string excludedVersions = null;
							if (data.ContainsKey("excluded_versions"))
							{
								excludedVersions = (string)data["excluded_versions"];
								Helpers.LogToConsoleAndFileAsDev("versions excluded from server maintenance: " + excludedVersions);
								Helpers.LogToConsoleAndFileAsDev("current version: " + Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion);
							}
							if (!string.IsNullOrEmpty(excludedVersions))
							{
								// Spaces are removed before splitting, so "1.2, 1.3" yields 1.2
								// and 1.3, and each is compared exactly with the build's bundle
								// version.
								excludedVersions = excludedVersions.Replace(" ", string.Empty);
								string[] versions = excludedVersions.Split(new char[]
								{
									','
								});
								for (int i = 0; i < versions.Length; i++)
								{
									if (!string.IsNullOrEmpty(versions[i]) && versions[i].Equals(Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion))
									{
										versionExcluded = true;
										Helpers.LogToConsoleAndFileAsDev("current version bypasses maintenance");
										break;
									}
								}
							}
						}
						if (!isAvailable && !versionExcluded)
						{
							string messageId = null;
							if (data.ContainsKey("localized_message_id"))
							{
								messageId = (string)data["localized_message_id"];
							}
							string param1 = null;
							if (data.ContainsKey("message_param_1"))
							{
								param1 = (string)data["message_param_1"];
							}
							string param2 = null;
							if (data.ContainsKey("message_param_2"))
							{
								param2 = (string)data["message_param_2"];
							}
							string param3 = null;
							if (data.ContainsKey("message_param_3"))
							{
								param3 = (string)data["message_param_3"];
							}
							string nonLocalizedMessage = null;
							if (data.ContainsKey("non_localized_message"))
							{
								nonLocalizedMessage = (string)data["non_localized_message"];
							}
							// Message priority: first the localized string IDS_TEXTS_ plus the id,
							// formatted with up to three parameters (missing ones print empty),
							// then the server's raw text, then a default string.
							if (!string.IsNullOrEmpty(messageId))
							{
								_message = string.Format(Strings.GetString("IDS_TEXTS_" + messageId), param1, param2, param3);
							}
							else if (!string.IsNullOrEmpty(nonLocalizedMessage))
							{
								_message = nonLocalizedMessage;
							}
							else
							{
								_message = Strings.GetString("IDS_TEXTS_SERVER_OFF_DEFAULT");
							}
							// Nothing in this class sets availability back to true, so a later
							// available answer does not undo this.
							_serverAvailable = false;
						}
					}
					// The interval restarts only after a successful answer, even when it carries
					// no data.
					_statusCheckTimer = Time.realtimeSinceStartup;
					_gettingServerStatus = false;
				}
			}
		}
		else
		{
			RequestServerStatus();
		}
	}

	private GameSpyObject.QueuedRequest _getServerStatusQR;

	private float _statusCheckTimer;

	private bool _gettingServerStatus;

	private bool _serverAvailable;

	private string _message;

	private bool _errorOccured;
}
