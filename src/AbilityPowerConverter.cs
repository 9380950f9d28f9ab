/*
 * Trades the player's own health for damage against the opponent and holds that damage back until
 * a charged attack. Each tap while active pushes damage into the opponent's pending damage (unless
 * the opponent is a remote network player) and moves the battle bar by the cost. It also uses a
 * meter light and grows the beast's tagged root. Update siphons the opponent's pending damage into
 * a local store every frame while active. Once taps exceed the quality slots the hero is charged
 * up and Update releases the store with an override attack animation. A HeroAttackComplete message
 * for this player then deactivates, restoring scale, flushing remaining damage and returning the
 * effect to the pool.
 */
using UnityEngine;

public class AbilityPowerConverter : Ability 
{
	[SerializeField, Tooltip("How much each block costs from my health")]
	private float m_cost;
	[SerializeField]
	private float[] m_hitModifier;
	[SerializeField]
	private float m_damageMultiplier;

	[SerializeField]
	private string m_skinnedMeshRendererName;
	
	[SerializeField]
	private float m_scalePerTap;

	[SerializeField]
	private float m_scaleLerpSpeed;
	
	[SerializeField, Tooltip("The root transform to scale should be tagged with this name")]
	private string m_tagName;

	[SerializeField, Tooltip("Ability will choose one of these at random when it fires")]
	private BeastAnimation[] m_overrideAnimations;

	[SerializeField]
	private AudioSource m_audioSource;

	Vector3 m_originalScale, m_targetScale;
	
	float m_storedPendingDamage;
	
	bool m_heroChargedUp;
	
	Transform m_scaleRoot;
	
