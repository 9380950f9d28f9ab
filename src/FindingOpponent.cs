/*
 * Finds a race opponent by running live matchmaking and a countdown coroutine side by side, with
 * both reporting through the shared m_state. A live match found late enough in the countdown
 * starts gameplay. Otherwise, on a matchmaking failure or when the count runs out, it counts other
 * players' brainCloud recordings of the current track, fetches one from a random page and loads it
 * into GameData. Gameplay then starts against that recording or, if none was loaded, in the mode
 * that records this run for others.
 */
using BrainCloud;
using BrainCloud.Common;
using BrainCloud.JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FindingOpponent : UIScreen
{
	[SerializeField]
	private int m_maxTime;
	[SerializeField]
	private int m_minTime;
	[SerializeField]
	private TextMeshProUGUI[] m_timerTexts;

	/// <summary>
	/// Shared progress flag that the matchmaking callbacks, the brainCloud callbacks and the
	/// countdown all read or set; the countdown's final wait ends once it leaves
	/// RequestedRecording.
	/// </summary>
	private enum State
	{
		Start,
		MatchMaking,
		MatchMakingSucceeded,
		MatchMakingFailed,
		RequestedRecording,
		RecordingAvailable,
		RecordingFailed,
		Cancelled,
	}

	private State m_state;

	public override void OnScreenEnter()
	{
		// Make sure we don't have a recording handy
		GameData.Instance.RecordedPlayerData = null;

		base.OnScreenEnter();

		MessageSystem.Send(Message.ShowFELogo, false);
		MessageSystem.Send(Message.ShowFEBackground, true);

		m_state = State.MatchMaking;
		Matchmaking.Instance.FindOpponent(OnLivePlayerFound, OnLivePlayerFailed);

		// Within this class, only the countdown requests the Gameplay state, whichever way
		// matchmaking ends.
		StartCoroutine(CountDownSequence());
	}

	void OnLivePlayerFound()
	{
		// A live match only counts while matchmaking is still running; once the countdown or a
		// failure has moved on to recordings, a late success is just logged. The countdown starts
		// the match.
		if (m_state == State.MatchMaking)
		{
			m_state = State.MatchMakingSucceeded;
		}
		else
		{
			Logger.LogWarning("Invalid state transition from " + m_state.ToString() + " to MatchMakingSucceeded");
		}
	}

	void OnLivePlayerFailed(string error)
	{
		Logger.Log("Live player match failed with " + error);
		Matchmaking.Instance.Cleanup();
		// A matchmaking failure starts the recording request straight away; the countdown keeps
		// going and, when it ends, waits for this request instead of sending its own.
		m_state = State.RequestedRecording;
		GetListCount((listError) =>
		{
			m_state = State.RecordingFailed;
		});
	}

	public override void OnScreenExit()
	{
		// Stops the countdown so it cannot request Gameplay after the screen has gone.
		StopAllCoroutines();
		base.OnScreenExit();
	}

	IEnumerator CountDownSequence()
	{
		// Counts from m_maxTime down to 0 inclusive, so a run that nothing ends early waits
		// m_maxTime + 1 seconds.
		for (int i = m_maxTime; i >= 0; i--)
		{
			for (int a = 0; a < m_timerTexts.Length; a++)
			{
				m_timerTexts[a].text = i.ToString();
			}

			yield return new WaitForSeconds(1f);

			// A found match is held until i < m_maxTime - m_minTime; with 10 and 3 that first
			// holds at i = 6, after five one-second waits.
			if (m_state == State.MatchMakingSucceeded && i < (m_maxTime - m_minTime))
			{
				StateControl.RequestStateChange("Gameplay");
				yield break;
			}
		}

		// Reached only after the full count with no live match: a recorded run is asked for,
		// unless a matchmaking failure has asked already.
		if (m_state == State.MatchMaking)
		{
			m_state = State.RequestedRecording;
			Matchmaking.Instance.Cleanup();
			GetListCount((error) =>
			{
				Logger.Log(LogChannel.Networking, "Failed to get recording list from BrainCloud");
				m_state = State.RecordingFailed;
			});
		}

		// Waits for the list or page callbacks to leave RequestedRecording.
		while (m_state == State.RequestedRecording)
		{
			yield return null;
		}

		if (GameData.Instance.RecordedPlayerData == null)
		{
			// No one to play: the match against the AI is recorded for others to race.
			GameData.Instance.CurrentMode = GameData.GameMode.RecordingAsyncChallenge;
		}
		StateControl.RequestStateChange("Gameplay");
	}

	/// <summary>
	/// Asks brainCloud how many global track entities match the current track with its difficulty
	/// and are owned by another profile. Success goes to ListRequestSuccess, which fetches one
	/// recording, and failure goes to onFailed.
	/// </summary>
	void GetListCount(System.Action<string> onFailed)
	{
		var failedFunc = onFailed;

		JSONObject jsonTrackCondition = new JSONObject(JSONObject.Type.STRING);
		JSONObject jsonVariantCondition = new JSONObject(JSONObject.Type.NUMBER);
		jsonTrackCondition.AddField("entityType", "track");
		jsonVariantCondition.AddField("data.Track", 1);

		string currentTrack = GameData.Instance.CurrentTrackWithDifficulty.Serialise();
		jsonTrackCondition.AddField("data.Track", currentTrack);

		JSONObject otherPlayer = new JSONObject();
		// $ne excludes entities whose ownerId equals this player's profile ID, so the player's own
		// recordings are not counted.
		otherPlayer.AddField(@"$ne", PlayerProgression.ProfileID);
		jsonTrackCondition.AddField("ownerId", otherPlayer);

		BrainCloudWrapper.GetBC().GetGlobalEntityService().GetListCount(jsonTrackCondition.ToString(),
			new SuccessCallback(ListRequestSuccess),
			new FailureCallback((status, reasonCode, jsonError, cbObject) =>
		{
			string errorMessage = "Get list count failed: " + status + " reasonCode: " + reasonCode + " statusMessage: " + jsonError;

			// When CheckExpired returns false, the error is reported here; otherwise it gets a
			// retry that reruns the count with the same handler and a path that reports the error.
			if (!OnlineSystem.Instance.CheckExpired(reasonCode, () =>
			{
				GetListCount(failedFunc);
			},
			() =>
			{
				if (failedFunc != null)
				{
					failedFunc(errorMessage);
				}
			}))
			{
				if (failedFunc != null)
				{
					failedFunc(errorMessage);
				}
			}
		}),
			null);
	}

	void ListRequestSuccess(string jsonResponse, object cbObject)
	{
		// Kept so that a retry after an expired session can rerun this method with the same count
		// response.
		var jsonCap = jsonResponse;
		var cbObjectCap = cbObject;

		Logger.Log("List request successful:");
		JSONObject response = new JSONObject(jsonResponse);
		if (response.HasField("data"))
		{
			JSONObject dataField = response.GetField("data");
			if (dataField.HasField("entityListCount"))
			{
				var numRecordings = (int)dataField.GetField("entityListCount").n;

				if (numRecordings > 0)
				{
					Logger.Log("Found at least one track");
					// Integer Random.Range excludes its upper bound, so the page runs from 1 to
					// numRecordings, and with one row per page each page holds one recording; with
					// 4 recordings the page is 1, 2, 3 or 4.
					int randomPage = UnityEngine.Random.Range(1, numRecordings + 1);

					//Pagination and sorting
					JSONObject getPageRequest = new JSONObject(JSONObject.Type.OBJECT);
					JSONObject pagination = new JSONObject(JSONObject.Type.OBJECT);
					pagination.AddField("rowsPerPage", 1);
					pagination.AddField("pageNumber", randomPage);

					//Search
					JSONObject searchObject = new JSONObject(JSONObject.Type.OBJECT);
					// The same search as the count: the track with its difficulty variant, by
					// another player.
					AssetID assetID = new AssetID(GameData.Instance.CurrentTrack);
					assetID.Variant = Utils.ConvertDifficultyToAssetVariant(GameData.Instance.Difficulty);
					string currentTrack = assetID.Serialise();

					searchObject.AddField("entityType", "track");
					searchObject.AddField("data.Track", currentTrack);
					JSONObject otherPlayer = new JSONObject();
					otherPlayer.AddField(@"$ne", PlayerProgression.ProfileID);
					searchObject.AddField("ownerId", otherPlayer);

					//Sorting
					JSONObject searchOrder = new JSONObject(JSONObject.Type.OBJECT);
					searchOrder.AddField("data.Track", 1);

					getPageRequest.AddField("pagination", pagination);
					getPageRequest.AddField("searchCriteria", searchObject);
					getPageRequest.AddField("sortCriteria", searchOrder);

					BrainCloudWrapper.GetBC().GetGlobalEntityService().GetPage(getPageRequest.ToString(),
						new SuccessCallback(OnTrackDownloadSuccess),
						new FailureCallback((status, reasonCode, jsonError, cbObj) =>
					{
						string errorMessage = "Get page failed: " + status + " reasonCode: " + reasonCode + " statusMessage: " + jsonError;

						// An expired session reruns this whole method from the saved count
						// response, which builds a new page request with a new random page.
						if (!OnlineSystem.Instance.CheckExpired(reasonCode, () =>
						{
							ListRequestSuccess(jsonCap, cbObjectCap);
						},
						() =>
						{
							OnTrackDownloadFailure(status, reasonCode, errorMessage, cbObj);
						}))
						{
							OnTrackDownloadFailure(status, reasonCode, errorMessage, cbObj);
						}
					}),
						null);
				}
				else
				{
					Logger.Log("No tracks available");
					// Ends the countdown's wait with no recording, so gameplay starts in recording
					// mode.
					m_state = State.RecordingFailed;
				}
			}
		}
	}

	/// <summary>
	/// Takes the first listed item with an entityId not in PlayedRecordings, marks it played,
	/// deserialises its data into RecordedPlayerData and puts its character, champion and arena in
	/// slot 0 of GameData's arrays.
	/// </summary>
	void OnTrackDownloadSuccess(string jsonResponse, object cbObject)
	{
		Logger.Log("Download successful!");
		JSONObject response = new JSONObject(jsonResponse);
		var dataField = response.GetField("data");

		if (dataField != null)
		{
			var resultsField = dataField.GetField("results");

			if (resultsField != null)
			{
				var jsonList = resultsField.GetField("items");
				int numResults = jsonList.list.Count;

				for (int i = 0; i < numResults; i++)
				{
					var entityId = jsonList.list[i].GetField("entityId");

					if (entityId != null)
					{
						string id = entityId.str;

						if (GameData.Instance.PlayedRecordings.Contains(id))
						{
							Logger.Log("Already played this recording, looking for another");
							continue;
						}

						GameData.Instance.PlayedRecordings.Add(id);

						JSONObject dataResponse = jsonList.list[i].GetField("data");
						PlayerTrackRecord recordedData = new PlayerTrackRecord();
						recordedData.Deserialise(dataResponse);
						GameData.Instance.RecordedPlayerData = recordedData;
						GameData.Instance.Characters[0] = recordedData.CharacterID;
						GameData.Instance.Champions[0] = recordedData.ChampionID;
						GameData.Instance.Arenas[0] = recordedData.ArenaID;
						m_state = State.RecordingAvailable;
						break;
					}
				}

				// RecordingAvailable is set only just before the break, so this branch catches
				// lists whose items were all already played or had no entityId.
				if (m_state != State.RecordingAvailable)
				{
					if (numResults > 0)
					{
						Logger.Log("Downloaded one or more recordings, but they were rejected (we've already played them)");
					}
					else
					{
						Logger.Log("No recordings available");
					}
					m_state = State.RecordingFailed;
				}
			}
		}
	}

	/// <summary>
	/// Both a direct page failure and one passed on by the expiry check land here, ending the
	/// countdown's wait with no recording.
	/// </summary>
	void OnTrackDownloadFailure(int status, int reasonCode, string jsonResponse, object cbObject)
	{
		Logger.Log(string.Format("Track download failed. Status:{0}, Reason Code:{1}, JSON response:{2}", status, reasonCode, jsonResponse));
		m_state = State.RecordingFailed;
	}

	/// <summary>
	/// Stops the countdown first so it cannot start gameplay, then drops matchmaking; setting
	/// Cancelled also makes OnLivePlayerFound reject a late match.
	/// </summary>
	public void OnCancelPressed()
	{
		m_state = State.Cancelled;
		StopAllCoroutines();
		Matchmaking.Instance.Cleanup();

		ScreenControl.RequestScreenChange("ModeSelect");
	}
}
