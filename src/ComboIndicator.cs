/*
 * Each SpawnComboText call pools a floating number under this rect and makes this object's own
 * text fully opaque. Update then fades that text back toward zero.
 */
using UnityEngine;
using TMPro;

public class ComboIndicator : MonoBehaviour
{
	[SerializeField]
	private GameObject m_textPrefab;

	[SerializeField]
	private Vector3 m_spawnOffset;

	[SerializeField]
	private float m_fadeTime;

	private TextMeshProUGUI[] m_textMeshes;

	private float m_alpha;

	void Start ()
	{
		// Only text meshes present when Start runs are faded; floating texts spawned later are not
		// in this array.
		m_textMeshes = GetComponentsInChildren<TextMeshProUGUI>();
		SetAlpha(0.0f);
	}

	void Update ()
	{
		// Lerping by deltaTime * m_fadeTime each frame gives an eased decay that approaches 0 but
		// never quite reaches it.
		m_alpha = Mathf.Lerp(m_alpha, 0.0f, Time.deltaTime * m_fadeTime);
		SetAlpha(m_alpha);
	}

	public void SpawnComboText(int number)
	{
		GameObject spawned = ObjectPool.Create(m_textPrefab);
		RectTransform spawnedRect = spawned.GetComponent<RectTransform>();
		spawnedRect.SetParent(GetComponent<RectTransform>(), false);
		spawnedRect.localPosition = m_spawnOffset;
		ComboFloatingText spawnedText = spawned.GetComponent<ComboFloatingText>();
		spawnedText.SetNumber(number);
		spawnedText.StartDestructCountdown();
		SetAlpha(1.0f);
	}

	private void SetAlpha(float alpha)
	{
		for (int i = 0; i < m_textMeshes.Length; i++)
		{
			Color currentColour = m_textMeshes[i].color;
			currentColour.a = alpha;
			m_textMeshes[i].color = currentColour;
		}
		m_alpha = alpha;
	}
}