	protected override void Initialise ()
	{
		base.Initialise ();
		GameObject beast = BeastHandler.GetBeast(PlayerIndex);
		// Inactive children are included, and the first transform whose tag matches becomes the
		// scale root.
		Transform[] children = beast.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < children.Length; ++i)
		{
			if (children[i].tag.Equals(m_tagName))
			{
				m_scaleRoot = children[i];
				break;
			}
		}
		m_originalScale = m_scaleRoot.localScale;
		m_targetScale = m_originalScale;
		// Subscribed here and removed in Shutdown so the handler does not outlive the ability.
		MessageSystem.Receive(Message.HeroAttackComplete, OnHeroAttackComplete);
	}

	protected override void Shutdown ()
	{
		base.Shutdown ();
		MessageSystem.StopReceiving(Message.HeroAttackComplete, OnHeroAttackComplete);
	}

	public override void Activate (bool active)
	{
		base.Activate (active);
		if (m_active)
		{
			m_storedPendingDamage = 0f;

		} else
		{
			m_targetScale = m_originalScale;
			m_heroChargedUp = false;
			m_audioSource.Stop();
			// Deactivation hands any held damage back to the opponent so none is lost.
			Players[1-PlayerIndex].PendingDamage += m_storedPendingDamage;
			m_storedPendingDamage = 0f;
			if (m_instantiatedEffect != null)
			{
				ObjectPool.Remove(m_instantiatedEffect);
				m_instantiatedEffect = null;
			}
		}
	}
	
	protected override void OnPlayerHitNote (object obj)
	{
		MessagePayload.HitAccuracy result = (MessagePayload.HitAccuracy)obj;
		if (m_active && result.PlayerIndex == PlayerIndex)
		{
			if (m_playerTapCount < m_hitQualityValues.Length)
			{
				int otherPlayer = 1 - PlayerIndex;
				if (!(Players[otherPlayer] is RemoteNetworkPlayer))
				{
					// Combines the modifier for this hit's quality with the modifier for the
					// quality expected at this tap, e.g. 1 × 0.5 × cost 0.1 × multiplier 10 = 0.5
					// damage.
					float damageCaused = m_hitModifier[(int)result.Quality] * m_hitModifier[(int)m_hitQualities[m_playerTapCount]] * m_cost * m_damageMultiplier;
					Players[otherPlayer].PendingDamage += damageCaused;
					Logger.Log(string.Format("Pushed {0} damage into the other player's buffer", damageCaused));
					// Take my own health away as a cost
					float posReduction = 1f;
					// The bar moves in opposite directions for the two players, so each pays the
					// cost from their own side.
					if (PlayerIndex == 0)
					{
						posReduction = -1f;
					}
					BattleBar.NormalisedPosition += posReduction * m_cost;
					TriggerAbilityAnimation();
				}
				Meter.UseSingleLight(result.Quality);

				m_playerTapCount++;
				TriggerVFX();
				
				
			} else
			{
				// Any tap after all quality slots are used charges the hero and restarts the
				// audio.
				m_heroChargedUp = true;
				m_audioSource.Play();
			}
		}
	}
	
	void Update()
	{
		if (m_scaleRoot!=null)
		{
			Vector3 currentScale = m_scaleRoot.localScale;
			// Eases toward the target scale each frame, covering a fraction of the remaining gap
			// scaled by frame time.
			currentScale = Vector3.Lerp(currentScale, m_targetScale, Time.deltaTime * m_scaleLerpSpeed);
			m_scaleRoot.localScale = currentScale;
		}
		
		if (m_active)
		{
			// This runs before the charged-up release below, so once charged the damage is moved
			// out and put straight back within the same frame.
			int otherPlayer = 1 - PlayerIndex;
			m_storedPendingDamage +=  Players[otherPlayer].PendingDamage;
			Players[otherPlayer].PendingDamage = 0f;
		}
		
		if(m_heroChargedUp)
		{
			Players[1-PlayerIndex].PendingDamage += m_storedPendingDamage;
			m_storedPendingDamage = 0f;

			// Attack5 is the default, replaced by a random entry when override animations are set.
			DamageResolver.OverrideAnimations[PlayerIndex] = BeastAnimation.Attack5;
			if (m_overrideAnimations != null && m_overrideAnimations.Length > 0)
			{
				int idx = UnityEngine.Random.Range(0, m_overrideAnimations.Length);
				DamageResolver.OverrideAnimations[PlayerIndex] = m_overrideAnimations[idx];
			}
		}
	}

	void OnHeroAttackComplete(object obj)
	{
		// The message payload is the index of the player whose attack finished.
		int playerIndex = (int)obj;
		if (playerIndex == PlayerIndex && m_heroChargedUp)
		{
			Activate(false);
		}
	}
	
	void TriggerVFX()
	{


		// The effect is created once per activation, and its particle shapes are bound to the
		// named skinned mesh so they emit from the beast's body.
		if (m_instantiatedEffect == null)
		{
			m_instantiatedEffect = ObjectPool.Create(VFXContainer.Effects[0]);
			Utils.Play2DSound(VFXContainer.SFX[0]);
			SkinnedMeshRenderer[] smrs = BeastHandler.GetBeastTransform(PlayerIndex).GetComponentsInChildren<SkinnedMeshRenderer>(true);
			SkinnedMeshRenderer meshRen=null;
			for (int i=0; i<smrs.Length; ++i)
			{
				if (smrs[i].name.Equals(m_skinnedMeshRendererName))
				{
					meshRen = smrs[i];
					
					break;
				}
			}
			if (meshRen != null)
			{
				ParticleSystem[] particles = m_instantiatedEffect.GetComponentsInChildren<ParticleSystem>();
				foreach ( ParticleSystem particle in particles )
				{
					ParticleSystem.ShapeModule psShape = particle.shape;
					psShape.skinnedMeshRenderer = meshRen;
				}
			} else
			{
				Logger.LogWarning("Couldn't find the skinned mesh renderer: " + m_skinnedMeshRendererName);
			}
		}
		
		// Growth compounds, e.g. 1.1 per tap over three taps gives 1.331 times the original scale.
		m_targetScale *= m_scalePerTap;
	}
}
