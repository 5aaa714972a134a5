using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace Store
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class URLStoreManager : MonoBehaviour, IPointerClickHandler
    {
        public Camera camera;
        private TextMeshProUGUI text;

        private void Awake()
        {
            text = GetComponent<TextMeshProUGUI>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The mouse position is used instead of eventData.position, and a -1 result means no
            // link lies under the pointer.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, Input.mousePosition, camera);
            if (linkIndex != -1)
            { // was a link clicked?
                TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];

                // open the link id as a url, which is the metadata we added in the text field
                switch (linkInfo.GetLinkID())
                {   // Terms of Service
                    case "link1":
                        Application.OpenURL("https://legal.example/products/guitar/tos");
                        break;
                    // Privacy and Policy
                    case "link2":
                        Application.OpenURL("https://legal.example/products/guitar/privacy");
                        break;
                    // Subscriptions Terms and Conditions
                    case "link3":
                        Application.OpenURL("https://terms.example/subscriptions/terms_of_service/android/android_tos_subscriptions_guitar.html");
                        break;
                }
            }
        }
    }
}
