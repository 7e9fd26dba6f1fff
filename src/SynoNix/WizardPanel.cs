/*
 * Base for wizard pages: CanGoToNextPanel is true unless a subclass overrides it, and a subclass
 * calls RefreshWizardButtons to invoke OnPanelValueChanged with itself when there is a subscriber.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SynoNix
{
    public class WizardPanel : MonoBehaviour
    {
        public delegate void OnPanelValueChangedDelegate(WizardPanel panel);

        public OnPanelValueChangedDelegate OnPanelValueChanged;

        public virtual bool CanGoToNextPanel
        {
            get { return true; }
        }

        protected void RefreshWizardButtons()
        {
            if (this.OnPanelValueChanged != null)
            {
                OnPanelValueChanged(this);
            }
        }
    } //class
} //namespace
