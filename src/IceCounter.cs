using UnityEngine;
using TMPro;

/// <summary>
/// The player's heat: fireballs and contact with the boss raise it.
/// </summary>
public class IceCounter : MonoBehaviour
{
    public float temperature;

    [Header("UI Reference")]
    public TextMeshProUGUI temperatureText;

    public void ChangeTemp(float amount)
    {
        temperature += amount;
        // Without a text reference the heat still changes, it just isn't drawn.
        if (temperatureText != null) temperatureText.text = temperature.ToString();
    }
}
