/*
 * Each frame copies the localized price of product IapName into a TextMeshProUGUI on this object,
 * or else into a legacy UI Text.
 */
using UnityEngine;
using TMPro;

public class StorePrice : MonoBehaviour {

    TextMeshProUGUI text = null;
    UnityEngine.UI.Text uiText = null;

    public string IapName;


	void Start () {
        text = GetComponent<TextMeshProUGUI>();
        uiText = GetComponent<UnityEngine.UI.Text>();
        
	}
	
	// Update is called once per frame
	void Update () {
            // Until the store controller, the product and its metadata all exist, the label keeps
            // its current text.
            if (Purchaser.m_StoreController != null && Purchaser.m_StoreController.products.WithID(IapName) != null && Purchaser.m_StoreController.products.WithID(IapName).metadata != null)
            {
                if (text != null)
                {
                    text.text = Purchaser.m_StoreController.products.WithID(IapName).metadata.localizedPriceString;
                }
                else
                {
                    // If there is neither a TextMeshProUGUI nor a UI Text, uiText is null here.
                    uiText.text = Purchaser.m_StoreController.products.WithID(IapName).metadata.localizedPriceString;
                }
            }
	}

}
