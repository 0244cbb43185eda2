/*
 * Shows a health bar and money and weed counters. A change shows a signed, coloured amount for two
 * seconds, then the counter returns to the white total from WL.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoUI : MonoBehaviour 
{
	public RectTransform healthBar;
	public Image healthStatus;

	public Text money, weed;

	
	void Start () {
        ResetCash();
        ResetWeed();
	}
	
	public void UpdateHealth(float maxHealth, float remainingHealth)
	{
		// Negative health is treated as zero, so the fill never goes below empty. The fill is
		// remaining over max: 30 of 120 gives 0.25.
		if( remainingHealth < 0 )
			remainingHealth = 0;
		
		// The bar width in pixels follows maxHealth.
		if( healthBar.sizeDelta.x != maxHealth )
		{
			healthBar.sizeDelta = new Vector2( maxHealth, healthBar.sizeDelta.y );
		}
		
		healthStatus.fillAmount = remainingHealth / maxHealth;
	}

    public void UpdateWeed(int amount)
    {
        if( amount != 0)
        {
            // Cancelling the pending reset lets each new change show for a full two seconds.
            CancelInvoke("ResetWeed");

            UpdateText(weed, amount);

            Invoke("ResetWeed", 2);
        }
    }

    public void UpdateCash(int amount)
    {
        if( amount != 0)
        {
            CancelInvoke("ResetCash");

            UpdateText(money, amount);

            Invoke("ResetCash", 2);
        }
    }

    void UpdateText(Text text, int amount)
    {
        // Zero never reaches this method; positive amounts get an explicit plus sign.
        if(amount > 0)
        {
            text.color = Color.green;
            text.text = "+" + amount.ToString();
        }
        else
        {
            text.color = Color.red;
            text.text = amount.ToString();
        }
    }
	void ResetWeed()
	{
        weed.color = Color.white;
        weed.text = WL.Instance.Weed.ToString();
    }

    void ResetCash()
    {
        money.color = Color.white;
        money.text = ( WL.Instance.Cash ).ToString();
    }
}
