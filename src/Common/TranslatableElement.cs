using UnityEngine;
using UnityEngine.UI;
using i18n;

namespace Common
{
    public class TranslatableElement : MonoBehaviour
    {
        Text     _textContainer; // Text ui container specific to unity engine

        // Serialize field allow to modify this public property from inspector 
        public string key;      // String key in locale file
        public bool ForceAllCaps; // Turn the result to Upper

        // Retrieve the Component on the GameObject and set its translated text
        void Awake()
        {
            // A Text component must be on the same GameObject. The text is translated once, in
            // Awake, and never updated again.
            _textContainer  = gameObject.GetComponent<Text>();
            var text        = key.Translate();
            
            _textContainer.text = ForceAllCaps == true ? text.ToUpper() : text;
        }
    }
}
