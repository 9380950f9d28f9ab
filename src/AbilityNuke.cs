/*
 * Charges a bomb from ability hits, launches it along an arc toward the opponent and lets the
 * opponent defuse it by tapping before it lands. OnPlayerHitNote builds up damage and charges
 * meter lights. Once every lit light is charged, Update spawns the bomb with that damage and the
 * tap count as its taps-to-disarm, then deactivates. When the target is a local touch player, the
 * bomb is resolved here: taps come through OnGesture and HandleBombTap, and arrival is handled in
 * Update. When the target is remote, the bomb is resolved through k_bombUpdate messages, and in a
 * network game each local outcome is sent to the other side. A non-null m_bomb is the only marker
 * of a live bomb.
 */
using UnityEngine;
using UnityEngine.Networking;

/**
 * This ability creates a nuke that has to be tapped X number of times before it explodes. The nuke moves
 * from the player to the opponent, and damages the opponent on the battle bar if it isn't disarmed.
 */
public class AbilityNuke : Ability
{
	[SerializeField]
	GameObject m_nukePrefab;
	[SerializeField]
	float m_pathHeight;				// How high the arc should reach
	[SerializeField]
	float m_bombSpeed;				// How fast the nuke should move
	[SerializeField]
	float[] m_damagePerHitQuality;	// The damage to add per tap

	// Audio
	[SerializeField]
	AudioClip m_launchNukeSFX;
	[SerializeField]
	AudioClip m_nukeDefuseTapSFX;
	[SerializeField]
	AudioClip m_nukeDefusedSFX;
	[SerializeField]
	AudioClip m_nukeDangerSFX;
	[SerializeField]
	AudioClip m_nukeExplosionSFX;

	// UI Object refs
	Transform m_spawnPoint;
	Transform m_endPoint;

	PlayerBase m_owningPlayer;		// Player who triggered the launch of the ability
	PlayerBase m_targetPlayer;		// The player being targeted by the ability

	Nuke m_bomb;					// Holds a ref to the currently spawned bomb, null if this is about to be spawned/destroyed

	float m_damageTotal;			// The total damage stored in the ability


	protected override void Initialise()
	{
		base.Initialise();

		m_owningPlayer = Players[PlayerIndex];
		// Assumes exactly two players, indexed 0 and 1.
		m_targetPlayer = Players[1 - PlayerIndex];

		m_spawnPoint = m_owningPlayer.gameObject.GetComponent<RectTransform>();
		m_endPoint = m_targetPlayer.GetComponent<RectTransform>();

		// Subscribe to any relevant input events
		if (m_targetPlayer is RemoteNetworkPlayer)
		{
			// Shutdown undoes these registrations under the same type tests, so m_targetPlayer
			// must not change between the two calls.
			NetMessageHandler.RegisterHandler(CustomMessages.k_bombUpdate, OnBombUpdate);
		}
		
		if (m_targetPlayer is TouchPlayer)
		{
			// Register to handle touch events
			InputHandler.Instance.Subscribe(OnGesture);
		}

		m_damageTotal = 0;
	}

	protected override void Shutdown()
	{
		// Unsubscribe from user input events
		if (m_targetPlayer is TouchPlayer)
		{
			InputHandler.Instance.UnSubscribe(OnGesture);
		}
		
		if (m_targetPlayer is RemoteNetworkPlayer)
		{
			NetMessageHandler.UnregisterHandler(CustomMessages.k_bombUpdate);
		}

	}

