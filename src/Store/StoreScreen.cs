/*
 * Unity screen implementing StoreView: it shows or hides itself with a transition from the bottom
 * edge, writes the subscription card into two Inspector-assigned Text fields, and relays button
 * clicks to a presenter.
 */
using AppScreen;
using UnityEngine;
using UnityEngine.UI;

namespace Store
{
    /// <summary>
    /// The store screen: shows the subscription card and forwards its buttons to the presenter.
    /// </summary>
    public class StoreScreen : ScreenBehaviour, StoreView
    {
        /// <summary>
        /// Assigned in the Inspector; left null, DisplaySubscription throws NullReferenceException.
        /// </summary>
        [SerializeField] private Text _cardTitle = null;
        [SerializeField] private Text _cardDescription = null;

        private StorePresenter _presenter;

        /// <summary>
        /// Must run before any click handler below, because each one calls the presenter without a
        /// null check.
        /// </summary>
        public void SetPresenter(StorePresenter presenter)
        {
            _presenter = presenter;
        }

        public void SetVisible(bool visible)
        {
            if (visible)
            {
                Show(ScreenTransitionOrientation.Bottom);
            }
            else
            {
                Hide(ScreenTransitionOrientation.Bottom);
            }
        }

        public void DisplaySubscription(string CardTitle, string CardDescription)
        {
            _cardTitle.text = CardTitle;
            _cardDescription.text = CardDescription;
        }

        public void OnBuyButtonClicked()
        {
            _presenter.OnBuyButtonClicked();
        }

        public void OnRestoreButtonClicked()
        {
            _presenter.OnRestoreButtonClicked();
        }

        public void OnBackButtonClicked()
        {
            _presenter.OnBackButtonClicked();
        }
    }
}
