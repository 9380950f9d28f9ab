/*
 * Holds the title and details text that Credits fills per entry.
 */
using UnityEngine;
using TMPro;

public class CreditsEntry : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Details;
}