	void OnBombUpdate(NetworkMessage msg)
	{
		// These messages come from the opponent's HandleBombTap or from its arrival branch in
		// Update.
		var bombUpdate = msg.ReadMessage<CustomMessages.BombUpdate>();

		if (bombUpdate != null)
		{
			Logger.Log(string.Format("Bomb update ID {0}, defused:{1}, damage {2}", bombUpdate.BombID, bombUpdate.Defused, bombUpdate.Damage));

			// Defused is checked first, then a positive tap count means a partial defuse, and
			// anything else is treated as arrival.
			if (bombUpdate.Defused == true)
			{
				// The bomb has been defused by the opponent
				m_bomb.Fizzle();
				m_bomb = null;
				Utils.Play2DSound(m_nukeDefusedSFX, false);
			}
			else if (bombUpdate.TapsRemaining > 0)
			{
				m_bomb.TapsToDisarm = bombUpdate.TapsRemaining;
				Utils.Play2DSound(m_nukeDefuseTapSFX, false);
			}
			else
			{
				// The bomb closed in on the opponent, damage the player if server
				if (OnlineSystem.IsServer == true && m_bomb != null)
				{
					// Limit the reported damage to what the local bomb can deal
					float damage = 0;
					if (float.IsNaN(bombUpdate.Damage) == false)
					{
						// NaN is treated as 0, and the result is capped by the local bomb's own
						// damage. A report of 0.5 against a local -0.3 gives 0.3.
						damage = Mathf.Clamp(bombUpdate.Damage, 0, Mathf.Abs(m_bomb.CalculateDamage()));
					}

					// The player will receive the ability damage
					if (PlayerIndex == 0)
					{
						BattleBar.NormalisedPosition += damage;
					}
					else
					{
						BattleBar.NormalisedPosition -= damage;
					}
				}

				if (m_bomb != null)
				{
					m_bomb.Explode();
					m_bomb = null;
				}

				// Play exploding SFX
				Utils.Play2DSound(m_nukeExplosionSFX, false);
			}
		}
	}

	protected override void OnPlayerHitNote(object obj)
	{
		MessagePayload.HitAccuracy message = (MessagePayload.HitAccuracy)obj;

		if (m_active == true && message.PlayerIndex == PlayerIndex)
		{
			// The ability is still hittable
			if (m_playerTapCount < m_hitQualities.Length)
			{
				if (message.Quality != GameData.HitQuality.Miss)
				{
					// Misses add no damage, but they still advance m_playerTapCount below, and
					// that count becomes the number of taps needed to disarm.
					float value = m_damagePerHitQuality[(int)message.Quality] * m_hitQualityValues[m_playerTapCount];
			
					// Increase the damage
					m_damageTotal += value;

					// Charge up the ability meter
					Meter.ChargeLight(message.Quality);
				}
				else
				{
					// The player hit a miss. The ability has failed
					Meter.UseSingleLight(GameData.HitQuality.Miss);
				}

				m_playerTapCount++;
			}
		}
	}

	void SpawnBomb(float damage, int numTaps)
	{
		var bombInstance = ObjectPool.Create(m_nukePrefab);
		// Passing false keeps the local transform, so the zero local position puts the bomb on the
		// owner's spawn point.
		bombInstance.transform.SetParent(m_spawnPoint, false);
		bombInstance.transform.localPosition = Vector3.zero;

		Nuke bomb = bombInstance.GetComponent<Nuke>();
		bomb.StartPosition = m_spawnPoint.position;
		bomb.EndPosition = m_endPoint.position;
		bomb.Speed = m_bombSpeed;
		bomb.PathHeight	= m_pathHeight;
		bomb.Bar = BattleBar;
		bomb.Damage = damage;
		// The sign matches the bar direction used when this player deals damage.
		bomb.Direction = PlayerIndex == 0 ? 1.0f : -1.0f;
		bomb.TapsToDisarm = numTaps;
		// Countdown text appears only where the target taps on this device.
		bomb.ShowText = m_targetPlayer is TouchPlayer;
		bomb.DangerSFX = m_nukeDangerSFX;

		m_bomb = bomb;

		// Play the launching SFX
		Utils.Play2DSound(m_launchNukeSFX, false);
	}

