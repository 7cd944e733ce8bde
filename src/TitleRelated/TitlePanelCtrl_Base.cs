/*
 * Base for title-screen panels. Enabling records the state and activates the parent object, while
 * disabling only records the state and leaves deactivation to subclasses.
 */
using UnityEngine;

namespace TitleRelated
{
    public class TitlePanelCtrl_Base : MonoBehaviour
    {
        public TitlePanelType MyPanelType;
        [SerializeField] protected GameObject MyPanelParent;

        public bool IsPanelOn { get; protected set; }

        public virtual void Init()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void SetEnableMyPanel(bool is_enable)
        {
            IsPanelOn = is_enable;

            if (is_enable)
            {
                MyPanelParent.SetActive(true);
            }
        }
    }
}
