/*
 * Builds a scrolling credits list from JSON text assets, one asset per category, and scrolls it in
 * a loop. Choosing a category destroys the old entries and creates one prefab entry per item in
 * the asset's "credits" array. Each entry's title and details are filled in, then the entry is
 * stacked downward with padding measured in entry heights, and the content root is sized to fit.
 * Update then scrolls the view down and wraps it back to the top.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;



public class Credits : UIScreen
{
    [SerializeField] private GameObject[] m_selectionLines;
    [SerializeField] private GameObject m_entryPrefab;
    [SerializeField] private ScrollRect m_scrollRect;
    [SerializeField] private RectTransform m_contentRoot;
    [SerializeField] private TextAsset[] m_creditAssets;
    [SerializeField] private float m_scrollSpeed;
    [SerializeField] private float m_startPadding;
    [SerializeField] private float m_endPadding;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        // The enum value is used as an index into both m_creditAssets and m_selectionLines.
        OnCategorySelected ((int)Category.Music);
        m_scrollRect.verticalNormalizedPosition = 1f;
	}

    public void OnCategorySelected(int category)
    {
        PopulateCredits(category);

        for (int i = 0; i < m_selectionLines.Length; i++)
        {
            // Only the selection line at the chosen category's index stays active.
            m_selectionLines[i].SetActive(i == category);
        }
        m_scrollRect.verticalNormalizedPosition = 1f;
    }

    public void PopulateCredits(int category)
    {
        //Remove old entries
        CreditsEntry[] oldEntries = m_contentRoot.GetComponentsInChildren<CreditsEntry>(true);
        foreach (CreditsEntry entry in oldEntries)
        {
            // Destroy takes effect at the end of the frame, but new entries are positioned
            // explicitly, so the old children do not shift them.
            Destroy(entry.gameObject);
	    }
        float totalHeight = 0f;
        float height = 0f;

        // The category is used as an index with no bounds check, so it must fall within
        // m_creditAssets.
        TextAsset data = m_creditAssets[category];
        JSONObject json = new JSONObject(data.text);
        JSONObject credits = json.GetField("credits");
        if (credits != null)
        {
            List<JSONObject> l_credits = credits.list;
            for (int i = 0; i < l_credits.Count; i++)
            {
                GameObject instance = Instantiate(m_entryPrefab);
                PopulateEntry(l_credits[i], instance);
                RectTransform rt = instance.GetComponent<RectTransform>();
                rt.SetParent(m_contentRoot,false);
                // Holds the height of the latest entry; after the loop, the last entry's height
                // sets the end padding.
                height = rt.rect.height;

                if (i == 0)
                {
                    //Adding some padding at the start
                    totalHeight = m_startPadding * height;
                }
                // For example, with start padding 2 and entries 50 high, the entries land at y
                // -100, -150 and -200.
                rt.localPosition = new Vector3(0f, -totalHeight, 0f);
                totalHeight += height;
            }

            //More padding at the end
            totalHeight += height * m_endPadding;

            // In that example, end padding 1 gives a content height of 100+150+50 = 300; an empty
            // array leaves the height at 0.
            Vector2 sizeDelta = m_contentRoot.sizeDelta;
            sizeDelta.y = totalHeight;
            m_contentRoot.sizeDelta = sizeDelta;
        }
    }

    private void PopulateEntry(JSONObject json, GameObject entry)
    {
        CreditsEntry entryComponent = entry.GetComponent<CreditsEntry>();
        JSONObject quoteTitle = json.GetField("quoteTitle");
        JSONObject title = json.GetField("title");
        // A true "quoteTitle" flag wraps the title in double quotes.
        if (quoteTitle != null && quoteTitle.b)
        {
            entryComponent.Title.text = string.Format("\"{0}\"", title.str);
        }
        else
        {
            entryComponent.Title.text = title.str;
        }

        JSONObject details = json.GetField("text");
        // "text" is either a plain string or an array of objects with a "line" field, which are
        // joined with newlines.
        if (details.IsArray)
        {
            for (int i = 0; i < details.list.Count; i++)
            {
                JSONObject lineEntry = details[i].GetField("line");
                if (i == 0)
                {
                    entryComponent.Details.text = lineEntry.str;
                }
                else
                {
                    entryComponent.Details.text += string.Format("\n{0}", lineEntry.str);
                }
            }
        }
        else
        {
            entryComponent.Details.text = details.str;
        }

        // Strips every backslash from the details text.
        entryComponent.Details.text = entryComponent.Details.text.Replace("\\", string.Empty);

}

    /// <summary>
    /// The enum order must match the order of m_creditAssets and m_selectionLines.
    /// </summary>
    private enum Category
    {
        Music,
        Game,
    } 

    void Update()
    {
            // The speed is in normalized units per second, so one pass takes 1/m_scrollSpeed
            // seconds (0.05 gives 20 seconds) whatever the content height.
            m_scrollRect.verticalNormalizedPosition -= m_scrollSpeed * Time.deltaTime;

            // Reaching the bottom jumps back to the top, so the credits repeat.
            if (m_scrollRect.verticalNormalizedPosition <= 0f)
            {
                m_scrollRect.verticalNormalizedPosition = 1f;
            }
    }
}