	void Update()
	{
		if (m_active == true)
		{
			if (Meter.NumLitLights() > 0 && Meter.NumChargedLights() == Meter.NumLitLights())
			{
				SpawnBomb(m_damageTotal, m_playerTapCount);

				TriggerAbilityAnimation();

				// The meter has received enough charged notes to activate the ability
				Meter.SucceedAndClear();
				// The counters are cleared before deactivating so the next charge starts from
				// zero.
				m_playerTapCount = 0;
				m_damageTotal = 0;

				// Deactivate the ability
				Activate(false);

			}
		}

		// If the bomb reaches the end trigger the damage on the battle bar.
		if (m_bomb != null && m_bomb.NormalisedTime >= 1)
		{
			// A remote target resolves arrival on its own device and reports back through
			// OnBombUpdate.
			if (Players[1 - PlayerIndex] is RemoteNetworkPlayer)
			{
				// This is a client and not authority, the battle bar updates already
				Logger.Log("Target is a network player, not destroying nuke");
			}
			else
			{
				if (OnlineSystem.IsNetworkGame == true)
				{
					CustomMessages.BombUpdate msg = new CustomMessages.BombUpdate();
					msg.BombID = 0;
					msg.Defused = false;
					// The absolute value is sent because the receiver clamps against the absolute
					// value of its own bomb.
					msg.Damage = Mathf.Abs(m_bomb.CalculateDamage());

					NetMessageHandler.SendMessage(CustomMessages.k_bombUpdate, msg);
				}

				// Damage the player
				m_bomb.DamageOpponent();
				m_bomb.Explode();
				m_bomb = null;

				// Play exploding SFX
				Utils.Play2DSound(m_nukeExplosionSFX, false);
			}
		}
	}

	void OnGesture(InputHandler.Gesture gesture)
	{
		// Taps count only from the halfway point of the flight; taps on the first half are
		// ignored.
		if (gesture.m_gestureType == InputHandler.GestureType.TouchDown &&
			m_bomb != null && m_bomb.NormalisedTime >= 0.5f)
		{
			// Test if the touch is inside the bomb
			RectTransform bombRT = m_bomb.GetComponent<RectTransform>();
			Vector2 p = new Vector2(gesture.m_position.x, gesture.m_position.y);

			// The screen-point test uses Camera.main to map the bomb's rect to screen space.
			if (RectTransformUtility.RectangleContainsScreenPoint(bombRT, p, Camera.main) == true)
			{
				HandleBombTap();
			}
		}
	}

	public void HandleBombTap()
	{
		m_bomb.TapsToDisarm--;

		// Only the device where the defender taps sends updates, and it still applies each tap
		// locally below.
		if (m_targetPlayer is TouchPlayer && OnlineSystem.IsNetworkGame == true)
		{
			CustomMessages.BombUpdate msg = new CustomMessages.BombUpdate();
			
			// A defused message leaves TapsRemaining at its default, which is why the receiver
			// checks Defused first.
			if (m_bomb.TapsToDisarm <= 0)
			{
				// The bomb has been disarmed
				msg.Defused = true;
				msg.Damage = 0;
			}
			else
			{
				// Still more taps remaining before the bomb is disarmed
				msg.Defused = false;
				msg.TapsRemaining = m_bomb.TapsToDisarm;			
			}

			NetMessageHandler.SendMessage(CustomMessages.k_bombUpdate, msg);
		}

		if (m_bomb.TapsToDisarm <= 0)
		{
			// Play SFX
			Utils.Play2DSound(m_nukeDefusedSFX, false);

			// The bomb has been disarmed
			m_bomb.Fizzle();
			m_bomb = null;
		}
		else
		{
			// Play SFX
			Utils.Play2DSound(m_nukeDefuseTapSFX, false);
		}
	}

	public Nuke GetBomb()
	{
		return m_bomb;
	}

	public override float GetRemainingDamage()
	{
		if (m_bomb != null)
		{
			// Passed through without Abs, so the sign may follow the bomb's direction.
			return m_bomb.CalculateDamage();
		}

		return 0;
	}

	public override void PrecacheEffects()
	{
		base.PrecacheEffects();


		ObjectPool.Preload(m_nukePrefab);
	}

	protected override void OnPlayerReset(object obj)
	{
		base.OnPlayerReset(obj);
		m_damageTotal = 0;

		// A reset removes any live bomb with DestroySilent instead of exploding it or letting it
		// fizzle.
		if (m_bomb != null)
		{
			m_bomb.DestroySilent();
			m_bomb = null;
		}
	}
}
