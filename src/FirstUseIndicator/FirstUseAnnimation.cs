using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace FirstUseIndicator
{
    /// <summary>
    /// Plays an attention animation on a control until it has been used once, keeping that flag per
    /// identifier through FirstUseInticatorStorage. When autoManaged is set, Start hooks the button
    /// so a click validates first use, and OnEnable replays the animation while the control is
    /// still unused. Otherwise callers drive PlayIndication, HideIndication and ValidateFirstUse
    /// themselves. Validation stops the animation and writes the flag, so later enables no longer
    /// play it.
    /// </summary>
    public class FirstUseAnnimation : MonoBehaviour, IFirstUseIndicator
    {
        private const string animationParameterName = "AnimatedState";

        [UsedImplicitly]
        public bool autoManaged = true;
        
        [UsedImplicitly]
        public string identifier;
        
        [UsedImplicitly]
        public Animator animator;
        
        [UsedImplicitly]
        public Button button;

        private FirstUseInticatorStorage _storage;


        private void Awake()
        {
            // The storage is keyed by identifier, so identifier must be set before Awake. OnEnable
            // and Start run after Awake and can rely on _storage.
            _storage = new FirstUseInticatorStorage(identifier);
        }

        private void Start()
        {
            if (autoManaged && GetIsNeverUsed())
            {
                // The listener is added only while the control is unused, so a control already
                // validated is never hooked.
                button.onClick.AddListener(OnClick);
            }
        }

        private void OnEnable()
        {
            if (autoManaged && GetIsNeverUsed())
            {
                PlayIndication();
            }
        }

        public void PlayIndication()
        {
            // With the animator's object inactive the parameter is not set, so the call does
            // nothing.
            if (!animator.gameObject.activeSelf)
            {
                return;
            }
            
            animator.SetBool(animationParameterName, true);
        }

        public void HideIndication()
        {
            if (!animator.gameObject.activeSelf)
            {
                return;
            }
            
            animator.SetBool(animationParameterName, false);
        }

        public void ValidateFirstUse()
        {
            if (autoManaged)
            {
                // Removing the listener stops later clicks from validating again. Without
                // autoManaged no listener was added.
                button.onClick.RemoveListener(OnClick);
            }
            
            HideIndication();
            _storage.WriteIsValidated(true);
        }

        public bool GetIsNeverUsed()
        {
            return !_storage.ReadIsValidated();
        }

        [UsedImplicitly]
        public void OnClick()
        {
            ValidateFirstUse();
        }
    }
}
